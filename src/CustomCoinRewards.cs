/*
 * Awards a coin multiplier win during free spins when configured symbols land on their reels. It
 * also stops the overlay mechanic from covering those coins. After each spin it rebuilds a
 * multiplier bag and scans the board for matches. On a trigger it draws a multiplier and adds that
 * times the last bet to the payout. The view reads _triggered, _symbolPositions and _winAmount
 * afterwards.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using NPack;

public sealed class CustomCoinRewards : CustomMechanics
{
	[Serializable]
	public class SymbolEntry
	{
		public SymbolValue _symbol;
		public int _reelId;
	}

	[Serializable]
	public class Weight
	{
		public int _quantity;
		public int _multiplier;
	}

	private URandom.ShuffleBagCollection<int> _weightsBag;

	public List<SymbolEntry> _symbols;
	public List<Weight> _weights;
	public double _winAmount { get; private set; }

	[Serializable]
	public class SymbolPosition
	{
		public int _row = -1;
		public int _col = -1;
	}
	public List<SymbolPosition> _symbolPositions { get; private set; }

	protected override void Init()
	{
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		var overlay = _model.GetCustomMechanics<CustomOverlaySymbols>();

		if (overlay != null)
		{
			overlay.ShouldPlaceOverlaySymbols += ShouldPlaceOverlaySymbols;
		}
	}

	private void InitWeightsBag()
	{
		// A new bag is built every spin, so draws never carry over between spins. Each multiplier
		// is added with its _quantity.
		MersenneTwister rnd = _model._brain._secureRnd._rand;

		_weightsBag = new URandom.ShuffleBagCollection<int>(rnd);

		foreach (var weight in _weights)
		{
			_weightsBag.Add(weight._multiplier, weight._quantity);
		}
	}

	public override void Unload()
	{
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;

		var overlay = _model.GetCustomMechanics<CustomOverlaySymbols>();

		if (overlay != null)
		{
			overlay.ShouldPlaceOverlaySymbols -= ShouldPlaceOverlaySymbols;
		}
	}

	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		InitWeightsBag();
		_triggered = false;

		_symbolPositions = new List<SymbolPosition>();

		bool found = false;
		var testedSymbols = new List<SymbolPosition>();

		// Outside free spins, and on spins that did not win them, found stays false and nothing
		// triggers.
		if (_model._isFreeSpinningOrWonFreeSpins)
		{
			found = true;
			for (int x = 0; x < _model._reelsConfig._NumReels; x++)
			{
				bool foundForReel = false;
				bool symbolsPresentForReel = false;
				for (int j = 0; j < _symbols.Count; j++)
				{
					SymbolEntry testedSymbolEntry = _symbols[j];

					// Each reel checks only its own entries. A reel with no entries cannot block
					// the trigger, so an empty _symbols list triggers on every free spin with no
					// positions.
					if (testedSymbolEntry._reelId != x)
					{
						continue;
					}

					symbolsPresentForReel = true;

					for (int y = 0; y < _model._reelsConfig._Reels[x]._NumSymbolsVisible; y++)
					{
						SymbolSpriteData symbol = board[x][y];
						if (symbol._symbolValue == testedSymbolEntry._symbol)
						{
							testedSymbols.Add(new SymbolPosition() { _col = x, _row = y });
							foundForReel = true;
						}
					}
				}
				// Every reel that has entries needs at least one hit. For example, entries on
				// reels 0 and 2 need hits on both, and all hits on those reels are collected.
				if (!foundForReel && symbolsPresentForReel)
				{
					found = false;
				}
			}
		}

		if (found)
		{
			_triggered = true;

			foreach (var pos in testedSymbols)
			{
				_symbolPositions.Add(pos);
			}
		}
		if (_triggered)
		{
			int multiplier = _weightsBag.Next();

			// For example, a drawn multiplier of 5 on a last bet of 200 adds 1000 to the payout.
			_winAmount = multiplier * _model._lastBetAmount;
			summary._totalPayout += _winAmount;

			if (!SlotMachine.instance._simulatorRunning)
			{
				FC.Debug.LogFormat("CustomCoinRewards: you won x{0:N0} {1:N0}", multiplier, _winAmount);
			}
		}
	}

	private bool ShouldPlaceOverlaySymbols(int x, int y)
	{
		if (_triggered)
		{
			for (int i = 0; i < _symbolPositions.Count; i++)
			{
				SymbolPosition pos = _symbolPositions[i];

				// Refuses overlays on recorded coin positions. x is the column and y is the row.
				if (pos._col == x && pos._row == y)
				{
					if (!SlotMachine.instance._simulatorRunning)
					{
						FC.Debug.LogWarningFormat("not placing {0} {1}", x, y);
					}
					return false;
				}
			}
		}
		return true;
	}


}
