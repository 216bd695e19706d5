using System.Collections.Generic;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Quests: the server hands out the quest list with a save that asks for it (RemoteSaves), the
// quest of the player's level for the machine's theme starts as the machine's intro completes,
// its progress counts with spins, and the check after a spin (QuestsFlow) completes it: the player
// levels up, is paid the quest's reward and is shown it.
public class QuestTests
{
    // Level 1's quest in the classic machine: spin 2, 3 or 4 times (silver, gold, diamond) at a bet
    // of 100 or more, for 1000, 5000 or 9000 coins. Level 2 has the next one.
    const string QUESTS =
        "# theme\tlevel\ttype\textra\tname\tquantities\t\t\tbets\t\t\trewards\t\t\t\tchests\n" +
        "classic\t1\tSpinX\t\t\t2\t3\t4\t100\t100\t100\t1000\t5000\t9000\t\t1\n" +
        "classic\t2\tSpinX\t\t\t5\t6\t7\t100\t100\t100\t1000\t5000\t9000\t\t1\n";

    // The server's list and the tuning the quests read (their chests are the Player's): the bonus
    // progress levels (base bet index, base percent, added percent), no pinatas, and the trophy
    // cards a level-up looks at (one drop table, one card, a season; cards from level 99 and every
    // 5th level).
    internal static void QuestData(GameServer.Server server)
    {
        server.Draws = new System.Random(5);
        server.QuestList = QUESTS;
        var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
        tuning["_bpl"] = "0,1,0";
        foreach (string pinatas in new[] { "_pld", "_pud", "_pupd", "_pvc" })
        {
            tuning[pinatas] = "";
        }
        tuning["_dcd"] = "DropRarity\tcommon\n1\t1";
        tuning["_ct"] = "";
        tuning["_cc"] = "0\tcard0\t1\t1\t1\tCard";
        tuning["_tsd"] = "1\t0\t0\tFalse\t2099-01-01";
        tuning["_cgc"] = "99\t1\tcommon\t0\t5\t1\tcommon";
        tuning["_scgc"] = "";
        tuning["_scd"] = "";
        server.TuningJson = tuning.ToString();
    }

