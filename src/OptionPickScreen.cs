/*
 * Runs a pick-one-option popup: Show scales it in, or hands control to an OnBeforeShow subscriber,
 * then enables extra objects and starts picking on every button. The first button click raises
 * OnOptionSelect, plays the select sound and starts a countdown in Update, and every click ends
 * picking on all buttons. When the countdown runs out, __isRunning clears. Hide waits for that and
 * for _isReady from the show completion, then disables the extras, collapses the scale and
 * restores saved music.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OptionPickScreen : MonoBehaviour, iWindow
{
	/// <summary>
	/// When false, SetBlackStatus returns without touching the black layer.
	/// </summary>
	public bool _setBlackStatus = true;

	/// <summary>
	/// Seconds the default scale-in tween waits; unused when OnBeforeShow has subscribers.
	/// </summary>
	public float _delayBeforeShow = 2f;

	public List<OptionPickScreenButton> _buttons;

	public GameObject[] _enableOnShow;

	public FCSoundClip _selectSound;

	public FCSoundClip _showSound;

	public FCSoundClip _hideSound;

	public FCMusicClip _music;

	/// <summary>
	/// Assigned in Awake, so the last instance to wake is the one held here.
	/// </summary>
	public static OptionPickScreen _instance;

	private bool _optionSelected;

	private bool __isRunning;

	private bool _closing;

	/// <summary>
	/// Seconds Update counts down after a selection before __isRunning clears.
	/// </summary>
	private float _closingDelay = 2.8f;

	private bool _isReady;

	public event Action<OptionPickScreenButton> OnOptionSelect;

	/// <summary>
	/// Subscribers receive the show-completion callback and must invoke it, or the buttons never
	/// start and Hide stays blocked.
	/// </summary>
	public event Action<Action> OnBeforeShow;

	private void Awake()
	{
		OptionPickScreen._instance = this;
	}

	public virtual void SetBlackStatus(bool status)
	{
		if (!this._setBlackStatus)
		{
			return;
		}
		if (status)
		{
			UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 1f, 0f, 0.88f);
		}
		else
		{
			UiManager.instance.RemoveBlackLayer(1f, 0f);
		}
	}

	public bool _isRunning
	{
		get
		{
			return this.__isRunning;
		}
	}

	public void Show()
	{
		// Set first so Shown reports true during the show delay.
		this.__isRunning = true;
		if (this.OnBeforeShow != null)
		{
			this.OnBeforeShow(new Action(this.ShowAnimationCompleted));
		}
		else
		{
			Transform transform = base.transform;
			// Collapsing Y to zero makes the panel grow vertically into place.
			transform.localScale = new Vector3(1f, 0f, 1f);
			HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Delay(this._delayBeforeShow).Ease(EaseType.EaseOutBack).OnComplete(delegate()
			{
				this.ShowAnimationCompleted();
			}));
		}
		// Sound and music start at once, not after the show delay.
		if (this._showSound._audioClip != null)
		{
			AudioPlayer.instance.PlaySoundEffect(this._showSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
		}
		if (this._music._audioClip != null)
		{
			MusicController.instance.PlayBonusMusic(this._music, 0f);
		}
	}

	private void ShowAnimationCompleted()
	{
		foreach (GameObject gameObject in this._enableOnShow)
		{
			gameObject.SetActive(true);
		}
		this._buttons.ForEach(delegate(OptionPickScreenButton b)
		{
			b.StartPick();
		});
		this._isReady = true;
	}

	public bool StillShowTopBar()
	{
		return false;
	}

	public bool CanCloseFromBlackClick()
	{
		return false;
	}

	private void Start()
	{
		foreach (OptionPickScreenButton optionPickScreenButton in this._buttons)
		{
			optionPickScreenButton.OnClick += this.ButtonOnClick;
		}
	}

	private void Update()
	{
		if (this._closing)
		{
			this._closingDelay -= Time.deltaTime;
			if (this._closingDelay <= 0f)
			{
				this.__isRunning = false;
			}
		}
	}

	private void ButtonOnClick(OptionPickScreenButton btn)
	{
		// Only the first click selects; later clicks go straight to EndPick.
		if (!this._optionSelected)
		{
			this._optionSelected = true;
			if (this.OnOptionSelect != null)
			{
				this.OnOptionSelect(btn);
			}
			if (this._selectSound._audioClip != null)
			{
				AudioPlayer.instance.PlaySoundEffect(this._selectSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
			}
			this._closing = true;
		}
		this._buttons.ForEach(delegate(OptionPickScreenButton b)
		{
			b.EndPick();
		});
	}

	public void Hide()
	{
		// Hide is ignored until the show finished and the closing countdown ran out.
		if (!this._isReady)
		{
			return;
		}
		if (this.__isRunning)
		{
			return;
		}
		this._isReady = false;
		foreach (GameObject gameObject in this._enableOnShow)
		{
			gameObject.SetActive(false);
		}
		Transform transform = base.transform;
		HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1f, 0f, 1f)).Ease(EaseType.Linear).OnComplete(delegate()
		{
			// Saved music is restored only when Show started bonus music.
			if (this._music._audioClip != null)
			{
				MusicController.instance.PlaySavedMusic();
			}
			if (this._hideSound._audioClip != null)
			{
				AudioPlayer.instance.PlaySoundEffect(this._hideSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
			}
		}));
	}

	public void HideImmediately()
	{
	}

	public bool Shown()
	{
		// Already false while Hide's collapse tween plays, since Hide requires __isRunning to be
		// false.
		return this._isRunning;
	}

	public void AddOnCloseCallback(Action cb)
	{
	}

	public bool IsBlackEnabled()
	{
		return false;
	}

	public void LostFocus()
	{
	}

	public void GainedFocus()
	{
	}

	public virtual bool HasCustomPendingSkuMessage()
	{
		return false;
	}
}
