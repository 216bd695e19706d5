/*
 * Runs when the reels stop: returns the machine to idle, re-enables the buttons and decides
 * whether to spin again by itself. Special spins left, free spins left with the non-auto free spin
 * option off, or auto-spin each give a spin, while an unpayable spin or reel edit mode cancels it.
 */
using System;
using System.Collections;
using UnityEngine;

public class AutoSpinFlow : FlowMechanics, IRequireSlotMachine
{
	[SerializeField]
	private AutoSpinFlow.Settings _settings = new AutoSpinFlow.Settings();

	public override bool _runDuringBankroll
	{
		get
		{
			return true;
		}
	}

	public GameSettings _gameSettings { get; set; }

	public SlotMachine _slotMachine { get; set; }

	public SlotMachineModel _model { get; set; }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		this._gameSettings = Core.Get<GameSettings>();
		this._slotMachine = this._flow._slotMachine;
		this._model = this._slotMachine._model;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		this._slotMachine.EmitOnEndOfSpinSequenceDone();
		this._slotMachine._isHandlingEndOfSpin = false;
		this._slotMachine.ChangeState(SlotMachine.State.Idle);
		UiManager.instance.SetSlotMachineButtonStatusForSpin(true);
		UiManager.instance.SetUiButtonStatus(true);
		bool doSpin = false;
		if (this._model._numSpecialSpins > 0)
		{
			doSpin = true;
		}
		if (this._model._isFreeSpinningOrWonFreeSpins && this._model._numFreeSpins > 0 && !OptionsScreen._nonAutoFreeSpin)
		{
			doSpin = true;
		}
		bool autoSpinSpin = false;
		if (this._slotMachine._isAutoSpinning)
		{
			doSpin = true;
			autoSpinSpin = true;
		}
		// Overrides the reasons above; DoOutOfCoins runs whenever the next spin can't be paid,
		// even if no spin was due.
		if (!this._slotMachine._model.CanPayForSpin())
		{
			doSpin = false;
			this._slotMachine.DoOutOfCoins(1f);
		}
		if (this._slotMachine._editReelMode)
		{
			doSpin = false;
		}
		if (doSpin)
		{
			if (!SlotMachine.instance._gameplaySimulator)
			{
				// By default a zero payout waits until 0.5 s after _paylinesStartTime and any win
				// until 2 s; time that has already passed counts toward it.
				float delay = (this._model._currentSpinResultSummary._totalPayout <= 0.0) ? this._settings._minDelaySinceFlowStartNoWin : this._settings._minDelaySinceFlowStart;
				float waitStart = Time.unscaledTime;
				while (Time.unscaledTime - this._flow._paylinesStartTime < delay)
				{
					yield return null;
				}
				// waitStart is taken before the loop above, so after a big win whose loop took 0.3
				// s the full 1 s is waited again, not the remaining 0.7 s.
				if (this._model._gotBigWin && Time.unscaledTime - waitStart < this._settings._minDelayAfterBigWin)
				{
					yield return new WaitForSeconds(this._settings._minDelayAfterBigWin);
				}
			}
			if (autoSpinSpin)
			{
				// Rechecked after the delays, so turning auto-spin off while waiting stops this
				// spin; the other reasons spin without a recheck.
				if (this._slotMachine._isAutoSpinning)
				{
					this._slotMachine.SpinReels(false);
				}
			}
			else
			{
				this._slotMachine.SpinReels(false);
			}
		}
		else
		{
			UiManager.instance.CheckForOptions();
		}
		yield break;
	}

	[Serializable]
	public class Settings
	{
		public float _minDelaySinceFlowStart = 2f;

		public float _minDelaySinceFlowStartNoWin = 0.5f;

		public float _minDelayAfterBigWin = 1f;
	}
}
