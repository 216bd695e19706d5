/*
 * Tracking objectives grouped in bands: each band's first member is pinned (0, 100, 200, and so
 * on) and the members after it count up by one.
 */
using UnityEngine;

// IF YOU ADD OR CHANGE THIS LIST, ADD TO END OF LIST!
public enum TrackingObjective
{
	Spin1 = 0,
	Spin10,
	Spin20,
	Spin50,
	Spin100,
	Spin200,
	Spin300,

	/// <summary>
	/// Level3 is 103 while Level6 is 101, so the order of the names does not match the order of the
	/// values.
	/// </summary>
	Level2 = 100,
	Level6,
	Level9,
	Level3,
	Level5,
	Level7,
	Level10,
	Level15,
	Level20,
	Level8,

	Bet1 = 200,
	Bet2,
	Bet3,
	Bet4,
	Bet5,

	BonusGame1 = 300,
	BonusGame3,
	BonusGame5,
	BonusGame10,

	SlotMachine1 = 400,
	SlotMachine2,
	SlotMachine3,
	SlotMachine4,

	SawOutOfMoneyMessage = 500,
	SawScreenCoins,
	BoughtCoins,
	BoughtPromo,

	BetLevel1 = 600,
	BetLevel2,
	BetLevel3,
	BetLevel4,
	BetLevel5,

	Dau7 = 650,
	Dau14,
	Dau30,

	FacebookConnected = 700,
	Survey,
	GotIncentivizedPushReward,

	Win1 = 900,

}
