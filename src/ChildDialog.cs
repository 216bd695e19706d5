/*
 * Base class for dialogs shown inside a FullScreenWindow, with a default height of 250 and a
 * helper that turns their buttons on or off.
 */
using UnityEngine;

public class ChildDialog : MonoBehaviour {

    public FullScreenWindow _parent;

    /// <summary>
    /// Height of this dialog
    /// </summary>
    public virtual float GetHeight()
    {
        return 250f;
    }

    public virtual void SetButtonStatus(bool status)
    {
        // Passing false skips buttons on inactive children, so those keep their current enabled
        // state.
        tk2dButton[] buttons = GetComponentsInChildren<tk2dButton>(false);
        for(int i=0; i < buttons.Length; i++)
        {
            buttons[i].enabled = status;
        }
    }
}
