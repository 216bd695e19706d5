/*
 * Registers each configured custom spin's debug buttons on the options screen's first-page
 * override while this object lives, and removes them on destroy.
 */
using UnityEngine;

public class ForceCustomSpin : MonoBehaviour
{
    public CustomSpin[] _customSpins;

    void Start()
    {
        foreach (var spin in _customSpins) 
        {
            OptionsScreenDebugButtons._debugButtonsFirstPageOverride += spin.AddDebugButtons;
        }
    }

    void OnDestroy()
    {
        foreach (var spin in _customSpins) 
        {
            OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= spin.AddDebugButtons;
        }
    }
}
