/*
 * Tracks paid spins since the last win for one forced-win rule and reports when the count reaches
 * its spin limit; the static _enabled switch turns counting off for every instance. The rule
 * applies only while the caller's objective count is below _objectiveCount, so a threshold of 3
 * covers counts 0, 1 and 2.
 */
using JsonFx.Json;
using UnityEngine;
using Debug = ZENLANIX.Debug;
#pragma warning disable 612, 618

public class ForcedWin {
    public static bool _enabled = true;

    public ForcedWinType _type;
    public int _objectiveCount;
    public int _maxSpins;
    public int _spinsSinceWin;

    public ForcedWin() {
    }

    public ForcedWin(int type, int objectiveCount, int maxSpins, int spinsSinceWin) {
        if (type > 0) {
            // Turns the stored index into its flag value, for example type 3 becomes 2^2 = 4; zero
            // and negative values are cast unchanged.
            type = Mathf.RoundToInt(Mathf.Pow(2, type - 1));  // convert enum back to bit value and cast to enum type
        }
        this._type = (ForcedWinType)type;
        this._objectiveCount = objectiveCount;
        this._maxSpins = maxSpins;
        this._spinsSinceWin = spinsSinceWin;
    }

    public void RemoveSpin() {
        _spinsSinceWin -= 1;
    }

    public enum ForcedWinResult { None, Trigger, Expired }
    public ForcedWinResult AddSpin(SlotMachineModel.SpinType spinType) {
        if (!_enabled || spinType != SlotMachineModel.SpinType.Paid) {
            return ForcedWinResult.None;
        }
        _spinsSinceWin += 1;
        if (!SlotMachine.instance._simulatorSkipLogs) {
            Debug.Log(string.Format("ForcedWin: {0} spins={1} max={2}", _type, _spinsSinceWin, _maxSpins));
        }
        // The count isn't reset here, so each later paid spin keeps returning Trigger until the
        // caller lowers it.
        return (_spinsSinceWin >= _maxSpins) ? ForcedWinResult.Trigger : ForcedWinResult.None;
    }

    public bool IsActiveForObjectiveCount(int objectiveCount) {
        return objectiveCount < _objectiveCount;
    }

    public override string ToString() {
        return JsonWriter.Serialize(this);
    }
}
