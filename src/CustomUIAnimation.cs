/*
 * Either swaps a static object for an animated one or punch-scales a transform when Play is
 * called. Stop restores the static look and hides the effect object. With _autoStop, Update counts
 * the time since Play and calls Stop once it passes _duration.
 */
using DG.Tweening;
using FC;
using UnityEngine;

public class CustomUIAnimation : MonoBehaviour
{
	public GameObject _static;
	public GameObject _animated;
	public float _duration = 1f;
	public bool _autoStop;
	public bool _rewindOnPlay;

	public bool _useScaleTween;
	public Transform _transformToScale;
	public float _additionalScale;
	public int _scaleLoops;
	public GameObject _vfx;

	float _timePlaying;
	bool _animating;

	/// <summary>
	/// In swap mode the object starts on its static version.
	/// </summary>
	void Awake()
	{
		if (!_useScaleTween)
		{
			if (_static != null)
				_static.SetActive(true);

			if (_animated != null)
				_animated.SetActive(false);
		}
	}

	void Update()
	{
		if (_autoStop && _animating)
		{
			_timePlaying += Time.deltaTime;

			if (_timePlaying > _duration)
				Stop();
		}
	}

	public void Play()
	{
		_animating = true;
		_timePlaying = 0f;

		if (!_useScaleTween)
		{
			if (_static != null)
				_static.SetActive(false);

			if (_animated != null)
				_animated.SetActive(true);

			// Rewinds the particle systems and skeleton animations so each Play starts them from
			// the beginning.
			if (_rewindOnPlay)
			{
				FCUtils.RewindParticleSystems(_animated);
				FCUtils.RewindSkeletonAnimations(_animated);
			}
		}
		else
		{
			if (_vfx != null)
				_vfx.SetActive(true);

			var t = _transformToScale;

			// Falls back to this object's own transform when none is assigned.
			if (t == null)
				t = transform;

			// Each punch lasts _duration divided by _scaleLoops, so 1 s with 2 loops gives two 0.5
			// s punches that fill the duration.
			t.DOPunchScale(
				new Vector3(_additionalScale, _additionalScale, _additionalScale),
				_duration / _scaleLoops, 0, 0f).SetLoops(_scaleLoops);
		}
	}

	public void Stop()
	{
		_animating = false;

		if (!_useScaleTween)
		{
			if (_static != null)
				_static.SetActive(true);

			if (_animated != null)
				_animated.SetActive(false);
		}

		if (_vfx != null)
			_vfx.SetActive(false);
	}
}
