/*
 * Holds a reel's movement type, its base speed in symbols per second and its easing curve, plus a
 * runtime speed that can be reset and scaled.
 */
using UnityEngine;

public class ReelSpinMovementConfiguration : MonoBehaviour {

    public ReelSpinMovement _movement;
    public float _symbolsPerSecond;
    public AnimationCurve _movementCurve;
    public float _additionalParameter;
    private float _realSpeed;
    [HideInInspector]
    public float _timePerCycle;

    public void UpdateRumbleValues() {
        // Seconds per symbol, e.g. 20 symbols per second gives 0.05; a speed of 0 gives infinity.
        _timePerCycle = 1 / _symbolsPerSecond;
    }

    public void ResetSpeed() {
        _realSpeed = _symbolsPerSecond;
    }

    public void ModifySpeed(float modifier) {
        // Scaling compounds, so ResetSpeed restores the base speed before a fresh modifier.
        _realSpeed *= modifier;
    }

    public float GetSymbolsPerSecond() {
        return _symbolsPerSecond;
    }
}
