using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bonus points and bonus credits from symbols. Each _bonusPointsSymbol on the final board is one
/// point for the bonus meter (SMB_BONUS_POINTS); each bonus credit symbol adds the bet times its
/// reel's _pointsPerSymbol to the credits the bonus game starts with. The symbols of a spin are
/// handed to the views as SMB_BONUS_POINTS_S, keyed by board position, and the credits it added as
/// SMB_BONUS_CREDITS. While the machine is idle, the other players of the party now and then give
/// idle points (_onGiveIdleSocialPoints); the bonus trigger says how many it can take and whether
/// the bonus is ready.
/// </summary>
public sealed class CustomBonusPoints : CustomMechanics
{
	public const string POINTS_KEY = "SMB_BONUS_POINTS";
	public const string SYMBOLS_KEY = "SMB_BONUS_POINTS_S";
	public const string CREDITS_KEY = "SMB_BONUS_CREDITS";

	public event Action<int, int> _onGiveIdleSocialPoints;
	public event Func<int> _MaxPointsToGive;
	public event Func<bool> _checkIfBonusIsReady;

	public SymbolValue _bonusPointsSymbol;
	public List<SymbolValue> _bonusCreditSymbols = new List<SymbolValue>();
	public double[] _pointsPerSymbol = { 1, 1, 1, 1, 1 };
	public int _idlePlayers = 4;
	public float _idlePointsMinTime = 30f;
	public float _idlePointsMaxTime = 90f;

	public double _credits { get; private set; }
	public int _lastPoints { get; private set; }

	private float _nextIdlePointsTime;

	protected override void Init()
	{
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		ScheduleIdlePoints();
	}

	public override void Unload()
	{
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
	}

	public void GiveDebugCredits(int credits)
	{
		_credits += credits;
	}

	public void ResetBonusCredits()
	{
		_credits = 0;
	}

	void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		_lastPoints = 0;
		_triggered = false;
		double credits = 0;
		Dictionary<int, CustomBonusProgressSymbol> symbols = new Dictionary<int, CustomBonusProgressSymbol>();
		for (int reel = 0; reel < board.Length; reel++)
		{
			for (int pos = 0; pos < board[reel].Length; pos++)
			{
				SymbolValue value = board[reel][pos]._symbolValue;
				CustomBonusProgressSymbol symbol = new CustomBonusProgressSymbol() { _position = new SymbolPosition(reel, pos) };
				if (value == _bonusPointsSymbol)
				{
					symbol._type = CustomBonusProgressSymbolType.BonusPoints;
					_lastPoints++;
				}
				else if (_bonusCreditSymbols.Contains(value))
				{
					symbol._type = CustomBonusProgressSymbolType.BonusCredits;
					credits += (double)_model._lastBetAmount * _pointsPerSymbol[Mathf.Min(reel, _pointsPerSymbol.Length - 1)];
				}
				else
				{
					continue;
				}
				symbols.Add(SymbolPosition.GetUniqueIntBoardPosition(reel, pos), symbol);
			}
		}

		_credits += credits;
		if (symbols.Count > 0)
		{
			_triggered = true;
			summary.SetMechanicData(POINTS_KEY, _lastPoints);
			summary.SetMechanicData(SYMBOLS_KEY, symbols);
			summary.SetMechanicData(CREDITS_KEY, credits);
		}
	}

	void ScheduleIdlePoints()
	{
		_nextIdlePointsTime = Time.time + UnityEngine.Random.Range(_idlePointsMinTime, _idlePointsMaxTime);
	}

	/// <summary>
	/// Idle points come only between spins, up to what the meter can take, and not while a bonus
	/// is waiting.
	/// </summary>
	void Update()
	{
		if (_brain == null || Time.time < _nextIdlePointsTime)
		{
			return;
		}
		ScheduleIdlePoints();
		if (SlotMachine.instance == null || SlotMachine.instance._state != SlotMachine.State.Idle || _onGiveIdleSocialPoints == null)
		{
			return;
		}
		if (_checkIfBonusIsReady != null && _checkIfBonusIsReady())
		{
			return;
		}
		int max = _MaxPointsToGive != null ? _MaxPointsToGive() : 1;
		if (max <= 0)
		{
			return;
		}
		_onGiveIdleSocialPoints(UnityEngine.Random.Range(1, _idlePlayers + 1), UnityEngine.Random.Range(1, max + 1));
	}
}
