/*
 * Parses the tuning data's mystery gift table into level/coin rows. On each level increase it
 * takes the row for the exact level reached as the current gift and the first row above it as the
 * next gift, then raises _onMysteryGiftChanged with the next gift. The static constructor wires
 * both callbacks, except in vacation mode. A default row with level 0 means no gift remains.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

public static class MysteryGiftModel
{
	public struct MysteryGiftLevel
	{
		public ObscuredInt 		lvl;
		public ObscuredLong		coins;

		public override string ToString()
		{
			return String.Format("level={0} coins={1:N0}", lvl, coins);
		}
	}

	public static List<MysteryGiftLevel>	_data;

	public static event Action<MysteryGiftLevel>		_onMysteryGiftChanged;
	public static MysteryGiftLevel					_currentGift	{ get; private set; }
	public static MysteryGiftLevel					_nextGift		{ get; private set; }


	static MysteryGiftModel()
	{
		// Don't listen to events in vacation.
		if(GameSettings.instance._isSlotsVacation)
			return;

		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
		Brain.instance._xp._onLevelIncreased += OnLevelIncreased;
	}

	private static void GotTuningData(TuningData tuningData)
	{
		_data = new List<MysteryGiftLevel>();

		if(tuningData._mysteryGift == null)
		{
			FC.Debug.LogError("Tuning data for mystery gift not found.");
			return;
		}

		// Each match is two word tokens separated by commas or whitespace, so "10, 5000" gives
		// level 10 and 5,000 coins; Parse throws on a token that isn't a number.
		MatchCollection matches = Regex.Matches(tuningData._mysteryGift, @"([\w]+)(?:[, \s]+)([\w]+)(?:[\n\r]*)", RegexOptions.None);
		foreach(Match match in matches)
		{
			int lvl 		= Int32.Parse(match.Groups[1].Value);
			long coins 		= Int64.Parse(match.Groups[2].Value);

			_data.Add(new MysteryGiftLevel()
			{
				lvl = lvl,
				coins = coins
			});
		}

		// Init off the current level.
		if(ExpManager._init)
		{
			OnLevelIncreased((int)DataPersister.instance._data.xpLevel);
		}
	}

	private static void OnLevelIncreased(int lvl)
	{
		bool nextGiftSet = false;
		if(_data != null)
		{
			for(int i = 0, j = _data.Count; i < j; i++)
			{
				int rowLvl = _data[i].lvl;
				
				// Rows are read in list order, so the next gift is the nearest one only if rows
				// are sorted by level: levels 5, 10 and 20 at level 10 give current 10 and next
				// 20. _currentGift keeps its old value when no row matches exactly.
				if(rowLvl == lvl)
				{
					_currentGift = _data[i];
				}
				else if(rowLvl > lvl)
				{
					// Found the next gift.
					_nextGift = _data[i];
					nextGiftSet = true;
					if(_onMysteryGiftChanged != null)
					{
						FC.Debug.LogFormat("MysteryGift: next gift. {0}", _nextGift);
						_onMysteryGiftChanged(_nextGift);
					}
					break;
				}
			}
		}

		// There is no more mystery gifts.
		if(!nextGiftSet)
		{
			_nextGift = new MysteryGiftLevel();
			if(_onMysteryGiftChanged != null)
			{
				_onMysteryGiftChanged(_nextGift);	
			}
		}
	}
}
