/*
 * Runs a UI window's lifecycle. Init starts the window invisible and non-interactive, wires its
 * child WindowButtons, adds a button block and starts the show transition. When that transition
 * ends it records the open time, marks the window shown, lifts the block and fires the show
 * callbacks. TryHide starts the hide coroutine only when the window is shown, CanHide allows it
 * and no block is active; the coroutine fires the hide callbacks and then destroys or deactivates
 * the object. Subclasses hook in through the virtual before and after show and hide methods.
 */
using DG.Tweening;
using FC;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class WindowV2 : MonoBehaviour
{
	public enum TransitionType
	{
		none,
		clash,
		custom
	}

	public Transform _root;

	public CanvasGroup _rootCg;

	public bool _hideLobbyOnShow;

	public bool _dontDestroyOnHide;

	public FCSoundClip _showSound;

	public FCSoundClip _hideSound;

	public bool _needsLetterboxing;

	/// <summary>
	/// On show, clash plays a short scale pop; on hide it is treated like none, with no animation.
	/// </summary>
	public WindowV2.TransitionType _transitionIn = WindowV2.TransitionType.clash;

	public WindowV2.TransitionType _transitionOut = WindowV2.TransitionType.clash;

	public UiManager.BlackLayer.Style _blackLayerStyle = UiManager.BlackLayer.Style.Textured;

	public float _blackAlpha = 0.88f;

	public bool _blockBackClicks = true;

	public bool _tryCloseFromBackClick = true;

	public float _tabletSizeAdjustment = 1f;

	/// <summary>
	/// Tweens that subclasses add here are killed in OnDestroy, so none outlive the window.
	/// </summary>
	protected HashSet<Tween> _tweens = new HashSet<Tween>();

	/// <summary>
	/// Count of outstanding blocks. The window counts as blocked while this is above zero, so each
	/// AddButtonBlock needs a matching RemoveButtonBlock.
	/// </summary>
	private int _buttonBlock;

	private Action<WindowV2> _onShow;

	private Action<WindowV2> _onHide;

	private FullScreenWindowAnimator _customAnimator;

	public WindowRequest _request
	{
		get;
		private set;
	}

	public bool _isShown
	{
		get;
		private set;
	}

	public float _windowOpenTime
	{
		get;
		protected set;
	}

	/// <summary>
	/// This is always false, so LogMessage sends only error messages to LogError.
	/// </summary>
	public bool _debugLogs
	{
		get
		{
			return false;
		}
	}

	public void Init(WindowRequest request, Action<WindowV2> onHide)
	{
		this._request = request;
		this.AddOnHideCallback(onHide);
		if (this._root == null)
		{
			this._root = base.transform;
		}
		if (this._rootCg == null)
		{
			this._rootCg = HelperMethods.GetOrAddComponent<CanvasGroup>(this._root);
		}
		// The window starts invisible and non-interactive; TransitionIn turns interaction back on
		// and brings alpha to 1.
		this._rootCg.alpha = 0f;
		this._rootCg.interactable = false;
		if (this._needsLetterboxing && LetterboxWidescreen.IsEnabled)
		{
			LetterboxWidescreen._instance.SetLetterboxes(true, 0.1f, true);
		}
		// OnBeforeShow runs before the child buttons are initialised and before the setup block is
		// added.
		this.OnBeforeShow();
		WindowButton[] componentsInChildren = this._root.GetComponentsInChildren<WindowButton>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].Init(this);
		}
		// This block is lifted only in ShowComplete, so a TryHide that does not ignore blocks
		// fails until the show transition finishes.
		this.AddButtonBlock("Setup");
		if (FCSoundClip.IsValid(this._showSound))
		{
			AudioPlayer.instance.PlaySoundEffect(this._showSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
		}
		base.StartCoroutine(this.TransitionIn());
	}

	private IEnumerator TransitionIn()
	{
		Vector3 finalSize = Vector3.one;
		// On non-widescreen displays the final X and Y scale are multiplied by the tablet
		// adjustment; for example, 0.9 gives (0.9, 0.9, 1).
		if (!Brain._widescreen)
		{
			finalSize.x = finalSize.x * this._tabletSizeAdjustment;
			finalSize.y = finalSize.y * this._tabletSizeAdjustment;
		}
		this._rootCg.interactable = true;
		switch (this._transitionIn)
		{
		case WindowV2.TransitionType.clash:
			this._rootCg.DOFade(1f, 0.1f);
			Vector3 upSize = new Vector3(1.02f, 1.02f, 1f);
			Vector3 downSize = new Vector3(0.99f, 0.99f, 1f);
			// The scale goes up to 1.02 over 0.06667s, down to 0.99 over 0.1s, then to the final
			// size over 0.0833s, about 0.25s in all. The 0.1s fade runs alongside the first two
			// steps.
			yield return DOTween.Sequence().Append(this._root.DOScale(upSize, 0.06667f).SetEase(Ease.Linear)).Append(this._root.DOScale(downSize, 0.1f).SetEase(Ease.Linear)).Append(this._root.DOScale(finalSize, 0.0833f).SetEase(Ease.Linear)).WaitForCompletion();
			break;
		case WindowV2.TransitionType.custom:
			this._rootCg.DOFade(1f, 0.1f);
			// The custom transition needs a FullScreenWindowAnimator on this object, and it is
			// cached here so Hide can reuse it.
			this._customAnimator = base.GetComponent<FullScreenWindowAnimator>();
			yield return this._customAnimator.Show(this, null);
			break;
		case WindowV2.TransitionType.none:
			this._rootCg.alpha = 1f;
			this._root.localScale = finalSize;
			break;
		}
		this.ShowComplete();
		yield break;
	}

	private void ShowComplete()
	{
		// The open time is recorded after the transition finishes, not when Init is called.
		this._windowOpenTime = Time.time;
		this._isShown = true;
		this.RemoveButtonBlock("Setup Complete");
		this.OnAfterShow();
		if (this._onShow != null)
		{
			this._onShow(this);
		}
	}

	protected virtual void OnBeforeHide()
	{
		if (this._hideLobbyOnShow)
		{
			UILobby.instance.gameObject.SetActive(true);
			if (UILobbyMap.instance != null)
			{
				UILobbyMap.instance.gameObject.SetActive(true);
			}
		}
	}

	protected virtual void OnAfterHide()
	{
	}

	protected virtual void OnBeforeShow()
	{
	}

	protected virtual void OnAfterShow()
	{
		if (this._hideLobbyOnShow)
		{
			UILobby.instance.gameObject.SetActive(false);
			if (UILobbyMap.instance != null)
			{
				UILobbyMap.instance.gameObject.SetActive(false);
			}
		}
	}

	protected virtual bool CanHide()
	{
		return true;
	}

	public void CloseButton()
	{
		this.TryHide(false);
	}

	/// <summary>
	/// Because StartCoroutine runs Hide up to its first yield at once, _isShown is already false
	/// when this returns. A second call therefore returns true without starting another hide. False
	/// means only that CanHide refused or an active block was not ignored.
	/// </summary>
	public bool TryHide(bool ignoreButtonBlock = false)
	{
		if (!this._isShown)
		{
			return true;
		}
		if (!this.CanHide() || (!ignoreButtonBlock && this.IsBlocked()))
		{
			this.LogMessage(string.Format("Hide failed - CanHide: {0} IsBlocked: {1}", this.CanHide(), this.IsBlocked()), false);
			return false;
		}
		base.StartCoroutine(this.Hide());
		return true;
	}

	private IEnumerator Hide()
	{
		this.LogMessage("Hiding window", false);
		this._isShown = false;
		this.OnBeforeHide();
		if (FCSoundClip.IsValid(this._hideSound))
		{
			AudioPlayer.instance.PlaySoundEffect(this._hideSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
		}
		switch (this._transitionOut)
		{
		case WindowV2.TransitionType.none:
		case WindowV2.TransitionType.clash:
		{
			break;
		}
		case WindowV2.TransitionType.custom:
		{
			this.AddButtonBlock("Hide animation start");
			// If the show transition was not custom, no animator was cached, so the hide continues
			// with no animation.
			if (this._customAnimator != null)
			{
				yield return this._customAnimator.Hide(this, null);
			}
			break;
		}
		}
		this.OnAfterHide();
		if (this._onHide != null)
		{
			this._onHide(this);
		}
		// A destroyed window is followed by an asset unload in UiManager, while a window kept
		// alive is only deactivated.
		if (!this._dontDestroyOnHide)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			UiManager.instance.UnloadAssets(0f, true);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	public void AddButtonBlock(string reason)
	{
		this._buttonBlock++;
		this.LogMessage(string.Format("Added button block - reason: {0}, new total: {1}", reason, this._buttonBlock), false);
	}

	public void RemoveButtonBlock(string reason)
	{
		// Going below zero is logged as an error but not clamped, so a later Add from -1 brings
		// the count only to 0 and leaves the window unblocked.
		this._buttonBlock--;
		this.LogMessage(string.Format("Removed button block - reason: {0}, new total: {1}", reason, this._buttonBlock), false);
		if (this._buttonBlock < 0)
		{
			this.LogMessage("Button add/remove block mismatch", true);
		}
	}

	public void ResetButtonBlock(string reason)
	{
		// This zeroes the count whatever its value, which also clears the setup block added in
		// Init.
		this._buttonBlock = 0;
		this.LogMessage(string.Format("Reset button block - reason: {0}", reason), false);
	}

	public bool IsBlocked()
	{
		return this._buttonBlock > 0;
	}

	/// <summary>
	/// With callIfShown set, an already shown window runs cb at once, and cb also stays registered
	/// for later show completions.
	/// </summary>
	public void AddOnShowCallback(Action<WindowV2> cb, bool callIfShown = false)
	{
		this._onShow = (Action<WindowV2>)Delegate.Combine(this._onShow, cb);
		if (callIfShown && this._isShown)
		{
			cb(this);
		}
	}

	public void RemoveOnShowCallback(Action<WindowV2> cb)
	{
		this._onShow = (Action<WindowV2>)Delegate.Remove(this._onShow, cb);
	}

	public void AddOnHideCallback(Action<WindowV2> cb)
	{
		this._onHide = (Action<WindowV2>)Delegate.Combine(this._onHide, cb);
	}

	public void RemoveOnHideCallback(Action<WindowV2> cb)
	{
		this._onHide = (Action<WindowV2>)Delegate.Remove(this._onHide, cb);
	}

	public string GetName()
	{
		// Removing the "(Clone)" suffix that Unity adds to instantiated objects lets a prefab
		// instance report the prefab's name.
		return base.gameObject.name.Replace("(Clone)", string.Empty);
	}

	public virtual bool CanCloseForCloudSync()
	{
		return false;
	}

	protected virtual void OnDestroy()
	{
		foreach (Tween current in this._tweens)
		{
			if (current != null && current.IsActive())
			{
				// Kill(false) stops each still-active tween without running its completion.
				current.Kill(false);
			}
		}
	}

	[DebuggerStepThrough]
	[DebuggerHidden]
	protected void LogMessage(string message, bool error = false)
	{
		message = "WindowV2 ( " + this.GetName() + " ): " + message;
		if (error || this._debugLogs)
		{
			FC.Debug.LogError(message);
		}
		else
		{
			FC.Debug.Log(message);
		}
	}
}
