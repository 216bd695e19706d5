/*
 * Drives the options window. On Start it shows or hides buttons by game state, payer status and
 * admin rights, and registers LoadFromSavedData with DataPersister. LoadFromSavedData sets the
 * sound, music, graphics and notification toggles from saved data and hooks their handlers. Each
 * handler writes the new setting and applies it to audio, graphics or notifications, and the sound
 * and music handlers also upload a tracking event. Button callbacks mostly hide the window and
 * hand off to other singletons, and the static FAQ and feedback entry points can be called without
 * an instance.
 */
using UnityEngine;
using ZENLANIX;
using System;

public class OptionsScreen : WindowV2
{
    [HideInInspector] public static bool _allowAdmin = true;

    public SlideToggleControl _musicToggle;
    public SlideToggleControl _soundEffectToggle;
    public SlideToggleControl _hdGfxToggle;
    public ToggleButton _notificationsToggle;

    public Transform _feedbackButton;
    public GameObject _closeGameButton;
    public GameObject _restorePurchasesButton;
    public GameObject _reviewGameButton;
    public GameObject _contactUsButton;
    public GameObject _paytableButton;
    public NotificationBadge _supportBadge;
    public TextBoxProxy _version;
    public TextBoxProxy _fbConnectButtonText;
    public GameObject _debugButtons;
    public GameObject _debugButtonsPrefab;

    /// <summary>
    /// Set in Awake, which runs before any Start, so other objects can reach it from their own
    /// Start.
    /// </summary>
    static public OptionsScreen instance;
    [HideInInspector] public static bool _nonAutoFreeSpin;
    [HideInInspector] public static bool _sendingFeedback;
    static Action<string> auc;
    /// <summary>
    /// Counts calls to SuperSecretGuidButton and is never reset.
    /// </summary>
    int _superSecretGuidButtonCounter;

    void Awake()
    {
        OptionsScreen.instance = this;
    }

