/*
 * Shows a group of symbols that share one payout entry. SetData takes the symbol list, a display
 * prefab and a PayoutTable.Entry. It clones the prefab once per used symbol under a symbols root,
 * then clones it once more under a group root. That last clone is loaded as the group's payout
 * display.
 */
using UnityEngine;
using System.Collections.Generic;
using ZENLANIX;

public class LayoutSymbolsGroup : PaytablePage
{	
	public Transform _root;
	public Transform _groupRoot;
	public TextBoxProxy _caption;
	public TextBoxProxy _captionMain;

	public Layout4 _layout4;
	
	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 3)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
		
		List<Symbol> symbols = data[0] as List<Symbol>;
		PaytableSymbol prefab = data[1] as PaytableSymbol;
		PayoutTable.Entry payout = data[2] as PayoutTable.Entry;

		Transform root = _root;
		Transform groupRoot = _groupRoot;

		//special layout for hi-sym
		if(symbols != null && symbols.Count == 3 && _layout4 != null) {
			_root.gameObject.SetActive(false);
			_groupRoot.gameObject.SetActive(false);

			_layout4._root.gameObject.SetActive(true);
			root = _layout4._symbolsRoot;
			groupRoot = _layout4._groupRoot;
		}

		if(symbols == null || prefab == null || payout == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}
		
		// The last non-empty group name override among the placed symbols wins; it stays empty if
		// none is set.
		string groupNameOverride = string.Empty;
		foreach(Symbol symbol in symbols) {
			// skipp unused symbols
			if(symbol._value == SymbolValue.None) {
				continue;
			}

			// instantiate symbol
			PaytableSymbol inst = Instantiate(prefab);
			inst.transform.SetParent(root, false);
			
			if (root == null) {
				ZENLANIX.Debug.LogError("Root is null ", page);
			}
			
			inst.transform.localScale = Vector3.one;
			inst.transform.localPosition = Vector3.zero;
			
			inst.LoadSymbol(symbol, true, false, true, false, false, null, false);

			if(!string.IsNullOrEmpty(symbol._paytableHints._groupNameOverride)) {
				groupNameOverride = symbol._paytableHints._groupNameOverride;
			}
		}

		// payout info
		PaytableSymbol pinst = Instantiate(prefab);
		if (groupRoot == null) {
			ZENLANIX.Debug.LogError("Root is null ", page);
		}
		pinst.transform.SetParent(groupRoot, false);
		pinst.transform.localScale = Vector3.one;
		pinst.transform.localPosition = Vector3.zero;
		
		// The group display receives the full list, None entries included, along with any name
		// override.
		pinst.LoadGroup(payout, true, false, true, false, false, symbols, groupNameOverride);
	}

	/// <summary>
	/// Shows the details text; the caption argument is ignored.
	/// </summary>
	public override void SetCaption(string caption, string details = "") {
		if(_caption != null) {
			_caption.text = details;
		}
	}

	[System.Serializable]
	public class Layout4 {
		public Transform _root;
		public Transform _symbolsRoot;
		public Transform _groupRoot;
	}
}
