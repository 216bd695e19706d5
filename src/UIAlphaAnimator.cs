/*
 * Forwards an alpha value to the lobby top bar's SetUIAlpha, and sets it to 1 on Awake.
 */
using UnityEngine;

public class UIAlphaAnimator : MonoBehaviour
{
    void Awake()
    {
        SetAlpha(1.0f);
    }

    public void SetAlpha(float newVal)
    {
        LobbyTopBar.instance.SetUIAlpha(newVal, 0.5f);
    }
}
