/// <summary>
/// Kinds of bonus wheel prize; END_ENUM, six, equals their count.
/// </summary>
public enum BonusWheelPrizeType
{
	CoinValue = 0,
	FreeSpins,
	Respin,
	Jackpot,
	Teamup,
	ExtraWheelSpins,
	END_ENUM,
}
