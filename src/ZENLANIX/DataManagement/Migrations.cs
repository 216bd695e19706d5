/*
 * Static upgrades for PersistedData, each changing one field in place.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ZENLANIX;

namespace ZENLANIX.DataManagement
{
	public static class Migrations
	{
		public static void UpdateLastPlayedAndUnlockedThemes(PersistedData data)
		{
			HashSet<string> newUnlockedThemes = new HashSet<string>();

			foreach (string t in data.unlockedMachines)
			{
				int val = -1;
				// Numeric entries from 0 to 11 become legacy theme enum names, other numbers are
				// dropped, and non-numeric names are kept as they are.
				if (int.TryParse(t, out val))
				{
					if (val >= 0 && val < 12)
					{
						string newThemeName = ((SlotMachineThemeTypeLegacy)val).ToString();
						newUnlockedThemes.Add(newThemeName);
					}
				}
				else
				{
					newUnlockedThemes.Add(t);
				}
			}

			data.unlockedMachines = newUnlockedThemes;
		}

		public static void UpdateLastDayPlayed(PersistedData data)
		{
			if (HelperMethods.IsSet(data.lastDayPlayed))
			{
				// Moves a set date back by one day.
				data.lastDayPlayed = data.lastDayPlayed.AddDays(-1.0);
			}
		}

		public static void ResetPiggyBankToMaxInt(PersistedData data)
		{
			if (data.piggyBankTotal > int.MaxValue)
			{
				// Totals above int.MaxValue become 2,147,483,648, which is one past it.
				data.piggyBankTotal = ((double)int.MaxValue) + 1L;
			}
		}
	}
}
