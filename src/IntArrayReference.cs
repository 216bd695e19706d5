/*
 * Yields an inline int array or a shared IntArrayVariable's array, chosen by _useConstant, and
 * converts implicitly to int[].
 */
using UnityEngine;
using System;

[Serializable]
public class IntArrayReference
{
    public bool _useConstant;
    public int[] _constantValue;
    public IntArrayVariable _variable;

    public int[] Value
    {
        get { return _useConstant ? _constantValue : _variable._value; }
    }

    public static implicit operator int[](IntArrayReference reference)
    {
        return reference.Value;
    }
}
