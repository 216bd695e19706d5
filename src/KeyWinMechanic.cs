/*
 * Adds a "Key Win" button to the first debug options page that replays the spin held in _keyWin,
 * and removes the hook on destroy so a destroyed component is not called.
 */
using UnityEngine;

public class KeyWinMechanic : MonoBehaviour
{
    public StringReference _keyWin;
    
    void Start()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, System.Collections.Generic.List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Key Win", () => { CudlrMelroNor.ReplaySpin(new string[] { _keyWin.Value }); }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }

    void OnDestroy()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }
}
