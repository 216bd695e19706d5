using UnityEngine;

public enum SlotMachineThemeTypeLegacy
{
	Alladin,
	LittleMermaid,
	SherlockHolmes,
	PeterPan,
	AliceInWonderland,
	KingArthur,
	GoldenDragons,
	Buffalo,
	Zeus,
	Dracula,
	Oz,
	LifeOfPi,
	/// <summary>
	/// END_ENUM (12) counts the themes. Members after it use explicit negatives, so they never
	/// change that count.
	/// </summary>
	END_ENUM,
	Promos2 = -10,
	Promos = -9,
	Tournaments = -8,
	Blackjack = -7,
	BonusWheel = -6,
	TestSmall =  -5,		// Use this in case we are in the middle of a theme addition.
	TestBig =    -4,		// Use as a live test for potential additional themes (no commandeering of live themes).
	Global = -3,
	TreasureChest = -2,
	None = -1,
}
