/*
 * Places one clone of the prefab under _root for each symbol in a list, in list order. SetData
 * takes the list and the prefab. Each clone gets its symbol's own custom payout text setting.
 */
using UnityEngine;
using System.Collections.Generic;
using ZENLANIX;

public class LayoutTallSymbols : PaytablePage
{	
	public Transform _root;
	public TextBoxProxy _caption;
	
	/// <summary>
	/// Expects exactly two arguments: the symbol list and the prefab.
	/// </summary>
	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 2)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
		
		List<Symbol> symbols = data[0] as List<Symbol>;
		PaytableSymbol prefab = data[1] as PaytableSymbol;
		
		if(symbols == null || prefab == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}


		// Unlike the other list layouts, entries with value None are not skipped and get a clone
		// too.
		foreach(Symbol symbol in symbols) {
			// instantiate symbol
			PaytableSymbol inst = Instantiate(prefab);
			
			if (_root == null) {
				ZENLANIX.Debug.LogError("Root is null ", page);
			}
			
			inst.transform.SetParent(_root, false);
			inst.transform.localScale = Vector3.one;
			inst.transform.localPosition = Vector3.zero;
			
			inst.LoadSymbol(symbol, true, false, true, false, false, null, symbol._paytableHints._customPayoutsText);
		}
	}

	/// <summary>
	/// Shows the details text; the caption argument is ignored.
	/// </summary>
	public override void SetCaption(string caption, string details = "") {
		if(_caption != null) {
			_caption.text = details;
		}
	}
}
