/*
 * Builds the expanding-symbol page from a Symbol and a PaytableSymbol prefab. It makes two copies
 * of the prefab, one under the expanded root and one under the normal root. It loads the same
 * symbol into each with different flags and fills the body text from the symbol's paytable hints.
 */
using UnityEngine;

/// <summary>
/// Symbol which can animate between a tall and normal version.
/// </summary>
public class LayoutExpandingSymbol : PaytablePage
{
	public Transform _rootExpanded;
	public Transform _rootNormal;
	public TextBoxProxy _text;
	public TextBoxProxy _caption;
	
	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 2)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
		
		Symbol symbol = data[0] as Symbol;
		PaytableSymbol pySymbolPrefab = data[1] as PaytableSymbol;
		if(symbol == null || pySymbolPrefab == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}
		
		// Passed as the fourth LoadSymbol flag, the slot that other callers fill with a
		// show-payouts setting, so special symbols get it false.
		bool isRegular = !Symbol.IsSpecialSymbol(symbol._value);
		
		PaytableSymbol pySymbol = Instantiate(pySymbolPrefab);
		RectTransform recTPy = pySymbol.transform as RectTransform;
		recTPy.SetParent(_rootExpanded, false);
		
		if(_rootExpanded == null)
		{
			ZENLANIX.Debug.LogError("Root is null ", page);
		}
		
		// With sizeDelta zero, the copy's size equals the area between its anchors, so it fits the
		// root as the prefab's anchors define.
		recTPy.localScale = Vector3.one;
		recTPy.localPosition = Vector3.zero;
		recTPy.sizeDelta = Vector2.zero;
		
		pySymbol.LoadSymbol(symbol, false, true, isRegular, false, false);
		
		PaytableSymbol pySymbol2 = Instantiate(pySymbolPrefab);
		RectTransform recTPy2 = pySymbol2.transform as RectTransform;
		recTPy2.SetParent(_rootNormal, false);
		
		if(_rootNormal == null)
		{
			ZENLANIX.Debug.LogError("Root is null ", page);
		}
		
		recTPy2.localScale = Vector3.one;
		recTPy2.localPosition = Vector3.zero;
		recTPy2.sizeDelta = Vector2.zero;
		
		// The two copies differ only in the third and fifth flags, which are swapped between the
		// expanded and the normal copy.
		pySymbol2.LoadSymbol(symbol, false, false, isRegular, true, false);
				
		_text.text = GenerateBodyText(symbol, symbol._paytableHints);
	}
	
	/// <summary>
	/// Only details reaches the caption box; the base method is not called, so _captionText and
	/// _detailsText stay unchanged.
	/// </summary>
	public override void SetCaption(string caption, string details = "")
	{
		if(_caption != null)
		{
			_caption.text = details;
		}
	}
}