    // A new player is taken into the classic machine and given its level 1 quest at the gold star
    // (the single difficulty's); each spin counts one at its start; after the third the quest is
    // complete: the player is level 2, has the spin's win and the quest's 5000 coins and the gold
    // chest's 2 gems, and the reward screen shows them.
    [Fact]
    public void TheServersQuestStartsInTheMachineCountsSpinsAndItsCompletionPaysItsReward()
    {
        Host.Reset();
        var errors = new List<string>();
        Application.LogCallback count = (message, stackTrace, type) =>
        {
            if (type == LogType.Exception)
            {
                errors.Add(message);
            }
        };
        Application.logMessageReceived += count;
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart(QuestData);
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            // The trophy cards take the save and the tuning through callbacks that their static
            // constructor hooks once a process: after an earlier boot in this process they are
            // given this boot's, as a new process has them.
            foreach (var hook in new (string, object)[] { ("GotPersistedData", DataPersister.instance._data), ("GotTuningData", TuningDataManager._data) })
            {
                typeof(CardManagerModel).GetMethod(hook.Item1, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new[] { hook.Item2 });
            }
            Quest quest = QuestManager.instance.GetCurrentQuest();
            Assert.Equal(Quest.Type.SpinX, quest._type);
            Assert.Equal(ClassicMachine.ID, quest._themeId);
            Assert.Equal(1, quest._level);
            Assert.Equal(3, quest._quantity);

            PersistedData data = DataPersister.instance._data;
            SlotMachineModel model = SlotMachine.instance._model;
            UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
            double coins = 0;
            double gems = data.numGems;
            for (int spin = 1; spin <= 3; spin++)
            {
                coins = data.numCoins;
                ui.Handle_spinButtonButtonDownEvent();
                ui.Handle_spinButtonButtonUpEvent(null);
                Assert.Equal(spin, quest._progress);
                if (spin < 3)
                {
                    Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
                    Assert.Equal(1, (int)data.xpLevel);
                }
            }

            QuestRewardScreen reward = null;
            Assert.True(Scenes.Run(() => (reward = Object.FindObjectOfType<QuestRewardScreen>()) != null && reward._isShown, 20f));
            Assert.Equal(0, model._currentSpinResultSummary._freeSpins);
            Assert.Equal(2, (int)data.xpLevel);
            Assert.Equal(coins - model.GetBetAmount() + model._currentSpinResultSummary._totalPayout + 5000, data.numCoins, 6);
            Assert.Equal(gems + 2, data.numGems, 6);
            Assert.Equal("5,000", reward._coins.text);
            Assert.Equal("2", reward._gems.text);
            Assert.Empty(errors);
        }
        finally
        {
            Application.logMessageReceived -= count;
            TestScene.Unload(server);
        }
    }

    // The Player's own quest list (its tuning's "ql"): a new player spins the classic machine's
    // level 1 quest to completion; the reward screen shows, the player is level 2, is given the
    // card tutorial's cards and, level 2's quest being a free max bet, the screen that says it is
    // earned opens once the reward closes. Closed, the free max bet's start screen shows, then the
    // card tutorial and its card pack; level 2's mystery gift opens once and pays once; the player
    // spins at the max bet for nothing for its 30 seconds; then its winnings count up, its reward
    // shows and level 3's quest starts at the bet played before. The gift's button opens the next
    // gift, which pays nothing.
    [Fact]
    public void ThePlayersQuestListLevelsANewPlayerUpToItsFreeMaxBetWhichRunsItsTime()
    {
        Host.Reset();
        GameServer.Server server = null;
        bool? winnerBonusOff = null;
        try
        {
            server = TestScene.FirstStart(s => s.Draws = new System.Random(5));
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            RewardsTests.HookModelsToThisBoot();
            // The winner bonus is off, and no earlier boot's reward waits: its reward window would
            // break into the free max bet's spins.
            winnerBonusOff = WinnerBonusModel._bonusOff;
            WinnerBonusModel._bonusOff = true;
            WinnerBonusView._gotReward = false;
            Quest quest = QuestManager.instance.GetCurrentQuest();
            Assert.Equal(1, quest._level);
            UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
            SlotMachineModel model = SlotMachine.instance._model;
            double bet = model._currentBetAmount;
            for (int spin = 0; spin < quest._quantity; spin++)
            {
                ui.Handle_spinButtonButtonDownEvent();
                ui.Handle_spinButtonButtonUpEvent(null);
                Assert.True(Host.RunUntil(() => quest.IsComplete() || TestScene.InFirstMachine(), 20f));
            }

            QuestRewardScreen reward = null;
            Assert.True(Scenes.Run(() => (reward = Object.FindObjectOfType<QuestRewardScreen>()) != null && reward._isShown, 20f));
            Assert.Equal(2, (int)DataPersister.instance._data.xpLevel);
            // The player taps beside the reward screen.
            Button beside = WindowManager.instance._backClickButton;
            TestScene.Tap(beside);
            // Level 2 gives the card tutorial's two cards (the tuning's _cgc).
            Assert.Equal(2, DataPersister.instance._data._collectedCards.Count);
            NewGameUnlockedScreen earned = null;
            Assert.True(Scenes.Run(() => (earned = Object.FindObjectOfType<NewGameUnlockedScreen>()) != null && earned._isShown, 20f));
            Assert.Equal(earned._freeMaxBetTitle, earned._title.text);

            TestScene.Tap(beside);
            TimedQuestStartScreen start = null;
            Assert.True(Scenes.Run(() => (start = Object.FindObjectOfType<TimedQuestStartScreen>()) != null && start._isShown, 20f));
            quest = QuestManager.instance.GetCurrentQuest();
            Assert.Equal(Quest.Type.FreeMaxBet, quest._type);
            Assert.Equal("30 seconds", start._secondsText.text);
            TestScene.Tap(start._continueButton.GetComponent<Button>());
            Assert.True(Host.RunUntil(() => start == null, 10f));
            float ends = Time.time + 30f;
            // Then the card tutorial, and its pack with the tutorial's cards.
            LobbyTests.CloseTheCardTutorialAndItsPack();
            // Level 2 reached the first mystery gift (the tuning's _mysteryGift): it opens once the
            // level-up's windows have closed, and its collect button pays its coins once.
            PersistedData data = DataPersister.instance._data;
            double before = data.numCoins;
            MysteryGiftWindow gift = null;
            Assert.True(Scenes.Run(() => (gift = Object.FindObjectOfType<MysteryGiftWindow>()) != null && gift._shown && !gift._inStateTransition, 20f));
            Assert.True(gift._collectStateGos[0].activeSelf);
            Scenes.Run(() => false, 1f);
            TestScene.Tap(gift, "Collect/CollectButton");
            TestScene.Tap(gift, "Collect/CollectButton");
            Assert.Equal(before + 50000, data.numCoins, 6);
            Assert.True(Scenes.Run(() => gift == null, 5f));
            double max = model._betAmountsForLevel[model._betAmountsForLevel.Length - 1];
            Assert.True(max > bet);
            Assert.Equal(max, model._currentBetAmount);
            // It spins until its time is up, each spin at the max bet and costing nothing.
            FreeMaxBetCountUpScreen countUp = null;
            Assert.True(Host.RunUntil(() =>
            {
                BigWinText bigWin = Core.Get<BigWinText>();
                if (bigWin._isWaitingForInput)
                {
                    TestScene.Tap(bigWin._clickCaptureCanvas.GetComponent<Button>());
                }
                if (!quest.IsComplete() && TestScene.InFirstMachine())
                {
                    double coins = data.numCoins;
                    ui.Handle_spinButtonButtonDownEvent();
                    ui.Handle_spinButtonButtonUpEvent(null);
                    Assert.Equal(max, model.GetBetAmount());
                    Assert.Equal(coins + model._currentSpinResultSummary._totalPayout, data.numCoins, 6);
                }
                return (countUp = Object.FindObjectOfType<FreeMaxBetCountUpScreen>()) != null && countUp._isShown;
            }, 45f));
            Assert.True(Time.time >= ends);
            Assert.True(quest._coinsWonDuringQuest > 0);
            Assert.True(Host.RunUntil(() => countUp._screenButton.gameObject.activeSelf, 10f));
            TestScene.Tap(countUp._screenButton.GetComponent<Button>());
            Assert.True(Host.RunUntil(() => (reward = Object.FindObjectOfType<QuestRewardScreen>()) != null && reward._isShown, 20f));
            Assert.Equal(3, (int)data.xpLevel);
            TestScene.Tap(beside);
            Assert.True(Host.RunUntil(() => QuestManager.instance.GetCurrentQuest()._level == 3 && TestScene.InFirstMachine(), 20f));
            Assert.Equal(bet, model._currentBetAmount);

            // Its button opens it on the next gift's level: it pays nothing and, closed, does not
            // come back.
            UiManager.instance.MysteryGiftButtonPressed();
            Assert.True(Scenes.Run(() => (gift = Object.FindObjectOfType<MysteryGiftWindow>()) != null && gift._shown && !gift._inStateTransition, 20f));
            Scenes.Run(() => false, 1f);
            Assert.Equal("10", gift._giftLevelTxt.text);
            before = data.numCoins;
            TestScene.Tap(gift, "Collect/CollectButton");
            Assert.Equal(before, data.numCoins, 6);
            gift.CloseButtonOnClick();
            Assert.True(Scenes.Run(() => gift == null, 5f));
            Assert.False(Scenes.Run(() => Object.FindObjectOfType<MysteryGiftWindow>() != null, 3f));
        }
        finally
        {
            if (winnerBonusOff.HasValue)
            {
                WinnerBonusModel._bonusOff = winnerBonusOff.Value;
            }
            TestScene.Unload(server);
        }
    }

    // The quest's difficulty window, opened after a spin counted and closed with no star chosen,
    // leaves the quest at its star with its progress.
    [Fact]
    public void TheDifficultyWindowClosedWithNoChoiceKeepsTheQuestsProgress()
    {
        Host.Reset();
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart(QuestData);
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            Quest quest = QuestManager.instance.GetCurrentQuest();
            UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
            ui.Handle_spinButtonButtonDownEvent();
            ui.Handle_spinButtonButtonUpEvent(null);
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
            Assert.Equal(1, quest._progress);

            WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questDifficultyWindow, null, BusyBehaviour.ForceShow, 0);
            QuestDifficultyWindow window = null;
            Assert.True(Scenes.Run(() => (window = Object.FindObjectOfType<QuestDifficultyWindow>()) != null && window._isShown, 10f));
            Assert.True(window.TryHide());
            Assert.True(Scenes.Run(() => window == null || !window.gameObject.activeInHierarchy, 5f));
            Assert.Equal(1, QuestManager.instance.GetCurrentQuest()._starIndex);
            Assert.Equal(1, QuestManager.instance.GetCurrentQuest()._progress);
        }
        finally
        {
            TestScene.Unload(server);
        }
    }

    // A quest at a bet of 500, in the upper half of the machine's bets (100, 200, 500, 1000), with
    // two bonus levels: its overview's bottom row offers the 500 bet.
    [Fact]
    public void TheOverviewOfAQuestAtAHighBetShowsItsBottomRow()
    {
        Host.Reset();
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart(s =>
            {
                QuestData(s);
                s.QuestList = QUESTS.Replace("\t100\t100\t100\t", "\t500\t500\t500\t");
                var tuning = Newtonsoft.Json.Linq.JObject.Parse(s.TuningJson);
                tuning["_bpl"] = "0,1,0\n1,1.5,0";
                s.TuningJson = tuning.ToString();
            });
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            TestScene.Tap(QuestBar.instance, "Root");
            QuestOverviewScreen overview = null;
            Assert.True(Scenes.Run(() => (overview = Object.FindObjectOfType<QuestOverviewScreen>()) != null && overview._isShown, 10f));
            QuestSelectBets rows = overview.GetComponentInChildren<QuestSelectBets>(true);
            Assert.True(Scenes.Run(() => rows.gameObject.activeInHierarchy, 5f));
            Assert.True(rows._rows[0]._root.activeSelf);
            Assert.Equal(500, SlotMachine.instance._model._betAmounts[rows._rows[0]._betIndex]);
        }
        finally
        {
            TestScene.Unload(server);
        }
    }
}
