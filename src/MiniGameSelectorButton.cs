/*
 * Forwards a UI click to the OnClick subscriber, passing itself so the handler can read _gameName.
 */
using UnityEngine;

public class MiniGameSelectorButton : MonoBehaviour
{
    public System.Action<MiniGameSelectorButton> OnClick;

    // Set in editor.
    public string _gameName;

    public void OnClickEvent()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
}
