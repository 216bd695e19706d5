/// <summary>
/// Theme ids the game starts from.
/// </summary>
public static class ThemeManager
{
	/// <summary>
	/// The first theme of a new player (PersistedData.SetupNewData starts its quests there).
	/// </summary>
	public const string defaultTheme = "Sonic";
}
