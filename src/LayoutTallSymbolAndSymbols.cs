using UnityEngine;

/// <summary>
/// Mixes a tall symbol and a couple of special symbols.
/// </summary>
public class LayoutTallSymbolAndSymbols : PaytablePage
{
	/// <summary>
	/// Expects exactly two arguments; beyond that check nothing is built yet.
	/// </summary>
	public Transform _root;
	
	public override void SetData(PaytablePage page, params object[] data)
	{
		if(data == null || data.Length != 2)
		{
			ZENLANIX.Debug.LogError("Wrong arguments.");
			return;
		}
	}
}
