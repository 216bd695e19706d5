/*
 * Converts one reel at a time into a column of a replacement symbol and carries these locks across
 * respins. After each board is generated, when wild stacks are enabled, a reel is chosen either by
 * chance or from the server spin. That reel and every locked reel are then overwritten with the
 * replacement symbol. Post-processing records the first newly filled reel in the summary and may
 * grant a respin. At the end of the spin, that reel is locked; when no reel was recorded, all
 * locks are cleared and _doneRespinning is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomLockedReelSymbolSwap : CustomMechanics
{
	public const string MECHANIC_DATA_KEY = "newlyLocked";

	public int _lockedReelExtraDataIndex;
	public SymbolValue[] _symbolsToSwap;
	public SymbolValue _symbolToSwapTo;

	/// <summary>
	/// -1 means no reel or row was chosen for a swap this spin.
	/// </summary>
	public int _swapReel { get; private set; }
	public int _numReelsLocked { get; private set; }
	public int _swapSymbol { get; private set; }
	public bool _doneRespinning { get; private set; }
	public Symbol _replacementSymbol { get; private set; }

	protected override void Init()
	{
		base.Init();
		_swapReel = -1;
		_swapSymbol = -1;
		_replacementSymbol = _model._symbolCollectionManagerModel.GetSymbolForSymbolId(_symbolToSwapTo);
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		_model.OnEndOfSpin += OnModelEndOfSpin;
	}

	public override void Unload()
	{
		base.Unload();
		// Unload releases every lock, so reels do not stay locked once the mechanic is removed.
		if (_model._symbolCollectionManagerModel._lockedReels != null)
		{
			for (int i = 0, amount = _model._symbolCollectionManagerModel._lockedReels.Length; i < amount; i++)
			{
				_model._symbolCollectionManagerModel._lockedReels[i] = false;
			}
		}
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model.OnEndOfSpin -= OnModelEndOfSpin;
	}

	private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
	{
		SonicTuning tuning = SonicTuning.instance;
		// When the feature is off, the method returns before the reset below, so the previous
		// values remain.
		if (!tuning._wildStacksEnabled)
		{
			return;
		}
		_swapReel = -1;
		_swapSymbol = -1;
		_doneRespinning = false;
		_numReelsLocked = 0;
		if (!ServerSpinsManager.UseServerSpins)
		{
			for (int i = 0, amount = _model._symbolCollectionManagerModel._lockedReels.Length; i < amount; i++)
			{
				if (_model._symbolCollectionManagerModel._lockedReels[i])
				{
					_numReelsLocked++;
				}
			}
			// Results are computed on the board before any swap, and a swap is only rolled when
			// fewer reels are locked than allowed, no free spins are won or running, and Sonic
			// spins are not active.
			List<PaylineResult> results = _model.GetSpinResults(board);
			SpinResultSummary summary = _model.GenerateSpinResultsSummary(spinType, results, board);
			bool doingSonic = _model.GetCustomMechanics<CustomSonicSpins>()._triggered;
			bool doingFreespins = _model._numFreeSpins > 0;
			if (_numReelsLocked < tuning._totalLockedReelsAllowed && summary._freeSpins == 0 && !doingSonic && !doingFreespins)
			{
				for (int i = 0, amount = board.Length; i < amount; i++)
				{
					// The chance comes from the first tuning array while nothing is locked and
					// from the second once any reel is locked, indexed by reel.
					float swapChance = _numReelsLocked == 0 ? tuning._firstWildStackChance[i] : tuning._secondWildStackChance[i];
					// A non-paying board leaves every unlocked reel eligible. A paying board
					// allows only the reel whose index equals _highestOak; for example, a win with
					// _highestOak 2 allows only reel 2.
					bool isValidForRowOrWin = summary._totalPayout == 0 || summary._highestOak == i;
					if (!isValidForRowOrWin || _model._symbolCollectionManagerModel._lockedReels[i])
					{
						continue;
					}
					SymbolSpriteData[] col = board[i];
					for (int j = 0, amountJ = col.Length; j < amountJ; j++)
					{
						for (int k = 0, amountK = _symbolsToSwap.Length; k < amountK; k++)
						{
							if (col[j]._symbolValue == _symbolsToSwap[k])
							{
								if (Random.value < swapChance)
								{
									_swapReel = i;
									_swapSymbol = j;
									// Pushing j and i to their limits and then breaking ends all
									// three loops on the first success. Reels are tried left to
									// right, and each matching cell rolls independently.
									j = amountJ;
									i = amount;
									break;
								}
							}
						}
					}
				}
			}
		}
		else
		{
			int reelSwap = ServerSpinsManager.GetCurrentSpin()._newlyLockedReel;
			// The server reel number starts at 1, and 0 means no reel, which becomes -1 here.
			_swapReel = reelSwap - 1;
			if (_swapReel != -1)
			{
				var symbols = board[_swapReel];
				for (int j = 0, amountJ = symbols.Length; j < amountJ; j++)
				{
					for (int k = 0, amountK = _symbolsToSwap.Length; k < amountK; k++)
					{
						if (symbols[j]._symbolValue == _symbolsToSwap[k])
						{
							_swapSymbol = j;
							j = amountJ;
							break;
						}
					}
				}
				// When the server names a reel but no swappable symbol is found, this is only
				// logged, and the reel is still overwritten below.
				if (_swapSymbol == -1)
				{
					var spin = ServerSpinsManager.GetCurrentSpin();
					string[] indexes = new string[spin._reelIndexes.Length];
					for (int i = 0, a = spin._reelIndexes.Length; i < a; i++)
					{
						indexes[i] = spin._reelIndexes[i] + "";
					}
					FC.Debug.LogError("Error! We had a locked reel but no capsule on reels. FullSpin: " + string.Join(", ", indexes));
				}
			}
		}
		//Squash locked reels
		for (int i = 0, amount = _model._symbolCollectionManagerModel._lockedReels.Length; i < amount; i++)
		{
			// A _swapReel of -1 matches no index, so only reels that are already locked get
			// overwritten on spins without a swap.
			if (i == _swapReel || _model._symbolCollectionManagerModel._lockedReels[i])
			{
				for (int j = 0, amountJ = board[i].Length; j < amountJ; j++)
				{
					board[i][j] = new SymbolSpriteData(_replacementSymbol, false);
				}
			}
		}
	}

	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		// A reel counts as full only when every row holds _symbolToSwapTo, so a single other
		// symbol resets fullReel and stops the scan.
		for (int i = 0, amount = board.Length; i < amount; i++)
		{
			bool fullReel = false;
			for (int j = 0, a = board[i].Length; j < a; j++)
			{
				if (board[i][j]._symbolValue == _symbolToSwapTo)
				{
					fullReel = true;
				}
				else
				{
					fullReel = false;
					break;
				}
			}
			// Reels that are already locked are skipped, so only a reel filled this spin is
			// recorded, and break keeps just the first one.
			if (fullReel && !_model._symbolCollectionManagerModel._lockedReels[i])
			{
				summary.SetMechanicData(MECHANIC_DATA_KEY, i);
				if (!SonicTuning.instance._noRespinsOnWildStack)
				{
					summary._specialSpins = 1;
				}
				break;
			}
		}
	}

	private void OnModelEndOfSpin()
	{
		SpinResultSummary summary = _model._currentSpinResultSummary;
		int reel;
		// Locks build up over successive respins, and a spin that records no new reel ends the
		// sequence by unlocking every reel.
		if (summary.TryGetMechanicData<int>(MECHANIC_DATA_KEY, out reel))
		{
			_model._symbolCollectionManagerModel._lockedReels[reel] = true;
		}
		else
		{
			for (int i = 0, amount = _model._symbolCollectionManagerModel._lockedReels.Length; i < amount; i++)
			{
				_model._symbolCollectionManagerModel._lockedReels[i] = false;
			}
			_doneRespinning = true;
		}
	}
}
