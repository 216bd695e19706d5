using System;
using System.Collections.Generic;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings and system dialogs, met as a new player meets them: the game boots as the Player
// starts it; the age gate asks for the player's age at the first start (LobbyTopBar), the version
// check offers the update (RemoteSaves.CheckVersion), and the options window holds the admin panel
// for an admin; the side bar's and the options' buttons, the review questionnaire's and the cloud
// sync dialog's. Buttons are pressed as their prefabs' buttons press them.
public class SettingsTests : IDisposable
{
    GameServer.Server _server;
    // What the game's logger and the stand-ins log.
    readonly List<string> _log = new List<string>();

    public SettingsTests()
    {
        Host.Reset();
        // A Facebook login is let through at once, as in a new process.
        SocialNetworkFacebook._nextLoginAllowed = 0f;
        Application.logMessageReceived += Logged;
        ZENLANIX.Debug._handleLogCallback += Logged;
    }

    void Logged(string message, string stack, LogType type)
    {
        _log.Add(message);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Logged;
        ZENLANIX.Debug._handleLogCallback -= Logged;
        DataPersister.IsAdmin = false;
        DebugButtonsHandler._visibleHud = true;
        // The Facebook user that a test logged in, and the next login's time, as a new process
        // has them.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
        }
        SocialNetworkFacebook._nextLoginAllowed = 0f;
        TestScene.AgeGateAnswer = "25";
        TestScene.Unload(_server);
    }

    static bool Shown(WindowV2 window)
    {
        return window != null && window._isShown;
    }

    static void Press(Component window, string button)
    {
        window.transform.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    // An age typed on the age gate's keypad, then OK.
    static void EnterAge(AgeGateScreen gate, string age)
    {
        foreach (char digit in age)
        {
            Press(gate, "Digit" + digit);
        }
        Press(gate, "Ok");
        Scenes.Run(() => false, 0.5f);
    }

    // A new player is asked for their age: an age under 13 is refused, a second one locks the gate
    // for four hours, in which even an age over the limit is refused; once the lock has passed
    // (the server's clock moved on through the game's own time command) an age over it is taken
    // and the gate closes.
    [Fact]
    public void TheAgeGateRefusesAnAgeUnderTheLimitAndAcceptsOneOverItOnceTheLockHasPassed()
    {
        Host.Reset();
        TestScene.AgeGateAnswer = null;
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(() => Shown(AgeGateScreen.instance), 40f));
        AgeGateScreen gate = AgeGateScreen.instance;
        PersistedDataLog log = DataPersister.instance._log;

        EnterAge(gate, "12");
        Assert.True(gate.transform.Find("Error").gameObject.activeSelf);
        EnterAge(gate, "12");
        EnterAge(gate, "25");
        Assert.True(Shown(gate));
        Assert.False(log.seenAgeGateScreen);

        CudlrMelroNor.ChangeServerTime(new[] { "4.1" });
        Scenes.Run(() => false, 0.2f);
        EnterAge(gate, "25");
        Assert.True(log.seenAgeGateScreen);
        Assert.True(Scenes.Run(() => AgeGateScreen.instance == null, 5f));
    }

    // A first start whose server has the version given; the update dialog that shows once the
    // player has answered the age gate.
    UpdateDialog UpdateOffered(Action<GameServer.Server> version)
    {
        Host.Reset();
        _server = TestScene.FirstStart(version);
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 40f));
        return UpdateDialog.instance;
    }

    // A version that the server requires is above the app's: once the player has answered the age
    // gate the update dialog says so with no close or no-thanks button, and closing it is refused.
    [Fact]
    public void TheRequiredUpdateDialogCannotBeClosed()
    {
        UpdateDialog dialog = UpdateOffered(server => server.RequiredVersion = AppVersion._VersionNumber + 1);
        Assert.Equal(UpdateDialog.Mode.Required, dialog._mode);
        Assert.False(dialog._closeButton.activeSelf);
        Assert.False(dialog._noThanksButton.activeSelf);

        dialog.CloseButton();
        Scenes.Run(() => false, 2f);
        Assert.True(Shown(UpdateDialog.instance));
    }

    // A version that the server offers, above the app's, shows the update dialog that can be
    // closed; once the player says no thanks, the version check offers it no more, until the
    // server offers a newer one.
    [Fact]
    public void AnOptionalUpdateIsOfferedOnceAVersion()
    {
        UpdateDialog dialog = UpdateOffered(server => server.OptionalVersion = AppVersion._VersionNumber + 1);
        Assert.Equal(UpdateDialog.Mode.Optional, dialog._mode);
        Assert.True(dialog._closeButton.activeSelf);
        TestScene.Tap(dialog._noThanksButton.transform);
        Assert.True(Scenes.Run(() => UpdateDialog.instance == null, 5f));

        RemoteSaves.instance.CheckVersion();
        Assert.False(Scenes.Run(() => UpdateDialog.instance != null, 3f));
        _server.OptionalVersion++;
        RemoteSaves.instance.CheckVersion();
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 5f));
    }

    // An optional update closed with its Close button is not offered at the next start on the
    // device, and is offered again once the server offers a newer version.
    [Fact]
    public void AnOptionalUpdateClosedIsNotOfferedAtTheNextStart()
    {
        int version = AppVersion._VersionNumber + 1;
        UpdateDialog dialog = UpdateOffered(server => server.OptionalVersion = version);
        TestScene.Tap(dialog._closeButton.transform);
        Assert.True(Scenes.Run(() => UpdateDialog.instance == null, 5f));
        Host.Pause(true);
        Host.Quit();
        _server.Dispose();

        Host.Reset();
        _server = TestScene.Start(server => server.OptionalVersion = version);
        Assert.True(Scenes.Run(() => Brain._fullyLoaded, 40f));
        Assert.False(Scenes.Run(() => UpdateDialog.instance != null, 5f));
        _server.OptionalVersion++;
        RemoteSaves.instance.CheckVersion();
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 5f));
    }

    // The options' notifications switch shows the saved setting: on for a new player, off once
    // the player has turned notifications off. When the game goes to the background the tuning's
    // reminders are scheduled a day apart, and none once notifications are off.
    [Fact]
    public void TheNotificationsSwitchShowsTheSettingAndTheRemindersAreScheduledInTheBackground()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        OptionsScreen options = OpenOptions();
        Assert.True(options._notificationsToggle._state);
        GCM.calls.Clear();
        Host.Pause(true);
        Assert.Contains(GCM.calls, call => call.Contains("Free coins!") && call.EndsWith(" in 86400 s"));
        Assert.Contains(GCM.calls, call => call.Contains("We miss you!") && call.EndsWith(" in 172800 s"));
        Host.Pause(false);

        TestScene.Tap(options._notificationsToggle);
        options.CloseButton();
        Assert.True(Scenes.Run(() => OptionsScreen.instance == null, 5f));
        Assert.False(OpenOptions()._notificationsToggle._state);
        GCM.calls.Clear();
        Host.Pause(true);
        Assert.DoesNotContain(GCM.calls, call => call.StartsWith("ScheduleLocalNotif"));
    }

    // The Player's end is the player leaving the game and quitting it: the next start on the
    // device loads what the first one saved then, so it asks no age and finds no crash.
    [Fact]
    public void TheNextStartAfterThePlayersEndLoadsTheFirstStartsAnswers()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        Host.Pause(true);
        Host.Quit();
        _server.Dispose();

        Host.Reset();
        TestScene.AgeGateAnswer = null;
        _server = TestScene.Start();
        Assert.True(Scenes.Run(() => Brain._fullyLoaded, 40f));
        Assert.False(Scenes.Run(() => AgeGateScreen.instance != null, 5f));
        Assert.True(DataPersister.instance._log.seenAgeGateScreen);
        Assert.Equal(0, DataPersister.instance._log.crashes);
    }

    // A player who is not an admin opens the options and finds no admin panel; an admin (the
    // flag set as the game's admin check sets it) finds the panel, and its console button starts
    // the CUDLR console.
    [Fact]
    public void AnAdminsOptionsShowThePanelWhoseConsoleButtonStartsTheConsole()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));

        OptionsScreen options = OpenOptions();
        Assert.False(options._debugButtons.activeSelf);
        Assert.Null(options.GetComponentInChildren<OptionsScreenDebugButtons>(true));
        options.CloseButton();
        Assert.True(Scenes.Run(() => OptionsScreen.instance == null, 5f));

        DataPersister.IsAdmin = true;
        options = OpenOptions();
        Assert.True(options._debugButtons.activeSelf);
        OptionsScreenDebugButtons panel = options.GetComponentInChildren<OptionsScreenDebugButtons>();
        Assert.False(CUDLR.Server.Enabled);
        panel._cudlr._button.onClick.Invoke();
        Assert.True(Scenes.Run(() => CUDLR.Server.Enabled, 5f));
    }

    // The options, opened unless they are open.
    static OptionsScreen Options()
    {
        return Shown(OptionsScreen.instance) ? OptionsScreen.instance : OpenOptions();
    }

    // The admin panel's page arrow of this name.
    static void TurnPage(string arrow)
    {
        TestScene.Tap(Options().GetComponentInChildren<OptionsScreenDebugButtons>(), arrow);
    }

    // The admin panel's button of this label, on the page shown.
    static void TapAdmin(string label)
    {
        TestScene.Tap(Array.Find(Options().GetComponentsInChildren<DebugButton>(), b => b._text.text == label)._button);
        Scenes.Run(() => OptionsScreen.instance == null, 2f);
    }

    // An admin in the first machine turns the panel's four pages with its arrows, round between
    // the first and the last: Hide HUD fades the top bar and the machine's bar; the save game
    // manager (whose save lists the game), the memory panel, the gameplay tracker (on the UI
    // canvas, counting a spin) and the final board open; DC: Pinata +1 counts a pinata for the
    // daily challenge; nothing throws.
    [Fact]
    public void AnAdminTurnsThePanelsPagesAndItsButtonsOpenWhatTheyName()
    {
        Host.Reset();
        // Seeded draws: the first spin wins no free spins.
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(5));
        int exceptions = 0;
        Application.logMessageReceived += (message, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        DataPersister.IsAdmin = true;
        OptionsScreenDebugButtons panel = OpenOptions().GetComponentInChildren<OptionsScreenDebugButtons>();
        Scenes.Run(() => false, 0.2f);
        DebugPage[] pages = panel.GetComponentsInChildren<DebugPage>(true);
        Assert.Equal(4, pages.Length);
        Assert.True(pages[0].gameObject.activeSelf);
        TurnPage("PreviousPage");
        Assert.True(pages[3].gameObject.activeSelf && !pages[0].gameObject.activeSelf);
        TapAdmin("Hide HUD");
        Assert.Equal(0f, LobbyTopBar.instance._rootCanvasGroup.alpha);
        Assert.Equal(0f, UiManager.instance._slotMachineUi._rootCanvasGroup.alpha);

        TurnPage("PreviousPage");
        TapAdmin("Save Game\nManager");
        TestScene.Tap(SaveGameWindow.instance, "Save");
        Assert.True(Scenes.Run(() => SaveGameWindow.instance.GetComponentInChildren<SaveGameNode>() != null, 2f));
        TestScene.Tap(SaveGameWindow.instance, "Close");
        Assert.True(Scenes.Run(() => SaveGameWindow.instance == null, 2f));
        TapAdmin("Show Debug UI");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<DebugUI>());
        TapAdmin("Gameplay Tracker");
        Assert.Equal(GameLoadingManager.instance._uiCanvas, DebugGameplayTracker.instance.transform.parent);
        string output = DebugGameplayTracker.instance._outputText.text;
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == 1 && TestScene.InFirstMachine(), 20f));
        Assert.NotEqual(output, DebugGameplayTracker.instance._outputText.text);
        TapAdmin("Debug\nFinal Board");
        Assert.Equal(5, UnityEngine.Object.FindObjectOfType<FinalBoardDebug>()._contentRoot.childCount);

        TurnPage("NextPage");
        TapAdmin("DC: Pinata +1");
        Assert.Equal(1, DailyChallengeManager._questDict[Quest.Type.PinataX]._progress);
        Assert.Equal(0, exceptions);
    }

    static OptionsScreen OpenOptions()
    {
        LobbyTopBar.instance.OptionsButtonPressed();
        Assert.True(Scenes.Run(() => Shown(OptionsScreen.instance), 5f));
        return OptionsScreen.instance;
    }

    // The window of this type, once shown.
    static T Opened<T>() where T : WindowV2
    {
        T window = null;
        Assert.True(Scenes.Run(() => Shown(window = UnityEngine.Object.FindObjectOfType<T>()), 5f), typeof(T).Name + " is not shown");
        return window;
    }

    // The window of this template (its footprint name), once shown.
    static WindowV2 Opened(string template)
    {
        WindowV2 window = null;
        Assert.True(Scenes.Run(() => (window = Array.Find(UnityEngine.Object.FindObjectsOfType<WindowV2>(), w => w.name.StartsWith(template) && w._isShown)) != null, 5f), template + " is not shown");
        return window;
    }

    // The window closed with its close button, as a player closes it.
    static void Close(WindowV2 window)
    {
        window.CloseButton();
        Assert.True(Scenes.Run(() => window == null || !window._isShown, 5f));
    }

    // The side bar's button at this path, the side bar opened with the top bar's menu button.
    static void TapSidebar(string button)
    {
        TestScene.Tap(LobbyTopBar.instance, "Menu");
        Assert.True(Scenes.Run(() => Shown(Sidebar.instance), 5f));
        TestScene.Tap(Sidebar.instance, "Scroll/" + button);
        Scenes.Run(() => false, 0.5f);
    }

    // The FAQ's list at the page that it shows (0 the categories, 1 a category's questions, 2 the
    // answer) once its slide has ended.
    static bool AtPage(FaqWindow faq, int page)
    {
        RectTransform list = faq.transform.Find("ListView").GetComponent<RectTransform>();
        return Scenes.Run(() => Mathf.Approximately(list.anchoredPosition.x, -800f * page), 2f);
    }

    // In the lobby, the side bar shows the version and the Facebook label; its help button opens
    // the FAQ, whose category, question and back buttons page it; about, the age gate (which its
    // close button closes once an age is typed) and the quit dialog open from theirs; the Facebook
    // press ends in the stand-in's cancelled login, the rate and fan page presses in the store and
    // web view stand-ins.
    [Fact]
    public void TheSidebarsButtonsOpenTheFaqAboutTheAgeGateAndTheQuitDialog()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        TestScene.Tap(LobbyTopBar.instance, "Menu");
        Assert.True(Scenes.Run(() => Shown(Sidebar.instance), 5f));
        Assert.Equal(AppVersion.fullVersionStr, Sidebar.instance._version.text);
        Assert.Equal("Connect", Sidebar.instance._fbConnectButtonText.text);
        TestScene.Tap(Sidebar.instance, "Scroll/Help");
        FaqWindow faq = Opened("Faq").GetComponent<FaqWindow>();
        TestScene.Tap(faq.GetComponentInChildren<FaqCategoryButton>());
        Assert.True(AtPage(faq, 1));
        TestScene.Tap(faq.GetComponentInChildren<FaqPage>().GetComponentInChildren<FaqCategoryButton>());
        Assert.True(AtPage(faq, 2));
        TestScene.Tap(faq, "ListView/Answer/Back");
        Assert.True(AtPage(faq, 1));
        TestScene.Tap(faq.GetComponentInChildren<FaqPage>(), "Back");
        Assert.True(AtPage(faq, 0));
        Close(faq.GetComponent<WindowV2>());

        TapSidebar("About");
        Close(Opened("About"));
        TapSidebar("Age");
        AgeGateScreen gate = Opened<AgeGateScreen>();
        // Its close button shows, and closes it once an age is typed.
        TestScene.Tap(gate, "Digit3");
        TestScene.Tap(gate, "Close");
        Assert.True(Scenes.Run(() => AgeGateScreen.instance == null, 5f));

        TapSidebar("Facebook");
        Assert.Contains(_log, line => line.StartsWith("Sidebar: FB connect error!"));
        TapSidebar("RateUs");
        Assert.Contains(_log, line => line.Contains("store review page not opened"));
        TapSidebar("FanPage");
        Assert.Contains(_log, line => line.Contains("web view not opened"));
        TapSidebar("Exit");
        Assert.Equal("Quit?", Opened<GenericDialog>()._title1.text);
    }
    // The options' button of this name, the options opened with the top bar's options button.
    static void TapOptions(string button)
    {
        TestScene.Tap(Options(), button);
        Scenes.Run(() => false, 0.5f);
    }

    // In the first machine, the options show the version and the Facebook label, the paytable
    // button and no contact us for a player who has paid nothing: the paytable, the age gate and
    // the quit dialog open from their buttons; restore purchases goes to the billing stand-in's
    // inventory; FAQ and feedback end in the game's log that no help is set up; Facebook in
    // the stand-in's cancelled login; review, rate and fan page in the store and web view
    // stand-ins. A payer's options show contact us, which opens the FAQ.
    [Fact]
    public void TheOptionsButtonsReachTheirHandlers()
    {
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        OptionsScreen options = OpenOptions();
        Assert.Equal(AppVersion.fullVersionStr, options._version.text);
        Assert.Equal("Connect", options._fbConnectButtonText.text);
        Assert.True(options._paytableButton.activeSelf);
        Assert.False(options._contactUsButton.activeSelf);
        TapOptions("Paytable");
        Paytable paytable = null;
        Assert.True(Scenes.Run(() => (paytable = UnityEngine.Object.FindObjectOfType<Paytable>()) != null && paytable._isShown, 5f));
        Close(paytable);

        // The restore asks the billing stand-in's inventory (in the app's first two minutes, once
        // the game's cooldown has passed).
        int at = _log.Count;
        TapOptions("RestorePurchases");
        Assert.Contains(_log.GetRange(at, _log.Count - at), line => line.StartsWith("IAPManager: QueryInventoryCor"));
        TapOptions("Faq");
        TapOptions("Feedback");
        Assert.Equal(2, _log.FindAll(line => line.StartsWith("ShowFaq: NO HELP IS SETUP")).Count);
        TapOptions("Facebook");
        Assert.Contains(_log, line => line.StartsWith("Sidebar: FB connect error!"));
        TapOptions("Review");
        TapOptions("RateUs");
        Assert.Equal(2, _log.FindAll(line => line.Contains("store review page not opened")).Count);
        TapOptions("FanPage");
        Assert.Contains(_log, line => line.Contains("web view not opened"));
        TapOptions("Age");
        AgeGateScreen gate = Opened<AgeGateScreen>();
        TestScene.Tap(gate, "Digit3");
        TestScene.Tap(gate, "Close");
        Assert.True(Scenes.Run(() => AgeGateScreen.instance == null, 5f));
        TapOptions("Quit");
        GenericDialog quit = Opened<GenericDialog>();
        Assert.Equal("Quit?", quit._title1.text);
        Close(quit);

        // A payer's save: one purchase made.
        DataPersister.instance._data.purchasedSkus = new Dictionary<string, int> { { "coins_099", 1 } };
        Assert.True(OpenOptions()._contactUsButton.activeSelf);
        TapOptions("ContactUs");
        Opened("Faq");
    }
    // The review questionnaire, opened as the classic machine's review step opens it after a big
    // win: a start page's answer moves it on to the overall rating, whose submit waits for a star;
    // five stars and submit finish it, which pays the tuning's 10,000 coins and keeps the store's
    // review area, whose review button sends the player to the store stand-in; back from there
    // (the app paused and resumed) the questionnaire closes.
    [Fact]
    public void TheQuestionnairesAnswerStarsAndSubmitFinishItAndTheStoreReviewClosesIt()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        UiManager.instance.ShowReviewQuestionnaireScreen();
        ReviewQuestionnaireScreen screen = Opened<ReviewQuestionnaireScreen>();
        Transform overall = screen._pages[1]._pageRoot.transform;
        TestScene.Tap(screen, "Start/Yes");
        Assert.True(overall.gameObject.activeSelf);
        TestScene.Tap(overall, "Submit");
        Assert.False(screen._pages[2]._pageRoot.activeSelf);
        double coins = DataPersister.instance._data.numCoins;
        TestScene.Tap(overall, "Star5");
        TestScene.Tap(overall, "Submit");
        Assert.True(screen._pages[2]._pageRoot.activeSelf);
        Assert.Equal(coins + 10000, (double)DataPersister.instance._data.numCoins);
        Assert.True(Scenes.Run(() => !overall.gameObject.activeSelf, 1f));

        TestScene.Tap(screen._appStoreReviewArea.transform, "Review");
        Host.Pause(true);
        Host.Pause(false);
        Assert.True(Scenes.Run(() => screen == null, 5f));
    }
    // The options' Facebook button with a login answered as the stand-in's user of this id.
    static void ConnectFacebook(string id)
    {
        Facebook.Unity.FacebookStandIn.AnswerNextLogin(new Facebook.Unity.AccessToken("token", id), "Ann");
        TestScene.Tap(Options(), "Facebook");
    }

    // A start on another device (a new process with a new device id) that plays with the first
    // server; its player, in the lobby, connects the Facebook id that the first device's player
    // connected, and is asked which save to keep.
    void ConnectOnAnotherDevice(GameServer.Server first)
    {
        Host.Pause(true);
        Host.Quit();
        Facebook.Unity.FB.LogOut();
        Host.Reset();
        typeof(HelperMethods).GetField("_deviceId", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        SocialNetworkFacebook._nextLoginAllowed = 0f;
        TestScene.FirstStart(server => Environment.SetEnvironmentVariable(RemoteSaves.SERVER_URL_SETTING, first.Url)).Dispose();
        Assert.True(TestScene.BackToLobby());
        ConnectFacebook("fb-cloud");
    }

    // A player who played on one device with Facebook connected starts on a second device and
    // connects there: the game finds the first device's save for the Facebook id and asks which
    // to keep; No keeps this device's save. On a third device, Yes loads the first one's.
    [Fact]
    public void TheCloudSyncDialogsNoKeepsThisSaveAndYesLoadsTheOther()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        ConnectFacebook("fb-cloud");
        Assert.True(Scenes.Run(() => DataPersister.instance._data.fbUserId == "fb-cloud", 5f));
        string other = DataPersister.instance._data.guid;

        ConnectOnAnotherDevice(_server);
        string guid = DataPersister.instance._data.guid;
        Assert.NotEqual(other, guid);
        TestScene.Tap(Opened<CloudSyncDialog>(), "No");
        Assert.True(Scenes.Run(() => CloudSyncDialog.instance == null, 5f));
        Assert.Equal(guid, DataPersister.instance._data.guid);
        // The kept save asks the server for the tuning again, which No cleared to force it.
        Assert.True(Scenes.Run(() => TuningDataManager.instance._tuningDataDownloaded, 10f));

        ConnectOnAnotherDevice(_server);
        TestScene.Tap(Opened<CloudSyncDialog>(), "Yes");
        Assert.True(Scenes.Run(() => DataPersister.instance._data.guid == other && UiManager.instance._state == UiState.Lobby, 20f));
    }
}
