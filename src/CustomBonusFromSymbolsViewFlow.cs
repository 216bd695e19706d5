/*
 * Connects the bonus view to the slot machine flow, so after the reels stop the flow waits for the
 * view's symbol animation coroutine before going on. Init must run first to find the view; if the
 * view is missing, this is only logged.
 */
using UnityEngine;
using System.Collections;

public class CustomBonusFromSymbolsViewFlow : FlowMechanics, IRequireSlotMachine
{
	public SlotMachine _slotMachine { get; set; }
	private CustomBonusFromSymbolsView _mechanics;

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);

		_slotMachine = _flow._slotMachine;

		_mechanics = _slotMachine.GetMechanicsView<CustomBonusFromSymbolsView>();

		if (_mechanics == null)
		{
			FC.Debug.LogError("CustomBonusFromSymbolsView: mechanics view not found.");
		}
	}

	public override IEnumerator ReelsHaveStopped()
    {
		yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
	}
}
