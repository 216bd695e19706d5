/*
 * Serializable settings for one reel-spin step: time, movement, effects, sound cues, conditions
 * and an optional cut.
 */
using UnityEngine;

[System.Serializable]
public class ReelSpinBlock : MonoBehaviour
{
    public float _time;
    public ReelSpinMovementConfiguration _movementConfig;
    public ReelSpinVFXConfiguration[] _vfxConfigs;
    public ReelSpinSFX[] _sfx;
    public ReelSpinConditionBlock[] _conditions;

    public bool _cut;
    public float _cutTime;

    public bool _useThemeSpecificOverride;
    public ReelSpinMovementConfiguration _configOverride;

    /// <summary>
    /// A positive _cutTime counts as a cut even when _cut is false.
    /// </summary>
    public bool HasCut()
    {
        return _cut || _cutTime > 0;
    }
}
