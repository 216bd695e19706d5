/*
 * A serializable pairing of a symbol value with an integer weight.
 */
using System;

[Serializable]
public class SymbolValueWeightPair
{
    public SymbolValue _symbolValue;
    public int _weight;
}
