/// <summary>
/// Promo actions; ThemeUnlock is fixed at 4, so the values 1 to 3 have no name.
/// </summary>
public enum PromoActionType
{
	None = 0,
	ThemeUnlock = 4,
}
