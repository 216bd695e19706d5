/*
 * After the reels stop, opens the survivor select screen when the trigger view asks for it, then
 * holds the spin flow until that screen stops showing. Without a trigger view it does nothing.
 */
using System.Collections;
using UnityEngine;
using System;

public class SurvivorsSurvivorSelectionFlow : FlowMechanics
{
    [Serializable]
    public class Settings
    {
    }
    public Settings _settings = new Settings();

    public SurvivorsBonusTriggerView _model { get; set; }

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);

        _model = SurvivorsBonusTriggerView.instance;
    }

    public override IEnumerator ReelsHaveStopped()
    {
        if (_model != null)
        {
            if (_model._willShowSurvivorSelectTrigger)
            {
                _model.ShowSelectNewSurvivor(true);
            }

            while (_model._showingSurvivorSelect)
            {
                yield return null;
            }
        }
    }
}
