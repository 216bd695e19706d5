/*
 * Holds the per-symbol setup for a slot reel symbol: its value, text, animation objects and
 * paytable display hints, plus static helpers that classify a SymbolValue. The helpers rely on the
 * enum's ordering. Values above zero up to Low7 count as low, values above Low7 up to Mid7 count
 * as mid, and everything else counts as high. IsSpecialSymbol combines a fixed set of high values
 * with, on request, the substitution symbols held by the spin resolver model reached through
 * Brain.instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class Symbol : MonoBehaviour
{
	/// <summary>
	/// The bonus, free-spin, expanding and jackpot aliases all fall in IsSpecialSymbol's fixed
	/// list; the tournament alias does not.
	/// </summary>
	public const SymbolValue BONUS_GAME_SYMBOL = SymbolValue.Hi_Scatter;
	public const SymbolValue FREE_SPIN_SYMBOL = SymbolValue.Hi_Wild;
	public const SymbolValue EXP_SYMBOL = SymbolValue.Hi_Special1;
	/// <summary>
	/// Upper bounds used by IsLowSymbol and IsMidSymbol; moving either one changes how every symbol
	/// value between them is classified.
	/// </summary>
	public const SymbolValue MAX_LOW_SYMBOL = SymbolValue.Low7;
	public const SymbolValue MAX_MID_SYMBOL = SymbolValue.Mid7;
	public const SymbolValue TOURNAMENT_SYMBOL = SymbolValue.Hi_Special5;
	public const SymbolValue JACKPOT_SYMBOL = SymbolValue.Jackpot_Symbol;
	
	public SymbolValue _value;
	public string _name;
	
	//default fields - customizable by theme (adjust per theme/machine)
	[Multiline]
	public string _desc;
	[Multiline]
	public string _hint;	
	
	//Symbol Animations - adjust per theme/machine
	public SymbolAnimation _symbolAnimation;
	public SymbolAnimation _symbolStatic;
	public SymbolAnimation _expandingSymbolAnimation;
	public bool _playSpecialAnimationDuringExpanding;
	public SymbolAnimation[] _dynamicHeightStaticSymbols;
	public SymbolAnimation _replacementStaticSymbolAnimation;
	public bool _useReplacementSymbolAnimation;
	public int[] _reelsToUseReplacement;
	
	//advanced symbol part
	public bool _stackableShortSymbol;
	public float _stackPositionOffset;
	public float _zOffset;
	public float _offscreenCameraDepthOffset;
	
	public PaytableHints[] _additionalPaytableHints;
	public PaytableHints _paytableHints = new PaytableHints();

	public static bool IsSpecialSymbol(SymbolValue value, bool checkSubstitutions = false)
	{
		// When requested, a value configured as a substitution in the spin resolver's substitution
		// data counts as special even if it is not in the fixed list below. This path needs
		// Brain.instance and its model to exist.
		if(checkSubstitutions)
		{
			List<SlotMachineSpinResolverModel.SubstitutionInfo> substitutions = Brain.instance._slotMachineSpinResolverModel._substitutionData._symbols;

			for(int i = 0, count = substitutions.Count; i < count; i++)
			{
				if(substitutions[i]._symbol == value)
				{
					return true;
				}
			}
		}

		if(value == SymbolValue.Hi_Bonus || value == SymbolValue.Hi_Expanding_Scatter || value == SymbolValue.Hi_Expanding_Wild || value == SymbolValue.Hi_Scatter || value == SymbolValue.Hi_Special1 || value == SymbolValue.Hi_Wild || value == SymbolValue.Jackpot_Symbol)
		{
			return true;
		}

		return false;
	}

	public static bool IsMidSymbol(SymbolValue value)
	{
		// The lower bound is exclusive and the upper bound inclusive, so Low7 itself is low and
		// Mid7 itself is mid.
		return value > MAX_LOW_SYMBOL && value <= MAX_MID_SYMBOL;
	}

	public static bool IsLowSymbol(SymbolValue value)
	{
		// The cast excludes the enum's zero value and anything below it, so such values are
		// neither low nor mid, and GetSymbolType reports them as Hi.
		return (int)value > 0 && value <= MAX_LOW_SYMBOL;
	}

	public static SymbolType GetSymbolType(SymbolValue value)
	{
		if(IsLowSymbol(value))
		{
			return SymbolType.Low;
		}

		if(IsMidSymbol(value))
		{
			return SymbolType.Mid;
		}

		// Anything beyond Mid7, or at or below zero, lands here; special symbols are not separated
		// out.
		return SymbolType.Hi;
	}
	
	[Serializable]
	public class PaytableHints
	{        
		public SymbolAnimation _animationOverride;
		public bool _wholeScreen;
		public bool _isTallSymbol;
		public bool _isExpandingSymbol;
		public bool _isMidSymbol;
		public bool _isLowSymbol;
		public bool _isHighSymbol;
		public bool _hidden;
		
		public string _caption;
		public string _captionDetails;
		[Multiline]
		public string _bodyText;

		public bool _showPayoutsOnWholePage;
		public bool _useHorizontalWholePage;
		public bool _duplicateInAllList;

		public int _symbolHeight = 1;

		public bool _changeDefaultMaterial = true;

		public ObscuredDouble[] _customPayouts;

		public bool _customPayoutsText;

		public float _customPayoutOffestHeight;

		public float _customPayoutBoxHeight;

		public float _customPayoutsMaxSize;

		public string _customPayoutsFormatString;

		public bool _useCustomScale;
		public Vector3 _customScale = Vector3.one;

		public bool _useCustomScaleTablet;
		public Vector3 _customScaleTablet = Vector3.one;
		
		public bool _showStacked;
		public Vector3 _offset = Vector3.zero;
		public int _stackedCount = 3;
		public float _stackedOffset = 135;
		public float _stackedStartOffset = 70;
        public float _stackedOffsetX;
		public float _stackedStartOffsetX;
        public float _stackedZOffset;

		public int _symbolsPerPage;

		public int _symbolsPerRow;

		public bool _hideShadow;
		public RectOffset _layoutPadding;

		public bool _useTextRect;
		public Rect _textRect;

		public string _groupNameOverride = string.Empty;
	}
}
