/*
 * Detects reels that are completely filled with one chosen symbol and, when enough of them land,
 * turns that into a scatter-style win that awards free spins. After each board is generated,
 * OnAfterBoardGeneration counts the full reels, records their cells and sets _triggered.
 * OnBeforeDetermineBestResultOnPayline then swaps the engine's own scatter result for that symbol
 * for one built from those cells, with a payout chosen by the full-reel count.
 * OnPostProcessSpinResults sets or clears the free-spin award on the summary. The three handlers
 * share this state, so each spin needs them to run in that order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CustomFullReelSymbolFreeSpins : CustomMechanics
{
	public SymbolValue _symbol;
	/// <summary>
	/// Minimum count of fully covered reels, compared with &gt;=, so boards with more full reels
	/// also trigger.
	/// </summary>
	public int _numReelsRequired;

	public int _freeSpinAmount;
	/// <summary>
	/// Multipliers picked by the exact full-reel count of 3, 4 or 5; any other count pays a
	/// multiplier of 1.
	/// </summary>
	public float _payoutOn3x;
	public float _payoutOn4x;
	public float _payoutOn5x;

	/// <summary>
	/// Parallel lists in which entry k of each together names one cell (reel, row) that belongs to
	/// a full reel.
	/// </summary>
	private List<int> _reelPositions;
	private List<int> _symbolPositions;
	private int _fullReels;
	private PaylineResult _payline;

	protected override void Init()
	{
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		_model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

		_reelPositions = new List<int>();
		_symbolPositions = new List<int>();
	}

	public override void Unload()
	{
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
	}

	private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
	{
		// All per-spin state is reset first, so a spin that does not trigger never reuses the
		// previous spin's positions or payline.
		_triggered = false;
		_reelPositions.Clear();
		_symbolPositions.Clear();
		_payline = null;
		_fullReels = 0;
		bool isFullReel = true;
		for (int i = 0; i < board.Length; i++)
		{
			List<int> reelPos = new List<int>();
			List<int> symbolPos = new List<int>();
			for (int j = 0; j < board[i].Length; j++)
			{
				SymbolValue sym = board[i][j]._symbolValue;
				// The first mismatch breaks out of the row loop and discards the reel's partial
				// positions. For example, on a 5x3 board where only reels 0 and 2 are all _symbol,
				// _fullReels becomes 2 and six cells are recorded.
				if (sym != _symbol)
				{
					isFullReel = false;
					break;
				}
				reelPos.Add(i);
				symbolPos.Add(j);
			}

			if (isFullReel)
			{
				_fullReels++;
				_reelPositions.AddRange(reelPos);
				_symbolPositions.AddRange(symbolPos);
			}

			isFullReel = true;
		}

		if (_fullReels >= _numReelsRequired)
		{
			_triggered = true;
		}
	}

	private void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
	{
		// index ends on the last scatter result for _symbol, and only that one entry is removed,
		// so the engine's own scatter for this symbol gives way to the payline built below.
		int index = -1;
		for (int i = 0, amount = rawSpinResults._scatter.Count; i < amount; i++)
		{
			if (rawSpinResults._scatter[i]._symbol == _symbol)
			{
				index = i;
			}
		}
		if (index >= 0)
		{
			rawSpinResults._scatter.RemoveAt(index);
		}
		if (_triggered)
		{
			// The count passed is the number of recorded cells: for example, 3 full reels of 3
			// rows gives 9.
			_payline = new PaylineResult(_model, PaylineResultMatchType.Scatter, _symbol, _reelPositions.Count, false, string.Empty, 0, 1);
			float p;
			// For example, 4 full reels selects _payoutOn4x; a count of 6, or one below 3 when
			// _numReelsRequired is under 3, falls to the default of 1.
			switch (_fullReels)
			{
				default:
					p = 1f;
					break;
				case 3:
					p = _payoutOn3x;
					break;
				case 4:
					p = _payoutOn4x;
					break;
				case 5:
					p = _payoutOn5x;
					break;
			}
			double pay = _payline.NormalizePayout(p);
			_payline._payOutUnsafe = pay;
			rawSpinResults._scatter.Add(_payline);
			if (_reelPositions.Count > 0 && _reelPositions.Count > 0)
			{
				// The payline was already added to the list, and the positions are copied into it
				// afterwards as arrays.
				_payline._reelPositions = _reelPositions.ToArray();
				_payline._symbolPositions = _symbolPositions.ToArray();
			}
		}
	}

	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		if (_triggered)
		{
			summary._freeSpins = _freeSpinAmount;
			summary._freeSpinsPaylines.Add(_payline);
		}
		else
		{
			// A spin without the trigger empties whatever free-spin paylines and count the summary
			// already held.
			summary._freeSpinsPaylines.Clear();
			summary._freeSpins = 0;
		}
	}

	#region DebugButtonsStuff
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		// Each button gives ForceCustom a condition on the full-reel count from the latest board
		// scan.
		buttons.Add(debug.AddButton("Bonus: 3 Reels", () => { h.ForceCustom(() => _fullReels == 3); }));
		buttons.Add(debug.AddButton("Bonus: 4 Reels", () => { h.ForceCustom(() => _fullReels == 4); }));
		buttons.Add(debug.AddButton("Bonus: 5 Reels", () => { h.ForceCustom(() => _fullReels == 5); }));
	}
	#endregion
}
