#pragma warning disable 618, 1591

using UnityEngine;

/// <summary>
/// Represents a mechanic that allows expanding an array of symbols from a reel when one of a group of symbols appears on that reel.
/// </summary>
public sealed class ExpandingSymbols : CustomMechanics
{
	/// <summary>
	/// SymbolValues that start an expanding symbols event on a reel if present.
	/// </summary>
	public SymbolValue[] _expandingSymbols;

	/// <summary>
	/// "If true, the symbols will be expanded as soon as one of them appear, instead
	/// of having them expanded after the reels stop".
	/// </summary>
	public bool _expandAtOnce = true;

	/// <summary>
	/// The probability of expanding the symbols when any of them appears on a reel.
	/// 
	/// However expanding the symbols does not mean that players will get bonus wins;
	/// the combination expanded from those symbols might not appear on any active payline.
	/// </summary>
	public float _expandProbabilityNormal = 0.5f;

	public float[] _expandProbabilityPerReelNormal;

	/// <summary>
	/// The probability of expanding the symbols when any of them appears on a reel
	/// during free spins.
	/// 
	/// However expanding the symbols does not mean that players will get bonus wins;
	/// the combination expanded from those symbols might not appear on any active payline.
	/// </summary>
	public float _expandProbabilityFreeSpins = 1;

	public float[] _expandProbabilityPerReelFreeSpins;

	/// <summary>
	/// Variable that stores whether the expanding symbol will happen this spin
	/// in firsthasExpanded.
	/// </summary>
	private bool _expandAtOnceThisSpin = false;

	public SymbolToExpand[][] _symbolsToExpand { get; private set; }

	protected override void Init()
	{
		_model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
	}

	public override void Unload()
	{
		_model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
	}

	/// <summary>
	/// With expand-at-once, one roll using reel 0's probability decides expansion for every reel
	/// this spin.
	/// </summary>
	private void OnBeforeFinalBoardGeneration()
	{
		_expandAtOnceThisSpin = false;

		if (_expandAtOnce)
		{
			_expandAtOnceThisSpin = CheckExpand(0);
		}
	}

	/// <summary>
	/// Runs after every board generation, rebuilding the per-reel arrays so earlier spins leave no
	/// entries.
	/// </summary>
	private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
	{
		_symbolsToExpand = new SymbolToExpand[_model._reelsConfig._NumReels][];
		ClearSymbolsToExpand();

		if (ServerSpinsManager.UseServerSpins)
		{
			var spin = ServerSpinsManager.GetCurrentSpin();
			var reelsToExpand = spin._expandReels;
			if (reelsToExpand != null)
			{
				// Server spins always expand with Hi_Wild on the listed reels, replacing every
				// symbol on those reels.
				SymbolValue expandedSymbol = SymbolValue.Hi_Wild;

				for (int i = 0; i < reelsToExpand.Length; i++)
				{
					int reel = reelsToExpand[i];
					// The recorded start position is the last row that already held the wild, or
					// row 0 if none did.
					int indxToExpand = 0;
					for (int j = 0; j < board[reel].Length; j++)
					{
						var symbol = board[reel][j];
						if (symbol._symbolValue == expandedSymbol) indxToExpand = j;
						symbol._symbolValue = expandedSymbol;
					}
					_symbolsToExpand[reel][indxToExpand] = new SymbolToExpand(expandedSymbol, true);
				}
			}
			else
			{
				ZENLANIX.Debug.LogError("To Morgan: expandReels is null");
			}
		}
		else
		{
			// Locked reels are skipped and keep no expansion entry.
			for (int reelIndex = 0; reelIndex < _model._reelsConfig._NumReels; reelIndex++)
			{
				if (!_model._symbolCollectionManagerModel._lockedReels[reelIndex])
				{
					CalculateSymbolsToExpand(reelIndex, board);
				}
			}
		}
	}

	/// <summary>
	/// Each reel gets one slot per visible symbol; a slot stays null unless an expansion starts
	/// there.
	/// </summary>
	private void ClearSymbolsToExpand()
	{
		for(int i = 0; i < _symbolsToExpand.Length; ++i)
		{
			_symbolsToExpand[i] = new SymbolToExpand[_model._reelsConfig._Reels[i]._NumSymbolsVisible];
		}
	}

	/// <summary>
	/// Adds all symbols to expand to a list of symbols to expand.
	/// </summary>
	/// <param name="board">
	/// The scrolling board.
	/// </param>
	private void CalculateSymbolsToExpand(int reelId, SymbolSpriteData[][] board)
	{
		bool found = false;

		// symbol position to start expanding.
		int startExpandPos = -1;

		SymbolValue symbolToExpand = SymbolValue.None;

		int numSymbols = _model._reelsConfig._Reels[reelId]._NumSymbolsVisible;

		//control if there is a symbol in the reel to expand.
		for (int i = 0; i < numSymbols; i++)
		{
			for (int j = 0, count = _expandingSymbols.Length; j < count; j++)
			{
				SymbolValue expandingSymbol = _expandingSymbols[j];

				// If the reel board contains any of the expandingSymbols, then this reels shall be expanded with that symbol.
				if (board[reelId][i]._symbolValue == expandingSymbol)
				{
					found = true;
					symbolToExpand = expandingSymbol;
					startExpandPos = i;
					break;
				}
			}

			if (found)
			{
				break;
			}
		}

		if(found)
		{
			bool willExpand = _expandAtOnce ?
				_expandAtOnceThisSpin
				: CheckExpand(reelId);

			//if it has been found and it has to be expanded, then the board reel is changed
			if (willExpand)
			{
				//sets all reel symbols to the found one, if it must be expanded.
				for (int i = 0; i < numSymbols; i++)
				{
					board[reelId][i]._symbolValue = symbolToExpand;
				}
			}

			//adds the symbol to the List of symbols to expand and the reelid.
			_symbolsToExpand[reelId][startExpandPos] = new SymbolToExpand(symbolToExpand, willExpand);
		}
	}

	/// <summary>
	/// Checks if the symbol should be expanded given the expand probability.
	/// </summary>
	private bool CheckExpand(int reelId)
	{
		float usedExpandProbability = 0;
		float[] usedExpandProbabilityPerReel = _model._isFreeSpinningOrWonFreeSpins ? _expandProbabilityPerReelFreeSpins : _expandProbabilityPerReelNormal;
		if (usedExpandProbabilityPerReel != null && usedExpandProbabilityPerReel.Length > 0 && reelId < usedExpandProbabilityPerReel.Length)
		{
			usedExpandProbability = usedExpandProbabilityPerReel[reelId];
		}
		else
		{
			if (_model._isFreeSpinningOrWonFreeSpins)
			{
				usedExpandProbability = _expandProbabilityFreeSpins;
			}
			else
			{
				usedExpandProbability = _expandProbabilityNormal;
			}
		}

		float rand = NextRandom();

		// The comparison is inclusive, so a probability of 1 always expands and 0 expands only on
		// an exact zero draw.
		bool result = rand <= usedExpandProbability;

		return result;
	}

	/// <summary>
	/// Gets the next random value.
	/// </summary>
	/// <returns>
	/// The random value.
	/// </returns>
	private float NextRandom()
	{
		return _brain._secureRnd._rand.NextSingle();
	}
}
