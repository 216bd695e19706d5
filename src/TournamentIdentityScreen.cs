/*
 * Prompts a guest player to connect to Facebook. Before showing, it fills the guest name and image
 * from the persisted guid and records the time on the tournament manager. Pressing the button
 * starts the Facebook connection and hides the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TournamentIdentityScreen : WindowV2
{
    public static TournamentIdentityScreen instance;
    public TextBoxProxy _guestText;
    public Image _guestImage;

    protected override void OnBeforeShow()
    {
        instance = this;

        string guid = DataPersister.instance._data.guid;
        _guestText.text = TournamentDataManagerModel.GetGuestName(guid);
        _guestImage.sprite = TournamentDataManager.instance.GetGuestSprite(guid);

        // Records when the prompt was last shown, stored on the tournament manager.
        TournamentDataManager.instance._lastTimeShownFacebookConnectDialog = DateTime.Now;
    }

    public void OnFbButtonPressed()
    {
        LobbyBottomBar.instance.ConnectToFB("tournament identity screen");
        TryHide(false);
    }
}
