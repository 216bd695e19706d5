/*
 * Holds a scene-wide list of skin choices per symbol value, reached through the static instance
 * set in Awake. Awake seeds it from _defaultAnimations, SetSkin adds or overwrites entries at
 * runtime, and GetSkin is what symbol components query.
 */
using System.Collections.Generic;
using UnityEngine;

public class SymbolAnimationSkinOverrides : MonoBehaviour
{
	public static SymbolAnimationSkinOverrides instance;

	public List<SkinSettings> _defaultAnimations = new List<SkinSettings>();

	private List<SkinSettings> _animations = new List<SkinSettings>();

	[System.Serializable]
	public class SkinSettings
	{
		public SymbolValue _symbol;

		public string _name;
		public string _tag;

		public string _symbolName;
	}

	private void Awake()
	{
		instance = this;

		SetDefault();
	}

	public void SetDefault()
	{
		foreach (var item in _defaultAnimations)
		{
			SetSkin(item._symbol, item._name, item._tag, item._symbolName);
		}
	}

	public SkinSettings GetSkin(SymbolValue sv, string tag = "")
	{
		// An empty or null tag matches any entry for the symbol; otherwise the tag must match too,
		// and the first hit is returned.
		if (string.IsNullOrEmpty(tag))
		{
			return _animations.Find((SkinSettings a) => a._symbol == sv);
		}
		else
		{
			return _animations.Find((SkinSettings a) => a._symbol == sv && a._tag == tag);
		}
	}

	public SkinSettings SetSkin(SymbolValue sv, string skin, string tag = "", string symbolName = "")
	{
		// The lookup ignores the tag, so each symbol value keeps one entry and a later call
		// overwrites the earlier skin and tag.
		var sett = _animations.Find((SkinSettings an) => an._symbol == sv);

		if (sett == null)
		{
			sett = new SkinSettings()
			{
				_symbol = sv,
				_name = skin,
				_tag = tag,
				_symbolName = symbolName
			};

			_animations.Add(sett);
		}
		else
		{
			sett._name = skin;
			sett._tag = tag;
			sett._symbolName = symbolName;
		}

		return sett;
	}

	public void PrintAnimations()
	{
		foreach (var a in _animations)
		{
			FC.Debug.Log("" + a._symbol + " : " + a._name + " tag='" + a._tag + "'");
		}
	}
}
