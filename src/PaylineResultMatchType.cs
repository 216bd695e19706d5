/*
 * Payline match kinds, where None is 0, Scatter is 1 and InARow is 2.
 */
using UnityEngine;

public enum PaylineResultMatchType 
{
	None,
	Scatter,	
	InARow
}
