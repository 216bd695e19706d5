using System.Collections.Generic;

// Base class for custom symbol replacement tasks.
// Listens to SlotMachineModel.OnBeforeFinalBoardGeneration, which is called before setup reels but after generation
// of both the reel strip and the custom symbols shuffle bags (in inherited classes).
public class CustomSymbolReplacementBase : CustomMechanics
{
    protected Dictionary<SymbolValue, SymbolValue> _overrideSymbols;
    /// <summary>
    /// Server replacements are applied by index into this list, so the server array must follow the
    /// same sort order of the keys.
    /// </summary>
    protected List<SymbolValue> _sortedReplacements; // After initialisation contains a sorted version of _overrideSymbols.Keys (if ServerSpinsManager.UseServerSpins == true)


    protected override void Init()
    {
        base.Init();

        this._model.OnBeforeFinalBoardGeneration += ModelOnBoardGeneration;
        this._model.OnReelSpecialSymbol += this.OnReelSpecialSymbol;
    }


    public override void Unload()
    {
        this._model.OnBeforeFinalBoardGeneration -= ModelOnBoardGeneration;
        this._model.OnReelSpecialSymbol -= this.OnReelSpecialSymbol;
    }

    private void OnReelSpecialSymbol(ref SymbolValue value, int reelId, int reelStripPos)
    {
        value = this.GetReplacement(value, reelId);
    }

    void ModelOnBoardGeneration()
    {
        // During a replay the previous replacements are kept, so the replayed board matches.
        if (!_model._symbolCollectionManagerModel._IsOrWillReplay) {
            GenerateNewMysts();
        }
    }


    public virtual void GenerateNewMysts()
    {
    }

    protected void SetupSortedReplacements()
    {
        if (ServerSpinsManager.UseServerSpins) {
            _sortedReplacements = new List<SymbolValue>(_overrideSymbols.Keys);
            _sortedReplacements.Sort();
        }
    }

    protected void GetServerSpinMysts()
    {
        SymbolValue[] serverReplacements = ServerSpinsManager.GetCurrentSpin()._symbolReplacements;

        // Assumes the server array has at least as many entries as there are sorted keys; a
        // shorter array throws.
        for (int i = 0, c = _sortedReplacements.Count; i < c; ++i) {
            _overrideSymbols[_sortedReplacements[i]] = serverReplacements[i];
        }
    }


    protected virtual SymbolValue GetReplacement(SymbolValue old, int reel)
    {
        return old;
    }
}
