/*
 * Counts a chosen symbol on the final board at the end of each spin. Each symbol found adds one
 * point and a share of the last bet to a bonus amount. When the points reach _pointsForTrigger on
 * a spin with no special spins, the spin gets one minigame play and the points go back to zero.
 * Points and bonus amount are stored under the configured keys in the persisted key-value
 * collection, so they outlast the session. Init and Unload subscribe and unsubscribe the spin-end
 * handler and the debug hooks, so they must be called in pairs.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public sealed class CustomBonusFromSymbols : CustomMechanics
{
	public SymbolValue _collectibleSymbol;
	public int _pointsForTrigger;
	public List<SymbolPosition> _symbolsPositions = new List<SymbolPosition>();
	public string _pointsKey;
	public string _bonusAmountKey;
	/// <summary>
	/// Number of collectible symbols found on the latest spin, set in OnEndOfSpin.
	/// </summary>
	private int _lastPoints;

	/// <summary>
	/// Read from and written to the persisted collection on every access, and a missing key reads
	/// as 0.
	/// </summary>
	public int _currentPoints
	{
		get { return DataPersister.instance._data.genericKeyValueCollection.GetIntOrDefault(_pointsKey, 0); }
		private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_pointsKey, value); }
	}
	public ObscuredDouble _bonusAmount
	{
		get { return (ObscuredDouble)DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(_bonusAmountKey, 0.0); }
		private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_bonusAmountKey, (double)value); }
	}

	protected override void Init()
	{
		_model.OnEndOfSpin += OnEndOfSpin;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
		OptionsScreenDebugButtons._debugButtonsSecondPageOverride += AddDebugButtonsSecondPage;
	}
	public override void Unload()
	{
		_model.OnEndOfSpin -= OnEndOfSpin;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
		OptionsScreenDebugButtons._debugButtonsSecondPageOverride -= AddDebugButtonsSecondPage;
	}

	private void OnEndOfSpin()
	{
		// Replaces the previous spin's list; the view reads it after the reels stop to spawn one
		// flying symbol per entry.
		_symbolsPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_collectibleSymbol, _model._symbolCollectionManagerModel._finalBoard);
		_lastPoints = _symbolsPositions.Count;
		_currentPoints += _lastPoints;

		var summary = _model._currentSpinResultSummary;
		// Each symbol is worth the bet divided by the trigger count, so a full set of symbols adds
		// one bet in total. For example, 3 symbols with a bet of 100 and a _pointsForTrigger of 20
		// add 3*100/20 = 15.
		double reward = _symbolsPositions.Count * (double)_model._lastBetAmount / _pointsForTrigger;
		_bonusAmount += reward;

		// Points above the threshold are dropped by the reset, not carried over. During special
		// spins, points keep adding up without triggering.
		if (_currentPoints >= _pointsForTrigger && summary._specialSpins == 0)
		{
			summary._minigamePlays = 1;
			_currentPoints = 0;
		}
	}

	/// <summary>
	/// Triggering the minigame does not clear the bonus amount; only this call sets it to zero.
	/// </summary>
	public void ResetBonusAmount()
	{
		_bonusAmount = 0.0;
	}

	#region Debug

	/// <summary>
	/// Integer points divided as float, so 5 of 20 gives 0.25; the value can pass 1 if points go
	/// beyond the threshold during special spins.
	/// </summary>
	public float _progressPercent
	{
		get { return _currentPoints / (float)_pointsForTrigger; }
	}

	private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		buttons.Add(debug.AddButton("Force Bonus", delegate
		{
			h.ForceCustom(delegate
			{
				// Setting the points to the threshold makes the next end-of-spin check trigger, as
				// long as no special spins are running.
				_currentPoints = _pointsForTrigger;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
	}
	private void AddDebugButtonsSecondPage(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		buttons.Add(debug.AddButton("Force Bonus: Grand", delegate
		{
			h.ForceCustom(delegate
			{
				_currentPoints = _pointsForTrigger;
				// Also fixes the minigame prize to the tier this button names.
				ClueBonusGameModel._forcedPrize = ClueBonusGameModel.Prize.FirstPrize;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Force Bonus: Mega", delegate
		{
			h.ForceCustom(delegate
			{
				_currentPoints = _pointsForTrigger;
				ClueBonusGameModel._forcedPrize = ClueBonusGameModel.Prize.SecondPrize;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Force Bonus: Major", delegate
		{
			h.ForceCustom(delegate
			{
				_currentPoints = _pointsForTrigger;
				ClueBonusGameModel._forcedPrize = ClueBonusGameModel.Prize.ThirdPrize;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Force Bonus: Minor", delegate
		{
			h.ForceCustom(delegate
			{
				_currentPoints = _pointsForTrigger;
				ClueBonusGameModel._forcedPrize = ClueBonusGameModel.Prize.FourthPrize;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Force Bonus: Mini", delegate
		{
			h.ForceCustom(delegate
			{
				_currentPoints = _pointsForTrigger;
				ClueBonusGameModel._forcedPrize = ClueBonusGameModel.Prize.FifthPrize;

				return true;
			}, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
	}

	#endregion
}
