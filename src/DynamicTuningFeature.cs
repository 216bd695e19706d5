/*
 * Tracks one player-segment rule that forces a feature after a random number of paid spins.
 * TryTurnOn arms a rule for the day-based segments and TryTurnOnPurchaseTuning arms it after a
 * purchase; in both cases TurnOn draws a spin countdown from the next configured range. GotSpin
 * decrements that countdown on each paid spin and reports when it reaches zero. Activate then sets
 * the server forced-feature flag, and GotFeature moves on to the next range or switches the rule
 * off once the ranges run out.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using JsonFx.Json;
using ZENLANIX;
using ZENLANIX.DataManagement;

public class DynamicTuningFeature
{
	public enum UserType
	{
		AllPlayers,
		Churn,
		AfterPurchase
	} 

	//
	//  members
	//

	public UserType _userType;

	/// <summary>
	/// The parsed settings are marked JsonIgnore, so a persisted copy keeps only the user type, on
	/// state, range index and countdown.
	/// </summary>
	[JsonIgnore]
	public int _day1;
	[JsonIgnore]
	public int _day2;
	[JsonIgnore]
	public double _coinBankMax;
	[JsonIgnore]
	public List<int[]> _spinRanges;

	public int _nextSpinRangeIdx;
	public int _spinsUntilFeature;
	public bool _on;

	
	//
	//  constructors
	//
	
	public DynamicTuningFeature() {}
	
	public DynamicTuningFeature(string name
		, string day1
		, string day2
		, string coinBankMax
		, int spinGroupsCnt
		, CaptureCollection startSpins
		, CaptureCollection endSpins
	)
	{
		_userType = (UserType)Enum.Parse(_userType.GetType(), name, true);
		_day1 = int.Parse(day1);
		_day2 = int.Parse(day2);
		_coinBankMax = double.Parse(coinBankMax);
		_spinRanges = new List<int[]>();
		for (int i = 0; i < spinGroupsCnt; i++)
		{
			_spinRanges.Add(new int[2]{int.Parse(startSpins[i].Value), int.Parse(endSpins[i].Value)});
		}
	}

	//
	//  turn on/off methods
	//

	public bool GotSpin() 
	{
		if (_on)
		{
			_spinsUntilFeature--;
			Debug.Log("DTF.GotSpin: " + this);
			return (_spinsUntilFeature <= 0);
		}
		return false;
	}

	public void Activate() 
	{
		ServerSpinsManager._forceFeature = true;
	}

	public bool TryTurnOn()
	{
		if (_userType != UserType.AllPlayers && _userType != UserType.Churn)
		{
			return false;
		}

		// Whole days between the persisted lpd date and the date part of dtfLtb, which
		// OnSessionStart sets whenever a rule is newly enabled.
		int daysSinceBonus = (DataPersister.instance._data.lpd - DataPersister.instance._data.dtfLtb.Date).Days;

		if (_userType == UserType.AllPlayers)
		{
			Debug.Log("DynamicTuningFeature." + _userType + ": daysSinceBonus=" + daysSinceBonus);

			if (daysSinceBonus < _day1)
			{
				return false;
			}
		}
		else if (_userType == UserType.Churn)
		{
			if (daysSinceBonus < 1) 
			{
				return false;
			}

			int lastPlayedDays = DataPersister.instance._data.lpds;

			// Counts the set bits among the lowest _day2 bits of lpds. For example, lpds 0b1011
			// with _day2 of 3 gives 2, and the rule is skipped if that count exceeds _day1.
			int cnt = 0;
			for (int i = 0; i < _day2; i++)
			{
				if ((lastPlayedDays & (1 << i)) != 0)
				{
					cnt++;
				}
			}

			Debug.Log("DynamicTuningFeature." + _userType + ": played " + cnt + " of last " + _day2 + " days.");

			if (cnt > _day1)
			{
				return false;
			}
		}

		_on = TurnOn(true);

		return _on;
	}

	public bool TryTurnOnPurchaseTuning() 
	{
		if (_userType != UserType.AfterPurchase)
		{
			return false;
		}

		_on = TurnOn(true);

		return _on;
	}
	
	public bool TurnOn(bool firstTime)
	{
		if (firstTime)
		{
			_nextSpinRangeIdx = 0;
		}

		if (_spinRanges.Count <= _nextSpinRangeIdx)
		{
			return false;
		}
		
		// The coin-bank cap is checked only on the first arming, and a cap of 0 turns the check
		// off.
		if (firstTime && _coinBankMax > 0 && _coinBankMax < (double)DataPersister.instance._data.numCoins)
		{
			return false;
		}
		
		// The int overload of UnityEngine.Random.Range excludes the upper bound, so a range of
		// 5-10 yields a countdown from 5 to 9.
		_spinsUntilFeature = UnityEngine.Random.Range(_spinRanges[_nextSpinRangeIdx][0], _spinRanges[_nextSpinRangeIdx][1]);
		
		_nextSpinRangeIdx++;
		
		return true;
	}

	public bool GotFeature()
	{
		if (!_on)
		{
			return _on;
		}

		bool origOn = _on;
		_on = TurnOn(false);

		if (_on != origOn)
		{
			Debug.Log("DynamicTuningFeature.GotFeature: state change! " + this);
		}

		return _on;
	}

	//
	//  misc methods
	//

	public override string ToString()
	{
		return "userType=" + _userType 
			+ " on=" + _on
			+ " spinsUntilFeature=" + _spinsUntilFeature
			+ " day1=" + _day1
			+ " day2=" + _day2
			+ " maxBank=" + _coinBankMax.ToString("N0")
			+ " nextSpinRangeIdx=" + _nextSpinRangeIdx
			+ " spinRanges=" + string.Join(", ", _spinRanges.Select((range) => {return range[0] + "-" + range[1];}).ToArray());
	}
}
