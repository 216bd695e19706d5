using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#if ODIN_INSPECTOR
using Sirenix.OdinInspector;
#endif

public class SuperMonkeyHeroSelectionFlow : FlowMechanics
{
    [System.Serializable]
    public class Settings
    {
    }

    public Settings _settings = new Settings();

    public SuperMonkeyBonusTriggerView _model { get; set; }

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);
        _model = SuperMonkeyBonusTriggerView.instance;
    }

    public override IEnumerator ReelsHaveStopped()
    {
        if (_model != null)
        {
            if (_model._willShowMonkeySelectTrigger)
                _model.ShowSelectNewHero(true);

            while (_model._showingHeroSelect)
                yield return null;
        }
    }
}
