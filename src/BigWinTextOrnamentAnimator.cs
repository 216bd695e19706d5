/*
 * Grows its transform from zero to its set scale after _delay plus _delayDelta on Awake, e.g. 1.3s
 * for 1 and 0.3; Hide shrinks it back.
 */
using DG.Tweening;
using UnityEngine;

public class BigWinTextOrnamentAnimator : MonoBehaviour
{
	public float _delay = 1f;

	public float _animationTime = 0.2f;

	public float _delayDelta;

	private Transform _t;

	private void Awake()
	{
		_t = base.transform;
		ShortcutExtensions.DOScale(_t, Vector3.zero, _animationTime).SetDelay(_delay + _delayDelta).SetEase(Ease.Linear).From();
	}

	public void Hide()
	{
		ShortcutExtensions.DOScale(_t, Vector3.zero, 0.4f).SetEase(Ease.Linear).SetDelay(0.1f);
	}
}
