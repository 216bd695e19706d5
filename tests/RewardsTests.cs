using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using GamePlayer;
using UnityEngine;
using Xunit;

// The store's and the rewards' jobs from the Player's start: a paid purchase's receipt checked by
// the server, its VIP points and the next tier's store, a gem package, a Facebook login's connect
// bonus, a rewarded video with none available, a win in the winner bonus and the mastery stars, the
// winner bonus's reward filled as free spins start, a winner bonus round with no levels in the
// tuning, and a mystery gift reached on a level-up.
public class RewardsTests : IDisposable
{
    GameServer.Server _server;
    readonly List<string> _log = new List<string>();

    // The billing stand-in as a new process has it: earlier boots' stores listen no more.
    public RewardsTests()
    {
        Host.Reset();
        Prime31.GoogleIABStandIn.Reset();
        Application.logMessageReceived += Logged;
        ZENLANIX.Debug._handleLogCallback += Logged;
    }

    void Logged(string message, string stackTrace, LogType type)
    {
        _log.Add(type == LogType.Exception ? message + "\n" + stackTrace : message);
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Logged;
        ZENLANIX.Debug._handleLogCallback -= Logged;
        Prime31.GoogleIABStandIn.Reset();
        if (FB.IsLoggedIn)
        {
            FB.LogOut();
        }
        TestScene.Unload(_server);
    }

    static bool Run(Func<bool> done, float seconds = 10f)
    {
        return Scenes.Run(done, seconds);
    }

    static T Shown<T>() where T : Component
    {
        T window = null;
        bool shown = Run(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null
            && (window is WindowV2 ? ((WindowV2)(Component)window)._isShown : ((FullScreenWindow)(Component)window)._shown && !((FullScreenWindow)(Component)window)._inStateTransition));
        Assert.True(shown, typeof(T).Name + " is not shown");
        return window;
    }

    static PersistedData Save
    {
        get { return DataPersister.instance._data; }
    }

    // The static models (winner bonus, mastery stars, mystery gift, trophy cards) hook the save,
    // the tuning and the level-up of the first boot of a process: after an earlier boot they are
    // given this boot's, as a new process has them; the full-screen windows' stacks hold none of an
    // earlier boot's windows.
    internal static void HookModelsToThisBoot()
    {
        const BindingFlags STATIC = BindingFlags.Static | BindingFlags.NonPublic;
        foreach (Type model in new[] { typeof(WinnerBonusModel), typeof(MasteryStarsModel) })
        {
            model.GetMethod("OnPersistedDataLoaded", STATIC).Invoke(null, new object[] { Save });
            model.GetMethod("OnTuningDataLoaded", STATIC).Invoke(null, new object[] { TuningDataManager._data });
        }
        foreach (string cache in new[] { "_cachedLevelForTheme", "_cachedStarsInLevelForTheme" })
        {
            ((Dictionary<string, int>)typeof(MasteryStarsModel).GetField(cache, STATIC).GetValue(null)).Clear();
        }
        typeof(MysteryGiftModel).GetMethod("GotTuningData", STATIC).Invoke(null, new object[] { TuningDataManager._data });
        var onLevel = (Action<int>)Delegate.CreateDelegate(typeof(Action<int>), typeof(MysteryGiftModel).GetMethod("OnLevelIncreased", STATIC));
        Brain.instance._xp._onLevelIncreased -= onLevel;
        Brain.instance._xp._onLevelIncreased += onLevel;
        foreach (var hook in new (string, object)[] { ("GotPersistedData", Save), ("GotTuningData", TuningDataManager._data) })
        {
            typeof(CardManagerModel).GetMethod(hook.Item1, STATIC).Invoke(null, new[] { hook.Item2 });
        }
    }

