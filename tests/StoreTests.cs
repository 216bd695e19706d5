using System;
using Prime31;
using UnityEngine;
using Xunit;

// Jobs of the store: subscriptions, promos and purchases, run through the game's own classes.
public class StoreTests
{
    // The loaded save, the server clock, the tuning data (the sku's price, the VIP tiers) and the
    // models Brain builds in Init, as the loading scene sets them up.
    static PersistedData LoadedGame(DateTime serverTimeUtc, string sku, string price, params string[] subscriptions)
    {
        Host.RegisterResource("AppVersion/build_info", new TextAsset("20240101|1.0.0|146"));
        GoogleIABStandIn.Reset();
        GoogleIABStandIn.AddProduct(sku, "$" + price, "USD");

        // A loaded save: DataPersister.OnDataLoaded gives each null list an empty one.
        var pd = new PersistedData { guid = "player-guid", passivePromoActions = new System.Collections.Generic.List<PromoAction>() };
        var brain = new GameObject("Brain").AddComponent<Brain>();
        brain._fakeBrain = true;
        brain._gameConsts = new GameConsts();
        brain._pd = pd;
        new DataPersister { _data = pd, _log = new PersistedDataLog(), _loadedData = true };
        new ServerTimeManager().SetServerTime(serverTimeUtc);
        // The scene's UiManager, not woken: the store reads only its flags.
        var ui = new GameObject("UiManager");
        ui.SetActive(false);
        UiManager.instance = ui.AddComponent<UiManager>();

        var tuning = new GameObject("TuningDataManager").AddComponent<TuningDataManager>();
        TuningDataManager._data = new TuningData { skus = sku + "\t" + price, _subs = subscriptions, _vipRawData = "Bronze,100000,0.0,1.0,1.0,\nSilver,200000,0.5,1.5,1.0," };
        tuning._tuningDataDownloaded = true;

        new IAPManager().AfterLoaded();
        new VipManagerModel(brain);
        brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins);
        brain._gems = new CreditBalanceModel(CreditBalanceModel.CreditType.Gems);
        SubscriptionManager.Init();
        Host.Frame();
        return pd;
    }

    // The reward window that UiManager.ShowVipSubscriptionReward opens: its request callback calls
    // Init with the subscription's sku.
    static string OpenSubscriptionReward(string sku, bool coins)
    {
        var go = new GameObject(coins ? "VipSubscriptionCoinReward" : "VipSubscriptionVipReward");
        go.SetActive(false);
        var window = go.AddComponent<VipSubscriptionRewardWindow>();
        window._coins = coins;
        window._amountText = go.AddComponent<TextBoxProxy>();
        window._preText = "+";
        go.SetActive(true);
        window.Init(sku);
        return window._amountText.text;
    }

    // A subscriber collects the subscription's coins once per server day and its VIP points once
    // a month; opening the reward again before then gives nothing.
    [Fact]
    public void SubscriptionRewardsPayCoinsOncePerDayAndVipPointsOncePerMonth()
    {
        Host.Reset();
        DateTime day1 = new DateTime(2024, 3, 10, 12, 0, 0, DateTimeKind.Utc);
        PersistedData pd = LoadedGame(day1, "vip_sub1", "9.99", "vip_sub1");
        // PromoManager hands the subscription promo's combos on when the promo data arrives.
        SubscriptionManager.GotPromoData(new[]
        {
            new PromoInfo { _id = "vip-subscriptions", _comboInfo = new[] { new PromoInfo.ComboInfo { _sku = "vip_sub1", _coinAmount = 25000, _vipPoints = 500 } } }
        });

        Assert.Equal("+" + 25000.0.ToString("N0"), OpenSubscriptionReward("vip_sub1", true));
        Assert.Equal(25000, pd.numCoins);
        Assert.Equal("+" + 500.0.ToString("N0"), OpenSubscriptionReward("vip_sub1", false));
        Assert.Equal(500, Brain.instance._vipManagerModel.GetTotalPoints());

        Assert.Equal("+0", OpenSubscriptionReward("vip_sub1", true));
        Assert.Equal(25000, pd.numCoins);

        ServerTimeManager.instance.SetServerTime(day1.AddDays(1));
        Assert.Equal("+" + 25000.0.ToString("N0"), OpenSubscriptionReward("vip_sub1", true));
        Assert.Equal(50000, pd.numCoins);
        Assert.Equal("+0", OpenSubscriptionReward("vip_sub1", false));
        Assert.Equal(500, Brain.instance._vipManagerModel.GetTotalPoints());

        ServerTimeManager.instance.SetServerTime(day1.AddMonths(1));
        Assert.Equal("+" + 500.0.ToString("N0"), OpenSubscriptionReward("vip_sub1", false));
        Assert.Equal(1000, Brain.instance._vipManagerModel.GetTotalPoints());

        GoogleIABStandIn.Reset();
        TuningDataManager._data = null;
        Host.Reset();
    }

    // A sale promo whose combo doubles quest XP for 30 minutes, opened as PromoManager.TryShowPromo's
    // request sets it up; its buy button is the combo's DynamicPromoText. The store answers
    // unpaid: nothing is granted, no buff starts, and the window takes taps again.
    [Fact]
    public void PromoShowsItsDoubleXpTimeAndAnUnpaidPurchaseGrantsNothing()
    {
        Host.Reset();
        PersistedData pd = LoadedGame(new DateTime(2024, 3, 10, 12, 0, 0, DateTimeKind.Utc), "promo_coins_499", "4.99");
        var info = new PromoInfo
        {
            _id = "spring-sale", _segmentName = "all", _trigger = "auto", _type = "sale", _triggerTime = 60,
            _comboInfo = new[] { new PromoInfo.ComboInfo { _sku = "promo_coins_499", _coinAmount = 50000, _vipPoints = 200, _actions = "Buff-QuestExp-100-30" } }
        };
        Assert.True(info.InitAndValidate());

        var go = new GameObject("promo_spring-sale");
        go.SetActive(false);
        var promo = go.AddComponent<PromoV2>();
        var comboRoot = new GameObject("Combo0");
        comboRoot.transform.SetParent(go.transform, false);
        var comboText = comboRoot.AddComponent<DynamicPromoText>();
        comboText._doubleXpTime = new GameObject("DoubleXpTime").AddComponent<TextBoxProxy>();
        comboText._doubleXpTime.transform.SetParent(comboRoot.transform, false);
        comboText._doubleXpTime.gameObject.SetActive(false);
        comboText._loyaltyStars = new LoyaltyStar[0];
        var buy = comboRoot.AddComponent<UnityEngine.UI.Button>();
        buy.onClick.AddListener(comboText.DoPurchase);
        go.SetActive(true);
        promo.Init(info, null, "PromoManager");

        Assert.True(comboText._doubleXpTime.gameObject.activeSelf);
        Assert.Equal(HelperMethods.GetTimerTextSmall(TimeSpan.FromMinutes(30)), comboText._doubleXpTime.text);

        buy.onClick.Invoke();
        Host.Run(1f);

        Assert.Equal(0, pd.numCoins);
        Assert.Equal(0, Brain.instance._vipManagerModel.GetTotalPoints());
        Assert.Equal(1.0, PromoAction.GetPassiveBuffMod(PromoAction.GiftType.QuestExp));
        Assert.False(promo.IsBlocked());

        GoogleIABStandIn.Reset();
        TuningDataManager._data = null;
        Host.Reset();
    }
}
