using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class tk2dFcHueShift : MonoBehaviour
{
  public tk2dBaseSprite _sprite;
  public bool _animating;
  public int _loops;
  public float _time;
  public AnimationCurve _curve;

  /// <summary>
  /// Duration of one fade from transparent to opaque.
  /// </summary>
  public float _loopTime;

  //////////////////////////////////////////////////////////////////////////
  // Instances for this component are stored by what material they are
  // using, saving a lot of memory as each unique material now gets its
  // own FC_HueShift shader instance.
  // Sprites using the same material will all use the same shader
  // instance.
  /////////////////////////////////////////////////////////////////////////
  private static Dictionary<Material, Material> _mats = new Dictionary<Material, Material>();

  //==========================================================================
  void Start()
  {
    // Init swaps the material at startup; Update stays off until Animate is called.
    Init();
    enabled = false;
  }

  //==========================================================================
  public void Animate(float timePerLoop, int loops = 1, AnimationCurve curve = null)
  {
    _animating = true;
    // Loops accumulate, so calling this mid-animation extends the current run.
    _loops += loops;
    _loopTime = timePerLoop;

    _curve = curve;

    enabled = true;
  }

  //==========================================================================
  void Update()
  {
    if (_animating)
    {
      _time += Time.deltaTime;

      // For example, 0.25 s into a 0.5 s loop gives t = 0.5 before the curve is applied.
      float t = _time / _loopTime;

      Color c = _sprite.color;

      if (_curve != null)
        t = _curve.Evaluate(t);

      // Alpha ramps from 0 to 1 on each loop and snaps back to the start value when the next loop
      // begins.
      c.a = Mathf.Lerp(0, 1, t);
      _sprite.color = c;
      if (_time >= _loopTime)
      {
        _loops -= 1;
        // The overshoot is carried over so loop timing does not drift with frame length.
        _time -= _loopTime;
        if (_loops <= 0)
        {
          _animating = false;
          enabled = false;
          _time = 0;
          _loops = 0;
        }
      }
    }
  }

  //==========================================================================
  public void Init()
  {
    MeshRenderer r = GetComponent<MeshRenderer>();

    Material mat = r.sharedMaterial;
    Material fsProd;

    // Keyed by the sprite's original material, so every sprite sharing that material shares one
    // shader material.
    if (_mats.TryGetValue(mat, out fsProd))
    {
      // found already existing instance
    }
    else
    {
      ZENLANIX.Debug.Log("tk2dFcHueShift: created a new material on " + gameObject.name + ", " + _sprite.CurrentSprite.name);

      // Not found, create new FC_HueShift shader
      if (_sprite.Collection.premultipliedAlpha)
        fsProd = new Material(Brain._PremulHueShiftShader);
      else
        fsProd = new Material(Brain._BlendHueShiftShader);
      
      // DontSave keeps these runtime materials out of the scene when it is saved in edit mode.
      fsProd.hideFlags = HideFlags.DontSave;
      fsProd.mainTexture = mat.mainTexture;
      _mats.Add(mat, fsProd);
    }

    // Assigns the shared material, so tinting through the material would affect every sprite using
    // it.
    r.sharedMaterial = fsProd;
  }
}
