/*
 * An integer value paired with a weight, marked serializable so Unity can store it.
 */
using System;

[Serializable]
public class IntWeightPair
{
	public int _integerValue;
	public int _weight;
}
