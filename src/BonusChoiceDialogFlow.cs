using System.Collections;
using UnityEngine;

/// <summary>
/// After a spin that triggers the bonus outside free spins, shows the BonusChoiceDialog (free spins
/// or respins) and waits until it closes. In the simulators no one clicks: the choice is
/// _simulatorRespin, which the debug console sets.
/// </summary>
public class BonusChoiceDialogFlow : FlowMechanics
{
	public static bool _simulatorRespin;

	public BonusChoiceDialog _dialogPrefab;

	public override bool ShouldRun()
	{
		SlotMachineModel model = SlotMachine.instance._model;
		SpinResultSummary summary = model._currentSpinResultSummary;
		return summary != null && summary._freeSpinsPaylines.Count > 0 && model._spinType != SlotMachineModel.SpinType.FreeSpin;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		BonusChoiceDialog dialog = Instantiate(_dialogPrefab);
		if (SlotMachine.instance._simulatorAnyRunning || SlotMachine.instance._gameplaySimulator)
		{
			if (_simulatorRespin)
			{
				dialog.RespinChoice();
			}
			else
			{
				dialog.FreeSpinChoice();
			}
			dialog.Close();
		}

		while (dialog != null)
		{
			yield return null;
		}
	}
}
