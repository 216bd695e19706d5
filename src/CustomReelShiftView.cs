/*
 * Registers a blocking coroutine on the slot machine's reels-stop list; when CustomReelShift
 * triggered on this spin, it redraws every visible symbol from the final board one reel at a time
 * with half a second between reels. The handler is removed again in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomReelShiftView : MonoBehaviour {
    private CustomReelShift _model;

    // Use this for initialization
    void Awake () {
        SlotMachine.instance.OnReelsStopBlocking.Add(OnReelsStoppedBlocking);
        // The mechanic must already be on the model when this view wakes.
        _model = SlotMachine.instance._model.GetCustomMechanics<CustomReelShift>();
        if (_model == null) {
            Debug.LogError("CustomReelShiftView.Awake: Requires CustomReelShift!");
        }
    }

    private void OnDestroy () {
        SlotMachine.instance.OnReelsStopBlocking.Remove(OnReelsStoppedBlocking);
    }

    private IEnumerator OnReelsStoppedBlocking () {
        if (_model._triggered) {
            for (int i = 0, numReels = ReelManagerView.instance._NumReels; i < numReels; ++i) {
                ReelSymbol[] reel = ReelManagerView.instance.GetSymbols(i, false);
                for (int j = 0, numSymbols = reel.Length; j < numSymbols; ++j) {
                    // Old data is cleared before the final-board sprite is applied.
                    reel[j].ClearData();
                    reel[j].SetSpriteData(SlotMachine.instance.GetFinalBoardSymbolData(i, j), false, null, string.Empty);
                }

                // The pause also follows the last reel, delaying the end of the blocking step.
                yield return new WaitForSeconds(.5f);
            }


        }
    }
}
