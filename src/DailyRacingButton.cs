/*
 * Keeps the load button disabled until the game and saved data report loaded. It then sets up a
 * tile for the configured theme on this object and enables the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyRacingButton : MonoBehaviour
{
    public SlotMachineLobbyConfig _theme;
    public Button _loadButton;

    void Start()
    {
        _loadButton.interactable = false;
        StartCoroutine(WaitForLoaded());
    }

    IEnumerator WaitForLoaded()
    {
        while(!Brain.FullyLoaded || !DataPersister.instance._loadedData)
        {
            // Waits one frame per check.
            yield return 1;
        }

        UITileNew tile = gameObject.AddComponent<UITileNew>();
        tile._notInLobby = true;
        ThemeSpecificSettings themeSettings = GameSettings.instance.GetThemeSettings(_theme._id);
        tile.SetTileInitial(_theme, themeSettings, -1);
        _loadButton.interactable = true;
    }

    public void LoadAllStarRacing()
    {
        // Nothing happens unless this setting is on and an animator component sits on this object.
        if (GameSettings.instance._playLoadingAnimationBeforeThemeDownload)
        {
            ThemeSelectorObjectAnimator tsoa = GetComponent<ThemeSelectorObjectAnimator>();
            if (tsoa != null)
            {
                tsoa.PlayShortAnimation(_theme);
            }
        }
    }
}
