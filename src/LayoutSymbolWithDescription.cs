/*
 * Fills a paytable page that shows one symbol next to a body text and an optional subcaption.
 * SetData takes exactly three arguments in order: the symbol, the prefab used to display it, and
 * its paytable hints. It clones the prefab under _root and decides whether the clone should show
 * payouts. It then fills the text fields from the shared PaytablePage text generators.
 */
using UnityEngine;

using ZENLANIX;

public class LayoutSymbolWithDescription : PaytablePage
{	
	public Transform _root;
	public Transform _pos;
	public TextBoxProxy _caption;
	public TextBoxProxy _text;
	
	public GameObject _shadow;

	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 3)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}

		Symbol symbol = data[0] as Symbol;
		PaytableSymbol prefab = data[1] as PaytableSymbol;
		Symbol.PaytableHints hints = data[2] as Symbol.PaytableHints;

		if(symbol == null || prefab == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}

		// instantiate symbol
		PaytableSymbol inst = Instantiate(prefab);
		inst.transform.SetParent(_root, false);
		
		if (_root == null) {
			ZENLANIX.Debug.LogError("Root is null ", page);
		}


		// Resets scale and position after parenting, so the clone sits at the root's origin at
		// unit scale whatever transform the prefab stored.
		inst.transform.localScale = Vector3.one;
		inst.transform.localPosition = Vector3.zero;

		// load symbol display info
		bool isPayingSymbol = !Symbol.IsSpecialSymbol(symbol._value);
		// isPayingSymbol starts true only for non-special symbols; custom payouts, a payout-table
		// entry or a scatter mechanic can each force it true, and nothing turns it back to false.
		// For example, a special symbol that has a payout-table entry still shows payouts.
		if (hints._customPayouts != null && hints._customPayouts.Length > 0) {
			isPayingSymbol = true;
		}
		
		if(SlotMachine.instance._model._spinResolver._payoutTable.ContainsPayout(symbol._value) ) {
			isPayingSymbol = true;
		}
		if(symbol._value == SymbolValue.Hi_Scatter) {
			// is we have scatter pay of hi-symbol, show it
			CustomScatterPayout pscat = SlotMachine.instance._model.GetCustomMechanics<CustomScatterPayout>();
			
			if(pscat != null) {
				isPayingSymbol = true;
			}
		}
		
		// The same flag is passed in two argument positions, so both payout-related options follow
		// it together.
		inst.LoadSymbol(symbol, false, false, isPayingSymbol, true, isPayingSymbol, null, hints._customPayoutsText);

		// set body text

		if(_text != null) {
			_text.text = PaytablePage.GenerateBodyText(symbol, hints);
		}
		
		if(_caption != null) {
			string stext = PaytablePage.GenerateSubcaptionText(hints);
			// An empty subcaption hides the whole caption object instead of showing a blank line.
			if(stext != string.Empty) {
				_caption.gameObject.SetActive(true);
				_caption.text = stext;
			}
			else {			
				_caption.gameObject.SetActive(false);
			}
		}

		// Reads the symbol's own hints rather than the passed ones, and only ever turns the shadow
		// off.
		if(symbol._paytableHints._hideShadow) {
			FCUtils.SafeSetStatus(_shadow, false);
		}
		
	}
}
