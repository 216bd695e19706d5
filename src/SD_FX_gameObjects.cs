/*
 * Pulses a target's scale up and back while rotating it every physics step. OnEnable starts a
 * start-delay wait that sets _isReady. FixedUpdate then starts scaleTransform, which clears the
 * flag, grows, holds, shrinks, and starts the end-delay wait to set it again. After
 * _destroyAfterNtimes cycles (0 means no limit), _StopBehave chooses whether to stop, hide or
 * destroy.
 */
using System.Collections;
using ZENLANIX;
using UnityEngine;

public class SD_FX_gameObjects : MonoBehaviour
{
  public enum StopBehave
  {
    Stop,
    Hide,
    Destroy
  }

  public GameObject _TargetGameObject;
  public Vector3 _scaleMax = Vector3.one;
  public Vector3 _scaleRandom = Vector3.zero;
  public float _scaleTime = 1f;
  public float _scaleComeBackTime = 1f;
  public float _StartDelay = 0f;
  public float _EndDelay = 0f;
  public Vector3 _rotation = Vector3.zero;
  public float _holdTime = 0f;

  /// <summary>
  /// Assigned in OnEnable, which follows Awake, so a missing _TargetGameObject has already fallen
  /// back to this object.
  /// </summary>
  private Transform _t;
  /// <summary>
  /// Captured once in Awake; every cycle scales relative to it.
  /// </summary>
  private Vector3 _originalScale;
  private bool _isReady = false;
  private int _numPlayedTimes = 0;

  [Header("Stop FX")]
  public int _destroyAfterNtimes = 0;
  public StopBehave _StopBehave = StopBehave.Stop;
  
  //==========================================================================
  void OnEnable()
  {
    _isReady = false;
    _numPlayedTimes = 0;
    _t = _TargetGameObject.transform;
    StartCoroutine(waitStartDelay(_StartDelay));
  } // OnEnable()

  //==========================================================================
  void Awake()
  {
    if (_TargetGameObject == null)
      _TargetGameObject = gameObject;

    _originalScale = _TargetGameObject.transform.localScale;
  } // Awake()

  //==========================================================================
  void FixedUpdate()
  {
    // Rotate takes degrees per call, so the spin speed follows the physics rate.
    _t.Rotate(_rotation);
    if (_isReady)
    {
      StartCoroutine(scaleTransform());
    }
  } // FixedUpdate()

  //==========================================================================
  IEnumerator waitStartDelay(float delay)
  {
    yield return new WaitForSeconds(delay);
    _isReady = true;
  } // waitStartDelay()

  //==========================================================================
  IEnumerator scaleTransform()
  {
    // Cleared at once so the next FixedUpdate cannot start an overlapping cycle.
    _isReady = false;
    // Only applies when a limit is set; with 3, it fires at the start of the fourth cycle.
    if (_numPlayedTimes >= _destroyAfterNtimes && _destroyAfterNtimes > 0)
    {
      if (_StopBehave == StopBehave.Destroy)
      {
        Destroy(_TargetGameObject.gameObject);
        Destroy(this);
      }
      else if (_StopBehave == StopBehave.Stop)
      {
        yield break;
      }
      if (_StopBehave == StopBehave.Hide)
      {
        _TargetGameObject.gameObject.SetActive(false);
      }
    }

    // ComeOn resize
    float steps = 1f / (_scaleTime * 30f);
    for (float i = 0; i < 1; i += steps)
    {
      Vector3 newScale;
      // Each axis targets its original scale times (_scaleMax + _scaleRandom).
      newScale.x = Mathf.SmoothStep(_originalScale.x, (_originalScale.x * (_scaleMax.x + _scaleRandom.x)), i);
      newScale.y = Mathf.SmoothStep(_originalScale.y, (_originalScale.y * (_scaleMax.y + _scaleRandom.y)), i);
      newScale.z = Mathf.SmoothStep(_originalScale.z, (_originalScale.z * (_scaleMax.z + _scaleRandom.z)), i);
      _t.localScale = newScale;
      yield return null;
    }

    // hold
    yield return new WaitForSeconds(_holdTime);

    //comeBack resize
    steps = 1f / (_scaleComeBackTime * 30f);
    for (float t = 0; t < 1; t += steps)
    {
      Vector3 comeBackScale;

      // Each frame eases from the current scale toward the original, so the loop ends near
      // _originalScale.
      comeBackScale.x = Mathf.SmoothStep(_t.localScale.x, _originalScale.x, t);
      comeBackScale.y = Mathf.SmoothStep(_t.localScale.y, _originalScale.y, t);
      comeBackScale.z = Mathf.SmoothStep(_t.localScale.z, _originalScale.z, t);

      _t.localScale = comeBackScale;
      yield return null;
    }
    _numPlayedTimes++;
    // Restarts the wait that sets _isReady, so FixedUpdate begins the next cycle.
    StartCoroutine(waitStartDelay(_EndDelay));
    yield return null;


  } // scaleTransform()
} // SD_FX_gameObject
