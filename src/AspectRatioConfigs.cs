/*
 * Picks, for a given screen aspect ratio, the two enabled camera configs that bracket it and
 * passes them to a lerper that computes the blend between them. Each config pairs a ratio with a
 * scale and an offset, and the search ignores disabled entries.
 */
using System;
using ZENLANIX;
using Sirenix.OdinInspector;
using UnityEngine;
using Debug = ZENLANIX.Debug;

/// <summary>
///     a data object that describs a set of characteristics regarding the camera for a given aspect ratio
/// </summary>
[Serializable]
public class AspectRatioConfig {
    public const float AR_IPAD = 1.3333334f;
    public const float AR_ANDROID_TABLET = 1.6f;
    public const float AR_IPHONE4 = 1.5f;
    public const float AR_1080P = 1.7777778f;
    public const float AR_IPHONEX = 2.1653333f;

    public enum ASPECT_RATIO {
        iPad, AndroidTablet, iPhone4, Phone1080p, iPhoneX
    }

    [SerializeField]
    public ASPECT_RATIO _type;

    [SerializeField]
    public bool _enabled;

    /// <summary>
    /// Ratio at which this config applies; GetLerper compares the queried ratio against it to
    /// choose the bracketing configs.
    /// </summary>
    [SerializeField]
    public float _ar;
    [SerializeField]
    public Vector3 _scale;
    [SerializeField]
    public Vector3 _offset;
}

[Serializable]
public class AspectRatioConfigs {
    [CustomContextMenu("Add Defaults", "Reset")]
    [SerializeField]
    public AspectRatioConfig[] _configs;

    public AspectRatioConfigLerper GetLerper(float ar) {
        var lerper = new AspectRatioConfigLerper();

        if (_configs == null || _configs.Length == 0) Debug.LogError("AspectRatioConfigs.GetLerper: configs list is null or empty");
        // The backward scan finds the last enabled config whose _ar is at or below ar. When
        // configs are in ascending _ar order, that is the nearest one below: ar 1.7 picks 1.6 from
        // 1.333, 1.5, 1.6, 1.778.
        for (var i = _configs.Length - 1; i >= 0; i--) {
            var config = _configs[i];
            if (config == null) Debug.LogError("AspectRatioConfigs.GetLerper: config index " + i + " while finding low is null");
            if (config._enabled && ar >= config._ar) {
                lerper._low = config;
                break;
            }
        }

        // The forward scan mirrors the one above, finding the nearest enabled _ar at or above ar,
        // so 1.7 gets 1.778. An exact match makes low and high the same config.
        for (int i = 0, n = _configs.Length; i < n; i++) {
            var config = _configs[i];
            if (config == null) Debug.LogError("AspectRatioConfigs.GetLerper: config index " + i + " while finding high is null");
            if (config._enabled && ar <= config._ar) {
                lerper._high = config;
                break;
            }
        }

        // An ar outside the enabled range is logged and clamped to the nearest enabled config
        // before reaching CalcRatio.
        if (lerper._high == null || lerper._low == null) Debug.LogError("AspectRatioConfigs.GetLerper: failed to set high or low value. Compare ARs with Device resolution.");
        if (lerper._low == null) lerper._low = lerper._high;
        if (lerper._high == null) lerper._high = lerper._low;

        lerper.CalcRatio(ar);
        return lerper;
    }
}
