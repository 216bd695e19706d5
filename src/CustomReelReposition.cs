/*
 * During free spins, after the final board is generated, moves every reel whose strip contains
 * _replaceValue to _newReelPosition and regenerates that reel's final symbols. The handler is
 * subscribed in Init and removed in Unload.
 */
using UnityEngine;


public sealed class CustomReelReposition : CustomMechanics {
    public SymbolValue _replaceValue;
    public int _newReelPosition;

    protected override void Init () {
        _model.OnAfterFinalBoardGeneration += OnAfterFinalBoardGeneration;
    }

    public override void Unload () {
        _model.OnAfterFinalBoardGeneration -= OnAfterFinalBoardGeneration;
    }

    private void OnAfterFinalBoardGeneration () {

        var freeSpin = _model._isFreeSpinningOrWonFreeSpins;

        if (freeSpin) {
            for (int i = 0, numReels = _model._reelsConfig._NumReels; i < numReels; i++) {
                // Checks the reel's whole symbol strip, not only its visible cells.
                if (_model._symbolCollectionManagerModel._reelSymbols[i].Contains(_replaceValue)) {

                    _model._symbolCollectionManagerModel.SetReelPositionAndGenerateFinalBoardSymbols(i, _newReelPosition);
                }
            }
        }
    }


}
