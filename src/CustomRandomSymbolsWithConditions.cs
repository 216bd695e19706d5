/*
 * Extends the random-symbol mechanic so it triggers only when every symbol in the active trigger
 * list fully covers at least one reel, using a separate list during free spins. Indices of fully
 * covered reels are collected in _fullReels, which InitResults and FindTriggeringSymbols start
 * fresh. Placement draws a count from _randomSymbolCount and drops _randomSymbol on random visible
 * cells that pass SymbolCanBeReplaced, recording each swap in _changedSymbols.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomRandomSymbolsWithConditions : CustomRandomSymbols {
	[Serializable]
	public class TriggeringSymbols {
		public List<SymbolValue> _symbols;

		public TriggeringSymbols () {
			_symbols = new List<SymbolValue>();
		}
	}

	public List<int> _fullReels { get; private set; }

	[SerializeField] private TriggeringSymbols _triggerSymbols;
	[SerializeField] private TriggeringSymbols _triggerSymbolsFS;
	[SerializeField] private IntRange _randomSymbolCount = new IntRange(4, 7);

	protected override void Init () {
		base.Init();
	}

	public override void Unload () {
		base.Unload();
	}

	protected override bool CheckIfTriggered (SymbolSpriteData[][] board) {
		// Free spins, or a spin that has just won free spins, use the FS list.
		TriggeringSymbols triggerSymbols = (_model._isFreeSpinningOrWonFreeSpins) ? _triggerSymbolsFS : _triggerSymbols;

		bool triggered = true;
		// If the chosen list is empty the loop never runs and the method returns true.
		foreach (SymbolValue s in triggerSymbols._symbols) {
			bool found = false;
			// Every reel covered by the symbol is added, not just the first, so a symbol covering
			// reels 1 and 3 adds both.
			for (int i = 0; i < _model._reelsConfig._NumReels; ++i) {
				if (SymbolCollectionManagerModel.BoardReelIsCoveredWithSymbol(board, i, s)) {
					found = true;
					_fullReels.Add(i);
				}	
			}

			// One symbol that covers no reel fails the whole check, so the remaining symbols are
			// not examined.
			if (!found) {
				triggered = false;
				break;
			}
		}

		return triggered;
	}

	protected override void FindTriggeringSymbols (SymbolSpriteData[][] board) {
		_fullReels = new List<int>();

		TriggeringSymbols triggerSymbols = (_model._isFreeSpinningOrWonFreeSpins) ? _triggerSymbolsFS : _triggerSymbols;
		// Unlike CheckIfTriggered, only the first covering reel per symbol is kept; a symbol
		// covering reels 1 and 3 adds just 1.
		foreach (SymbolValue s in triggerSymbols._symbols) {
			for (int i = 0; i < _model._reelsConfig._NumReels; ++i) {
				if (SymbolCollectionManagerModel.BoardReelIsCoveredWithSymbol(board, i, s)) {
					_fullReels.Add(i);
					break;
				}
			}
		}
	}

	protected override void InitResults () {
		base.InitResults();

		_fullReels = new List<int>();
	}

	protected override void PlaceRandomSymbols (SymbolSpriteData[][] board) {
		int randomSymbolCount = _randomSymbolCount.GetRandomValue(true);
		for (int i = 0; i < randomSymbolCount; ++i) {
			bool foundGoodPosition = false;
			int count = 0;
			// Retries random cells until one is replaceable; after 100 misses this symbol is
			// skipped and the outer loop moves on.
			while (!foundGoodPosition) {
				int r = NextRandomInRange(0, _model._reelsConfig._NumReels);
				int p = NextRandomInRange(0, _model._reelsConfig._Reels[r]._NumSymbolsVisible);

				SymbolSpriteData current = board[r][p];
				SymbolValue currentV = current._symbolValue;

				if (SymbolCanBeReplaced(currentV, r, p)) {
					_changedSymbols[r][p] = new ChangedSymbol(currentV, _randomSymbol);
					current._symbolValue = _randomSymbol;
					current._useCustomAnimationForSprite = false;
					foundGoodPosition = true;
					continue;
				}

				++count;
				if (count >= 100) {
					// The error is not logged while the simulator runs.
					if (!SlotMachine.instance._simulatorRunning) {
						FC.Debug.LogError("Couldn't find good position to place random symbol.");
					}
					break;
				}
			}
		}
	}

	private bool SymbolCanBeReplaced (SymbolValue sv, int reel, int pos) {
		// Rejects cells already holding the random symbol, scatters, wilds, Low1 and Low2, and
		// cells already changed this spin.
		return sv != _randomSymbol && sv != SymbolValue.Hi_Scatter && sv != SymbolValue.Hi_Wild && sv != SymbolValue.Low1 && sv != SymbolValue.Low2 && _changedSymbols[reel][pos] == null;
	}
}
