/*
 * One light built from three optional particle systems, which share one start color and each emit
 * a fixed burst count when asked; any system left null is skipped.
 */
using UnityEngine;

public class SingleLight : MonoBehaviour
{
    public ParticleSystem _glow;
    public ParticleSystem _lights;
    public ParticleSystem _shine;

    public int _glowEmit = 1;
    public int _lightsEmit = 10;
    public int _shineEmit = 3;

    /// <summary>
    /// Set in Awake, which runs during Instantiate for an active object, so controllers can
    /// position the light through it right after creating it.
    /// </summary>
    [HideInInspector]
    public Transform _t;

    void Awake()
    {
        _t = transform;
    }

    public void SetColor(Color color)
    {
			if (_glow != null)
			{
        _glow.startColor = color;
      }
      
			if (_lights != null)
			{
        _lights.startColor = color;
      }
      
			if (_shine != null)
			{
        _shine.startColor = color;
      }
    }

    public void EmitGlow()
    {
			if (_glow != null)
      {
        _glow.Emit(_glowEmit);
      }
    }

    public void EmitLights()
    {
			if (_lights != null)
			{
        _lights.Emit(_lightsEmit);
      }
      
    }

    public void EmitShine()
    {
			if (_shine != null)
			{
       _shine.Emit(_shineEmit);
      }
    }
}
