using UnityEngine;

/// <summary>
/// Shows a tall symbol on the left, and a description on the right.
/// </summary>
public class LayoutTallSymbolWithDescription : PaytablePage
{
	public Transform _root;
	public Transform _pos;
	public TextBoxProxy _caption;
	public TextBoxProxy _text;
	
	/// <summary>
	/// Expects data as { Symbol, PaytableSymbol prefab }; anything else logs and leaves the page
	/// empty.
	/// </summary>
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
		
		PaytableSymbol pySymbol = Instantiate(pySymbolPrefab);
		// The symbol is parented before the root is checked, so a null root only logs and the
		// symbol stays unparented.
		UITools.ParentToStretched(pySymbol.transform, _root);
		
		if(_root == null)
		{
			ZENLANIX.Debug.LogError("Root is null ", page);
		}
		
		pySymbol.LoadSymbol(symbol, false, false, symbol._paytableHints._showPayoutsOnWholePage, false, false);
		_text.text = symbol._desc;
	}

	// As this page doesn't have a caption, we use the description field on the top of it.
	public override void SetCaption(string caption, string details = "")
	{
		if(_caption != null)
		{
			_caption.text = details;
		}
	}
}
