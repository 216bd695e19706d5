/*
 * Builds a fully custom paytable page from data set in the editor. Init first creates one text box
 * per TextEntry, then one PaytableSymbol for each SymbolPosition whose symbol the theme has, and
 * finally shows or hides the layout caption. Text prefabs come from the LayoutGenericPage. The
 * symbol prefab and slot machine come from the paytable reached through page, so page must be
 * bound to a paytable before Init.
 */
using UnityEngine;
using System.Collections.Generic;

public class PaytableGenericPage : MonoBehaviour
{
	[SerializeField] private string _captionText;
	[SerializeField] private List<SymbolPosition> _symbols = new List<SymbolPosition>();
	[SerializeField] private List<TextEntry> _texts = new List<TextEntry>();
	
	[System.Serializable]
	public class SymbolPosition
	{
		public Transform _root;
		public SymbolValue _symbol;
		public bool _showPayouts = true;
		public bool _showPayoutsUnder;
		public Transform _payoutsRoot;
		public PaytableSymbolPayouts _customPayouts;
	}
	
	[System.Serializable]
	public class TextEntry
	{
		public Transform _root;
		/// <summary>
		/// Only LeftAligned picks a different prefab; MidAligned and Payout both use the layout's
		/// default text prefab.
		/// </summary>
		public TextPrefab _alignment = TextPrefab.MidAligned;
		[Multiline] public string _text;
		public float _lineSpacing = -5;
	}
	
	public void Init(PaytablePage page, LayoutGenericPage layout, Paytable.CustomPageInfo info)
	{
		CreateTexts(layout);
		CreateSymbols(page, layout);
		
		if (string.IsNullOrEmpty(_captionText))
		{
			layout.HideCaption();
		}
		else
		{
			layout.ShowCaption(_captionText);
		}
	}
	
	private void CreateTexts(LayoutGenericPage layout)
	{
		foreach (TextEntry textEntry in _texts)
		{
			TextBoxProxy textPref = layout._textPrefab;
			if (textEntry._alignment == TextPrefab.LeftAligned)
			{
				textPref = layout._textPrefabLeft;
			}
			
			TextBoxProxy text = Instantiate(textPref);
			text.gameObject.SetActive(true);
			
			Transform t = text.transform;
			
			// A text entry without its own root is stretched over this page object.
			Transform p = (textEntry._root == null) ? this.transform : textEntry._root;
			UITools.ParentToStretched(t, p);
			
			text.text = textEntry._text;
			text.LineSpacing = textEntry._lineSpacing;
		}
	}
	
	private void CreateSymbols(PaytablePage page, LayoutGenericPage layout)
	{
		SlotMachine slotMachine = page._paytable._slotMachine;
		// Symbols come from the theme config of the paytable's slot machine.
		List<Symbol> symbols = new List<Symbol>(slotMachine._themeConfig.GetSymbols(true));
		
		foreach (SymbolPosition symbolPos in _symbols)
		{
			SymbolPosition sym = symbolPos;
			Symbol symbol = symbols.Find(s => s._value == sym._symbol);
			// A position whose value has no match in the theme is skipped without a log.
			if (symbol == null)
			{
				continue;
			}
			
			PaytableSymbol prefab = page._paytable._symbolPrefab;
			PaytableSymbol pySymbol = Instantiate(prefab);
			pySymbol.transform.SetParent(symbolPos._root, false);
			pySymbol.transform.localScale = Vector3.one;
			pySymbol.transform.localPosition = Vector3.zero;
			// The second flag is true here, unlike in the layout pages, and the payout options
			// come from the position.
			pySymbol.LoadSymbol(symbol, true, false, symbolPos._showPayouts, false, symbolPos._showPayoutsUnder);
			
			if (symbolPos._payoutsRoot != null)
			{
				// With _payoutsRoot set, the payout panel is moved out of the symbol copy and
				// stretched over that root instead.
				UITools.ParentToStretched(pySymbol._panelPayouts, symbolPos._payoutsRoot);
			}
			
			if (symbolPos._customPayouts != null)
			{
				// The format string is read from the prefab asset, not from the new copy.
				string textFormat = page._paytable._symbolPrefab._payoutTextFormat;
				symbolPos._customPayouts.Set(symbol, layout._textPrefabPayouts, textFormat);
			}
		}
	}

	public enum TextPrefab
	{
		LeftAligned,
		MidAligned,
		Payout
	}
}
