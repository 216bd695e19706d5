/*
 * Tracks a per-theme jackpot that builds up across spins. Init loads the theme's saved data and
 * subscribes to OnSpinReels. Each spin then records the bet, notes where tracked symbols landed,
 * and sets _triggered once the trigger count reaches its limit. UseNextJackpot rolls the stored
 * totals into the next jackpot value and restarts the counts, and Unload removes the handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Diagnostics;

public sealed class PresistentJackpotMechanics : CustomMechanics {
	public PresistentJackpotModel.Data          _data { get; private set; }
	/// <summary>
	/// Rebuilt each spin with the row and column of every tracked symbol on the final board.
	/// </summary>
	public List<PresistentJackpotMechanics.SymbolPosition>  _symbolPositions { get; private set; }
	public float											_percent { get; private set; }
	public List<SymbolValue> _trackedSymbols = new List<SymbolValue>();

	public bool _trackSymbolsDuringFreeSpins = true;
	
	public class SymbolPosition {
        public SymbolValue _symbolValue;
		public int _row = -1;
		public int _col = -1;
	}

	protected override void Init () {
		this._triggered = false;
		this._symbolPositions = new List<SymbolPosition>();
		this._model.OnSpinReels += this.OnSpinReels;
		PresistentJackpotModel.SetCurrentTheme(this._model._themeConfig._id);
		this._data = PresistentJackpotModel.GetJackpotData();
		if (this._data == null) {
			FC.Debug.LogError("No persistent jackpot data for theme " + this._model._themeConfig._id);
		} else {
			// A zero jackpot is seeded at eight times the bet at index 0, so a bet of 50 gives
			// 400, and the previous value is set to match.
			if (this._data._jackpotValue == 0d) {
				this._data._jackpotValue = 8d*this._model.GetBetAmountForIndex(0);
				this._data._prevJackpotValue = this._data._jackpotValue;
			}
		}
		this._percent = PresistentJackpotModel.TrackTrigger(0);
	}
	
	public override void Unload () {
		this._model.OnSpinReels -= this.OnSpinReels;
	}

    public void UseNextJackpot()
    {
		this._data._prevJackpotValue = this._data._jackpotValue;
        // The new jackpot is eight times the average bet per spin: 1000 over 50 spins averages 20,
        // giving 160. The old values go into the prev fields before the counters are cleared.
        this._data._jackpotValue = this._data._totalAmount / this._data._numSpins * 8d;
		this._data._prevNumSpins = this._data._numSpins;
		this._data._prevTotalAmount = this._data._totalAmount;
        this._data._triggerCount = 0;
        this._data._maxTriggerCount = 30 ;
        this._data._numSpins = 0;
        this._data._totalAmount = 0;
        this._percent = 0;
        PresistentJackpotModel.Flush ();
    }
	
	private void OnSpinReels () {
		// Each spin starts untriggered with no positions, so both describe only this spin.
		this._triggered = false;
		this._symbolPositions.Clear();
		// don't track during free spins?
		if (this._model._isFreeSpinningOrWonFreeSpins && !this._trackSymbolsDuringFreeSpins) {
			return;
		}
		SymbolSpriteData[][] board = this._model._symbolCollectionManagerModel._finalBoard;
		// The bet is recorded only after the free-spin check, so skipped spins add nothing to the
		// totals.
		PresistentJackpotModel.TrackSpin((double)_model._lastBetAmount);
		bool anySymbolOnBoard = false;
		// loop over the board and track where the symbol triggers are.
		for (int row = 0; row < board.Length; ++row) {
			for (int col = 0; col < board[row].Length; ++col) {
                SymbolValue symbolValue = board[row][col]._symbolValue;
				if (this._trackedSymbols.Contains(symbolValue)) {
					anySymbolOnBoard = true;
					this._symbolPositions.Add(new SymbolPosition() {_col = col, _row = row, _symbolValue = symbolValue});
				}
			}
		}
		// The trigger is tracked once per spin, however many tracked symbols landed.
		if (anySymbolOnBoard) {
			this._percent = PresistentJackpotModel.TrackTrigger(1);
		}
		if (this._data._triggerCount >= this._data._maxTriggerCount) {
			this._triggered = true;
		}
		// Saving is skipped while the simulator runs.
		if (!this._model.SimulatorRunning()) {
			PresistentJackpotModel.Flush();
		}
	}
}
