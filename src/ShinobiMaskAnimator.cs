/*
 * Animates a banner reveal by stretching either the mask transform or the big-win transform
 * horizontally, chosen by _useMaskTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShinobiMaskAnimator : MonoBehaviour
{
	public Transform _maskTransform;
	public Transform _bigWinTransform;
	public Mask[] _masks;

	public bool _useMaskTransform;

	private void Awake()
	{
		if (!_useMaskTransform)
		{
			foreach (Mask m in _masks)
			{
				m.enabled = false;
			}
		}
	}

	private void OnEnable()
	{
		float dur = _useMaskTransform ? 1.2F : 0.5F;
		Transform use = _useMaskTransform ? _maskTransform : _bigWinTransform;
		if (use != null)
		{
			// X starts at zero, so the target widens to full size after a 0.5 second delay.
			use.localScale = new Vector3(0F, 1F, 1F);
			use.DOScale(Vector3.one, dur).SetDelay(0.5F).SetEase(Ease.OutQuad);
		}
	}
}
