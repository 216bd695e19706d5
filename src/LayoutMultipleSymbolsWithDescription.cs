/*
 * Lays out a page for a list of symbols. Each one gets its own copy of the PaytableSymbol prefab
 * under whichever layout group is set. An optional extra copy shows the group payout entry, and
 * the panels are resized for that group layout. Spacing, top padding, body text and subcaption
 * come from the MultiSymbolPaytablePageConfig, and the body text uses the first symbol in the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows multiple tall symbols on the left, and a description on the right.
/// </summary>
public class LayoutMultipleSymbolsWithDescription : PaytablePage
{
	public VerticalLayoutGroup _symbolsRoot;
	public HorizontalLayoutGroup _hSymbolsRoot;
	public TextBoxProxy _caption;
	public TextBoxProxy _text;
	public RectTransform _textPanel;
	public RectTransform _symbolPanel;
	public float _groupLayoutTextWidth;
	public float _groupLayoutTextPosX;
	public float _groupLayoutSymbolPanelWidth;
	
	public override void SetData(PaytablePage page, params object[] data)
	{
		// Arguments in order: symbol list, prefab, page config, payout entry.
		if(data == null || data.Length != 4)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
		
		List<Symbol> symbol = data[0] as List<Symbol>;
		PaytableSymbol pySymbolPrefab = data[1] as PaytableSymbol;
		MultiSymbolPaytablePageConfig hint = data[2] as MultiSymbolPaytablePageConfig;
		PayoutTable.Entry payEntry = data[3] as PayoutTable.Entry;
		
		// Only the list and the prefab are checked, but the config is read on every path below, so
		// callers must pass a non-null config.
		if(symbol == null || symbol.Count == 0 || pySymbolPrefab == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}
		
		for(int i = 0, max = symbol.Count; i < max; i++)
		{
			PaytableSymbol pySymbol = Instantiate(pySymbolPrefab);

			if (_symbolsRoot != null) {
				pySymbol.transform.SetParent(_symbolsRoot.transform, false);
			}

			// When both groups are set, this second SetParent wins, so the copies end up under the
			// horizontal group.
			if (_hSymbolsRoot != null) {
				pySymbol.transform.SetParent(_hSymbolsRoot.transform, false);
			}
			
			if (_symbolsRoot == null && _hSymbolsRoot == null)
			{
				ZENLANIX.Debug.LogError("Root is null ", page);
			}
		
			pySymbol.transform.localScale = Vector3.one;
			pySymbol.transform.localPosition = Vector3.zero;

			// Only the last symbol gets the custom payouts, when any are configured. For example,
			// with three symbols and custom payouts set, index 2 takes this branch, while indices
			// 0 and 1 fall through to the group-payout check.
			if(hint._paytableInfoForMultiSymbolPage._customPayouts.Length > 0 && i == max -1)
			{
				pySymbol.LoadSymbol(symbol[i], false, false, true, true, true, hint._paytableInfoForMultiSymbolPage._customPayouts);
			}
			else if(hint._showGroupPayouts)
			{
				pySymbol.LoadSymbol(symbol[i], false, false, true, true, false);
			}
			else
			{
				pySymbol.LoadSymbol(symbol[i], false, false, false, true, false);
			}
		}
		
		// The group copy is parented only to the vertical group. The symbol panel width, text x
		// position and text width switch to the _groupLayout values, while heights and text y are
		// kept.
		if(hint._showGroupPayouts)
		{
			PaytableSymbol pySymbol2 = Instantiate(pySymbolPrefab);
			if(_symbolsRoot != null) {
				pySymbol2.transform.SetParent(_symbolsRoot.transform, false);
			}
		
			if(_symbolsRoot == null)
			{
				ZENLANIX.Debug.LogError("Root is null ", page);
			}
		
			pySymbol2.transform.localScale = Vector3.one;
			pySymbol2.transform.localPosition = Vector3.zero;
			
			pySymbol2.LoadGroup(payEntry, false, false, true, false, false);
			
			_symbolPanel.sizeDelta = new Vector2(_groupLayoutSymbolPanelWidth, _symbolPanel.sizeDelta.y);
			_textPanel.anchoredPosition = new Vector2(_groupLayoutTextPosX, _textPanel.anchoredPosition.y);
			_textPanel.sizeDelta = new Vector2(_groupLayoutTextWidth, _textPanel.sizeDelta.y);
		}
			
		if(_symbolsRoot != null)
		{
			// Both groups get the same spacing and top padding from the config.
			_symbolsRoot.spacing = hint._customSymbolSpacingOnMultiSymbolPage;
			_symbolsRoot.padding.top = hint._customTopPaddingOnMultiSymbolPage;
		}
		
		if(_hSymbolsRoot != null)
		{
			_hSymbolsRoot.spacing = hint._customSymbolSpacingOnMultiSymbolPage;
			_hSymbolsRoot.padding.top = hint._customTopPaddingOnMultiSymbolPage;
		}

		if(_text != null)
		{
			_text.text = GenerateBodyText(symbol[0], hint._paytableInfoForMultiSymbolPage);
		}
		
		if(_caption != null)
		{
			string captionText = GenerateSubcaptionText(hint._paytableInfoForMultiSymbolPage);
			// An empty subcaption hides the caption object rather than showing an empty box.
			if(captionText != string.Empty)
			{
				_caption.gameObject.SetActive(true);
				_caption.text = captionText;
			}
			else
			{
				_caption.gameObject.SetActive(false);
			}
		}
	}
}
