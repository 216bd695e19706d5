/*
 * Shows the big-win or five-of-a-kind banner after the reels stop and emits the
 * big-win-sequence-done event, either from ShouldRun when no banner is due or at the end of
 * ReelsHaveStopped. ShouldShowBanner and DoShow test the same cases in the same order,
 * five-of-a-kind skin first and then big win, so a banner chosen to show finds its matching
 * action. While the banner plays, a "big-win" window block is held, and the flow waits until the
 * banner stops blocking and every window has closed before finishing.
 */
using System;
using System.Collections;
using UnityEngine;

public class BigWinFlow : FlowMechanics, IRequireBigWin, IRequireGameSettings, IRequireSlotMachine
{
	private GenericBigWinSounds _bigWinSounds;

	private BigWinText.BigWinType _currentBigWinType;

	[SerializeField]
	private BigWinFlow.Settings _settings = new BigWinFlow.Settings();

	public GameSettings _gameSettings { get; set; }

	public SlotMachine _slotMachine { get; set; }

	public SlotMachineModel _model { get; set; }

	public BigWinText _bigWin { get; set; }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		this._gameSettings = Core.Get<GameSettings>();
		this._slotMachine = this._flow._slotMachine;
		this._model = this._slotMachine._model;
		this._bigWin = Core.Get<BigWinText>();
		this._bigWinSounds = this._slotMachine.GetMechanicsView<GenericBigWinSounds>();
	}

	public override bool ShouldRun()
	{
		// With no banner ReelsHaveStopped does not run, so the big-win sequence ends here.
		bool show = this.ShouldShowBanner();
		if (!show)
		{
			this._slotMachine.EmitOnBigWinSequenceDone();
		}
		return show;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		// _minDelay defaults to 0, so by default there is no wait; the time counts from the flow's
		// start, not from when this mechanic began.
		while (Time.unscaledTime - this._flow._flowStartTime < this._settings._minDelay)
		{
			yield return null;
		}
		System.Action bigWinAction;
		if (this.DoShow(out bigWinAction))
		{
			WindowManager.instance.AddWindowBlock("big-win");
			// The banner and its sound start half a payline animation after the block is added.
			yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 2f);
			if (bigWinAction != null)
			{
				bigWinAction();
			}
			if (this._model._gotBigWin)
			{
				// A positive free-spin carry-over replaces the spin payout, so the tier reflects
				// the free-spin total; for example a payout of 5000 on a last bet of 100 passes a
				// ratio of 50 to GetBigWinType.
				double payout = (this._model._currentSpinResultSummary._freeSpinCarryOver <= 0.0) ? this._model._currentSpinResultSummary._totalPayout : this._model._currentSpinResultSummary._freeSpinCarryOver;
				BigWinText.BigWinType winType = BigWinText.GetBigWinType((float)(payout / (double)this._slotMachine._model._lastBetAmount), false);
				if (winType == BigWinText.BigWinType.Epic)
				{
					WinNotification.instance.ShowWinNotifAfterBigWin((ulong)payout, this._slotMachine._themeConfig._id, WinNotification.NotifType.Epic);
				}
				else if (WinNotification.instance._isShowing)
				{
					WinNotification.instance.CancelDelayAndHide();
				}
			}
			while (this._bigWin._isBlockingFlow)
			{
				// Checked every frame while the banner blocks, so StopCoinsLoop is called
				// repeatedly once the banner is interrupted.
				if (this._bigWin._interrupted)
				{
					SpewManager.instance.StopCoinsLoop();
				}
				yield return null;
			}
			// The block is removed first, and the flow then waits for any window still showing
			// before emitting the done event.
			WindowManager.instance.RemoveWindowBlock("big-win");
			while (WindowManager.instance.IsShowingWindow())
			{
				yield return null;
			}
		}
		this._slotMachine.EmitOnBigWinSequenceDone();
		yield break;
	}

	private bool ShouldShowBanner()
	{
		if (!this._gameSettings._animationSettings._hasBigWinBanners || GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.BigWins))
		{
			return false;
		}
		if (!this._settings._showInFreeSpins && this._slotMachine._isFreeSpinningOrWonFreeSpins)
		{
			return false;
		}
		if (!this._settings._showOnWonFreeSpins && this._slotMachine.WonFreeSpins(null))
		{
			return false;
		}
		if (!this._settings._showOnFreeSpinsRetriggers && this._slotMachine.WonMoreFreeSpins(null))
		{
			return false;
		}
		// Five-of-a-kind counts only with a skin that contains it and when the spin is not already
		// a big win, which takes precedence.
		if (this._bigWin._customBigWinSkin != null && this._bigWin._customBigWinSkin._containsFiveOfAKind && !this._model._gotBigWin && this._model._got5OAK)
		{
			return true;
		}
		if (this._model._gotBigWin)
		{
			return true;
		}
		return false;
	}

	private bool DoShow(out System.Action bigWinAction)
	{
		// ShouldShowBanner can pass with a null skin when the spin is a big win; this check then
		// stops the banner, and ReelsHaveStopped still emits the done event.
		if (this._bigWin._customBigWinSkin == null)
		{
			FC.Debug.LogError("Custom big win skin is null.");
			bigWinAction = null;
			return false;
		}
		if (this._bigWin._customBigWinSkin._containsFiveOfAKind && !this._model._gotBigWin && this._model._got5OAK)
		{
			bigWinAction = delegate
			{
				this._bigWin.Show5InARow(this._model._currentSpinResultSummary);
				this._bigWinSounds.Play5OAKSound(this._model._currentSpinResultSummary._totalPayout);
			};
			return true;
		}
		if (this._model._gotBigWin)
		{
			bigWinAction = delegate
			{
				this._bigWin.ShowBigWin(this._model._currentSpinResultSummary);
				this._bigWinSounds.PlayBigWinSound((this._model._currentSpinResultSummary._freeSpinCarryOver <= 0.0) ? this._model._currentSpinResultSummary._totalPayout : this._model._currentSpinResultSummary._freeSpinCarryOver);
			};
			return true;
		}
		bigWinAction = null;
		return false;
	}

	[Serializable]
	public class Settings
	{
		public bool _showInFreeSpins;

		public float _minDelay;

		public bool _showOnWonFreeSpins = true;

		public bool _showOnFreeSpinsRetriggers = true;
	}
}
