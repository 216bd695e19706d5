/*
 * Bit flags for unlock requirements: Level is 1 and KeyCount is 2, and both together make 3.
 */
using System;
using UnityEngine;


[Flags]
public enum UnlockCondition
{
	Level    = 1 << 0,
	KeyCount = 1 << 1,
}
