/*
 * Runs a big-win presentation through the In, Idle and Out coroutines and the OnSkip hook. In
 * scales the panel on non-widescreen screens and hides the collect button until the score count-up
 * stops. It also fades in or shows the count-up text, starts the particle effects and can add a
 * black layer. Idle queues a chain of title Spine animations and looping extra idles, and hides
 * the last-win text. Out waits for animTime plus _hideDelay, plays the out animations, fades
 * everything and brings the last-win text back. _skipped lets OnSkip end Out's wait early, and
 * _hiding makes OnSkip ignore input once Out has started.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SMB2BigWinAnimator : BigWinAnimator
{
	/// <summary>
	/// Spine object with per-phase animation names; this class plays only _idle (queued in Idle)
	/// and _out (queued in Out).
	/// </summary>
	[Serializable]
	public class SpineAnimationSetup
	{
		public SkeletonAnimation _animation;

		public string _in;

		public string _idle;

		public string _out;
	}

	[SerializeField]
	private BigWinTextTitle _title;

	/// <summary>
	/// Title animation names that Idle queues in order; the last one loops and is also the one
	/// OnSkip jumps to.
	/// </summary>
	[SerializeField]
	private string[] _idleAnimNames;

	/// <summary>
	/// Seconds used by Out for the count-up fade and the black-layer removal, and how long Out
	/// waits before restoring the layer order.
	/// </summary>
	[SerializeField]
	private float _spineAnimTime;

	/// <summary>
	/// Delay given to every queued idle animation when no index is extended; otherwise only the
	/// animation right after the extended one uses it, plus _idleAnimExtendTime.
	/// </summary>
	[SerializeField]
	private float _transitionDelay;

	[SerializeField]
	private TextBoxProxy _countUp;

	[SerializeField]
	private ParticleSystem[] _fx;

	[SerializeField]
	private bool _useBlackLayer;

	[SerializeField]
	private float _idleAnimExtendTime;

	[SerializeField]
	private bool _fadeInCountUpText;

	[SerializeField]
	private float _countUpTextFadeTime;

	[SerializeField]
	private float _countUpTextFadeDelay;

	[SerializeField]
	private CanvasGroup _collectButton;

	/// <summary>
	/// Added to animTime for Out's wait, and also used as the start delay of each extra animation's
	/// out clip.
	/// </summary>
	[SerializeField]
	private float _hideDelay = 2f;

	/// <summary>
	/// Factor applied to the panel's current scale in In when the screen is not widescreen.
	/// </summary>
	[SerializeField]
	private float _tabletSizeAdjustment = 1f;

	[SerializeField]
	private float _blackLayerAlpha = 0.88f;

	/// <summary>
	/// -1 turns extension off; any other value makes that idle entry loop and delays the entry
	/// after it.
	/// </summary>
	[SerializeField]
	private int _idleAnimIndexToExtend = -1;

	[SerializeField]
	private bool _fadeWinAreaText = true;

	[SerializeField]
	private List<SpineAnimationSetup> _extraAnimations = new List<SpineAnimationSetup>();

	/// <summary>
	/// Set by OnSkip, checked each frame of Out's wait, cleared at the end of Out.
	/// </summary>
	private bool _skipped;

	/// <summary>
	/// True from the start of Out until its end; OnSkip returns at once while it is set.
	/// </summary>
	private bool _hiding;

	/// <summary>
	/// Each time the component is enabled, re-enables every configured extra Spine object and
	/// rewinds its skeleton animations; null entries are skipped.
	/// </summary>
	private void OnEnable()
	{
		for (int i = 0; i < this._extraAnimations.Count; i++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[i];
			if (spineAnimationSetup._animation != null)
			{
				FCUtils.SafeSetStatus(spineAnimationSetup._animation, true);
				FCUtils.RewindSkeletonAnimations(spineAnimationSetup._animation.gameObject);
			}
		}
	}

	public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
		if (!Brain._widescreen)
		{
			bigWinT.localScale *= this._tabletSizeAdjustment;
		}
		if (this._collectButton != null)
		{
			BigWinText bigWinText = Core.Get<BigWinText>();
			if (bigWinText != null)
			{
				// The handler fades the collect button in once the count-up stops; Out removes
				// this subscription.
				bigWinText.OnStopScoreAnimation += this.OnStopScoreAnimation;
			}
			this._collectButton.alpha = 0f;
		}
		if (this._fadeInCountUpText)
		{
			// Alpha is snapped to 0 at once, then tweened to 1 over _countUpTextFadeTime after
			// _countUpTextFadeDelay.
			this._countUp.FadeColor(0f, 0f, false);
			this._countUp.DOFade(1f, this._countUpTextFadeTime).SetDelay(this._countUpTextFadeDelay);
		}
		else
		{
			this._countUp.color = Color.white;
		}
		this.ShowFX();
		if (this._useBlackLayer)
		{
			UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 0f, 0f, this._blackLayerAlpha);
			// Puts the black layer on the "Default" sorting layer at order 0; Out restores the
			// order after removing the layer.
			UiManager.instance.SetBlackLayerOrder("Default", 0);
		}
		yield break;
	}

	private void OnStopScoreAnimation()
	{
		if (this._collectButton != null)
		{
			this._collectButton.DOFade(1f, 0.3f);
		}
	}

	public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		if (this._idleAnimNames != null && this._idleAnimNames.Length > 0)
		{
			int i = 0;
			int count = this._idleAnimNames.Length;
			while (i < count)
			{
				// Only the last name loops by default. With three names and index -1, entries 0
				// and 1 play once and entry 2 loops, each with _transitionDelay. With index 0,
				// entry 0 loops, entry 1 gets _transitionDelay + _idleAnimExtendTime, and entry 2
				// loops with delay 0.
				bool loop = i == count - 1;
				float delay = 0f;
				if (this._idleAnimIndexToExtend != -1)
				{
					if (i == this._idleAnimIndexToExtend)
					{
						loop = true;
					}
					if (i == this._idleAnimIndexToExtend + 1)
					{
						delay = this._transitionDelay + this._idleAnimExtendTime;
					}
				}
				else
				{
					delay = this._transitionDelay;
				}
				this._title.GetSpineAnimation().state.AddAnimation(0, this._idleAnimNames[i], loop, delay);
				i++;
			}
		}
		for (int j = 0; j < this._extraAnimations.Count; j++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[j];
			if (spineAnimationSetup._animation != null)
			{
				spineAnimationSetup._animation.state.AddAnimation(0, spineAnimationSetup._idle, true, 0f);
			}
		}
		if (this._fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
		{
			// Hides the last-win text instantly while the big win is up; Out fades it back in over
			// 0.3 s.
			CreditBalance.instanceLastWin._textBox.FadeColor(0f, 0f, false);
		}
		yield break;
	}

	public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		this._hiding = true;
		this.HideFX();
		if (this._collectButton != null)
		{
			this._collectButton.DOFade(0f, 0.3f);
			BigWinText bigWinText = Core.Get<BigWinText>();
			if (bigWinText != null)
			{
				bigWinText.OnStopScoreAnimation -= this.OnStopScoreAnimation;
			}
		}
		// For example, animTime 3 and _hideDelay 2 give a 5-second wait. The loop yields one frame
		// before checking _skipped, so even an earlier skip waits at least one frame.
		float endTime = Time.time + animTime + this._hideDelay;
		while (Time.time < endTime)
		{
			yield return 1;
			if (this._skipped)
			{
				break;
			}
		}
		this._title.Hide(-1f, false);
		for (int i = 0; i < this._extraAnimations.Count; i++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[i];
			if (spineAnimationSetup._animation != null)
			{
				// Drops the looping idle before queuing the one-shot out clip with _hideDelay as
				// its delay.
				spineAnimationSetup._animation.state.ClearTracks();
				spineAnimationSetup._animation.state.AddAnimation(0, spineAnimationSetup._out, false, this._hideDelay);
			}
		}
		this._countUp.DOFade(0f, this._spineAnimTime);
		if (this._useBlackLayer)
		{
			UiManager.instance.RemoveBlackLayer(this._spineAnimTime, 0f);
		}
		yield return new WaitForSeconds(this._spineAnimTime);
		if (this._useBlackLayer)
		{
			UiManager.instance.RestoreBlackLayerOrder();
		}
		// Clearing both flags lets the next show accept a skip again.
		this._skipped = false;
		this._hiding = false;
		if (this._fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
		{
			CreditBalance.instanceLastWin._textBox.FadeColor(1f, 0.3f, false);
		}
		yield break;
	}

	/// <summary>
	/// Works at most once per show and not after Out has begun. It fades the collect button in
	/// quickly. If the title's track 0 is not already on the last idle name, it clears the tracks
	/// and sets that animation looping. Missing title, name array or current entry is logged and
	/// stops the method.
	/// </summary>
	public override void OnSkip()
	{
		if (this._skipped || this._hiding)
		{
			return;
		}
		this._skipped = true;
		if (this._collectButton != null)
		{
			this._collectButton.DOFade(1f, 0.1f);
		}
		if (this._title == null)
		{
			FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: _title is null!");
		}
		else
		{
			SkeletonAnimation spineAnimation = this._title.GetSpineAnimation();
			if (spineAnimation != null && spineAnimation.state != null)
			{
				if (this._idleAnimNames == null)
				{
					FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: _idleAnimNames is null!");
					return;
				}
				if (spineAnimation.state == null || spineAnimation.state.GetCurrent(0) == null)
				{
					FC.Debug.LogError("SMB2BigWinAnimator.OnSkip: anim.state.GetCurrent(0) is null!");
					return;
				}
				if (this._idleAnimNames.Length > 0 && spineAnimation.state.GetCurrent(0).animation.name != this._idleAnimNames[this._idleAnimNames.Length - 1])
				{
					spineAnimation.state.ClearTracks();
					spineAnimation.state.SetAnimation(0, this._idleAnimNames[this._idleAnimNames.Length - 1], true);
				}
			}
		}
	}

	/// <summary>
	/// Activates each effect object and turns emission on for it and for every particle system
	/// under it, since GetComponentsInChildren includes the root.
	/// </summary>
	private void ShowFX()
	{
		if (this._fx != null)
		{
			ParticleSystem[] fx = this._fx;
			for (int i = 0; i < fx.Length; i++)
			{
				ParticleSystem particleSystem = fx[i];
				particleSystem.gameObject.SetActive(true);
				ParticleSystem[] componentsInChildren = particleSystem.GetComponentsInChildren<ParticleSystem>();
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					ParticleSystem particleSystem2 = componentsInChildren[j];
					particleSystem2.enableEmission = true;
				}
			}
		}
	}

	/// <summary>
	/// Only turns emission off and leaves the objects active, so particles already emitted play
	/// out.
	/// </summary>
	private void HideFX()
	{
		if (this._fx != null)
		{
			ParticleSystem[] fx = this._fx;
			for (int i = 0; i < fx.Length; i++)
			{
				ParticleSystem particleSystem = fx[i];
				ParticleSystem[] componentsInChildren = particleSystem.GetComponentsInChildren<ParticleSystem>();
				for (int j = 0; j < componentsInChildren.Length; j++)
				{
					ParticleSystem particleSystem2 = componentsInChildren[j];
					particleSystem2.enableEmission = false;
				}
			}
		}
	}
}
