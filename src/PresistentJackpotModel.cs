/*
 * Keeps per-theme jackpot Data in a static dictionary keyed by the theme set through
 * SetCurrentTheme. The entries are filled from JSON strings in PersistedData when loading
 * finishes. TrackSpin and TrackTrigger update the current theme's entry, and Flush serializes
 * every cached entry back into PersistedData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class PresistentJackpotModel
{
	[System.Serializable]
	public class Data
	{
		public int _triggerCount = 0;
		public double _jackpotValue = 0;
		public double _prevJackpotValue = 0;

		public int _prevNumSpins = 0;
		public double _prevTotalAmount = 0;

		public int _maxTriggerCount = 30;
		
		public double _totalAmount; 
		public int _numSpins;

		public Data()
		{
		}
	}

	private static PersistedData _pd;
	private static bool _loadedData = false;
	private static Dictionary<string, Data> _cachedData = new Dictionary<string, Data>();

	static PresistentJackpotModel()
	{
		// Runs on first use of the class, so the load callback is registered before any data
		// arrives.
		DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
	}

	static void OnPersistedDataLoaded (PersistedData persistedData)
	{
		_pd = persistedData;

		if(_pd.persistentJackpot == null)
		{
			_pd.persistentJackpot = new Dictionary<string, string>();
		}

		foreach(var entry in _pd.persistentJackpot)
		{
			// Entries that fail to parse are replaced by fresh defaults.
			Data data = HelperMethods.ParseJson<Data>(entry.Value);

			if(data == null)
			{
				data = new Data();
			}

			// Persisted values replace any entry already cached, for example one made by GetJackpotData
			// before loading finished.
			_cachedData[entry.Key] = data;
		}
	}

	private static string _currentTheme;
	public static void SetCurrentTheme(string theme)
	{
		_currentTheme = theme;
	}

	public static Data GetJackpotData()
	{
		// Creates the entry on first request. The theme must be set first, because a null key
		// makes the dictionary throw.
		if(!_cachedData.ContainsKey(_currentTheme))
		{
			Data data = new Data();
			_cachedData.Add(_currentTheme, data);
		}
		return _cachedData[_currentTheme];
	}

	public static void TrackSpin(double betAmount)
	{
		// This only logs and does not stop the method.
		if(_currentTheme == string.Empty)
		{
			FC.Debug.LogError("Current theme not set");
		}

		if(_cachedData.ContainsKey(_currentTheme))
		{
			Data data = _cachedData[_currentTheme];
			data._totalAmount += betAmount;
			data._numSpins++;
			// Ten percent of each bet feeds the jackpot: a bet of 1000 adds 100.
			data._jackpotValue += betAmount * 0.1d;
		}
	}

	public static float TrackTrigger(int increment = 1)
	{
		if(_currentTheme == string.Empty)
		{
			FC.Debug.LogError("Current theme not set");
		}

		if(_cachedData.ContainsKey(_currentTheme))
		{
			Data data = _cachedData[_currentTheme];
			data._triggerCount += increment;
			// Returns the fill fraction: 12 triggers out of 30 gives 0.4. Returns 0 when the theme
			// has no entry.
			return (float)data._triggerCount / (float)data._maxTriggerCount;
		}
		return 0;
	}

	public static void CheckForJackpot(double totalWin, string currentTheme)
	{
		if(!_loadedData)
		{
			return;
		}
	}

	public static void Flush()
	{
		// This needs loading to have finished, since it writes into _pd. It fills only the
		// in-memory dictionary and makes no save call itself.
		foreach(var entry in _cachedData)
		{
			if(_pd.persistentJackpot.ContainsKey(entry.Key))
			{
				_pd.persistentJackpot[entry.Key] = HelperMethods.WriteJson<Data>(entry.Value);
			}
			else
			{
				_pd.persistentJackpot.Add(entry.Key, HelperMethods.WriteJson<Data>(entry.Value));
			}
		}
	}

	private static double GetNextGoal(string theme)
	{
		return 0;
	}
}
