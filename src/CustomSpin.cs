/*
 * Registers a debug button, labelled with a stored name, that replays a stored spin string when
 * pressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class CustomSpin
{
    public string _spinName;
    public StringReference _spinData;

    public CustomSpin()
    {

    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        
        buttons.Add(debug.AddButton(_spinName, delegate
        {
            // The spin string is read when the button is pressed, not when the button is added.
            CudlrMelroNor.ReplaySpin(new string[] { _spinData.Value });

        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }
}
