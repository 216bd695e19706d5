/*
 * Fills a template string with a number or a price string by replacing %NUM%, %NUM_COMMA%,
 * %NUM_WHOLE% and %NUM_DECIMAL% placeholders. The template is cached in _originalText on first
 * use, so later substitutions start from it rather than from the previous output. The text setter
 * writes to a TextBoxProxy on the same object when one exists, otherwise to the TextMeshProUGUI.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(TextMeshProUGUI))]
public class CustomFont : MonoBehaviour 
{
	private static Dictionary<char, string> SPECIAL_SYMBOL_MAP = new Dictionary<char, string>
	{
		{'%', "symbols/percent"},
		{'$', "symbols/dollar"},
		{':', "symbols/colon"},
		{'.', "symbols/period"},
		{',', "symbols/comma"},
		{' ', "symbols/space"},
		{'!', "symbols/exclamation"},
		{'?', "symbols/question"},
	};

	
	public GameObject _root;

	TextMeshProUGUI _tmPro;
	TextBoxProxy _proxy;

	[HideInInspector]
	[SerializeField]
	string _text;
	public string text
	{
		get { return _text ?? string.Empty; }
		set
		{
			_text = value;
			// Setting text before Awake runs Init here, which also makes this new value the cached
			// template.
			if (_tmPro == null) { Init(); }

			string displayText = _text;
			if (_proxy != null)
			{
				_proxy.text = displayText;
			}
			else
			{
				_tmPro.text = displayText;
			}
		}
	}

	string _originalText = null;
	
	void Awake()
	{
		Init();
	}
	
	public void SetActiveRoot(bool active)
	{
		if (_root != null)
		{
			_root.SetActive(active);
		}
		else
		{
			gameObject.SetActive(active);
		}
	}

	public void SetTextSpecial(double value)
	{
		text = ReplaceValues(value);
	}

	public void SetPriceText(string value)
	{
		text = ReplacePriceText(value);
	}

	public string ReplacePriceText(string price)
	{
		if (_originalText == null)
		{
			_originalText = text;
		}

		// The dollar sign is stripped from the template, so any currency symbol has to come from
		// the price string itself.
		string output = _originalText.Replace("$", string.Empty);
		output = output.Replace("%NUM_COMMA%", price);
		output = output.Replace("%NUM%", price);

		bool hadDecimal = false;
		// A decimal part is only recognised when there is exactly one separator and it sits third
		// from the end: "12.99" splits into whole "12" and decimals "99", while "1,299" has its
		// separator elsewhere and is kept whole.
		if (price.Length > 3)
		{
			var charArray = price.ToCharArray();
			int decimalsFound = 0;
			for (int i = 0; i < charArray.Length; i++)
			{
				if (charArray[i] == ',' || charArray[i] == '.')
				{
					decimalsFound++;
				}
			}

			char potentialDecimal = charArray[charArray.Length - 3];

			if (decimalsFound == 1)
			{
				if (potentialDecimal == '.' || potentialDecimal == ',')
				{
					var split = price.Replace(",", ".").Split('.');
					var whole = split[0];
					var decimals = split[1];
					output = output.Replace("%NUM_DECIMAL%", decimals);
					output = output.Replace("%NUM_WHOLE%", whole);
					hadDecimal = true;
				}
			}
		}

		// With no decimal part, whole/decimal pairs collapse into the full price and the
		// superscript close tag is dropped.
		if (!hadDecimal)
		{
			output = output.Replace("%NUM_WHOLE%.%NUM_DECIMAL%", price);
			output = output.Replace("%NUM_WHOLE%<sup>%NUM_DECIMAL%", price);
			output = output.Replace("</sup>", string.Empty);
			output = output.Replace("%NUM_DECIMAL%", string.Empty);
			output = output.Replace("%NUM_WHOLE%", price);
		}

		return output;
	}

	string ReplaceValues(double value)
	{
		if (_originalText == null)
		{
			_originalText = text;
		}
		
		// For 12.345, the whole part is 12 and the decimal part is 34.5, which the "00" format
		// rounds to "35".
		double decimalValue = value % 1;
		long wholeValue = (long)(value - decimalValue);
		decimalValue *= 100;
		
		string output = _originalText.Replace("%NUM_COMMA%", value.ToString("N0"));
		output = output.Replace("%NUM%", value.ToString());
		output = output.Replace("%NUM_DECIMAL%", decimalValue.ToString("00"));
		output = output.Replace("%NUM_WHOLE%", wholeValue.ToString());
		return output;
	}

	void Init()
	{
		// The template is reset to the current serialized text.
		_originalText = _text;

		if (_tmPro == null)
		{
			_tmPro = GetComponent<TextMeshProUGUI>();
		}

		if (_proxy == null)
		{
			_proxy = GetComponent<TextBoxProxy>();
		}
	}
}
