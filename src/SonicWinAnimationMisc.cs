/*
 * Hides win-related UI while a big win plays. On each STOP flow event during a big win, it blanks
 * the last-win and free-spin texts, saves the bet and free-spin panel alphas and sets them to
 * zero, and hides info messages. RestoreAlpha puts back the saved alphas. _alphasRestored tracks
 * whether the saved alphas have been put back between the two calls.
 */
using UnityEngine;

public class SonicWinAnimationMisc : CustomMechanicsView
{
	private float _betAreaAlpha;

	private float _fsAreaAlpha;

	private InformationMessagesSwitcher _info;

	private CreditBalance _creditsLastWin;

	private CreditBalance _creditsFreeSpin;

	private bool _alphasRestored = true;

	public SlotMachine _slotMachine
	{
		get;
		set;
	}

	protected override void Init()
	{
		_slotMachine = SlotMachine.instance;
		_creditsLastWin = CreditBalance.instanceLastWin;
		_creditsFreeSpin = CreditBalance.instanceFreeSpin;
		_slotMachine.OnCustomFlowEvent += OnCustomFlowEvent;
		_info = _slotMachine._uiManagerSlotMachine.GetComponentInChildren<InformationMessagesSwitcher>();
	}

	protected override void Unload()
	{
		_slotMachine.OnCustomFlowEvent -= OnCustomFlowEvent;
	}

	private void OnCustomFlowEvent(EventFlow.Arg flowEvent)
	{
		if (!(flowEvent._name == "STOP"))
		{
			return;
		}
		// A STOP arriving before RestoreAlpha is logged unless simulator logs are skipped; the
		// flag is then reset either way.
		if (!_alphasRestored && !_slotMachine._simulatorSkipLogs)
		{
			ZENLANIX.Debug.LogError("Panels alpha not restored. Visual bug. event =" + flowEvent._name);
		}
		_alphasRestored = true;
		if (!_slotMachine._model._gotBigWin)
		{
			return;
		}
		if (_creditsLastWin != null)
		{
			_creditsLastWin.SetText(" ");
		}
		if (_creditsFreeSpin != null)
		{
			_creditsFreeSpin.SetPreText("Total ");
			_creditsFreeSpin.SetText(" ");
		}
		_alphasRestored = false;
		// Read before zeroing so RestoreAlpha can put them back. Two big-win STOPs with no restore
		// between them save the already zeroed values.
		_betAreaAlpha = _slotMachine._uiManagerSlotMachine.GetBetAreaAlpha();
		_fsAreaAlpha = _slotMachine._uiManagerSlotMachine.GetFSAreaAlpha();
		_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(0f);
		_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(0f);
		if (_info != null)
		{
			_info.ForceHide();
		}
	}

	public void RestoreAlpha()
	{
		// Does nothing unless the model still reports a big win, so the panels stay hidden
		// otherwise.
		if (_slotMachine._model._gotBigWin)
		{
			_alphasRestored = true;
			_slotMachine._uiManagerSlotMachine.SetFSAreaAlpha(_fsAreaAlpha);
			_slotMachine._uiManagerSlotMachine.SetBetAreaAlpha(_betAreaAlpha);
			if (_info != null)
			{
				_info.VisibleReset();
			}
		}
	}
}
