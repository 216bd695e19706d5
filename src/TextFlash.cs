/*
 * While enabled, fades the text colour back and forth between _color1 and _color2, and kills the
 * tween on disable.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class TextFlash : MonoBehaviour
{
	public Color _color1;

	public Color _color2;

	public float _animTime;

	public TextMeshProUGUI _tmPro;

	private Tween _tween;

	private void OnEnable()
	{
		// t goes linearly from 0 to 1 over _animTime, and endless yoyo loops reverse it each
		// cycle.
		_tween = DOTween.To(() => 0f, delegate(float t)
		{
			_tmPro.color = Color.Lerp(_color1, _color2, t);
		}, 1f, _animTime).SetLoops(-1, LoopType.Yoyo)
			.SetEase(Ease.Linear);
	}

	private void OnDisable()
	{
		if (_tween != null)
		{
			_tween.Kill();
			_tween = null;
		}
	}
}
