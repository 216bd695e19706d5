/*
 * Drives the big-win title through either a Spine skeleton or DOTween scale and fade tweens. Awake
 * records the starting scale and the extra sprite's color. Reset restores these on every enable.
 * Hide plays the named Spine hide animation when there is one, and otherwise shrinks toward the
 * target scale and fades the extra sprite. ToggleOfAKindCaption switches captions either by Spine
 * skin or by toggling two caption objects.
 */
using DG.Tweening;
using Spine;
using UnityEngine;

public class BigWinTextTitle : MonoBehaviour
{
	[Header("Animation Settings")]
	public bool _defaultAnimateIn;

	public Vector3 _targetScale = Vector3.zero;

	public float _animationOutTime = 0.4f;

	public float _animationInTime = 0.4f;

	public float _delay = 0.1f;

	public BoolOvr _showCoinFountainOvr;

	public Transform _defaultCaption;

	public Transform _fiveInARowCaption;

	public string _bigWinSkinName = "default";

	public TextBoxProxy _textLabelOverride;

	public SpriteRenderer _extra;

	[Header("Spine")]
	public SkeletonAnimation _spineAnimation;

	public string _hideAnimName;

	public string _ofAKindSkinName;

	private Transform _t;

	private Vector3 _normalScale;

	private Color _extraNormalColor;

	private void Awake()
	{
		_t = base.transform;
		_normalScale = _t.localScale;
		if (_extra != null)
		{
			_extraNormalColor = _extra.color;
		}
	}

	private void OnEnable()
	{
		Reset();
		if (_spineAnimation != null)
		{
			_spineAnimation.gameObject.SetActive(true);
			FCUtils.RewindSkeletonAnimations(_spineAnimation.gameObject);
		}
	}

	public SkeletonAnimation GetSpineAnimation()
	{
		return _spineAnimation;
	}

	public void Hide(float delayOverride = -1f, bool resetAnimation = false)
	{
		// A negative override, the default -1, means _delay is used; Hide(0) starts at once.
		float delay = ((!(delayOverride >= 0f)) ? _delay : delayOverride);
		if (_spineAnimation != null && !string.IsNullOrEmpty(_hideAnimName))
		{
			if (resetAnimation)
			{
				_spineAnimation.Reset();
			}
			// Clearing the tracks first makes the queued hide animation the only entry on track 0.
			_spineAnimation.state.ClearTracks();
			_spineAnimation.state.AddAnimation(0, _hideAnimName, false, delay);
			return;
		}
		ShortcutExtensions.DOScale(_t, _targetScale, _animationOutTime).SetEase(Ease.Linear).SetDelay(delay)
			.SetId("hide");
		if (_extra != null)
		{
			// The fade starts at 70% of the delay, e.g. 0.07s with the default 0.1s, ahead of the
			// scale-down.
			ShortcutExtensions43.DOFade(_extra, 0f, _animationOutTime).SetDelay(delay * 0.7f).SetId("hide");
		}
	}

	public void Reset()
	{
		// Kills every tween tagged "hide", including those of other objects, before the saved
		// scale and color are restored.
		DOTween.Kill("hide");
		_t.localScale = _normalScale;
		if (_extra != null)
		{
			_extra.color = _extraNormalColor;
		}
	}

	public void ToggleOfAKindCaption(bool active)
	{
		if (active)
		{
			if (_spineAnimation != null && _ofAKindSkinName.IsNotEmpty())
			{
				_spineAnimation.initialSkinName = _ofAKindSkinName;
				_spineAnimation.Reset();
			}
			else if (_defaultCaption != null && _fiveInARowCaption != null)
			{
				_defaultCaption.gameObject.SetActive(false);
				_fiveInARowCaption.gameObject.SetActive(true);
			}
		}
		else if (_spineAnimation != null)
		{
			if (_bigWinSkinName.IsNotEmpty())
			{
				_spineAnimation.initialSkinName = _bigWinSkinName;
			}
			_spineAnimation.Reset();
		}
		else if (_defaultCaption != null && _fiveInARowCaption != null)
		{
			_defaultCaption.gameObject.SetActive(true);
			_fiveInARowCaption.gameObject.SetActive(false);
		}
	}

	private void HideAnim(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (_spineAnimation != null)
		{
			_spineAnimation.gameObject.SetActive(false);
		}
	}
}
