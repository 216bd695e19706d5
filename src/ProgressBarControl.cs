/*
 * Sizes a fill RectTransform against the measured rect of a track, either instantly or with a
 * DOTween size tween, and scales an optional VFX transform along the active axis. The track size
 * is cached in Init and read again after a reparent. That re-read waits three frames, and if the
 * object was inactive it is deferred until the next OnEnable.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ProgressBarControl : TweenProgressBarControl
{
	public RectTransform _fillBar;
	public RectTransform _track;
	public float _minWidth;
	public float _minHeight;
	public Transform _scaledVFX;
	public Orientation _orientation = Orientation.Horizontal;

	float _maxWidth;
	float _maxHeight;

	private bool _pendingReparent;
	private bool _initialized;

	void Awake ()
	{
		Init();
	}

	private void Init()
	{
		if (_maxHeight == 0 && _track != null)
		{ 
			_maxHeight = _track.rect.height;
		}

		if (_track != null)
		{
			_maxWidth = _track.rect.width;
			_maxHeight = _track.rect.height;
		}

		_initialized = true;
	}

	public override void OnReParent()
	{
		if (gameObject.activeSelf)
		{
			StartCoroutine(ReParentCor());
		}
		else
		{
			// An inactive object can't start a coroutine, so the request waits for OnEnable.
			_pendingReparent = true;
		}
	}

	void OnEnable()
	{
		if (_pendingReparent)
		{
			StartCoroutine(ReParentCor());
			_pendingReparent = false;
		}
	}

	private void DoReParent()
	{
		if (_track != null)
		{
			_maxWidth = _track.rect.width;
			_maxHeight = _track.rect.height;
		}

		StopTween();
		UpdateView(_percent, true);
	}

	private IEnumerator ReParentCor()
	{
		// The track rect is measured again only after three frames, giving the new parent's layout
		// time to update it first.
		yield return 1;
		yield return 1;
		yield return 1;
		DoReParent();
	}

	private void UpdateOrientation(Orientation orientation)
	{
		if (orientation == _orientation)
			return;
		
		_orientation = orientation;

		UpdateView(_percent, true);
	}

	protected override void UpdateViewInstant(float percent)
	{
		if (_fillBar != null)
		{
			_fillBar.sizeDelta = GetAnimatedVal(percent);

			if( _scaledVFX != null )
			{
				// The VFX scale uses the raw percent on the active axis and ignores _minWidth and
				// _minHeight.
				_scaledVFX.localScale = new Vector3( (_orientation == Orientation.Horizontal ? percent : 1f), (_orientation == Orientation.Vertical ? percent : 1f), 1f);
			}
		}
    }

	protected override void UpdateViewAnimated(float percent, float overrideDelay)
    {
        if (_fillBar != null)
        {
			_tween = _fillBar.DOSizeDelta(GetAnimatedVal(percent), _easeTime).SetEase(_easeType);

			if (_scaledVFX != null)
            {
				_scaledVFX.localScale = new Vector3((_orientation == Orientation.Horizontal ? percent : 1f), (_orientation == Orientation.Vertical ? percent : 1f), 1f);
            }
        }
    }

	private Vector2 GetAnimatedVal(float percent)
	{
		// This handles calls that arrive before Awake has run.
		if (!_initialized)
		{
			Init();
		}
		
		Vector2 vec = new Vector2(_maxWidth, _maxHeight);

		switch (_orientation)
		{
		case Orientation.Horizontal:
			// For example, with min 10, track width 210 and percent 0.5, the width is 10 + 0.5 *
			// 200 = 110, and the height keeps the full track size.
			vec.x = _minWidth + (percent * (_maxWidth - _minWidth));
			break;
		case Orientation.Vertical:
			vec.y = _minHeight + (percent * (_maxHeight - _minHeight));
			break;
		}

	
		return vec;
	}

	
	public enum Orientation
	{
		Horizontal,
		Vertical

	}
}
