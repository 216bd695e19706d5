/*
 * Bit flags for sync scope; ModelView sets both bits, giving the value 3.
 */
using System;

[Flags]
public enum SyncType
{
	None = 0,
	Model = 1 << 0,
	View = 1 << 1,
	ModelView = Model | View,
}
