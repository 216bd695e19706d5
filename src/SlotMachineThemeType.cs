/*
 * Special theme slots counting up from Promos at -9 to SpewManager at -2, then None at -1 and
 * END_ENUM at 0.
 */
using UnityEngine;

public enum SlotMachineThemeType
{
	Promos = -9,
	Tournamjents,
	Blackack,
	BonusWheel,
	TestSmall,
	TestBig,
	Global,
	SpewManager,
	None = -1,
	END_ENUM = 0,
}
