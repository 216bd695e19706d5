/*
 * Base for every paytable page layout. A page is bound to its Paytable through SetData(Paytable,
 * ...), which stores the paytable and hands the raw arguments to the virtual SetData(PaytablePage,
 * ...). Each layout overrides that method to check and unpack the arguments. Captions go through
 * the virtual SetCaption, which here only stores the strings. The static helpers build page text
 * from a symbol and its hints, reading the running slot machine for free spins, expanding wilds
 * and the bonus game type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PaytablePage : MonoBehaviour
{
	/// <summary>
	/// Explicit values keep each layout's number fixed as entries are added; END_ENUM follows as
	/// 18.
	/// </summary>
	public enum Layout
    {
		None = 0,
        Symbols = 1,
        TallSymbols = 2,
		TallSymbolAndSymbols = 3,
        SymbolWithDescription = 4,
        TallSymbolWithDescription = 5,
		ExpandingSymbol = 6,
		Paylines = 7,
		Paylines1024 = 8,
		TallSymbolsFull = 9,
		CustomPage = 10,
		Tournament = 11,
		ProgressiveTournament = 12,
		GroupSymbols = 13,
		MultipleSymbolsWithDescription = 14,
		GroupSymbolsHorizontal = 15,
		SymbolWithDescriptionHorizontal = 16,
		GenericPage = 17, //this page can be completely customized with a seperate prefab
		END_ENUM
	}
	
	public Layout _layout;
	
	[HideInInspector]
	public string _captionText = string.Empty;
	[HideInInspector]
	public string _detailsText = string.Empty;
	
	public GameObject _page;
	/// <summary>
	/// Set only by SetData(Paytable, ...); calling the virtual overload directly leaves it null for
	/// the overrides that read page._paytable.
	/// </summary>
	public Paytable _paytable { get; private set; }
	public System.Action OnEnableEvent;
	
	public virtual void SetData(PaytablePage page, params object[] data) { }
	
	/// <summary>
	/// Unity calls OnEnable on every activation, so subscribers hear each time the page is shown,
	/// not only the first.
	/// </summary>
	private void OnEnable()
	{
		if(OnEnableEvent != null)
		{
			OnEnableEvent();
		}	
	}
	
	/// <summary>
	/// Passing this as page is what lets the overrides reach _paytable through their page argument.
	/// </summary>
	public void SetData(Paytable paytable,  params object[] data)
	{
		_paytable = paytable;
		SetData(this, data);
	}
	
	/// <summary>
	/// Overrides that show details on screen do not call this, so these fields stay empty on those
	/// pages.
	/// </summary>
	public virtual void SetCaption(string caption, string details = "")
	{
		_captionText = caption;
		_detailsText = details;
	}
	
	public static string GenerateBodyText(Symbol symbol, Symbol.PaytableHints hints)
	{
		SlotMachine smInstance = SlotMachine.instance;
		// A non-empty hint body replaces the generated text for every symbol kind.
		if(hints._bodyText != string.Empty)
		{
			return hints._bodyText;
		}
		
		string desc = string.Empty;
		switch(symbol._value)
		{
		// The free spins count comes from Paytable, and the expanding line is added only when the
		// model has the ExpandingSymbols mechanic.
		case SymbolValue.Hi_Scatter:	
			desc += string.Format("3+ {0} awards {1} FREE SPINS. \n", symbol._name.ToUpper(), Paytable.GetFreeSpinsAmount());
			ExpandingSymbols expSymbols = smInstance._model.GetCustomMechanics<ExpandingSymbols>();
			if(expSymbols != null)
			{
				desc += string.Format("WILD SYMBOL always EXPANDS during FREE SPINS!\n");
			}
			desc += "FREE SPINS may be retriggered. \nFREE SPINS are played at the same Bet Size which triggered the FREE SPINS.";
			break;
		case SymbolValue.Hi_Wild:
			string bonusAndS = Paytable.GetBonusAndScatterNames();
			ExpandingSymbols expSymbols2 = smInstance._model.GetCustomMechanics<ExpandingSymbols>();
			if(expSymbols2 != null)
			{
				desc += string.Format("This is an EXPANDING WILD symbol.\nHas a chance to EXPAND and turn ALL SYMBOLS on its reel WILD!\nSubstitutes for ALL symbols except {0}. ", bonusAndS);
			}
			else
			{	
				desc += string.Format("This is a WILD symbol.\nSubstitutes for ALL symbols except {0}.\nDoes not substitute for {0} to complete winning {0} combinations or activate the FREE SPINS & BONUS GAMES.", bonusAndS );
			}
			break;
		case SymbolValue.Hi_Bonus:
			// The enum's default value is treated like Pachinko, so a theme with no bonus type set
			// gets the Pachinko text.
			if (smInstance._themeConfig._bonusGameType == SlotMachineBonusGameType.Pachinko ||
				smInstance._themeConfig._bonusGameType == default(SlotMachineBonusGameType))
			{
				desc += string.Format("3+ {0} awards the PACHINKO BONUS.\nLand each PACHINKO BALL in a BASKET to WIN the corresponding PRIZE!\nWatch out for pegs and other objects which may throw your Pachinko Ball off course.", symbol._name.ToUpper());
			}
			else
			{
				desc += string.Format("3+ {0} awards the {1} BONUS GAME.\n", symbol._name.ToUpper(), Paytable.GetBonusGameName());
				desc += "TOUCH to reveal COINS and WIN!\n Revealing a SPECIAL PRIZE awards ALL currently hidden COIN PRIZES!\nRevealing something BAD ends the BONUS.\nTotal Bonus Prize is the sum of ALL revealed COINS.";
			}
			break;
		// Any other symbol falls back to its own description.
		default:
			desc += symbol._desc;
			break;
		}
		
		return desc;
	}
	
	public static string GenerateSubcaptionText(Symbol.PaytableHints hints)
	{	
		return hints._captionDetails;
	}
}