    void Start()
    {
        DataPersister.instance.AddOnDataLoadedCallback(this.LoadFromSavedData);
        // The paytable button shows only while the parent UI state is the slot machine, and the
        // contact button only for payers.
        FCUtils.SafeSetStatus(this._paytableButton, UiManager.instance._parentState == UiState.SlotMachine);
        FCUtils.SafeSetStatus(this._contactUsButton, Brain.instance.IsPayer());

        var label = SocialNetworkFacebook._loggedIn ? "Connected" : "Connect";
        TextBoxProxy.SafeSetText(this._fbConnectButtonText, label);
        TextBoxProxy.SafeSetText(this._version, AppVersion.fullVersionStr);

        LobbyTopBar.instance.UpdateCustomerSupportBadgeCount();

        if (this._debugButtons != null)
        {
            // The debug buttons are visible only for admins, and only then is the prefab added
            // under them, once per Start.
            this._debugButtons.SetActive(DataPersister.IsAdmin);

            if (DataPersister.IsAdmin && this._debugButtonsPrefab != null)
            {
                var go = Instantiate(this._debugButtonsPrefab);
                go.transform.SetParent(this._debugButtons.transform, false);
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Pairs with the registration in Start, so the persister does not call back into a
        // destroyed window.
        DataPersister.instance.RemoveOnDataLoadedCallback(this.LoadFromSavedData);
    }

    protected override void OnBeforeShow()
    {
    }

    protected override void OnBeforeHide()
    {
        base.OnBeforeHide();
    }

    void LoadFromSavedData(PersistedData d)
    {
        if (_soundEffectToggle != null)
        {
            _soundEffectToggle.SetState(d.sounds, true);
            // Removing before adding leaves a single subscription if saved data is loaded again
            // while this window exists; the same pattern is used for every toggle below.
            _soundEffectToggle._onToggle -= SoundTogglePressed;
            _soundEffectToggle._onToggle += SoundTogglePressed;
        }

        if (_musicToggle != null)
        {
            _musicToggle.SetState(d.music, true);
            _musicToggle._onToggle -= MusicTogglePressed;
            _musicToggle._onToggle += MusicTogglePressed;
        }

        if (_hdGfxToggle != null)
        {
            // HD reads as on unless "sd" is stored as 1; with no key the default 0 also means HD
            // on.
            _hdGfxToggle.SetState(PlayerPrefs.GetInt("sd", 0) != 1, true);
            _hdGfxToggle._onToggle -= HdGfxTogglePressed;
            _hdGfxToggle._onToggle += HdGfxTogglePressed;
        }

        if (_notificationsToggle != null)
        {
            _notificationsToggle.UpdateState(DataPersister.instance._log.notifications);
            _notificationsToggle._onPressEvent -= NotificationsTogglePressed;
            _notificationsToggle._onPressEvent += NotificationsTogglePressed;
        }
    }

    void HdGfxTogglePressed(bool status)
    {
        // On stores -1 and off stores 1, so only off reads back as 1 in LoadFromSavedData. Save
        // writes it out before the device performance state is reapplied.
        PlayerPrefs.SetInt("sd", status ? -1 : 1);
        PlayerPrefs.Save();
        Brain.SetDevicePerfState(true, true, true);
    }

    void MusicTogglePressed(bool status)
    {
        DataPersister.instance._data.music = status;
        // The music change sits between FadeMusic calls with false and then true, so the group
        // switch and any track choice happen between them.
        MusicController.instance.FadeMusic(0f, false, 0f, 0);
        AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Music, status);
        if (status)
        {
            // The first match wins. Classic games that are not lights games, or the lobby, replay
            // the first music. Otherwise a theme with music plays it, and otherwise a lights game
            // plays the global in-game ambience. If none match, no new track starts.
            if ((GameSettings.instance._isClassic && !GameSettings.instance._isLights) || UiManager.instance._parentState == UiState.Lobby)
            {
                UiManager.instance.PlayFirstMusic();
            }
            else if (SlotMachine.instance._themeConfig != null && SlotMachine.instance._themeConfig._music != null)
            {
                MusicController.instance.PlayMusic(0f, false);
            }
            else if (GameSettings.instance._isLights)
            {
                MusicController.instance.Play(AudioPlayer.instance._globalAudio._inGameAmbience, false, 0f, 100, 0.25f);
            }
        }
        MusicController.instance.FadeMusic(0f, true, 0f, 0);

        // sub6 carries the enum name of on or off, matching the new status.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.settings) { sub2 = TrackingEventSub2.music, sub6 = status ? TrackingEventSub6.on.ToString() : TrackingEventSub6.off.ToString(), cnt = 1 }, true);
    }

    void SoundTogglePressed(bool status)
    {
        DataPersister.instance._data.sounds = status;
        // Only the Important group is switched. When the sound is turned on, a button click plays
        // right after enabling, so it can be heard.
        AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Important, status);

        if (status)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
        }

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.settings) { sub2 = TrackingEventSub2.sound, sub6 = status ? TrackingEventSub6.on.ToString() : TrackingEventSub6.off.ToString(), cnt = 1 }, true);
    }

    void NotificationsTogglePressed(bool status)
    {
        BrainForPausing.instance.ToggleNotifications(status);
    }

    //BUTTON CONFIRM Callbacks
    public void ShowPaytable()
    {
        // The layout is 12 when the player can play in a tournament outside classic mode and a
        // progressive tournament is active. It is 11 when only the first condition holds, and 0
        // otherwise. The window hides after the paytable is requested.
        UiManager.instance.ShowPaytable((PaytablePage.Layout)(TournamentDataManager.instance.CanPlayInTournament(true) && !GameSettings.instance._isClassic ? (TournamentDataManager.instance.ProgressiveTournamentActive() ? 12 : 11) : 0), 0, false);
        TryHide(false);
    }
    public void RestorePurchasesButtonPressed()
    {
        IAPManager.instance.RestorePurchases();
    }
    public void QuitButtonPressed()
    {
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.close.ToString(), cnt = 1 }, true);
        TryHide(false);
        UiManager.instance.QuitButtonPressed();
    }

    public void FeedbackButtonPressed()
    {
        // Passes no first context, and the static overload only forwards to ShowFaq.
        OptionsScreen.FeedbackButtonPressed(null, "Options Screen");
    }

    public void FaqButtonPressed()
    {
        OptionsScreen.ShowFaq("OptionsScreen", "Button");
    }

    public void Clicked_Age()
    {
        TryHide(false);
        LobbyTopBar.instance.ShowAgeScreen(true);
    }

    public void Clicked_RateUs()
    {
        ReviewScreen.DoNativeRateAppFlow();
    }

    public void Clicked_GetHelp()
    {
        TryHide(false);
        UiManager.instance.ShowFaqDialog();
    }

    public void FanPageButtonPressed()
    {
        ZENLANIX.Debug.Log("FanPageButtonPressed");
        EtceteraAndroid.showWebView("https://fanpage.example/slots/");
    }

    public void ReviewButtonPressed()
    {
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.rate.ToString(), cnt = 1 }, true);
        bool forceHtml = false;
        EtceteraAndroid.openReviewPageInPlayStore(forceHtml);
    }
    public void FacebookButtonPressed()
    {
        // With this flag set, login goes straight through SocialNetworkFacebook and does nothing
        // until tuning data is downloaded. This path returns without tracking or hiding the
        // window, and only a successful login updates the label.
        if (GameSettings.instance._isSegaOrAtlanta)
        {
            if (!TuningDataManager.instance._tuningDataDownloaded)
                return;

            SocialNetworkFacebook.FacebookLogin(
                (firstName, id) =>
                {
                    ZENLANIX.Debug.Log("Sidebar: FB connect success! firstName=" + firstName + ", id=" + id);
                    if (_fbConnectButtonText != null)
                        _fbConnectButtonText.text = "Connected";
                },
                (s) =>
                {
                    ZENLANIX.Debug.LogError("Sidebar: FB connect error! " + s);
                });
            return;
        }

        // Otherwise an already logged-in player only gets a dialog, whose button reads "OK" or
        // "Okay!" depending on the game. A player who is not logged in has the click tracked, the
        // bottom bar starts the connect with the "options" source, and the window hides.
        if (SocialNetworkFacebook._loggedIn)
        {
            string okay = GameSettings.instance._isSlotsVacation ? "OK" : "Okay!";
            UiManager.instance.ShowGenericDialog("Facebook", "You are already connected to Facebook", null, okay, string.Empty, true);
        }
        else
        {
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.facebook.ToString(), sub6 = TrackingEventSub6.click.ToString(), cnt = 1 }, true);

            LobbyBottomBar.instance.ConnectToFB("options");
            TryHide(true);
        }
    }

    public void EmailFriendButtonPressed()
    {
        // The window hides before the tracking upload and the invite, the same order as the
        // text-friend variant.
        TryHide(true);
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.email.ToString(), cnt = 1 }, true);
        InviteFriends.EmailFriendButtonPressed();
    }

    public void TextFriendButtonPressed()
    {
        TryHide(true);
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog) { sub2 = TrackingEventSub2.options, sub5 = TrackingEventSub5.sms.ToString(), cnt = 1 }, true);
        InviteFriends.TextFriendButtonPressed();
    }

    static public void FeedbackButtonPressed(string context1, string context2)
    {
        OptionsScreen.ShowFaq(context1, context2);
    }

    static public void ShowFaq(string context1, string context2)
    {
        ZENLANIX.Debug.Log("OptionsScreen.ShowFaq");
        ZENLANIX.Debug.LogError("ShowFaq: NO HELP IS SETUP!! this needs to be fixed!");
    }

    public override bool CanCloseForCloudSync()
    {
        // This window can always be closed for a cloud sync.
        return true;
    }

    static void ShowAlert(string title, string message)
    {
        EtceteraAndroid.showAlert(title, message, "OK");
    }

    static public void SendFeedback(string errorText = null, string extraText = null)
    {
        ZENLANIX.Debug.Log("OptionsScreen.SendFeedback (ask for help)");
    }

    void SuperSecretGuidButton()
    {
        this._superSecretGuidButtonCounter++;

        // The 31st call and every call after it opens the email composer with the player's guid in
        // the subject.
        if (this._superSecretGuidButtonCounter > 30)
        {
            var toAddresses = "support@studio.example";
            var subject = "guid: " + DataPersister.instance._data.guid;
            var body = "9876554321.  ALL HAIL MAGIC BONUS CASINO!  EVEN MORE SLOTTIER THAN SLOTS VACATION!";
            SocialNetworkFacebook.SetPortraitEnabled();
            EtceteraAndroid.showEmailComposer(toAddresses, subject, body, false);
        }
    }
}
