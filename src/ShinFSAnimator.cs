/*
 * Plays a free-spins announcement in one of two ways. The normal panel opens and closes with
 * sliding masks. When more free spins are won, a retrigger panel object instead flies to the spin
 * button. Awake records the starting transforms. Out moves the objects and sets a NeedsReset flag,
 * and the next In restores them before showing that panel again. _skipped shortens the timed
 * waits, and OnSkip sets it only while _animating is true. Out can also switch free-spin UI on or
 * off, and the last-win text is optionally faded out and back in.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class ShinFSAnimator : BigWinAnimator
{
	[Serializable]
	public class Normal
	{
		public GameObject _root;

		public RectTransform _leftMask;

		public RectTransform _rightMask;

		public GameObject _outroObject;

		/// <summary>
		/// Seconds Idle waits on the normal panel unless skipped.
		/// </summary>
		public float _idleTime = 2f;

		public float _maskDelay;

		public float _maskDuration;

		public float _endDelay;
	}

	[Serializable]
	public class Retrigger
	{
		public GameObject _root;

		public Transform _animatedObject;

		public float _inTime = 1f;

		public float _outDelay = 1f;

		public float _idleTime;

		/// <summary>
		/// Added to the spin button's y position to give the retrigger flight's end point.
		/// </summary>
		public float _spinButtonYOffset;
	}

	[SerializeField]
	private Retrigger _retriggerPanel;

	[SerializeField]
	private Normal _normalPanel;

	[SerializeField]
	private GameObject _tapToContinueText;

	[SerializeField]
	private bool _fadeLastWin;

	[SerializeField]
	private bool _showFSUI;

	[SerializeField]
	private bool _hideFSUI;

	/// <summary>
	/// Starting mask and retrigger transforms saved in Awake and written back by NormalReset and
	/// RetriggerReset.
	/// </summary>
	private Vector2 _leftMaskPos;

	private Vector2 _rightMaskPos;

	private Vector3 _retriggerPos;

	private Vector3 _retriggerScale;

	private bool _skipped;

	private bool _animating;

	private bool _retrigger;

	/// <summary>
	/// Set by Out after it moves objects, and checked by the next In to restore them first.
	/// </summary>
	private bool _normalNeedsReset;

	private bool _retriggerNeedsReset;

	/// <summary>
	/// Requires both normal masks to be assigned; the retrigger object is optional here.
	/// </summary>
	private void Awake()
	{
		this._leftMaskPos = this._normalPanel._leftMask.anchoredPosition;
		this._rightMaskPos = this._normalPanel._rightMask.anchoredPosition;
		if (this._retriggerPanel._animatedObject != null)
		{
			this._retriggerPos = this._retriggerPanel._animatedObject.localPosition;
			this._retriggerScale = this._retriggerPanel._animatedObject.localScale;
		}
	}

	private void NormalReset()
	{
		this._normalPanel._leftMask.anchoredPosition = this._leftMaskPos;
		this._normalPanel._rightMask.anchoredPosition = this._rightMaskPos;
		this._normalPanel._outroObject.SetActive(false);
		this._normalNeedsReset = false;
	}

	private void RetriggerReset()
	{
		this._retriggerPanel._animatedObject.localScale = this._retriggerScale;
		this._retriggerPanel._animatedObject.localPosition = this._retriggerPos;
		this._retriggerPanel._root.SetActive(false);
		this._retriggerNeedsReset = false;
	}

	public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
		this._animating = true;
		this._skipped = false;
		if (this._fadeLastWin && CreditBalance.instanceLastWin._textBox != null)
		{
			CreditBalance.instanceLastWin._textBox.FadeColor(0f, 0f, false);
		}
		// _retrigger is only ever set true here and stays true until the end of Out.
		if (SlotMachine.instance.WonMoreFreeSpins(null) && this._retriggerPanel._root != null)
		{
			this._retrigger = true;
		}
		if (this._retrigger)
		{
			if (this._retriggerNeedsReset)
			{
				this.RetriggerReset();
			}
			this._retriggerPanel._root.SetActive(true);
			this._normalPanel._root.SetActive(false);
		}
		else
		{
			if (this._normalNeedsReset)
			{
				this.NormalReset();
			}
			if (this._retriggerPanel._root != null)
			{
				this._retriggerPanel._root.SetActive(false);
			}
			this._normalPanel._root.SetActive(true);
			Vector3 scale = bigWinT.localScale;
			// The panel's y scale is set to 0 for up to 1 s, or until a skip, and then restored.
			bigWinT.localScale = new Vector3(scale.x, 0f, scale.z);
			float waitTime = Time.time;
			while (Time.time - waitTime < 1f && !this._skipped)
			{
				yield return null;
			}
			bigWinT.localScale = scale;
			CustomBackgroundChanger background = SlotMachine.instance.GetMechanicsView<CustomBackgroundChanger>();
			// Passes the inverse of the inherited _animateScore flag to the background toggle.
			bool freeSpinsOn = !this._animateScore;
			background.ToggleFreeSpinsBackground(freeSpinsOn);
			waitTime = Time.time;
			while (Time.time - waitTime < 1.8f && !this._skipped)
			{
				yield return null;
			}
		}
		yield break;
	}

	public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
	{
		// Picks the idle time of whichever panel In activated.
		float idleTime = (!this._retrigger) ? this._normalPanel._idleTime : this._retriggerPanel._idleTime;
		float waitTime = Time.time;
		while (Time.time - waitTime < idleTime && !this._skipped)
		{
			yield return null;
		}
		yield break;
	}

	public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
	{
		if (this._showFSUI)
		{
			SlotMachine.instance._uiManagerSlotMachine.ToggleFreeSpinsTexts(true);
			SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(SlotMachine.instance._model._numFreeSpins);
		}
		if (this._hideFSUI)
		{
			SlotMachine.instance._uiManagerSlotMachine.SetFreeSpinUiEnabled(false, true);
		}
		float waitTime = 0f;
		if (this._retrigger)
		{
			Transform t = this._retriggerPanel._animatedObject;
			Vector3 start = t.position;
			Vector3 end = SlotMachine.instance._uiManagerSlotMachine._spinButton.transform.position;
			end.z = start.z;
			end.y += this._retriggerPanel._spinButtonYOffset;
			// The mid point is raised 200 units above halfway so the path arcs. For example, start
			// (0,0) and end (400,100) give mid (200,250).
			Vector3 mid = (end + t.position) / 2f + new Vector3(0f, 200f, 0f);
			mid.z = start.z;
			Vector3[] path = new Vector3[]
			{
				mid,
				end
			};
			// Scale and path start after the same _outDelay; the scale to 0.2 takes 0.4 s, and the
			// coroutine waits on the 0.5 s path tween.
			t.DOScale(0.2f, 0.4f).SetEase(Ease.InBack).SetDelay(this._retriggerPanel._outDelay);
			var tween = t.DOPath(path, 0.5f, PathType.CatmullRom, PathMode.Full3D, 10, null).SetEase(Ease.OutQuad).SetDelay(this._retriggerPanel._outDelay);
			this._retriggerNeedsReset = true;
			yield return tween.WaitForCompletion();
		}
		else
		{
			waitTime = Time.time;
			while (Time.time - waitTime < 1f && !this._skipped)
			{
				yield return null;
			}
			this._normalPanel._outroObject.SetActive(true);
			yield return new WaitForSeconds(this._normalPanel._maskDelay);
			// Both masks slide to fixed positions in opposite directions over _maskDuration.
			this._normalPanel._leftMask.DOAnchorPos(new Vector2(-306f, -601f), this._normalPanel._maskDuration, false);
			this._normalPanel._rightMask.DOAnchorPos(new Vector2(306f, 601f), this._normalPanel._maskDuration, false);
			yield return new WaitForSeconds(this._normalPanel._endDelay);
			// _animating is only cleared on the normal path.
			this._animating = false;
			this._normalNeedsReset = true;
		}
		if (this._fadeLastWin && CreditBalance.instanceLastWin._textBox != null)
		{
			CreditBalance.instanceLastWin._textBox.FadeColor(1f, 0.3f, false);
		}
		if (!this._retrigger)
		{
			// _animating is already false here, so OnSkip cannot set _skipped again and this wait
			// lasts the full second.
			this._skipped = false;
			waitTime = Time.time;
			while (Time.time - waitTime < 1f && !this._skipped)
			{
				yield return null;
			}
		}
		// Hides the prompt shown by OnCountUpFinished.
		FCUtils.SafeSetStatus(this._tapToContinueText, false);
		this._retrigger = false;
		yield break;
	}

	public override void OnSkip()
	{
		if (this._animating)
		{
			this._skipped = true;
		}
	}

	/// <summary>
	/// Shows the tap-to-continue prompt once the count-up ends; Out hides it again.
	/// </summary>
	public override void OnCountUpFinished()
	{
		FCUtils.SafeSetStatus(this._tapToContinueText, true);
	}
}
