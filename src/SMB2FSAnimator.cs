/*
 * Shows a free-spins award with separate Spine setups for a first award and for a retrigger, when
 * more free spins are won. In picks the mode and switches between _anim and _retriggerAnim. It
 * also sets the title's hide animation name, starts the in animation and applies a skin matched to
 * the free-spin count. Idle queues the matching looping idle and fades in the start button. Out
 * fades the button, waits animTime, stops the effects, hides the title, plays out animations and
 * removes the black layer. The retrigger field carries the chosen mode from In through Idle to
 * Out, which clears it.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SMB2FSAnimator : BigWinAnimator
{
	[Serializable]
	public class SpineAnimationSetup
	{
		public SkeletonAnimation _animation;

		public string _in;

		public string _idle;

		public string _out;
	}

	/// <summary>
	/// Links a free-spin count to a skin name; GetSkin returns the first entry whose count equals
	/// the last spin's award.
	/// </summary>
	[Serializable]
	public class SkinInfo
	{
		public string _skinName;

		public int _numFreeSpinsWon;
	}

	[SerializeField]
	private SkeletonAnimation _anim;

	/// <summary>
	/// Optional; when null, GetAnim returns _anim in both modes and In does not toggle any objects.
	/// </summary>
	[SerializeField]
	private SkeletonAnimation _retriggerAnim;

	[SerializeField]
	private BigWinTextTitle _title;

	[SerializeField]
	private SkinInfo[] _skins;

	[SerializeField]
	private float _blackLayerAlpha = 0.88f;

	/// <summary>
	/// Duration of the black-layer removal and of Out's final wait before the layer order is
	/// restored.
	/// </summary>
	[SerializeField]
	private float _outAnimTime;

	[SerializeField]
	private string _inAnim;

	[SerializeField]
	private string _idleAnim;

	[SerializeField]
	private string _hideAnim;

	[SerializeField]
	private string _inRetriggerAnim;

	[SerializeField]
	private string _idleRetriggerAnim;

	[SerializeField]
	private string _hideRetriggerAnim;

	[SerializeField]
	private ParticleSystem[] _fx;

	[SerializeField]
	private CanvasGroup _startButton;

	[SerializeField]
	private bool _hideStartButtonOnRetrigger;

	[SerializeField]
	private bool _useBlackLayer;

	[SerializeField]
	private List<SpineAnimationSetup> _extraAnimations = new List<SpineAnimationSetup>();

	/// <summary>
	/// Set in In, read by Idle, Out and GetAnim, and reset at the end of Out.
	/// </summary>
	private bool retrigger;

	public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
		this.retrigger = false;
		this.ShowFX();
		if (this._startButton != null)
		{
			this._startButton.alpha = 0f;
		}
		string skin = this.GetSkin();
		// Retrigger mode needs both the in and hide retrigger names; if either is empty, the
		// normal path runs even when more spins were won.
		if (SlotMachine.instance.WonMoreFreeSpins(null) && !string.IsNullOrEmpty(this._hideRetriggerAnim) && !string.IsNullOrEmpty(this._inRetriggerAnim))
		{
			if (this._retriggerAnim != null)
			{
				FCUtils.SafeSetStatus(this._retriggerAnim, true);
				FCUtils.SafeSetStatus(this._anim, false);
			}
			this.retrigger = true;
			// Out later reads this name back from the title to play the hide clip on the retrigger
			// object.
			this._title._hideAnimName = this._hideRetriggerAnim;
			SkeletonAnimation anim = this.GetAnim(this.retrigger);
			// The skeleton is reset and its tracks cleared before queuing, and the skin is applied
			// after the entry is queued.
			anim.Reset();
			anim.state.ClearTracks();
			anim.state.AddAnimation(0, this._inRetriggerAnim, false, 0f);
			if (skin != null)
			{
				anim.Skeleton.SetSkin(skin);
			}
		}
		else
		{
			if (this._retriggerAnim != null)
			{
				FCUtils.SafeSetStatus(this._anim, true);
				FCUtils.SafeSetStatus(this._retriggerAnim, false);
			}
			this._title._hideAnimName = this._hideAnim;
			// With no _inAnim nothing plays here, and Idle resets the skeleton before adding the
			// idle loop.
			if (!string.IsNullOrEmpty(this._inAnim))
			{
				SkeletonAnimation anim = this.GetAnim(this.retrigger);
				anim.state.SetAnimation(0, this._inAnim, false);
				if (skin != null)
				{
					anim.Skeleton.SetSkin(skin);
				}
			}
		}
		for (int i = 0; i < this._extraAnimations.Count; i++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[i];
			if (spineAnimationSetup._animation != null)
			{
				spineAnimationSetup._animation.state.ClearTracks();
				spineAnimationSetup._animation.state.AddAnimation(0, spineAnimationSetup._in, false, 0f);
			}
		}
		if (this._useBlackLayer)
		{
			UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 0f, 0f, this._blackLayerAlpha);
			UiManager.instance.SetBlackLayerOrder("Default", 0);
		}
		yield break;
	}

	public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		// The idle name follows the mode chosen in In; an empty name skips the main object but
		// still runs the extra animations and the button fade.
		string animName = this.retrigger ? this._idleRetriggerAnim : this._idleAnim;
		if (!string.IsNullOrEmpty(animName))
		{
			SkeletonAnimation anim = this.GetAnim(this.retrigger);
			if (!this.retrigger && string.IsNullOrEmpty(this._inAnim))
			{
				anim.Reset();
			}
			anim.state.AddAnimation(0, animName, true, 0f);
			string skin = this.GetSkin();
			if (skin != null)
			{
				anim.Skeleton.SetSkin(skin);
			}
		}
		for (int i = 0; i < this._extraAnimations.Count; i++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[i];
			if (spineAnimationSetup._animation != null)
			{
				spineAnimationSetup._animation.state.AddAnimation(0, spineAnimationSetup._idle, true, 0f);
			}
		}
		// In retrigger mode with _hideStartButtonOnRetrigger set, the start button stays at the
		// alpha 0 set in In.
		if (this.retrigger && this._hideStartButtonOnRetrigger)
		{
		}
		else if (this._startButton != null)
		{
			this._startButton.DOFade(1f, 0.3f);
		}
		yield break;
	}

	public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		if (this.retrigger && this._hideStartButtonOnRetrigger)
		{
		}
		else if (this._startButton != null)
		{
			this._startButton.DOFade(0f, 0.3f);
		}
		// Waits the full animTime; there is no skip path in this class.
		yield return new WaitForSeconds(animTime);
		this.HideFX();
		this._title.Hide(-1f, false);
		// The hide clip is queued on the retrigger object only when one is assigned.
		if (this.retrigger && this._retriggerAnim != null)
		{
			this.GetAnim(this.retrigger).state.ClearTracks();
			this.GetAnim(this.retrigger).state.AddAnimation(0, this._title._hideAnimName, false, 0f);
		}
		for (int i = 0; i < this._extraAnimations.Count; i++)
		{
			SpineAnimationSetup spineAnimationSetup = this._extraAnimations[i];
			if (spineAnimationSetup._animation != null)
			{
				spineAnimationSetup._animation.state.ClearTracks();
				spineAnimationSetup._animation.state.AddAnimation(0, spineAnimationSetup._out, false, 0f);
			}
		}
		if (this._useBlackLayer)
		{
			UiManager.instance.RemoveBlackLayer(this._outAnimTime, 0f);
		}
		yield return new WaitForSeconds(this._outAnimTime);
		if (this._useBlackLayer)
		{
			UiManager.instance.RestoreBlackLayerOrder();
		}
		this.retrigger = false;
		yield break;
	}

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

	/// <summary>
	/// Returns null when the last spin awarded no free spins or no entry matches, and callers then
	/// leave the skin unchanged. For example, an award of 10 with entries for 8 and 10 returns the
	/// name paired with 10.
	/// </summary>
	private string GetSkin()
	{
		int freeSpins = SlotMachine.instance._lastSpinResultSummary._freeSpins;
		if (freeSpins > 0)
		{
			SkinInfo[] skins = this._skins;
			for (int i = 0; i < skins.Length; i++)
			{
				SkinInfo skinInfo = skins[i];
				if (skinInfo._numFreeSpinsWon == freeSpins)
				{
					return skinInfo._skinName;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Falls back to _anim whenever retrigger is false or no retrigger object is assigned.
	/// </summary>
	private SkeletonAnimation GetAnim(bool retrigger)
	{
		if (retrigger && this._retriggerAnim != null)
		{
			return this._retriggerAnim;
		}
		return this._anim;
	}
}
