/*
 * Moves _root along local X forever: out to minus the distance, across to plus it, then back to
 * zero.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;

public class AutoPath : MonoBehaviour {
  public float _pathDistance;
  public float _pathTime;
  public Transform _root;

  void Start() {
    // The legs take 25%, 50% and 25% of _pathTime, so with time 4 they run 1s, 2s and 1s.
    DOTween.Sequence().Append(_root.DOLocalMoveX(-_pathDistance, _pathTime * 0.25f).SetEase(Ease.Linear)).Append(_root.DOLocalMoveX(_pathDistance, _pathTime * 0.50f).SetEase(Ease.Linear)).Append(_root.DOLocalMoveX(0, _pathTime * 0.25f).SetEase(Ease.Linear)).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
  }
}
