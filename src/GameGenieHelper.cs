using UnityEngine;
using System;

/// <summary>
/// Keeps static theme-ID strings and a set of disabled feature bit flags. The two text methods
/// return their input unchanged.
/// </summary>
public static class GameGenieHelper
{
	[Flags]
	public enum Feature
	{
		Promos = 1 << 0,
		Quests = 1 << 1,
		DailyChallenges = 1 << 2,
		FreeSpins = 1 << 3,

		BonusGames = 1 << 4,
		BigWins = 1 << 5,
	}

	public static string _originalThemeId = null;
	public static string _replaceThemeId = null;
	public static Feature _disabledFeatures;

	/// <summary>
	/// Returns true if any queried bit is disabled. For example, disabled Quests|BigWins (34) and
	/// query Quests|Promos (3) give 34 &amp; 3 = 2, so the result is true.
	/// </summary>
	public static bool IsFeatureDisabled(Feature features)
	{
		return (_disabledFeatures & features) != 0;
	}

	public static string ReplaceTournamentTheme(string text)
	{
		return text;
	}

	public static string RestoreTournamentTheme(string text)
	{
		return text;
	}
}
