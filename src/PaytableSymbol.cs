/*
 * Builds one cell of a paytable screen: it clones the symbol's animation under the symbol anchor
 * (once per stack slot for stacked symbols), fills a payout text block and shows or hides the
 * payout panel, description panel and background. The anchor is the tablet position when one is
 * assigned and the screen is not widescreen, and that same choice is made in layout, creation and
 * Update. LoadGroup shows an "ANY" name label for a payout table entry instead of a symbol image.
 * GetPayouts is static so PaytableSymbolPayouts can resolve a symbol's payouts the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class PaytableSymbol : MonoBehaviour
{
	/// <summary>
	/// Hidden by LoadGroup, since a group cell shows a name label instead of a symbol image.
	/// </summary>
	public Transform _symbolRoot;
	public Transform _symbolPosition;
	public Transform _symbolPositionTablet;
	public Image _background;
	public Transform _panelPayouts;
	public Transform _panelText;
	public TextBoxProxy _descriptionText;
	public TextBoxProxy _payoutText;
	public Transform _symbolNameTextRoot;
	public TextBoxProxy _symbolNameText;

	/// <summary>
	/// Optional composite format applied to each padded number on its own, with {0} as the number,
	/// before the "N: " prefix is added.
	/// </summary>
	public string _payoutTextFormat;

	public Material _defaultSpriteMaterial;
	/// <summary>
	/// When set, Update turns the active symbol anchor on or off each frame depending on whether
	/// its world x lies within _visibleRange.
	/// </summary>
	public bool _hideSymbolWhenOutOfScreen;
	public IntRange _visibleRange;


	/// <summary>
	/// Local scales that SetSymbolView picks from the symbol's hints when no custom scale is set
	/// and scaling is not ignored.
	/// </summary>
	public Vector3 _tallSymbolScaleX3 = new Vector3(1, 1, 1);
	public Vector3 _tallSymbolScaleX2 = new Vector3(1, 1, 1);
	public Vector3 _symbolScaleX1 = new Vector3(1, 1, 1);

	/// <summary>
	/// Only the non-stacked path of LoadSymbol stores the created instance here; after a stacked
	/// load it keeps its earlier value.
	/// </summary>
	public SymbolAnimation _symbolAnimation { get; private set; }


	/// <summary>
	/// The final background state is always showBackground, so the disabling done in the
	/// payouts-hidden and showText branches, and by HidePayouts, is overridden at the end.
	/// </summary>
	public void LoadSymbol(Symbol symbol, bool showBackground=true, bool showExpandedView=false, 
												bool showPayouts=true, bool ignoreScale=false, bool showPayoutsUnder=false, 
												CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] customPayouts=null, 
												bool showText = false)
	{
		
		// Each stacked call creates its own instance, and stackIndex decides its place in the grid
		// laid out in SetSymbolView.
		if (symbol._paytableHints._showStacked)
		{
			for (int stackedIndex=0; stackedIndex < symbol._paytableHints._stackedCount; ++stackedIndex)
			{
				SetSymbolView(symbol, showExpandedView, ignoreScale, stackedIndex);
			}
		}
		else
		{
			_symbolAnimation = SetSymbolView(symbol, showExpandedView, ignoreScale);
		}

		// The hint overrides the payout text's MaxSize only when positive, so zero keeps the
		// prefab value.
		if (symbol._paytableHints._customPayoutsMaxSize > 0)
		{
			_payoutText.MaxSize = symbol._paytableHints._customPayoutsMaxSize;
		}

		if (showPayouts)
		{
			if (customPayouts != null)
			{
				SetPayouts(customPayouts, symbol._paytableHints._customPayoutsFormatString);
			}
			else
			{
				SetPayouts(symbol);
			}
			if (showPayoutsUnder)
				SetPayoutPosUnder(symbol);
		}
		else
		{
			if (_panelPayouts != null)
				_panelPayouts.gameObject.SetActive(false);

			if (_panelText != null)
				_panelText.gameObject.SetActive(false);

			if (_background != null)
				_background.enabled = false;
		}

		// Runs after the payouts step, so it clears any payout text written above and shows the
		// hint's body text in the description panel instead.
		if (showText)
		{
			if (_panelPayouts != null) _panelPayouts.gameObject.SetActive(true);
			_payoutText.text = string.Empty;
			if(_background != null) _background.enabled = false;

			if(_panelText != null && _descriptionText != null)
			{
				_panelText.gameObject.SetActive(true);
				_descriptionText.text = symbol._paytableHints._bodyText;
			}

		}

		if (_background != null) _background.enabled = showBackground;
	}

	/// <summary>
	/// Blanks the cell: the description panel, the name label and its root, and the background are
	/// hidden.
	/// </summary>
	public void LoadEmpty()
	{
		if (_panelText != null) _panelText.gameObject.SetActive(false);
		_symbolNameText.gameObject.SetActive(false);
		if (_symbolNameTextRoot != null)
			_symbolNameTextRoot.gameObject.SetActive(false);

		if (_background != null)
			_background.enabled = false;
	}

	/// <summary>
	/// showPayoutsUnder has no effect here, and symbols is not read.
	/// </summary>
	public void LoadGroup(PayoutTable.Entry entry, bool showBackground=true, bool showExpandedView=false,
												bool showPayouts=true, bool ignoreScale=false, bool showPayoutsUnder=false,
												System.Collections.Generic.List<Symbol> symbols = null, string groupNameOverride = "")
	{
		if(_symbolNameText != null)
		{
			if(_symbolNameTextRoot != null)
				_symbolNameTextRoot.gameObject.SetActive(true);

			_symbolNameText.gameObject.SetActive(true);

			string entryName = entry._source._name;
			if(!string.IsNullOrEmpty(groupNameOverride))
			{
				entryName = groupNameOverride;
			}
			// With this settings flag the name goes on a second line ("ANY\nX"), otherwise it
			// stays on one line ("ANY X").
			if(GameSettings.instance._isSegaOrAtlanta)
			{
				_symbolNameText.text = "ANY\n" + entryName;
			}
			else
			{
				_symbolNameText.text = "ANY " + entryName;
			}
		}

		if (_symbolRoot != null)
		{
			_symbolRoot.gameObject.SetActive(false);
		}

		if (showPayouts)
		{
			SetPayouts(entry._payouts, string.Empty);
			if (showPayoutsUnder)
			{
				//only showed when required as we have to load second images which increases the draw calls
			}
		}
		else
		{
			_panelPayouts.gameObject.SetActive(false);

			if (_panelText != null && _descriptionText != null)
				_panelText.gameObject.SetActive(false);

			if (_background != null)
				_background.enabled = false;
		}
		if (_background != null) _background.enabled = showBackground;
	}

	/// <summary>
	/// Resolves payouts from the live slot machine's payout table and applies the symbol's block
	/// format string.
	/// </summary>
	void SetPayouts(Symbol symbol)
	{
		SlotMachine slotMachine = SlotMachine.instance;
		SlotMachineSpinResolverModel spinResolverModel = slotMachine._spinResolver;
		SetPayouts(GetPayouts(symbol, slotMachine, spinResolverModel._payoutTable), symbol._paytableHints._customPayoutsFormatString);
	}

	/// <summary>
	/// Priority is: the hint's custom payouts if non-empty, otherwise the table entry for the
	/// symbol's value, otherwise null. For Hi_Scatter a CustomScatterPayout mechanic replaces
	/// either result. Index i holds the payout for i+1 symbols.
	/// </summary>
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] GetPayouts(Symbol symbol, SlotMachine slotMachine, PayoutTable paytable)
	{
		CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] payouts = null;
		//grab the payouts from the payout table
		//custom payouts allow the ability to override the default payouts from the payout table
		if (symbol._paytableHints._customPayouts != null && symbol._paytableHints._customPayouts.Length > 0)
		{
			payouts = symbol._paytableHints._customPayouts;
		}

		if (payouts == null && paytable.ContainsPayout(symbol._value))
		{
			payouts = paytable.GetPayout(symbol._value)._payouts;
		}


		// Index 0 is 0.0, so the one-symbol count is never listed, and indices 1 to 9 carry the
		// multipliers for 2 to 10 symbols.
		if (symbol._value == SymbolValue.Hi_Scatter)
		{
			//for games that modify the scatter payouts we must use the processed multipliers
			CustomScatterPayout customScatterPayout = slotMachine._model.GetCustomMechanics<CustomScatterPayout>();
			if (customScatterPayout != null)
			{
				payouts = new CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[]{ 0.0, customScatterPayout._payoutMultiplierX2, customScatterPayout._payoutMultiplierX3,
													customScatterPayout._payoutMultiplierX4, customScatterPayout._payoutMultiplierX5, customScatterPayout._payoutMultiplierX6,
													customScatterPayout._payoutMultiplierX7, customScatterPayout._payoutMultiplierX8, customScatterPayout._payoutMultiplierX9,
													customScatterPayout._payoutMultiplierX10};
			}
		}
		return payouts;
	}

	/// <summary>
	/// Writes one line per positive payout, from the highest count down. The whole block is hidden
	/// when payouts is null or the resulting text is empty.
	/// </summary>
	void SetPayouts(CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] payouts, string formatString)
	{
		if (payouts != null)
		{
			//get the longest payout, so we know how long our formatted string has to be
			int longestPayout = 0;
			// Only positive entries count toward the width, because zero entries are skipped when
			// the lines are written.
			for (int i=payouts.Length - 1; i >= 0; --i)
			{
				if (payouts[i] > 0)
				{
					string p = payouts[i].ToString();
					longestPayout = Mathf.Max(longestPayout, p.Length);
				}
			}

			System.Text.StringBuilder payoutText = new System.Text.StringBuilder();
			for (int i = payouts.Length - 1; i >= 0; --i)
			{
				//only show payouts above 0
				if (payouts[i] > 0)
				{
					string numCoins = payouts[i].ToString();
					//pad our number with spaces so they are rightly aligned regardless of font
					int numLength = numCoins.Length;
					// Each missing character becomes one space, or two under the settings flag.
					// For [0,0,10,50,500] the width is 3, so the lines are "5: 500", "4:  50" and
					// "3:  10".
					for (int j = 0; j < longestPayout - numLength; ++j)
					{
						string spacing = " ";
						if(GameSettings.instance._isSegaOrAtlanta)
						{
							spacing = "  ";
						}

						numCoins = spacing + numCoins;
					}

					//remap formatting to allow the payouts to be presented in odd ways
					if (!string.IsNullOrEmpty(_payoutTextFormat))
					{
						numCoins = string.Format(_payoutTextFormat, numCoins);
					}
					payoutText.AppendLine(string.Format("{0}: {1}", i+1, numCoins));
				}
			}

			//insert our new payout text into a specific format string
			if (!string.IsNullOrEmpty(formatString))
			{
				// formatString must have a {0} slot that receives the whole multi-line block.
				_payoutText.text =  string.Format(formatString, payoutText.ToString());
			}
			else
			{
				_payoutText.text = payoutText.ToString();
			}

			// Happens when every payout is zero or less and no block format string adds text.
			if (string.IsNullOrEmpty(_payoutText.text))
			{
				HidePayouts();
			}
		}
		else
		{
			HidePayouts();
		}
	}

	/// <summary>
	/// Deactivates the payout panel and the background. LoadSymbol and LoadGroup still reapply
	/// showBackground afterwards.
	/// </summary>
	void HidePayouts()
	{
		_panelPayouts.gameObject.SetActive(false);
		if (_background != null)
			_background.enabled = false;
	}

	/// <summary>
	/// Gives the payout panel the anchors and pivot of the active symbol anchor, then stacks the
	/// symbol above the panel about the shared origin.
	/// </summary>
	void SetPayoutPosUnder(Symbol symbol)
	{
		//move the symbol slightly up, create the payline area underneath the symbol
		//fit the parent container around the payouts
		RectTransform payoutTransform = _panelPayouts.GetComponent<RectTransform>();
		Transform symbolActivePos = _symbolPosition;
		if (_symbolPositionTablet != null && !Brain._widescreen)
		{
			symbolActivePos = _symbolPositionTablet;
		}
		RectTransform symbolPosition = symbolActivePos.GetComponent<RectTransform>();

		payoutTransform.anchorMin = symbolPosition.anchorMin;
		payoutTransform.anchorMax = symbolPosition.anchorMax;
		payoutTransform.pivot = symbolPosition.pivot;

		float symbolHeight = symbol._paytableHints._customPayoutOffestHeight;
		float payoutHeight = symbol._paytableHints._customPayoutBoxHeight;

		// A hint height of zero or less falls back to the current rect height.
		float testPayoutHeight = payoutHeight > 0 ? payoutHeight : payoutTransform.sizeDelta.y;
		float testSymbolHeight = symbolHeight > 0 ? symbolHeight : symbolPosition.sizeDelta.y;
		// For symbol 200 and payout 100, combined is 166. The symbol centre goes to 66 and the
		// panel centre to -116, leaving a 32-unit gap between the symbol's bottom (-34) and the
		// panel's top (-66).
		float combinedHeight = ((testSymbolHeight + testPayoutHeight) * 0.5f) + 16;

		symbolPosition.anchoredPosition = new Vector2(symbolPosition.anchoredPosition.x, combinedHeight - (testSymbolHeight * 0.5f));
		payoutTransform.anchoredPosition = new Vector2(symbolPosition.anchoredPosition.x, -combinedHeight + (testPayoutHeight * 0.5f));
		// The panel takes the symbol anchor's width and the chosen payout height.
		payoutTransform.sizeDelta = new Vector2(symbolPosition.sizeDelta.x, testPayoutHeight);
	}

	/// <summary>
	/// Returns the new instance, or null when the symbol has no usable animation, in which case the
	/// symbol's name is shown as text instead.
	/// </summary>
	SymbolAnimation SetSymbolView(Symbol symbol, bool showExpandedView, bool ignoreScale, int stackIndex=0)
	{
		// The static view is preferred over the animated one. The expanding animation replaces it
		// only in expanded view, and the hint's override beats both.
		SymbolAnimation symbolAnimation = symbol._symbolStatic ?? symbol._symbolAnimation;
		if (showExpandedView && symbol._expandingSymbolAnimation != null)
		{
			symbolAnimation = symbol._expandingSymbolAnimation;
		}
		if (symbol._paytableHints._animationOverride != null)
		{
			symbolAnimation = symbol._paytableHints._animationOverride;
		}

		if (symbolAnimation != null)
		{
			if(_symbolNameText != null)
				_symbolNameText.gameObject.SetActive(false);

			if (_symbolNameTextRoot != null)
				_symbolNameTextRoot.gameObject.SetActive(false);

			// Create a duplicate animation, since the same stock symbol can be used multiple times
			// on a single paytable.
			var animationInstance = GameObject.Instantiate<SymbolAnimation>(symbolAnimation);

			if (animationInstance != null)
			{
				animationInstance.name = "paytable-animation";
				HelperMethods.ChangeLayer(animationInstance.gameObject, Layers.uiLayerMask, true);
				Transform symbolActivePos = _symbolPosition;
				if (_symbolPositionTablet != null && !Brain._widescreen)
				{
					symbolActivePos = _symbolPositionTablet;
				}
				animationInstance.transform.SetParent(symbolActivePos, false);
				// z of -30 plus the hint offset sets the base local position before any stacking
				// offset is added.
				animationInstance.transform.localPosition = new Vector3(0, 0, -30) + symbol._paytableHints._offset;

				// Renderers are touched only when a default material is assigned. The sorting
				// layer is then set on all of them, but the material is swapped only when the hint
				// asks for it.
				if (_defaultSpriteMaterial != null)
				{
					Renderer[] renderers = animationInstance.GetComponentsInChildren<Renderer>(true);
					foreach (Renderer storeRenderer in renderers)
					{
						if (symbol._paytableHints._changeDefaultMaterial)
							storeRenderer.material = _defaultSpriteMaterial;

						storeRenderer.sortingLayerName = "FSW";
					}
				}

				if (symbol._paytableHints._showStacked)
				{
					int symbolsPerRow = Mathf.Max(1, symbol._paytableHints._symbolsPerRow);
					// Integer division: count 4, two per row and offset 50 give a totalOffset of
					// 100. Index 0 then sits at y -50 and index 3 (column 1, row 1) at y 0, both
					// plus the start offsets.
					float totalOffset = (symbol._paytableHints._stackedCount / symbolsPerRow) * symbol._paytableHints._stackedOffset;

					animationInstance.transform.localPosition += new Vector3((stackIndex % symbolsPerRow) * symbol._paytableHints._stackedOffsetX + symbol._paytableHints._stackedStartOffsetX,
																			Mathf.FloorToInt(stackIndex / symbolsPerRow) * symbol._paytableHints._stackedOffset - (totalOffset / 2) + symbol._paytableHints._stackedStartOffset,
																			symbol._paytableHints._stackedZOffset * stackIndex);
				}

				if (symbol._paytableHints._useCustomScale)
				{
					animationInstance.transform.localScale = symbol._paytableHints._customScale;
					if (symbol._paytableHints._useCustomScaleTablet && !Brain._widescreen)
					{
						animationInstance.transform.localScale = symbol._paytableHints._customScaleTablet;
					}
				}
				else if(ignoreScale == false)
				{
					// Tall or expanding symbols use the X3 scale when their height is 3 and the X2
					// scale otherwise. All other symbols use the X1 scale.
					animationInstance.transform.localScale = symbol._paytableHints._isTallSymbol || symbol._paytableHints._isExpandingSymbol ? (symbol._paytableHints._symbolHeight == 3 ? _tallSymbolScaleX3 : _tallSymbolScaleX2) : _symbolScaleX1;
				}
				else
				{
					animationInstance.transform.localScale = new Vector3(1, 1, 1);
				}

				animationInstance.EmitOnPaytableCreate(symbol._value);
			}

			return animationInstance;
		}
		else
		{
			if(_symbolNameText != null)
			{
				_symbolNameText.gameObject.SetActive(true);
				_symbolNameText.text = symbol._name;
			}

			return null;
		}
	}

	void Update()
	{
		if (_hideSymbolWhenOutOfScreen)
		{
			Transform symbolActivePos = _symbolPosition;
			if (!Brain._widescreen && _symbolPositionTablet != null)
			{
				symbolActivePos = _symbolPositionTablet;
			}
			if (symbolActivePos.position.x < _visibleRange._min || symbolActivePos.position.x > _visibleRange._max)
			{
				symbolActivePos.gameObject.SetActive(false);
			}
			else
			{
				symbolActivePos.gameObject.SetActive(true);
			}
		}
	}
}
