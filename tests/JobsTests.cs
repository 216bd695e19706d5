using System;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs the game offers from its lobby, each reached as the player reaches it: the game boots
// as the Player starts it (stand-in server, first scene, host loop in real time), then the lobby's
// buttons call the game's own entry methods and the windows open through its WindowManager.
public class JobsTests : IDisposable
{
    GameServer.Server _server;

    // A first start: the loading ends in the lobby's first machine, and the player goes back to
    // the lobby. The server is given its data (tuning, promos) before the first save asks for it.
    void Boot(Action<GameServer.Server> serverData = null)
    {
        Host.Reset();
        _server = TestScene.FirstStart(serverData);
        Assert.True(TestScene.BackToLobby());
    }

    // Back to a game that has not loaded, as the other tests expect.
    public void Dispose()
    {
        Prime31.GoogleIABStandIn.Reset();
        TestScene.Unload(_server);
    }

    static bool Run(Func<bool> done, float seconds = 5f)
    {
        return Scenes.Run(done, seconds);
    }

    static T Shown<T>() where T : WindowV2
    {
        T window = null;
        Run(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null && window._isShown);
        Assert.True(window != null && window._isShown, typeof(T).Name + " is not shown");
        return window;
    }

    static Button ButtonOf(WindowV2 window, string name)
    {
        return window.transform.Find(name).GetComponent<Button>();
    }

    // The top bar's options button opens the options; its sound switch turns the game's sound
    // effects off: the setting is saved and the mixer's effects level fades to silence.
    [Fact]
    public void OptionsSoundSwitchTurnsTheSoundEffectsOff()
    {
        Boot();
        Assert.True(DataPersister.instance._data.sounds);
        LobbyTopBar.instance.OptionsButtonPressed();
        OptionsScreen options = Shown<OptionsScreen>();

        ButtonOf(options, "Sound").onClick.Invoke();
        Run(() => false, 1.2f);

        Assert.False(DataPersister.instance._data.sounds);
        Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Important));
        Assert.True(AudioPlayer.instance._masterMixer.GetFloat("sfxVolume", out float level));
        Assert.Equal(-80f, level);
        Assert.True(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
    }

    // The store's coin packages, the gem store and the VIP subscriptions, as the server's promo data brings them, with
    // the skus' prices and the VIP tiers in the tuning data, and the skus in the billing catalog.
    static void Store(GameServer.Server server)
    {
        Prime31.GoogleIABStandIn.AddProduct("coins_199", "$1.99", "USD");
        Prime31.GoogleIABStandIn.AddProduct("coins_499", "$4.99", "USD");
        Prime31.GoogleIABStandIn.AddProduct("gems_199", "$1.99", "USD");
        Prime31.GoogleIABStandIn.AddProduct("sub_bronze", "$9.99", "USD");
        Prime31.GoogleIABStandIn.AddProduct("sub_silver", "$19.99", "USD");
        var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
        tuning["skus"] = "coins_199\t1.99\ncoins_499\t4.99\ngems_199\t1.99\nsub_bronze\t9.99\nsub_silver\t19.99";
        tuning["_vipRawData"] = "Bronze,0,0.0,1.0,1.0,sub_bronze\nSilver,1000,0.5,1.5,1.0,sub_silver";
        server.TuningJson = tuning.ToString();
        string dates = "\"_startDateUTC\": \"2020-01-01T00:00:00Z\", \"_endDateUTC\": \"2099-01-01T00:00:00Z\"";
        server.PromosJson = "[" +
            "{\"_id\": \"coins\", \"_type\": \"coin_store\", \"_trigger\": \"manual\", " + dates + ", \"_comboInfo\": [" +
            "{\"_sku\": \"coins_199\", \"_coinAmount\": 20000, \"_actions\": \"\"}, {\"_sku\": \"coins_499\", \"_coinAmount\": 60000, \"_actions\": \"\"}]}," +
            "{\"_id\": \"gems\", \"_type\": \"gem_store\", \"_trigger\": \"manual\", " + dates + ", \"_comboInfo\": [{\"_sku\": \"gems_199\", \"_gemAmount\": 50, \"_actions\": \"\"}]}," +
            "{\"_id\": \"subscriptions\", \"_type\": \"subscription_data\", \"_trigger\": \"manual\", " + dates + ", \"_comboInfo\": [" +
            "{\"_sku\": \"sub_bronze\", \"_coinAmount\": 25000, \"_vipPoints\": 500, \"_actions\": \"\"}, {\"_sku\": \"sub_silver\", \"_coinAmount\": 50000, \"_vipPoints\": 1000, \"_actions\": \"\"}]}]";
    }

    // The top bar's coin button opens the coin store with a package for each of the server's coin
    // packages; buying one goes to billing, which answers unpaid: no coins are added, and the
    // store takes taps again.
    [Fact]
    public void CoinStoreShowsTheServersPackagesAndAnUnpaidPurchaseAddsNoCoins()
    {
        Boot(Store);
        double coins = DataPersister.instance._data.numCoins;
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != null));
        LobbyTopBar.instance.AddCreditsButton();
        IAPScreenV2 store = Shown<IAPScreenV2>();

        IAPPackage[] packages = store.GetComponentsInChildren<IAPPackage>();
        Assert.Equal(2, packages.Length);
        Assert.Equal("coins_499", packages[1]._data.sku);
        Assert.Equal("60,000", packages[1].transform.Find("TotalCoins").GetComponent<TextBoxProxy>().text);
        Assert.Equal("$4.99", packages[1].transform.Find("Price").GetComponent<TextBoxProxy>().text);

        packages[1].BuyButtonClicked();
        Run(() => false, 1f);

        Assert.False(store._spinner.activeSelf);
        Assert.Equal(coins, (double)DataPersister.instance._data.numCoins);
        Assert.Equal(0, DataPersister.instance._data.numPurchases);
        Assert.True(store.TryHide());
    }

    // The top bar's VIP button opens the VIP window with a node for each of the tuning's VIP
    // tiers: the player's tier can subscribe at its price, a higher one is locked. Subscribing
    // goes to billing, which answers unpaid: the player has no subscription.
    [Fact]
    public void VipWindowOffersThePlayersTierAndAnUnpaidSubscriptionGivesNone()
    {
        Boot(Store);
        Assert.True(Run(() => PromoManager.GetCoinStorePromo() != null));
        LobbyTopBar.instance.VipButtonPressed(null);
        VipSubscriptionWindow vip = Shown<VipSubscriptionWindow>();

        VipSubscriptionNode[] nodes = vip._nodeRoot.GetComponentsInChildren<VipSubscriptionNode>();
        Assert.Equal(new[] { "VIP Bronze", "VIP Silver" }, Array.ConvertAll(nodes, n => n._titleText.text));
        Assert.True(nodes[0].transform.Find("Unlocked").gameObject.activeSelf);
        Assert.Equal("$9.99 per month", nodes[0]._priceText.text);
        Assert.Equal("25,000", nodes[0]._dailyCointsText.text);
        Assert.True(nodes[1].transform.Find("Locked").gameObject.activeSelf);

        nodes[0].SubscribeClicked();
        Run(() => false, 1f);

        Assert.False(SubscriptionManager.HasSubscriptionForSku("sub_bronze"));
        Assert.Equal(0, DataPersister.instance._data.numPurchases);
        Assert.False(vip._spinner.activeSelf);
        Assert.True(vip.TryHide());
    }
}
