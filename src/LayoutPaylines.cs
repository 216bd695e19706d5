using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paytable page showing a run of paylines, each numbered and marked on the reels' layout; expects
/// data as {List&lt;int[]&gt; paylines, index of the first, reels configuration, PaytablePayline
/// prefab}. The list is reused by the caller, so the lines are built at once.
/// </summary>
public class LayoutPaylines : PaytablePage
{
	public Transform _root;
	public TextBoxProxy _caption;
	public Color _lineColor = Color.white;

	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 4)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}

		List<int[]> paylines = data[0] as List<int[]>;
		PaytablePayline prefab = data[3] as PaytablePayline;
		if(paylines == null || !(data[1] is int) || !(data[2] is ReelsConfig.ReelsConfiguration) || prefab == null)
		{
			ZENLANIX.Debug.LogError("Wrong argument type.");
			return;
		}

		// Numbered from 1: the page starting at index 30 shows 31 onwards.
		int first = (int)data[1];
		ReelsConfig.ReelsConfiguration reelsConfig = (ReelsConfig.ReelsConfiguration)data[2];
		for(int i = 0; i < paylines.Count; i++)
		{
			PaytablePayline payline = Instantiate(prefab);
			payline.transform.SetParent(_root, false);
			payline.transform.localScale = Vector3.one;
			payline.Set(first + i + 1, reelsConfig, paylines[i], _lineColor);
		}
	}

	public override void SetCaption(string caption, string details = "")
	{
		if(_caption != null)
		{
			_caption.text = details;
		}
	}
}
