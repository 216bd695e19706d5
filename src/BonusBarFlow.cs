/*
 * Looks up the free-spin symbol reward view and mechanics at Init and logs an error if either is
 * missing, but takes no part in the end-of-spin flow: ShouldRun returns false, ReelsHaveStopped
 * ends at once, and Unload and Update do nothing.
 */
using System.Collections;
using UnityEngine;

public class BonusBarFlow : FlowMechanics, IRequireSlotMachine
{
	private UiManagerLights _uiLights;

	private CustomFreeSpinSymbolRewardView _mechanicsView;

	private CustomFreeSpinSymbolReward _mechanics;

	public GameSettings _gameSettings { get; set; }

	public SlotMachine _slotMachine { get; set; }

	public override void Init(SlotMachineFlow flow)
	{
		base.Init(flow);
		this._gameSettings = Core.Get<GameSettings>();
		this._slotMachine = this._flow._slotMachine;
		this._uiLights = UiManagerLights.instance;
		this._mechanicsView = this._slotMachine.GetMechanicsView<CustomFreeSpinSymbolRewardView>();
		this._mechanics = this._slotMachine._model.GetCustomMechanics<CustomFreeSpinSymbolReward>();
		if (this._mechanicsView == null || this._mechanics == null)
		{
			FC.Debug.LogError("CustomFreeSpinSymbolRewardView: mechanics view not found.");
		}
	}

	public override void Unload()
	{
	}

	private void Update()
	{
	}

	public override bool ShouldRun()
	{
		return false;
	}

	public override IEnumerator ReelsHaveStopped()
	{
		yield break;
	}
}
