/*
 * After the reels stop, redraws each cell of the clusters that CustomRandomSymbolClusters placed,
 * loading that cell's final board data into the visible reel symbol. It works one cluster at a
 * time with a half-second pause after each. It reads only the mechanic's _triggered flag and
 * _positionsPerCluster, so it relies on that spin's board generation having run first.
 */
using System.Collections;
using UnityEngine;

public class CustomRandomSymbolClustersView : MonoBehaviour {
    private CustomRandomSymbolClusters _model;

    private void Awake() {
        SlotMachine.instance.OnReelsStopBlocking.Add(OnReelsStoppedBlocking);
        _model = SlotMachine.instance._model.GetCustomMechanics<CustomRandomSymbolClusters>();
        if (_model == null) {
            Debug.LogError("CustomRandomSymbolClustersView.Awake: Requires CustomRandomSymbolClusters!");
        }
    }

    private void OnDestroy() {
        SlotMachine.instance.OnReelsStopBlocking.Remove(OnReelsStoppedBlocking);
    }

    private IEnumerator OnReelsStoppedBlocking() {
        if (_model._triggered) {
            for (int i = 0, end = _model._positionsPerCluster.Count; i < end; i++) {
                for (int j = 0, end2 = _model._positionsPerCluster[i].Count; j < end2; j++) {
                    SymbolPosition pos = _model._positionsPerCluster[i][j];
                    ReelSymbol symbol = ReelManagerView.instance.GetVisibleSymbol(pos);
                    // The visible symbol is cleared and then given the final board data for that
                    // cell.
                    symbol.ClearData();
                    symbol.SetSpriteData(SlotMachine.instance.GetFinalBoardSymbolData(pos._reel, pos._position));
                }
                // The pause follows every cluster, including the last, so three clusters hold the
                // flow for 1.5 s.
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
