/// <summary>
/// Only None through Xp are single bits. From 33 up the values are sequential and share bits, so
/// Jackpot (33) equals BigWin | Xp. Compare those values by equality, not by bit tests.
/// </summary>
[System.FlagsAttribute]
public enum ForcedWinType
{
	None							= 0,    // No forced win...
	BigWin							= 1,	// Forces a big win (5x bet size) on the reels.
	Scatter							= 2,
    Bonus							= 4,
	Win								= 8,	// Forces the spin to be a win
	BonusCounter					= 16,	// Forces Lightning Freespins to start
	Xp								= 32,	// Used for Lightning XP. Gives x5 match for all or most symbols (if this hasn't already been hit).
	Jackpot							= 33,	// Force a win to be above jackpot amount.
	ExpandingWildOnTheLastReel		= 34,	// Force an expanding wild on the last reel.
	BonusSymbolOnMidReel			= 35,	// Forces a bonus symbol to appear on the mid reel.
	BigWinOver10					= 36,	// BigWin >= 10x bet.
	BigWinOver25					= 37,	// BigWin >= 25x bet.
	BigWinOver50					= 38,	// BigWin >= 50x bet.
	WinWithSymbol					= 39,	// Win with a symbol configured in gamedata.
	WinWithWildsCount				= 40,	// Win with number of wilds paying configured in gamedata.
	WinOverX						= 41,	// Win > X amount of credits, where X configured in gamedata.
	ScattersCount					= 42,	// Scatters > configured in gamedata.
	AllSymbolsOnReelAre				= 43,	// All symbols on a said reel are the same, specified in gamedata per game.
	NoWin							= 44,	// No win 
	ScatterWinWithSymbol			= 45,	// ScatterWin + matchcount of symbol on reels number specified in gamedata.
	BonusPlays						= 46,	// Bonus plays 
	SpecialSpin						= 47,	// For accelerating big win animations.
	MegaWin							= 48,	// Mega win. 
	EpicWin							= 49,	// Epic win.
	MechanicsTrigger				= 50,	// Some game mechanics need this value to produce specific feature.
}
