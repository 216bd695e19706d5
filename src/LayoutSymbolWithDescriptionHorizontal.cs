/*
 * Fills the horizontal variant of the single-symbol page using the same three arguments: symbol,
 * prefab and hints. The clone is stretched over _root. The hints decide whether payouts are shown
 * and may reposition the body text box.
 */
using UnityEngine;

using ZENLANIX;

public class LayoutSymbolWithDescriptionHorizontal : PaytablePage
{	
	public Transform _root;
	public TextBoxProxy _caption;
	public TextBoxProxy _text;

	public RectTransform _textBox;
	
	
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
		UITools.ParentToStretched(inst.transform, _root);
		inst.transform.SetParent(_root, false);

		if (_root == null) {
			ZENLANIX.Debug.LogError("Root is null ", page);
		}

		// load symbol display info
		inst.LoadSymbol(symbol, false, false, hints._showPayoutsOnWholePage, true, false, null, hints._customPayoutsText);
		
		// set body text
		if(_text != null) {
			// Body text comes from the same generator the vertical layout uses.
			_text.text = PaytablePage.GenerateBodyText(symbol, hints);
		}
		
		// The hint rect is applied only when the hints ask for it and a box is assigned. Its
		// position becomes the anchored position and its size the size delta. For example, a rect
		// of (10, 20, 300, 100) gives an anchoredPosition of (10, 20) and a sizeDelta of (300,
		// 100).
		if(hints._useTextRect && _textBox != null) {
			_textBox.anchoredPosition = hints._textRect.position;
			_textBox.sizeDelta = hints._textRect.size;
		}
		
		if(_caption != null) {
			string stext = PaytablePage.GenerateSubcaptionText(hints);
			// An empty subcaption hides the caption object entirely.
			if(stext != string.Empty) {
				_caption.gameObject.SetActive(true);
				_caption.text = stext;
			}
			else {			
				_caption.gameObject.SetActive(false);
			}
		}
	}
}
