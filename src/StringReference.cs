/*
 * Yields an inline multiline string or a shared StringVariable's string, chosen by _useConstant,
 * and converts implicitly to string.
 */
using UnityEngine;
using System;

[Serializable]
public class StringReference
{
	public bool _useConstant;
	[Multiline]
	public string _constantValue;
	public StringVariable _variable;

	public string Value
	{
		get { return _useConstant ? _constantValue : _variable._value; }
	}

	public static implicit operator string(StringReference reference)
	{
		return reference.Value;
	}
}
