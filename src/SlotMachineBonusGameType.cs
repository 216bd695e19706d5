/*
 * Bonus game kinds; END_ENUM, at value 7, equals the count of kinds before it.
 */
using UnityEngine;

public enum SlotMachineBonusGameType
{
	OldBonus,
	Pachinko,
	WhackAMole,
	PeterPan,
	ProgressivePick,
	GenericMinigame,
	Wheel,
	END_ENUM,
}
