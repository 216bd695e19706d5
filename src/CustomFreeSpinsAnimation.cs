/*
 * Shows a custom free-spins animation in place of the default effect. When free spins start, the
 * prefab is spawned under the reels holder after _spawnDelay, and it is destroyed just before the
 * free-spins summary. The ShouldUseDefaultFreeSpinsEffect handler always answers false.
 */
using ZENLANIX;
using System.Collections;
using UnityEngine;

public class CustomFreeSpinsAnimation : MonoBehaviour
{
  public Transform _animationPrefab;
  public float _spawnDelay;
  public bool _useOverrideVectors;
  public Vector3 _localPos;
  public Vector3 _localScale;

  private Transform _animation;
  private SlotMachine _slotMachine;

  void Awake()
  {
    _slotMachine = SlotMachine.instance;
    _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
    _slotMachine.OnBeforeFreeSpinsSummary += OnBeforeFreeSpinsSummary;
    _slotMachine.ShouldUseDefaultFreeSpinsEffect += ShouldUseDefaultFreeSpinsEffect;
  }

  void OnDestroy()
  {
    _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
    _slotMachine.OnBeforeFreeSpinsSummary -= OnBeforeFreeSpinsSummary;
    _slotMachine.ShouldUseDefaultFreeSpinsEffect -= ShouldUseDefaultFreeSpinsEffect;
  }

  private void OnStartFreeSpins(int numSpins)
  {
    // Destroying first keeps at most one tracked instance if free spins start again while one is
    // shown.
    DestroyAnimation();
    StartCoroutine(SpawnAfterDelay());
  }

  private IEnumerator SpawnAfterDelay()
  {
    yield return new WaitForSeconds(_spawnDelay);
    if (_animationPrefab != null)
    {
      _animation = Instantiate(_animationPrefab);
      _animation.SetParent(_slotMachine._reelsHolder);
      // The override path sets position and scale but keeps the prefab's rotation; the default
      // path zeroes position and rotation and keeps the prefab's scale.
      if (_useOverrideVectors)
      {
        _animation.localPosition = _localPos;
        _animation.localScale = _localScale;
      }
      else
      {
        _animation.localPosition = Vector3.zero;
        _animation.localRotation = Quaternion.identity;
      }
    }
  }

  private void OnBeforeFreeSpinsSummary(double freeSpinPayout)
  {
    DestroyAnimation();
  }

  private bool ShouldUseDefaultFreeSpinsEffect()
  {
    return false;
  }

  private void DestroyAnimation()
  {
    if (_animation != null)
    {
      Destroy(_animation.gameObject);
      _animation = null;
    }
  }
}
