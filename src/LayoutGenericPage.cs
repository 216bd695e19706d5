using UnityEngine;

/// <summary>
/// A paytable page laid out by the theme: its PaytableGenericPage prefab (Paytable.CustomPageInfo
/// _pageInfo) is placed under _root and fills itself with texts and symbols from the prefabs here.
/// </summary>
public class LayoutGenericPage : PaytablePage
{
	public Transform _root;
	public TextBoxProxy _caption;
	public TextBoxProxy _textPrefab;
	public TextBoxProxy _textPrefabLeft;
	public TextBoxProxy _textPrefabPayouts;

	/// <summary>
	/// Expects a single Paytable.CustomPageInfo.
	/// </summary>
	public override void SetData(PaytablePage page, params object[] data)
	{
		Paytable.CustomPageInfo info = data != null && data.Length == 1 ? data[0] as Paytable.CustomPageInfo : null;
		if (info == null || info._pageInfo == null)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}

		PaytableGenericPage genericPage = Instantiate(info._pageInfo);
		genericPage.transform.SetParent(_root != null ? _root : transform, false);
		genericPage.Init(page, this, info);
	}

	public void ShowCaption(string caption)
	{
		if (_caption != null)
		{
			_caption.text = caption;
			_caption.gameObject.SetActive(true);
		}
	}

	public void HideCaption()
	{
		if (_caption != null)
		{
			_caption.gameObject.SetActive(false);
		}
	}
}
