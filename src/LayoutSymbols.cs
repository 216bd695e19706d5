/*
 * Lays a list of symbols out on one page, optionally split into rows of a fixed size. The code
 * walks the list three times. The first pass finds a row limit and gathers shadow hiding, the
 * second picks a padding override, and the third clones one prefab per symbol into the current row
 * container. The last row is then padded with empty slots, and decoration objects are toggled by
 * the list size.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ZENLANIX;

public class LayoutSymbols : PaytablePage {
	
	public Transform _root;
	public Transform _rootPrefab;
	public VerticalLayoutGroup _layoutRoot;
	public TextBoxProxy _caption;
	public List<DecorationsPerSymbolsCount> _decor = new List<DecorationsPerSymbolsCount>();
	/// <summary>
	/// Expects two arguments: the symbol list and the prefab to clone for each entry.
	/// </summary>
	public override void SetData(PaytablePage page, params object[] data) {
		if(data == null || data.Length != 2) {
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
		
		List<Symbol> symbols = data[0] as List<Symbol>;
		PaytableSymbol prefab = data[1] as PaytableSymbol;
		if(symbols == null || prefab == null) {
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}

		Transform root = _root;

		// check symbols hints and prepare base for rows
		int curSymbolInRow = 0;
		int symbolInRow = 0;
		bool hideShadow = false;

		// Stops at the first symbol with a row limit, so only symbols up to and including it add
		// to hideShadow. That limit swaps the static _root for a fresh row container made from
		// _rootPrefab and placed under _root's parent.
		foreach(Symbol symbol in symbols) {
			hideShadow |= symbol._paytableHints._hideShadow;			
			if(symbol._paytableHints._symbolsPerRow > 0) {
				// override layout type!
				symbolInRow = symbol._paytableHints._symbolsPerRow;
				
				// upper bar
				Transform newRoot = Instantiate(_rootPrefab);
				newRoot.gameObject.SetActive(true);
				UITools.ParentToStretched(newRoot, _root.parent);
				root = newRoot;

				_root.gameObject.SetActive(false);
				break;
			}
		}

		RectOffset paddingOverride = null;
		// The last symbol with a non-null padding wins.
		foreach(Symbol symbol in symbols) {
			if(symbol._paytableHints._layoutPadding != null) {
				paddingOverride = symbol._paytableHints._layoutPadding;
			}
		}


		foreach(Symbol symbol in symbols) {
			// skipp unused symbols
			if(symbol._value == SymbolValue.None) {
				continue;
			}

			// A new row starts once the current row holds as many symbols as this symbol's limit.
			// With a limit of 3, the fourth placed symbol opens a new row and the counter
			// restarts.
			if(symbol._paytableHints._symbolsPerRow > 0 && curSymbolInRow >= symbol._paytableHints._symbolsPerRow && _rootPrefab != null) {
				curSymbolInRow = 0;
				Transform newRoot = Instantiate(_rootPrefab);
				newRoot.gameObject.SetActive(true);
				UITools.ParentToStretched(newRoot, _root.parent);
				root = newRoot;
	        }

			// instantiate symbol
			PaytableSymbol inst = Instantiate(prefab);
			inst.transform.SetParent(root, false);
			
			if (_root == null) {
				ZENLANIX.Debug.LogError("Root is null ", page);
			}

			inst.transform.localScale = Vector3.one;
			inst.transform.localPosition = Vector3.zero;
			
			inst.LoadSymbol(symbol, true, false, true, false, false, null, false);
			// Counts only placed symbols; None entries are skipped and leave no gap.
			curSymbolInRow++;
		}

		// Fills the last row to its limit. Seven symbols at three per row leave one symbol in the
		// last row, so two empty slots are added. Six symbols fill every row and add none.
		if(symbolInRow > 0) {
			for(int i = curSymbolInRow; i < symbolInRow; ++i) {
				//load symbol for empty position
				PaytableSymbol inst = Instantiate(prefab);
				inst.transform.SetParent(root, false);
				inst.transform.localScale = Vector3.one;
				inst.transform.localPosition = Vector3.zero;
				inst.LoadEmpty();
			}
		}

		// check if we have to display decoration!
		foreach(DecorationsPerSymbolsCount dec in _decor) {
			foreach(var ob in dec._ob) {
				if(ob != null) {
					// Objects whose name starts with "shadow" are forced off when hiding was
					// requested. Otherwise each object shows only when the list size, None entries
					// included, equals the decoration's count.
					if(hideShadow && ob.name.StartsWith("shadow")) {
						ob.SetActive(false);
					} else {
						ob.SetActive(dec._count == symbols.Count);
					}
				}
			}
		}

		// The padding override is applied only when a layout group is assigned.
		if(_layoutRoot != null && paddingOverride != null)
			_layoutRoot.padding = paddingOverride;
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
	public class DecorationsPerSymbolsCount {
		/// <summary>
		/// Number of list entries at which these objects are shown.
		/// </summary>
		public int _count;
		public GameObject[] _ob;
	}
}
