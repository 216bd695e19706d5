/*
 * Holds a payline effect's particle system, trail, line material and animation timing, with calls
 * to turn off the particles or wipe both effects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FC;
using UnityEngine;

/// <summary>
/// A Particle sytstem and colour gradient the payline fx use
/// </summary>
public class PaylineFx : MonoBehaviour
{
    public bool _busy;
    [SerializeField] private ParticleSystem _fx;
    [SerializeField] private TrailRenderer _trail;
    public AnimationSettings _settings;
    public Material _lineMaterial;

    public Transform _t { get; private set; }

    void Awake()
    {
        _t = transform;
    }

    public void Simplify()
    {
        if (_fx != null)
        {
            _fx.gameObject.SetActive(false);
        }
    }

    public void Colorize(Color color)
    {
    }

    /// <summary>
    /// Does nothing when the material is null or lacks the shader property; _TintColor is the
    /// default property name.
    /// </summary>
    private void SetRendererMaterialColor(Material material, Color color, string prop = "_TintColor")
    {
        if (material == null)
            return;
        if (material.HasProperty(prop))
        {
            material.SetColor(prop, color);
        }
    }

    public void Clear()
    {
        if (_fx != null)
        {
            _fx.Clear();
        }

        if (_trail != null)
        {
            // Runs on Brain.instance, so the trail reset is tied to that component's coroutines
            // rather than this one's.
            Brain.instance.StartCoroutine(ClearCor());
        }
    }

    /// <summary>
    /// A negative trail time drops the existing trail points. The saved time is restored one frame
    /// later, unless the trail was destroyed in the meantime.
    /// </summary>
    private IEnumerator ClearCor()
    {
        float t = _trail.time;
        _trail.time = -1f;
        yield return null;
        if (_trail == null || _trail.gameObject == null)
        {
            yield break;
        }
        _trail.time = t;
    }

    [Serializable]
    public class AnimationSettings
    {
        public Gradient _lineColors;
        public float _headAnimationTime = .5f;
        public float _tailAnimationTime = .5f;
        public float _lineWidth = 10f;
    }
}
