/*
 * Tile flags that use only bits 24 to 26, so FlipX is 16777216 and None is 0.
 */
using System;

[Flags]
public enum tk2dTileFlags
{
	None = 0,
	FlipX = 1 << 24,
	FlipY = 1 << 25,
	Rot90 = 1 << 26,
}
