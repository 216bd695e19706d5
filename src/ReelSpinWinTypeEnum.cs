/*
 * Win conditions for a reel spin; values follow declaration order, so TwoOfAKind is 8, not 2.
 */
using UnityEngine;

public enum ReelSpinWinTypeEnum 
{
	DontCare,
	Win,
	DontWin,
	FourOfAKind,
	FiveOfAKind,
	ThreeOfAKind,
	WinWithSymbol,
	WonBonusGame,
	TwoOfAKind,
	WonFeature,
	BigWin
}
