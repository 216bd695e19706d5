/*
 * Drives a progress bar display. It sets the fill through either an effects bar or a plain
 * progress control, mirrors the value to an optional extra bar, and plays increase or full sounds
 * for animated changes. It also switches a 3, 4 or 5 reel picture, rebuilds segment markers from a
 * template, and shows a highlight and one-shot fill effects under a root transform. The highlight
 * is created once in Awake and only toggled afterwards.
 */
#pragma warning disable 618, 1591

using UnityEngine;
using ZENLANIX;
using System.Collections.Generic;

public class FillBar : MonoBehaviour
{
	[SerializeField]
	private SD_ProgressBar _progressBar;
	public Transform _targetPos;
	public Transform _image;
	public Transform _scale;

	public Transform _barSegmentPrefab;

	[SerializeField]
	private Transform _fillFXPrefab;
	[SerializeField]
	private Transform _fillFXPrefabTablet;
	[SerializeField]
	private Transform _barHighlightPrefab;
	[SerializeField]
	private Transform _root;
	private Transform _barHighlight;

	// if not using fx progress
	public ProgressBarControl _progress;
	public FxProgressBar _fxBarProgress;
	public bool _useFxProgressBar;

	// reel display
	public SpriteRenderer _reel5;
	public SpriteRenderer _reel4;
	public SpriteRenderer _reel3;

	[Header("FX")]
	public GameObject _fxBarFull;
	public Transform _textBoxVfx;
	public Transform _textBoxVfxParent;

	[Header("SFX")]
	public FCSoundClip _progressIncrease;
	public FCSoundClip _progressFull;

	private List<Transform> _segments = new List<Transform>();

	private void Awake()
	{
		_barHighlight = FCUtils.InstantiateAsChild(_barHighlightPrefab, _root, true);
		FCUtils.SafeSetStatus(_barHighlight, false);
	}

	public void ShowReel(int reel)
	{
		// Only 3, 4 and 5 have cases; any other value leaves the reel pictures as they were.
		switch (reel)
		{
			case 5:
				_reel5.gameObject.SetActive(true);
				_reel4.gameObject.SetActive(false);
				_reel3.gameObject.SetActive(false);
				break;
			case 4:
				_reel5.gameObject.SetActive(false);
				_reel4.gameObject.SetActive(true);
				_reel3.gameObject.SetActive(false);
				break;
			case 3:
				_reel5.gameObject.SetActive(false);
				_reel4.gameObject.SetActive(false);
				_reel3.gameObject.SetActive(true);
				break;
		}
	}

	public void ShowSegments(int count)
	{
		// Segments are rebuilt only when the count changes. Then all old copies are destroyed, and
		// count new ones are cloned from the template and parented beside it. The template itself
		// is never destroyed.
		if (_segments.Count == count) return;
		foreach (Transform segment in _segments)
		{
			Destroy(segment.gameObject);
		}
		_segments.Clear();
		for (int i = 0; i < count; i++)
		{
			Transform segment = Instantiate(_barSegmentPrefab);
			segment.gameObject.SetActive(true);
			segment.SetParent(_barSegmentPrefab.parent, false);
			_segments.Add(segment);
		}
	}

	public void ShowBarFillFX(bool status)
	{
		_fxBarFull.SetActive(status);
	}


	public void SetValue(float amount, bool immediate = false)
	{
		if (_useFxProgressBar)
		{
			// The third argument is true while the amount is below 1, e.g. 0.6 passes true and 1
			// passes false.
			_fxBarProgress.SetValue(amount, immediate, amount < 1);
			if (amount > 0 && !immediate)
			{
				// A text effect is spawned only for an animated change above zero.
				FCUtils.InstantiateAsChild(_textBoxVfx, _textBoxVfxParent, false);
			}
		}
		else
		{
			_progress.SetValue(amount, immediate);
		}

		if (!immediate)
		{
			// Immediate sets play no sound. Amounts of 1 or more play the full sound, amounts
			// between 0 and 1 play the increase sound, and zero or less plays nothing.
			if (amount >= 1)
			{
				if (FCSoundClip.IsValid(_progressFull))
				{
					AudioPlayer.instance.PlaySoundEffect(_progressFull);
				}
			}
			else if (amount > 0)
			{
				if (FCSoundClip.IsValid(_progressIncrease))
				{
					AudioPlayer.instance.PlaySoundEffect(_progressIncrease);
				}
			}
		}

		if (_progressBar != null)
		{
			_progressBar.SetValue(amount, immediate);
		}
	}

	public void AnimateOnFill()
	{
		// Widescreen picks the widescreen prefab, otherwise the tablet one; a missing prefab skips
		// the effect.
		Transform prefab = Brain._widescreen ? _fillFXPrefab : _fillFXPrefabTablet;
		if (prefab != null)
		{
			var segment = FCUtils.InstantiateAsChild(prefab, _root, true);
			segment.gameObject.SetActive(true);
		}
	}

	public void HighlightFilled()
	{
		FCUtils.SafeSetStatus(_barHighlight, true);
	}

	public void StopHighlightFilled()
	{
		FCUtils.SafeSetStatus(_barHighlight, false);
	}
}