    static void Spin()
    {
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);
        Assert.True(Run(TestScene.InFirstMachine, 20f));
    }

    // A player the game holds shady opens the coin store with the top bar's buy button and buys
    // its package: billing pays and hands the purchase over for verification, the game has the
    // server check its receipt before granting. Refused, nothing is added; accepted, the package's
    // coins are added and the post-purchase dialog shows them; its OK button closes it.
    [Fact]
    public void AShadyPlayersPaidPurchaseIsGrantedOnlyWhenTheServerAcceptsItsReceipt()
    {
        _server = TestScene.FirstStart(server =>
        {
            Prime31.GoogleIABStandIn.AddProduct("coins_199", "$1.99", "USD");
            Prime31.GoogleIABStandIn.AddProduct("gems_199", "$1.99", "USD");
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["skus"] = "coins_199\t1.99\ngems_199\t1.99";
            server.TuningJson = tuning.ToString();
            string dates = "\"_trigger\": \"manual\", \"_startDateUTC\": \"2020-01-01T00:00:00Z\", \"_endDateUTC\": \"2099-01-01T00:00:00Z\"";
            server.PromosJson = "[{\"_id\": \"coins\", \"_type\": \"coin_store\", " + dates + ", \"_comboInfo\": [{\"_sku\": \"coins_199\", \"_coinAmount\": 20000, \"_actions\": \"\"}]}," +
                "{\"_id\": \"gems\", \"_type\": \"gem_store\", " + dates + ", \"_comboInfo\": [{\"_sku\": \"gems_199\", \"_gemAmount\": 50, \"_actions\": \"\"}]}]";
        });
        Assert.True(TestScene.BackToLobby());
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != null));
        Save.shady = true;
        TestScene.Tap(LobbyTopBar.instance, "Buy/Button");
        IAPScreenV2 store = Shown<IAPScreenV2>();
        IAPPackage package = store.GetComponentInChildren<IAPPackage>();
        double coins = Save.numCoins;

        _server.AcceptReceipts = false;
        Prime31.GoogleIABStandIn.PayNextPurchase();
        TestScene.Tap(package, "Buy");
        Assert.True(Run(() => _log.Exists(line => line.Contains("receipt not valid"))));
        Run(() => false, 1f);
        Assert.Equal(coins, (double)Save.numCoins);

        _server.AcceptReceipts = true;
        Prime31.GoogleIABStandIn.PayNextPurchase();
        TestScene.Tap(package, "Buy");
        Assert.True(Run(() => Save.numCoins > coins));
        Assert.Equal(package._data.FinalCoinAmount(), Save.numCoins - coins);
        store.CloseButton();
        PostPurchaseDialog dialog = Shown<PostPurchaseDialog>();
        Assert.Equal(string.Format("<sprite=0> {0:N0}", package._data.FinalCoinAmount()), dialog._coinAmount.text);
        TestScene.Tap(dialog, "Ok");
        Assert.True(Run(() => dialog == null));
    }

    // The coin store's package text of its coins.
    static string Coins(IAPPackage package)
    {
        return package.transform.Find("TotalCoins").GetComponent<TextBoxProxy>().text;
    }

    // A new player's paid purchase of the coin store's largest package adds its VIP points
    // (1,000), which reach the next VIP tier: the next save asks for the promos again, and the
    // store, opened again, shows the new tier's coin amounts (a coin multiplier of 1.1, not 1.0).
    [Fact]
    public void APaidPurchaseAddsItsVipPointsAndTheStoreShowsTheNewTiersAmounts()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != null));
        Assert.DoesNotContain(_log, line => line.Contains("missing important promo data"));
        LobbyTopBar.instance.AddCreditsButton();
        IAPScreenV2 store = Shown<IAPScreenV2>();
        IAPPackage[] packages = store._coinPackagesRoot.GetComponentsInChildren<IAPPackage>();
        Assert.Equal("40,000", Coins(packages[0]));
        PromoInfo promos = PromoManager.GetCoinStorePromo();

        Prime31.GoogleIABStandIn.PayNextPurchase();
        TestScene.Tap(packages[2], "Buy");
        Assert.True(Run(() => Save.vipPoints == 1000));
        Assert.Equal(1, Brain.instance._vipManagerModel.GetCurrentLevel());
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != promos));
        store.CloseButton();
        TestScene.Tap(Shown<PostPurchaseDialog>(), "Ok");
        Assert.True(Run(() => IAPScreenV2.instance == null && !WindowManager.instance.IsShowingWindow()));

        LobbyTopBar.instance.AddCreditsButton();
        store = Shown<IAPScreenV2>();
        Assert.Equal("42,000", Coins(store._coinPackagesRoot.GetComponentInChildren<IAPPackage>()));
    }

    // The top bar's gem button opens the coin store on its gem page, whose package a paid
    // purchase buys: its gems are added. The coins tab turns back to the coin page.
    [Fact]
    public void TheGemButtonOpensTheGemPageWhosePaidPackageAddsItsGems()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Assert.True(Run(() => PromoManager.GetGemStorePromo() != null));
        TestScene.Tap(LobbyTopBar.instance, "AddGems");
        IAPScreenV2 store = Shown<IAPScreenV2>();
        Assert.False(store._coinPackagesRoot.gameObject.activeSelf);
        IAPPackage package = store._gemPackagesRoot.GetComponentInChildren<IAPPackage>();
        Assert.Equal("50", package.transform.Find("Gems").GetComponent<TextBoxProxy>().text);
        double gems = Save.numGems;

        Prime31.GoogleIABStandIn.PayNextPurchase();
        TestScene.Tap(package, "Buy");
        Assert.True(Run(() => Save.numGems == gems + 50));
        TestScene.Tap(store, "CoinsTab");
        Assert.True(store._coinPackagesRoot.gameObject.activeSelf && !store._gemPackagesRoot.gameObject.activeSelf);
    }

    // The options' Facebook button (the options opened with the top bar's options button) with a
    // login answered: the game asks the Graph for the user, registers the Facebook id with the
    // server and pays the connect bonus with its reward dialog, which its collect button closes.
    // Connecting again pays nothing.
    [Fact]
    public void AnAnsweredFacebookLoginConnectsAndPaysTheConnectBonusOnce()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        double coins = Save.numCoins;
        TestScene.Tap(LobbyTopBar.instance, "Options");
        OptionsScreen options = Shown<OptionsScreen>();

        FacebookStandIn.AnswerNextLogin(new AccessToken("token-1", "fb-user-1"), "Ann");
        options.FacebookButtonPressed();
        PostPurchaseDialog dialog = Shown<PostPurchaseDialog>();
        Assert.Equal("fb-user-1", Save.fbUserId);
        Assert.Equal("Ann", DataPersister.instance._log.firstName);
        Assert.Equal("Facebook Gift", dialog._title.text);
        Assert.Equal(coins + 5000, (double)Save.numCoins);

        TestScene.Tap(dialog, "Collect");
        Assert.True(Run(() => dialog == null));
        FacebookStandIn.AnswerNextLogin(new AccessToken("token-2", "fb-user-1"), "Ann");
        options.FacebookButtonPressed();
        Assert.True(Run(() => _log.FindAll(line => line.Contains("OnFbConnected: registered our current guid")).Count == 2));
        Run(() => false, 1f);
        Assert.Equal(coins + 5000, (double)Save.numCoins);
        Assert.Null(UnityEngine.Object.FindObjectOfType<PostPurchaseDialog>());
    }

    // The coin store's watch-to-earn button, shown with the tuning's coins for a video (_w2e),
    // pressed with no video available: the show fails, the game hears it (its show-failed handler
    // logs the code) and pays nothing.
    [Fact]
    public void AWatchPressWithNoVideoAvailableEndsInTheGamesNoVideoPath()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != null));
        double coins = Save.numCoins;
        LobbyTopBar.instance.AddCreditsButton();
        WatchToEarnPanel panel = Shown<IAPScreenV2>().GetComponentInChildren<WatchToEarnPanel>();
        Assert.True(panel._watchToEarnRoot.activeSelf);
        Assert.Equal("1,000", panel._watchToEarnButtonText.text);

        TestScene.Tap(panel, "Watch");
        Run(() => false, 1f);

        Assert.Contains(_log, line => line.StartsWith("IronSourceAds.RewardedVideoAdShowFailedEvent: code=" + IronSource.ERROR_CODE_NO_ADS_TO_SHOW));
        Assert.Equal(coins, (double)Save.numCoins);
    }

    // A new player's winning spin in the classic machine: its win fills the winner bonus (the
    // coins toward the level's goal, or the levels passed) and is the machine's best win, with the
    // mastery stars its amount reaches, which are announced once and its lobby tile shows.
    [Fact]
    public void AWinFillsTheWinnerBonusAndRecordsTheMachinesMasteryStars()
    {
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(17));
        Assert.True(Run(TestScene.InFirstMachine, 40f));
        HookModelsToThisBoot();
        SlotMachine machine = SlotMachine.instance;
        int announced = 0;
        Action onNewStar = () => announced++;
        MasteryStarsModel._onNewStar += onNewStar;
        double won = 0;
        for (int spin = 0; spin < 10 && won == 0; spin++)
        {
            Spin();
            won = machine._lastSpinResultSummary._totalPayout;
        }
        MasteryStarsModel._onNewStar -= onNewStar;
        Assert.True(won > 0);

        Assert.Equal(won, WinnerBonusModel.CalculateTotalCoinsWon());
        Assert.Equal(won, MasteryStarsModel.GetHighestWinForTheme(ClassicMachine.ID));
        // The classic tuning's stars: 500, 2000, 5000 for the first level.
        int stars = won >= 5000 ? 3 : won >= 2000 ? 2 : won >= 500 ? 1 : 0;
        Assert.Equal(stars, MasteryStarsModel.GetStarsInLevelForTheme(ClassicMachine.ID) + 3 * MasteryStarsModel.GetLevelForTheme(ClassicMachine.ID));
        Assert.Equal(stars > 0 ? 1 : 0, announced);

        // The winner bonus's bar sits on the machine's anchor, and once the big-win sequence ends
        // its fill grows to the coins' share of the goal (the prefab's 400 is the full length).
        WinnerBonusView bar = WinnerBonusView.instance;
        Transform anchor = machine._uiManagerSlotMachine._winnerBonusInGamePos;
        Assert.True(anchor != null && bar.transform.parent == anchor);
        float fill = (float)(WinnerBonusModel.WinnerBonusCoins / WinnerBonusModel.WinnerBonusCurrentGoal * 400f);
        Assert.True(fill > 0);
        Assert.True(Run(() => Math.Abs(bar._progressBarImage.sizeDelta.x - fill) < 0.01f, 2f), "fill " + bar._progressBarImage.sizeDelta.x + " of " + fill);

        // Back in the lobby, the machine's tile shows the stars won.
        UiManager.instance.GoBack();
        MasteryStarsView tile = null;
        Assert.True(Run(() => (tile = UnityEngine.Object.FindObjectOfType<MasteryStarsView>()) != null && tile._uiRoot.activeSelf));
        Assert.Equal(stars, tile._starImages.Count(star => star.gameObject.activeSelf));
    }

    // Frames in game time (the spins are held) until done(), the player tapping the big-win text
    // (the free spins' banners) whenever it waits for a tap.
    static bool Play(Func<bool> done, float seconds = 30f)
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        return Host.RunUntil(() =>
        {
            if (bigWin._isWaitingForInput)
            {
                TestScene.Tap(bigWin._clickCaptureCanvas.GetComponent<UnityEngine.UI.Button>());
            }
            return done();
        }, seconds);
    }

    // The winner bonus's round ends (three levels passed, one spin left: 35,000) on a spin whose
    // scatters win free spins: its reward window opens once, the free spins go on behind it, and
    // its collect button pays the reward once; none opens again as they end.
    [Fact]
    public void AWinnerBonusFilledAsFreeSpinsStartOpensOneWindowAndPaysOnce()
    {
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(22));
        Assert.True(Run(TestScene.InFirstMachine, 40f));
        HookModelsToThisBoot();
        for (int level = 0; level < 3; level++)
        {
            WinnerBonusModel.LevelUpWinnerBonus();
        }
        WinnerBonusModel.SetWinnerBonusSpinsToOne();
        Assert.Equal(35000, WinnerBonusModel.CalculateReward());
        SlotMachineModel model = SlotMachine.instance._model;
        MachineTests.PressSpin();
        WinnerBonusRewardScreen screen = null;
        Assert.True(Play(() => (screen = UnityEngine.Object.FindObjectOfType<WinnerBonusRewardScreen>()) != null && screen._shown && !screen._inStateTransition));
        int left = model._numFreeSpins;
        Assert.True(Play(() => model._numFreeSpins <= left - 2));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<WinnerBonusRewardScreen>());
        double coins = Save.numCoins;
        TestScene.Tap(screen, "Collect");
        Assert.Equal(coins + 35000, (double)Save.numCoins);
        Assert.True(Play(() => !SlotMachine.instance._isFreeSpinningOrWonFreeSpins && TestScene.InFirstMachine(), 60f));
        Assert.Null(UnityEngine.Object.FindObjectOfType<WinnerBonusRewardScreen>());
        // Its last level collected turned the bonus off for this session; the next test's boot is a new one.
        WinnerBonusModel._bonusOff = false;
    }

    // A winner bonus round under way (level 1, three spins played) on a start whose tuning has no
    // winner bonus levels: the bonus is turned off for the session and the machine's next spin
    // ends.
    [Fact]
    public void AWinnerBonusRoundUnderWayWithNoLevelsInTheTuningTurnsTheBonusOff()
    {
        _server = TestScene.FirstStart(server =>
        {
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning.Remove("_winnerBonusData");
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Run(TestScene.InFirstMachine, 40f));
        Save.winnerBonusLevel = 1;
        Save.winnerBonusStartLevel = 1;
        Save.winnerBonusSpins = 3;
        HookModelsToThisBoot();
        Assert.True(WinnerBonusModel._bonusOff);

        int spins = Save.numSpins;
        MachineTests.PressSpin();
        Assert.True(Play(() => Save.numSpins == spins + 1 && TestScene.InFirstMachine()));
        // The next test's boot is a new one: the bonus on and no levels loaded, as a new process
        // has them.
        WinnerBonusModel._bonusOff = false;
        typeof(WinnerBonusModel).GetField("_loadedData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }

    // In the lobby, the winner bonus's reward window pays what its levels earned and closes on its
    // collect button; the piggy bank's window, which the game loads from its bundle (piggy-bank),
    // is bought with its break button and pays the coins it holds.
    [Fact]
    public void TheWinnerBonusCollectAndThePiggyBankBreakButtonsPay()
    {
        _server = TestScene.FirstStart();
        // Once the winner bonus's bar has loaded in the lobby's top bar.
        Assert.True(TestScene.BackToLobby() && Run(() => WinnerBonusView.instance != null));
        HookModelsToThisBoot();
        double coins = Save.numCoins;
        double reward = WinnerBonusModel.CalculateReward();
        UiManager.instance.ShowWinnerBonusRewardScreen();
        WinnerBonusRewardScreen screen = Shown<WinnerBonusRewardScreen>();
        // Its show transition ends.
        Run(() => false, 1f);
        TestScene.Tap(screen, "Collect");
        Assert.True(Run(() => screen == null));
        Assert.Equal(coins + reward, (double)Save.numCoins);

        UiManager.instance.ShowPiggyBankWindow();
        PiggyBankWindow piggy = Shown<PiggyBankWindow>();
        double held = Save.piggyBankTotal;
        Assert.True(held > 0);
        coins = Save.numCoins;
        Prime31.GoogleIABStandIn.PayNextPurchase();
        TestScene.Tap(piggy, "Break");
        Assert.True(Run(() => Save.numCoins == coins + held));
    }

    // A quest's level-up reaches the mystery gift's level: once the quest's reward is seen, the
    // gift opens to be collected and its collect button pays its coins; opened again, it shows
    // the next gift's level and pays nothing.
    [Fact]
    public void AMysteryGiftReachedOnALevelUpPaysOnce()
    {
        _server = TestScene.FirstStart(server =>
        {
            QuestTests.QuestData(server);
            server.QuestList = "classic\t1\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t1000\t1000\t1000\t\t1\n" +
                "classic\t2\tSpinX\t\t\t5\t6\t7\t100\t100\t100\t1000\t5000\t9000\t\t1\n";
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_mysteryGift"] = "2,7000\n6,9000";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Run(TestScene.InFirstMachine, 40f));
        HookModelsToThisBoot();
        UiManager.instance._slotMachineUi.Handle_spinButtonButtonDownEvent();
        UiManager.instance._slotMachineUi.Handle_spinButtonButtonUpEvent(null);
        QuestRewardScreen reward = Shown<QuestRewardScreen>();
        Assert.Equal(2, (int)Save.xpLevel);
        reward.CloseButton();

        MysteryGiftWindow gift = Shown<MysteryGiftWindow>();
        Assert.True(gift._collectStateGos[0].activeSelf);
        double coins = Save.numCoins;
        Run(() => false, 1f);
        TestScene.Tap(gift, "Collect/CollectButton");
        Assert.Equal(coins + 7000, (double)Save.numCoins);
        Assert.True(Run(() => gift == null));

        UiManager.instance.MysteryGiftButtonPressed();
        gift = Shown<MysteryGiftWindow>();
        Run(() => false, 1f);
        Assert.False(gift._collectStateGos[0].activeSelf);
        Assert.Equal("6", gift._giftLevelTxt.text);
        TestScene.Tap(gift, "Collect/CollectButton");
        Assert.Equal(coins + 7000, (double)Save.numCoins);
    }
}
