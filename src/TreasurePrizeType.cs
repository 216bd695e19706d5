using UnityEngine;

/// <summary>
/// Treasure Prize Types
/// (Must use values >= 1000) 
/// </summary>
public enum TreasurePrizeType
{
	/// <summary>
	/// Error and None lie outside the band of 1000 and above. Real prize types start at 1001.
	/// </summary>
	Error = -1,
	None = 0,

	// Variable Prizes
	CoinVariableAmount = 1001,
	ExperienceVariableAmount = 1002,
	TournamentPointsVariableAmount = 1003,

	// Fixed Prizes
	VIPPoints = 1050,
	MaxBet = 1051,
	Key = 1052,
	FreeSpins = 1053,
	Multiplier = 1054,
	Gems = 1055,
	Pinata = 1056,
	RewardStar = 1057,
	Cards = 1058,
	DoubleXp = 1059
}
