/*
 * Holds static state for a round-based winner bonus. Tuning text defines the levels, each with a
 * coin goal, a reward and a spin allowance, and progress lives in persisted data. Coin wins build
 * up against the current goal and carry over into later levels. Once spins reach the level's
 * allowance the round ends: if any level was gained since the round started a reward is flagged,
 * otherwise coins and spins reset. Flags on WinnerBonusView pass these outcomes on. Nothing
 * registers when the game setting is off.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Text.RegularExpressions;
using System;

public static class WinnerBonusModel
{
	private static PersistedData 					_pd;
	private static Action 							OnWinnerBonusDataLoaded;
	private static bool								_loadedData;

	private static List<WinnerBonusData> 			_allLevelsData;
	public static bool								_bonusOff;

	static WinnerBonusModel ()
	{
		if (GameSettings.instance._useWinnerBonus)
		{
			DataPersister.instance.AddOnDataLoadedCallback (OnPersistedDataLoaded);
			TuningDataManager.instance.AddOnGotTuningDataCallback (OnTuningDataLoaded);
		}
		else
		{
			_bonusOff = true;
		}
	}

	/// <summary>
	/// If data has already loaded, a late subscriber is invoked at once.
	/// </summary>
	public static void AddOnWinnerBonusDataLoadedCallback(Action cb)
	{
		OnWinnerBonusDataLoaded += cb;
		if (_loadedData)
		{
			cb.Invoke ();
		}
	}

	public static void RemoveOnWinnerBonusDataLoadedCallback(Action cb)
	{
		OnWinnerBonusDataLoaded -= cb;
	}

	public static int WinnerBonusLevel
	{
		get {return _pd.winnerBonusLevel;}
	}

	public static int WinnerBonusStartLevel
	{
		get {return _pd.winnerBonusStartLevel;}
	}

	public static int WinnerBonusSpins
	{
		get {return _pd.winnerBonusSpins;}
	}

	public static double WinnerBonusCoins
	{
		get {return _pd.winnerBonusCoinsWon;}
	}

	/// <summary>
	/// Levels are 1-based; past the last entry, the last level's goal is reused.
	/// </summary>
	public static double WinnerBonusCurrentGoal
	{
		get {
			var level = _pd.winnerBonusLevel - 1;
			if (level >= _allLevelsData.Count)
			{
				return _allLevelsData [_allLevelsData.Count - 1].goal;
			}
			else
			{
				return _allLevelsData [level].goal;
			}
		}
	}

	/// <summary>
	/// Max once the level has moved past every entry, meaning all goals are complete.
	/// </summary>
	public static bool IsMaxLevel
	{
		get
		{
			var level = _pd.winnerBonusLevel - 1;
			return level >= _allLevelsData.Count;
		}
	}

	public static int WinnerBonusSpinsThisRound
	{
		get 
		{ 
			var level = _pd.winnerBonusLevel - 1;
			if (level >= _allLevelsData.Count)
			{
				return _allLevelsData [_allLevelsData.Count - 1].spins;
			}

			return _allLevelsData [level].spins;
		}
	}
		
	public static void UpdateWinnerBonus(double coinAmount)
	{
		if (_bonusOff)
		{
			return;
		}
		
		// Wins stop counting at max level, but the spin allowance is still checked on every
		// update.
		if (coinAmount > 0 && !IsMaxLevel)
		{
			_pd.winnerBonusCoinsWon += coinAmount;
			WinnerBonusView._gotWin = true;
			CheckForLevelUp ();
		}
		CheckForEndOfBonus ();
	}

	public static void IncreaseWinnerBonusSpins()
	{
		if (_bonusOff)
		{
			return;
		}
		
		_pd.winnerBonusSpins++;
	}

	private static void OnPersistedDataLoaded(PersistedData data)
	{
		_pd = data;

		// Level 0 marks fresh data, which starts at level 1 with nothing collected; if tuning
		// arrived first, progress is checked against it here.
		if (_pd.winnerBonusLevel == 0)
		{
			_pd.winnerBonusLevel = 1;
			_pd.winnerBonusStartLevel = 1;
			_pd.winnerBonusSpins = 0;
			_pd.winnerBonusCoinsWon = 0;
		}

		if (_loadedData && _allLevelsData.Count > 0)
		{
			CheckForLevelUp ();
			CheckForEndOfBonus ();
		}
	}

	private static void OnTuningDataLoaded(TuningData data)
	{
		ParseTuningData (data._winnerBonusData);

		// Reads _pd, so persisted data must arrive first. The bonus is turned off when tuning has
		// no levels, or the top level is done with no spins under way; subscribers are notified
		// before _loadedData is set.
		if (_allLevelsData.Count == 0 || (IsMaxLevel && _pd.winnerBonusSpins == 0))
		{
			_bonusOff = true;
			return;
		}

		CheckForLevelUp ();
		CheckForEndOfBonus ();
		if(OnWinnerBonusDataLoaded != null)
		{
			OnWinnerBonusDataLoaded.Invoke();
		}
		_loadedData = true;
	}

	/// <summary>
	/// Goes through the goals in order, subtracting each one the coins exceed and raising the
	/// level. Example: goals 100 and 200 with 350 coins at level 1: 350 &gt; 100 leaves 250 at
	/// level 2, then 250 &gt; 200 leaves 50 at level 3. Coins exactly equal to a goal do not level
	/// up.
	/// </summary>
	private static void CheckForLevelUp()
	{
		if (_pd.winnerBonusCoinsWon > WinnerBonusCurrentGoal)
		{
			
			for (int i = _pd.winnerBonusLevel - 1; i < _allLevelsData.Count; i++)
			{
				if (_pd.winnerBonusCoinsWon > _allLevelsData[i].goal)
				{
					_pd.winnerBonusCoinsWon -= _allLevelsData [i].goal;
					_pd.winnerBonusLevel++;
				}
			}
			WinnerBonusView._gotLevelUp = true;
		}
	}

	public static bool PotentiallyShowRewardScreen()
	{
		//means nothing was loaded
		if (_allLevelsData == null || _allLevelsData.Count == 0)
		{
			return false;
		}

		if (WinnerBonusView._gotReward)
		{
			UiManager.instance.ShowWinnerBonusRewardScreen ();
			return true;
		}
		
		return false;
	}

	private static void CheckForEndOfBonus()
	{
		// The round ends when spins reach the allowance of the current level.
		if (_pd.winnerBonusSpins >= WinnerBonusSpinsThisRound)
		{
			//Gets reward if you have played through at least one whole level
			if (_pd.winnerBonusLevel > _pd.winnerBonusStartLevel)
			{
				WinnerBonusView._gotReward = true;
			}
			//Gets no reward, but starts the cycle again
			else
			{
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.winner_bonus) 
				{
					success = true,
					spins = (ulong)(int)_pd.winnerBonusSpins,
					val = CalculateTotalCoinsWon(),
					sub3 = WinnerBonusLevel.ToString(),
				});

				Reset ();
				WinnerBonusView._reset = true;
			}
		}
	}

	/// <summary>
	/// Pays the reward, then starts the next round from the level reached; at max level the bar is
	/// hidden and the bonus is turned off.
	/// </summary>
	public static void GiveRewardAndReset(double reward)
	{
		var credits = Brain.instance._credits;
		credits.AddCredits (reward, false, CreditBalanceModel.Giver.SlotMachineWin);

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.winner_bonus) 
		{
			success = true,
			spins = (ulong)(int)_pd.winnerBonusSpins,
			coin_source = (ulong)reward,
			val = CalculateTotalCoinsWon(),
			sub3 = WinnerBonusLevel.ToString(),
		});
		
		_pd.winnerBonusStartLevel = WinnerBonusLevel;
		
		Reset ();
		WinnerBonusView._gotReward = false;

		if (IsMaxLevel)
		{
			//Lets the player keep playing their winner bonus these spins in case they get a level up, even though the progress bar has been hidden
			WinnerBonusView.instance.HideWinnerBonus ();
			_bonusOff = true;
		}
		else
		{
			WinnerBonusView._reset = true;
			WinnerBonusView.instance.SetUpProgressBarPrefab ();
		}

	}

	private static void Reset()
	{
		_pd.winnerBonusCoinsWon = 0;
		_pd.winnerBonusSpins = 0;
	}

	private static void ParseTuningData(string data)
	{
		_allLevelsData = new List<WinnerBonusData> ();
		if (data == null)
		{
			FC.Debug.LogError ("Data is null");
			return;
		}

		// Each match gives the goal, the reward and the spin count as whole numbers, with optional
		// commas between them.
		foreach (Match dataline in Regex.Matches (data, @"(\d+)\,?(\d+)\,?(\d+)\,?"))
		{
			WinnerBonusData levelData;

			levelData = new WinnerBonusData ();

			int idx = 1;
			levelData.goal = Double.Parse (dataline.Groups [idx++].Value);
			levelData.reward = Double.Parse (dataline.Groups [idx++].Value);
			levelData.spins = Int32.Parse (dataline.Groups [idx++].Value);

			_allLevelsData.Add (levelData);
		}
	}

	/// <summary>
	/// Sums the rewards of the levels completed this round. Example: start level 1 and current
	/// level 3 add entries 0 and 1.
	/// </summary>
	public static double CalculateReward()
	{
		var start = WinnerBonusStartLevel;
		var end = WinnerBonusLevel;
		var _reward = 0.0;

		for (var i = start; i < end; i++)
		{
			_reward += _allLevelsData [i - 1].reward;
		}

		return _reward;
	}

	/// <summary>
	/// Coins in the current level plus the goals already used up this round.
	/// </summary>
	public static double CalculateTotalCoinsWon()
	{
		var start = WinnerBonusStartLevel;
		var end = WinnerBonusLevel;
		var coins = WinnerBonusCoins;

		for (var i = start; i < end; i++)
		{
			coins += _allLevelsData [i - 1].goal;
		}

		return coins;
	}

	public static void SetWinnerBonusSpinsToOne()
	{
		// Leaves exactly one spin in the round's allowance.
		_pd.winnerBonusSpins = WinnerBonusSpinsThisRound - 1;
		WinnerBonusView.instance.SetUpProgressBarPrefab ();
	}

	public static void LevelUpWinnerBonus()
	{
		_pd.winnerBonusLevel++;
		WinnerBonusView.instance.SetUpProgressBarPrefab ();
	}
}
