/*
 * Accumulates bet, win, XP and tournament-point totals over a run of spins and uploads each run as
 * one spin or feature_win tracking event. AddSpinResult is called once per spin and flushes the
 * run through SendAndReset on a bet change, a tournament change, a forced result or 20 gathered
 * spins; it also sends change_bet and out_of_coin_v2 events. AddWinFrequency keeps spin counters
 * per win level and reports how long each level took to hit. Calls to the Conditional
 * SendAppsflyerEvent stay in only where APPSFLYER is defined, as it is at the top of this file.
 */
#define APPSFLYER

using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class SpinTracking
{
	/// <summary>
	/// Number of win levels: level n covers wins of at least n×5 times the bet, so the top level
	/// takes every win of 40× or more.
	/// </summary>
	const int WIN_FREQ_MULTIPLIERS = 8;

	/// <summary>
	/// Spins since the last win at each level, indexed by level minus one; every spin bumps all
	/// counters and a win clears its level and every lower one.
	/// </summary>
	int[] _winFreqSpins = new int[WIN_FREQ_MULTIPLIERS];

	/// <summary>
	/// Last positive bet and how many spins in a row used it; Reset leaves both alone, so they span
	/// batches and feed the out_of_coin_v2 events.
	/// </summary>
	public float 	_lastBet;
	public int  	_spinsAtLastBet;
	/// <summary>
	/// Zero only until the first spin, and SendAndReset puts it back after Reset, so only a real
	/// bet change takes the change_bet path.
	/// </summary>
	public float	_betPerSpin;
	int 			_betCnt;
	double  		_betAmt;
	int 			_winCnt;
	double  		_winAmt;
	/// <summary>
	/// Reset leaves the points and the tournament key alone, so each batch reports points gathered
	/// since the key last changed.
	/// </summary>
	double 			_tournamentPoints;
	double 			_xpAmt;
	string 			_tourneyKey;
	int 			_tourneyLength;
	string 			_forcedResult;
	/// <summary>
	/// Time.time of the last bet change, used for the change_bet secs value.
	/// </summary>
	float			_timeOfLastBetChange;


	public SpinTracking()
	{
		Reset();
	}

	/// <summary>
	/// Clears only the per-batch totals and the forced-result tag.
	/// </summary>
	public void Reset()
	{
		_betPerSpin = 0;
		_betCnt = 0;
		_betAmt = 0;
		_winCnt = 0;
		_winAmt = 0;
		_xpAmt = 0;
		_forcedResult = null;
	}

	public void AddSpinResult (float betAmount, SpinResultSummary summary)
	{
		if (summary == null)
		{
			return;
		}

		// A free-spin carry-over counts as part of this spin's win.
		double winAmt = summary._totalPayout + summary._freeSpinCarryOver;
		double xpAmt = summary._totalXp;
		bool tourneyChanged = false;
		bool betPerSpinChanged = false;

		// Null to non-null or any change of a non-null key (including to null) counts as a change;
		// null to null does not.
		if (_tourneyKey == null && summary._tournamentKey != null
		|| _tourneyKey != null && !_tourneyKey.Equals(summary._tournamentKey))
		{
			tourneyChanged = true;
		}

		// _betPerSpin is 0 only before the first spin in a machine, which also sends change_bet,
		// with val 0.
		if (_betPerSpin == 0)
		{
			betPerSpinChanged = true;
			_timeOfLastBetChange = Time.time;
		}
		else if (betAmount != _betPerSpin)
		{
			betPerSpinChanged = true;
			// Flushes before this spin is added, so the batch reports only spins at the old bet;
			// when the bet and the tournament change together this one flush covers both.
			SendAndReset(String.Format("changed bet: {0:N0} -> {1:N0}", _betPerSpin, betAmount), TrackingEventType.spin);
		}
		else if (tourneyChanged)
		{
			SendAndReset("new tourney");
		}
		else if (summary._forcedResult.IsNotEmpty())
		{
			// Flushes the run before a forced spin; the later forced-result block then sends this
			// spin as a batch of its own.
			SendAndReset("next spin is forced result");
		}

		if (betPerSpinChanged)
		{
			// bet is the new bet and val the old one, so the first spin in a machine sends val 0;
			// secs is time since the last change, capped at 60, and 0 on the first spin.
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.change_bet)
			{
				bet                         = (ulong)betAmount,
				val                         = _betPerSpin,
				secs						= Mathf.Min(60.0f, Time.time - _timeOfLastBetChange)
			});
			_timeOfLastBetChange = Time.time;
		}

		if (tourneyChanged)
		{
			// Length comes from whatever tournament data is current, 0 when none is loaded.
			_tourneyLength = TournamentDataManager._data == null ? 0 : (int)TournamentDataManager._data.durationMinutes;
			_tourneyKey = summary._tournamentKey;
			_tournamentPoints = 0;			
		}
		_tournamentPoints += summary._tournamentPoints;


		// Zero bets leave the last-bet streak untouched.
		if (betAmount > 0)
		{
			if (betAmount == _lastBet)
			{
				_spinsAtLastBet++;
			}
			else
			{
				// A bet lowered after at least 5 spins at a higher bet is reported as a bet
				// reduction: 6 spins at 1000 then a 500 bet sends val 500, val2 1000, sub3 "6",
				// and the streak restarts at 1.
				if (_spinsAtLastBet >= 5 && _lastBet > betAmount)
				{
					TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.out_of_coin_v2)
					{
						val                         = betAmount,
						val2                        = _lastBet,
						sub3                        = _spinsAtLastBet.ToString(),
						sub4                        = TrackingEventSub2.bet_reduction.ToString()
					});
				}
				_spinsAtLastBet = 1;
			}
			_lastBet = betAmount;
		}

		_betPerSpin = betAmount;
		_betCnt++;

		// Only paid spins add to the coin sink; other spin types still count in _betCnt.
		if (summary._spinType == SlotMachineModel.SpinType.Paid)
		{
			_betAmt += betAmount;
		}

		// win amount
		if (winAmt > 0)
		{
			_winCnt++;
			_winAmt += winAmt;
		}
		else if (summary._containsAnyWin || (summary._specialSpins > 0 && summary._spinType == SlotMachineModel.SpinType.Paid))
		{
			// A spin with no payout still counts as a win if the summary reports any win, or a
			// paid spin awarded special spins.
			_winCnt++;
		}

		// xp amount
		_xpAmt += xpAmt;

		// Checked only on paid spins, so free spins can carry a batch past 20 until the next paid
		// spin.
		if (_betCnt >= 20 && summary._spinType == SlotMachineModel.SpinType.Paid)
		{
			SendAndReset("20 spins");
		}

		AddWinFrequency(betAmount, winAmt);

		if (summary._forcedResult.IsNotEmpty())
		{
			_forcedResult = summary._forcedResult;
			// _forcedResult is set first so the batch carries is_forced; Reset then clears it.
			SendAndReset(_forcedResult);
		}
	}

	public void AddWinFrequency(float betAmount, double winAmt)
	{
		// bump
		for (int i = 0; i < WIN_FREQ_MULTIPLIERS; ++i)
		{
			_winFreqSpins[i]++;
		}

		// send out
		float winPerBet = Mathf.Min(WIN_FREQ_MULTIPLIERS * 5, (float)(winAmt / betAmount));
		// Example: bet 100, win 1250 gives 12.5, level 2, winMult 10 and index 1; the event
		// reports spins since the last 10× win and indices 0 and 1 are cleared. A 4.9× win sends
		// nothing.
		if (winPerBet >= 5.0f)
		{
			int winLevel = Mathf.FloorToInt(winPerBet / 5.0f);
			int winMult = winLevel * 5;
			winLevel--; // to array index
			int spins = _winFreqSpins[winLevel];

			// In the simulator the event is skipped but the counters are still cleared.
			if (!Brain.instance._slotMachineModel.SimulatorRunning())
			{
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.win_freq)
				{
					win_multiple                = (ulong)winMult,
					win                         = (ulong)winAmt,
					bet                         = (ulong)betAmount,
					spins                       = (ulong)spins,
					txt_val						= BetAmountManager.GetBetDescription(_betPerSpin)
				});
			}

			// clear
			for (int i = 0; i <= winLevel; ++i)
			{
				// Lower levels are cleared too, since a 10× win also counts as a 5× win.
				_winFreqSpins[i] = 0;
			}
		}
	}

	public void AddFeatureWin(TrackingEvent tEvent)
	{
		// Flushes the spin batch first so its totals are sent ahead of the feature event.
		SendAndReset("got feature win");

		if (!Brain.instance._slotMachineModel.SimulatorRunning())
		{
			// override this tracking event value
			tEvent.txt_val	= BetAmountManager.GetBetDescription(tEvent.bet);
			// txt_val is described from the incoming bet before bet is replaced with the machine's
			// last bet amount; swapping these lines would change the description.
			tEvent.bet		= (ulong)SlotMachine.instance._model._lastBetAmount;

			FC.Debug.LogFormat("SpinTracking.AddFeatureWin: {0}: bet({1:N0}) winAmt({2:N0}) val1({3:N0}) val2({4:N0})", 
								tEvent.feature, tEvent.bet, tEvent.coin_source, tEvent.val, tEvent.val2);

			TrackingEngine.UploadEvent(tEvent);
			SendAppsflyerEvent(tEvent);
		}
	}

	public void SendAndReset(string why, TrackingEventType featureWinType = TrackingEventType.spin)
	{
		// With no spins there is nothing to send and nothing to reset.
		if (_betCnt == 0)
		{
			return;
		}

		// Returns before Reset, so totals keep accumulating while the gameplay simulator is on; in
		// the slot model's simulator the upload is skipped but totals are still reset.
		if (SlotMachine.instance._gameplaySimulator)
		{
			return;
		}

		if (!Brain.instance._slotMachineModel.SimulatorRunning())
		{
			// special case for Quest: Max Bet Free spins. For this quest, we don't want to count handle and lose methods, so just zero out the betAmount here.
			if (QuestManager.instance.IsFreeMaxBetQuest())
			{
				_betAmt = 0;
			}

			FC.Debug.LogFormat("SpinTracking.SendAndReset: {10}-{0}: betPerSpin({1:N0}) betCnt({2}) betAmt({3:N0}) winCnt({4}) winAmt({5:N0}) xpAmt({6:N0}) tourney({7}) gems({8:N0}) forced({9})",
							why, _betPerSpin, _betCnt, _betAmt, _winCnt, _winAmt, _xpAmt, _tourneyKey, _tournamentPoints, _forcedResult, featureWinType);

			// Any type other than spin is sent as feature_win, with the type name placed in
			// feature.
			TrackingEvent tEvent = new TrackingEvent(TrackingEventCategory.play, featureWinType == TrackingEventType.spin ? TrackingEventType.spin : TrackingEventType.feature_win)
			{
				feature                     = featureWinType.ToString(),
				bet                         = (ulong)_betPerSpin,                  // amount of coins bet per spin
				spins                       = (ulong)_betCnt,                      // number of spins sent
				wins                        = (ulong)_winCnt,                      // number of wins (subset of spins)
				coin_source                 = (ulong)_winAmt,                      // total payout from spins & features
				coin_sink                   = (ulong)_betAmt,                      // total amount bet
				exp_source                  = (ulong)_xpAmt,                       // total xp payout
				tournament_gems_source      = (ulong)_tournamentPoints,            // gems awarded
				tournament                  = TournamentDataManager.GetTournamentTypeForKey(_tourneyKey),
				tournament_length           = _tourneyKey.IsNotEmpty() ? _tourneyLength : 0,
				tournament_key              = _tourneyKey,
				is_forced                   = _forcedResult,
				txt_val						= BetAmountManager.GetBetDescription(_betPerSpin)
			};
			TrackingEngine.UploadEvent(tEvent);

			SendAppsflyerEvent(tEvent);
		}

		// The bet per spin carries into the next batch, so only a real change sends change_bet.
		float betPerSpin = _betPerSpin;
		// Without restoring it, the next AddSpinResult would see 0, take the first-spin path and
		// send a change_bet with val 0.
		Reset();
		_betPerSpin = betPerSpin;
	}

	[System.Diagnostics.Conditional("APPSFLYER")]
	public static void SendAppsflyerEvent (TrackingEvent evt)
	{
		AppsFlyerExtension.AppsFlyerTrackingEvent afEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_play");
		afEvent.Add("machine",		evt.machine);
		afEvent.Add("feature",		evt.feature);
		afEvent.Add("bet_desc",		evt.txt_val);
		afEvent.Add("count_spins",	evt.spins.ToString());
		afEvent.Add("count_wins",	evt.wins.ToString());
		afEvent.Add("total_won",	evt.coin_source.ToString());
		afEvent.Add("total_bet",	evt.coin_sink.ToString());
		afEvent.Send();
	}

	/// <summary>
	/// Does nothing when there is no slot machine or spin tracker.
	/// </summary>
	public static void AddedCoinsToBankEvent(double coins, string what)
	{
		if (SlotMachine.instance != null && SlotMachine.instance._spinTracking != null)
		{
			SlotMachine.instance._spinTracking.AddedCoinsToBank(coins, what);
		}
	}

	void AddedCoinsToBank(double coins, string what)
	{
		ObscuredDouble TotalCoins = DataPersister.instance._data.numCoins;
		// Balance before the coins were added: with a last bet of 5000 and 12000 coins after
		// adding 10000, the prior balance 2000 is below the bet, so an out-of-coins event tagged
		// with what is sent.
		double last_balance = (double)TotalCoins - coins;
		
		if (_lastBet > last_balance)
		{
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.out_of_coin_v2)
			{
				val                         = _lastBet,
				val2                        = last_balance,
				sub3                        = _spinsAtLastBet.ToString(),
				sub4                        = TrackingEventSub2.ooc.ToString(),
				sub6						= what
			});
		}
	}

	/// <summary>
	/// Uses the current balance; sub6 marks that the player left while unable to cover the last
	/// bet.
	/// </summary>
	public void OnPause()
	{
		// if we are out of bet based on our last bet seen, record that we left
		ObscuredDouble TotalCoins = DataPersister.instance._data.numCoins;
		
		if (_lastBet > (double)TotalCoins)
		{
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.out_of_coin_v2)
			{
				val 						= _lastBet,
				sub3						= _spinsAtLastBet.ToString(),
				sub4 						= TrackingEventSub2.ooc.ToString(),
				sub6 						= TrackingEventSub2.quit.ToString()
			});
		}
	}
}
