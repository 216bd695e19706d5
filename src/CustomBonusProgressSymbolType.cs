/// <summary>
/// Bonus progress symbol kinds: BonusPoints is zero, BonusCredits implicitly one.
/// </summary>
public enum CustomBonusProgressSymbolType
{
	BonusPoints	= 0,
	BonusCredits
}
