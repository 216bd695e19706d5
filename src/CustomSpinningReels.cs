/// <summary>
/// Feeds reel symbols from a chosen named reel strip while the reels spin. Init hooks every reel
/// controller's symbol-cycle event, and Unload removes those hooks. On each cycle, the handler
/// draws the next symbol from the named reels and puts its sprite data on the cycling symbol. Near
/// the end of a spin chunk it leaves the symbol unchanged.
/// </summary>
public sealed class CustomSpinningReels : CustomMechanics
{
	public SlotMachineSpinResolverModel.NamedReelsType _spinningReels;

	private SymbolCollectionManagerModel _scmm;

    protected override void Init()
    {
		_scmm = _model._symbolCollectionManagerModel; 
		ReelSpinManager rsm = ReelSpinManager.instance;
		foreach(ReelController rc in rsm._reels)
		{
			rc._onCycleSymbol += OnCycleSymbol;
		}
    }
	
	public override void Unload()
	{
		ReelSpinManager rsm = ReelSpinManager.instance;
		foreach(ReelController rc in rsm._reels)
		{
			rc._onCycleSymbol -= OnCycleSymbol;
		}
	}

	private void OnCycleSymbol(int reelId, ReelSymbol sym, SymbolSpriteData sd)
	{
		bool advanceNormally = true;
		
		OrderedReels reels = _scmm.GetReelsConfig();
		var chunks = ReelSpinManager.instance._reelSpinInfos[reelId];
		
		if (reelId == 0 && chunks.Count > 0)
		{
			FC.Debug.LogError(reels._spinningPositions[reelId] + " " + _scmm._lastFinalBoardPositions[reelId] + " " + chunks[0]._reelPos + " " + chunks[0]._elapsedTime + " " + chunks[0]._totalTime);
		}

		if(chunks.Count > 0)
		{
			// Stops normal advancing once the first chunk has started and fewer than four symbol
			// intervals remain. For example, at 20 symbols per second that is the last 0.2
			// seconds.
			if(chunks[0]._started && (chunks[0]._totalTime - chunks[0]._elapsedTime) < (1.0f / chunks[0]._symbolsPerSecond) * 4.0f)
			{
				advanceNormally = false;
			}
		}
		
		if(advanceNormally)
		{
			OrderedReels reelconfig = _scmm.GetNamedReels(_spinningReels); 
			OrderedReels.SymbolData newSD = reelconfig.Advance(reelId, _model, false);

			SymbolSpriteData newSymbol = _scmm.GetSpriteIdForSymbolId(newSD._value);
			if(newSymbol != null)
			{
				newSymbol.SetTallSymbolData(newSD);
				newSymbol.SetStripPosition(newSD._reelStripPosition);
			}
			else
			{
				FC.Debug.LogError("Something bad for " + newSD._value);
			}

			sym.ClearData();
			sym.SetSpriteData(newSymbol);
		}
	}
}
