using System;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The admin's windows, met as an admin meets them: the game boots as the Player starts it on a
// device that the game's admin list holds, and the buttons of the top bar's admin overlay and of
// the windows its panel opens are tapped.
public class AdminTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        DataPersister._adminDeviceIds.Remove(HelperMethods.DeviceId);
        DataPersister.IsAdmin = false;
        OptionsScreenDebugButtons._toggleSimpleQuests = false;
        TestScene.Unload(_server);
    }

    // The top bar's admin button shows its panel, whose own buttons switch to the simple quests
    // and detach it; what its buttons open answers its taps: the gameplay tracker's switches flip
    // with their labels and its buttons log the run's stats and reset the balance, the final
    // board folds and fades, the memory panel lists the loaded audio clips and textures and
    // previews one, and the save manager copies the guid (its node too) and starts a new game:
    // the saves are deleted and the game quits.
    [Fact]
    public void AnAdminsOverlayAndTheWindowsItOpensAnswerTheirTaps()
    {
        Host.Reset();
        DataPersister._adminDeviceIds.Add(HelperMethods.DeviceId);
        // Spins drawn from a seed whose first spin is no big win, which would wait for a tap.
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(5));
        var log = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (message, stack, type) => log.Add(type + " " + message);
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        LobbyTopBar bar = LobbyTopBar.instance;
        TestScene.Tap(bar._debugButton);
        Assert.True(Scenes.Run(() => bar._debugButtons.transform.localScale.y == 1f, 2f));
        OptionsScreenDebugButtons panel = bar._debugButtons.GetComponentInChildren<OptionsScreenDebugButtons>();
        TestScene.Tap(panel, "SimpleQuests");
        Assert.True(OptionsScreenDebugButtons._toggleSimpleQuests);
        TestScene.Tap(panel, "PreviousPage");
        TestScene.Tap(panel, "PreviousPage");

        TapAdmin(panel, "Gameplay Tracker");
        DebugGameplayTracker tracker = DebugGameplayTracker.instance;
        foreach (string flip in new[] { "QuestFlow", "Bonus100", "UpdateReels", "DetailedOutput" })
        {
            TestScene.Tap(tracker, flip);
        }
        Assert.True(tracker._showQuestFlow && tracker._bonus100 && tracker._updateReels && tracker._detailedOutput);
        Assert.Equal("Q: On", tracker.transform.Find("QuestFlow/Label").GetComponent<TextBoxProxy>().text);
        Assert.Equal("Hits: On", tracker.transform.Find("DetailedOutput/Label").GetComponent<TextBoxProxy>().text);
        TestScene.Tap(tracker, "QuestFlow");
        Assert.Equal("Q: Off", tracker.transform.Find("QuestFlow/Label").GetComponent<TextBoxProxy>().text);

        // The tracker's buttons log the run's stats and put the balance, which two spins have
        // moved, back at the start coins.
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == 1 && TestScene.InFirstMachine(), 20f));
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == 2 && TestScene.InFirstMachine(), 20f));
        TestScene.Tap(tracker, "LogStats");
        Assert.Contains(log, line => line.StartsWith("Log " + SlotMachine.instance._themeId) && line.Contains("Spins  : 2"));
        Assert.NotEqual((double)GameSettings.instance.startCoins, (double)DataPersister.instance._data.numCoins);
        TestScene.Tap(tracker, "ResetCoinBalance");
        Assert.Equal((double)GameSettings.instance.startCoins, (double)DataPersister.instance._data.numCoins);

        // The final board lists a spin's board.
        TapAdmin(panel, "Debug\nFinal Board");
        FinalBoardDebug board = UnityEngine.Object.FindObjectOfType<FinalBoardDebug>();
        TestScene.Tap(board, "ExpandCollapse");
        Assert.False(board._contentRoot.gameObject.activeSelf);
        TestScene.Tap(board, "Transparent");
        Assert.Equal(0.7f, board._canvasGroup.alpha);

        TapAdmin(panel, "Show Debug UI");
        DebugUI memory = UnityEngine.Object.FindObjectOfType<DebugUI>();
        TestScene.Tap(memory, "Toggle");
        Assert.True(memory._mainPanel.activeSelf);
        TestScene.Tap(memory, "Main/Buttons/AudioClips");
        DebugUILine[] lines = memory._root.GetComponentsInChildren<DebugUILine>();
        Assert.NotEmpty(lines);
        Assert.Contains(lines, line => line._userData is AudioClip);
        TestScene.Tap(memory, "Main/Buttons/UnloadUnused");
        memory.transform.Find("Main/Buttons/AutoUpdate").GetComponent<UnityEngine.UI.Toggle>().isOn = false;
        TestScene.Tap(memory, "Main/Buttons/Textures");
        TestScene.Tap(Array.Find(memory._root.GetComponentsInChildren<DebugUILine>(), line => line._userData is Texture2D), "Preview");
        Assert.True(memory._previewPanel.activeSelf && memory._previewPanelImage.sprite != null);
        TestScene.Tap(memory, "Main/Preview/Close");
        Assert.True(memory._buttonsPanel.activeSelf && !memory._previewPanel.activeSelf);

        TestScene.Tap(panel, "Detach");
        Assert.NotNull(panel.GetComponentInParent<Canvas>());
        Assert.Equal("Debug Parent", panel.transform.parent.name);

        TapAdmin(panel, "Save Game\nManager");
        Assert.True(Scenes.Run(() => SaveGameWindow.instance != null, 2f));
        SaveGameWindow saves = SaveGameWindow.instance;
        string guid = DataPersister.instance._data.guid;
        TestScene.Tap(saves, "CopyGuid");
        Assert.Equal(guid, GUIUtility.systemCopyBuffer);
        TestScene.Tap(saves, "Save");
        GUIUtility.systemCopyBuffer = "";
        Assert.True(Scenes.Run(() => saves.GetComponentInChildren<SaveGameNode>() != null, 2f));
        TestScene.Tap(saves.GetComponentInChildren<SaveGameNode>(), "CopyGuid");
        Assert.Equal(guid, GUIUtility.systemCopyBuffer);
        TestScene.Tap(saves, "NewGame");
        Assert.False(DataPersister.instance._allowSaves);
        Assert.False(System.IO.File.Exists(Application.persistentDataPath + "/Save_0.exe"));
        Assert.Contains(log, line => line.EndsWith("Application.Quit"));
        Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
    }

    // An admin at level 2 (a one-spin quest; the tutorial's cards unlock the collection) taps the
    // collection's free cards button, shown on an admin device: five different cards are drawn from
    // the tuning's `default` drop table (five cards), and their grant window, which opens when the
    // collection closes, shows the five and, tapped through (the trophies and the season they
    // complete), closes.
    [Fact]
    public void AnAdminsFreeCardsAreGrantedAndTheirWindowCloses()
    {
        Host.Reset();
        DataPersister._adminDeviceIds.Add(HelperMethods.DeviceId);
        _server = TestScene.FirstStart(server =>
        {
            // Spins drawn from a seed whose first spin is no big win, which would wait for a tap.
            server.Draws = new System.Random(5);
            server.QuestList = "classic\t1\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t1000\t1000\t1000\t\t1\n";
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        RewardsTests.HookModelsToThisBoot();
        MachineTests.PressSpin();
        QuestRewardScreen reward = null;
        Assert.True(Scenes.Run(() => (reward = UnityEngine.Object.FindObjectOfType<QuestRewardScreen>()) != null && reward._isShown, 10f));
        // The Player's reward screen has no close button: its handler, as LobbyTests calls it.
        reward.CloseButton();
        // Level 2's card tutorial and its pack, then its mystery gift, closed as a player closes them.
        LobbyTests.CloseTheCardTutorialAndItsPack();
        MysteryGiftWindow gift = null;
        Assert.True(Scenes.Run(() => (gift = UnityEngine.Object.FindObjectOfType<MysteryGiftWindow>()) != null && gift._shown && !gift._inStateTransition, 10f));
        TestScene.Tap(gift, "Collect/CollectButton");
        Assert.True(TestScene.BackToLobby());
        int held = DataPersister.instance._data._collectedCards.Values.Sum();

        TestScene.Tap(LobbyBottomBar.instance, "CardCollection");
        CollectableCardTrophyWindow cards = null;
        Assert.True(Scenes.Run(() => (cards = UnityEngine.Object.FindObjectOfType<CollectableCardTrophyWindow>()) != null && cards._isShown, 10f));
        TestScene.Tap(cards, "DebugGetCards");
        Assert.Equal(held + 5, DataPersister.instance._data._collectedCards.Values.Sum());
        TestScene.Tap(cards, "Back");
        TrophyCardGrantWindow grant = null;
        Assert.True(Scenes.Run(() => (grant = UnityEngine.Object.FindObjectOfType<TrophyCardGrantWindow>()) != null && grant._isShown, 10f));
        Assert.Equal(5, grant._cardsRoot.GetComponentsInChildren<CollectableCardPrefab>().Length);
        // A tap skips the card being shown; once they are all shown, it goes on, and at the end closes.
        Assert.True(HourlyTests.TapUntil(grant, () => grant == null));
        Assert.True(Scenes.Run(() => !WindowManager.instance.IsBlocked(), 5f));
    }

    // The admin panel's button of this label, on the page shown.
    static void TapAdmin(OptionsScreenDebugButtons panel, string label)
    {
        TestScene.Tap(Array.Find(panel.GetComponentsInChildren<DebugButton>(), b => b._text.text == label)._button);
        Scenes.Run(() => false, 0.1f);
    }
}
