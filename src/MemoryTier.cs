/*
 * Four memory tiers; Auto comes first, so it is the default value 0.
 */
using UnityEngine;

public enum MemoryTier
{
	Auto,
	Minimum,
	Medium,
	Maximum
}
