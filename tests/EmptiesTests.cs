using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

// Jobs that rest on members the first commit left empty: install attribution, the store's
// timeout, a save's purchased skus and an animation's sound event.
public class EmptiesTests
{
    // A player who installed from an ad for a machine ("ma:House" in the attribution data) has no
    // machines yet; when the attribution SDK hands its conversion data to the callbacks object by
    // name, that machine is unlocked and kept as a start theme.
    [Fact]
    public void ConversionDataFromTheInstallAdUnlocksItsMachine()
    {
        Host.Reset();
        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        asset._themes._value = new[] { new GameObject("House").AddComponent<SlotMachineLobbyConfig>() };
        asset._themes._value[0]._id = "House";
        new GameObject("GameSettings").AddComponent<GameSettings>()._asset = asset;
        var pd = new PersistedData { guid = "player-guid", unlockedMachines = new HashSet<string>() };
        new DataPersister { _data = pd, _log = new PersistedDataLog(), _loadedData = true };
        // The tuning data lists one machine that attribution users get besides their own.
        TuningDataManager._data = new TuningData { _it = new[] { "Sonic" } };

        new GameObject("UaTrackerWrapper").AddComponent<UaTrackerWrapper>();
        var callbacks = new GameObject("AppsFlyerTrackerCallbacks");
        callbacks.AddComponent<AppsFlyerTrackerCallbacks>();
        callbacks.SendMessage("didReceiveConversionData", "af_status=Non-organic media_source=ads ma:House");

        Assert.Contains("House", pd.unlockedMachines);
        Assert.Equal(new List<string> { "House" }, pd.startThemes);
        Assert.Equal("House", UserTrackingData.UaTheme);
        TuningDataManager._data = null;
        UserTrackingData.UaTheme = null;
    }

    // The player taps buy and the store never answers (its answer is lost): after 30 seconds
    // IAPManager gives the purchase up, the fail callback hears of the timeout, and the store is
    // free for the next purchase.
    [Fact]
    public void APurchaseTheStoreNeverAnswersFailsAfterThirtySeconds()
    {
        Host.Reset();
        IAPManager iap = TestScene.StoreWithOneProduct();

        GoogleIABManager.purchaseFailedEvent -= iap.PurchaseFailedEvent;
        string failed = null;
        iap.AddCallbacks(p => { }, error => failed = error, null);
        iap.Purchase(new PurchaseRequest("coins_099", TreasurePrizeType.None, 0), new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.piggy_bank) { sku = "coins_099" });
        Host.Run(29f);
        Assert.Null(failed);
        Host.Run(2f);
        Assert.Equal("Store timeout.", failed);

        // The next purchase reaches the store again, which now answers: cancelled, no error shown.
        GoogleIABManager.purchaseFailedEvent += iap.PurchaseFailedEvent;
        iap.Purchase(new PurchaseRequest("coins_099", TreasurePrizeType.None, 0), new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.piggy_bank) { sku = "coins_099" });
        Host.Frame();
        Assert.Equal(string.Empty, failed);

        GoogleIABStandIn.Reset();
        TuningDataManager._data = null;
    }

    // A save that carries skus bought on the other store (prefixed "sga.") loads with them under
    // the game's own names, their counts added to those of the same sku bought here.
    [Fact]
    public void ASaveLoadsItsOtherStoreSkusUnderTheGamesNames()
    {
        Host.Reset();
        Host.RegisterResource("AppVersion/build_info", new TextAsset("20240101|1.0.0|146"));
        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        asset._themes._value = new SlotMachineLobbyConfig[0];
        new GameObject("GameSettings").AddComponent<GameSettings>()._asset = asset;
        new GameObject("Brain").AddComponent<Brain>()._fakeBrain = true;
        new GameObject("RemoteSaves").AddComponent<RemoteSaves>();
        var persister = new DataPersister { _log = new PersistedDataLog() };
        persister._data = new PersistedData { guid = "player-guid", purchasedSkus = new Dictionary<string, int> { { "sga.coins_099", 2 }, { "coins_099", 1 }, { "sga.promo_499", 1 } } };

        persister.OnDataLoaded(false);

        Assert.Equal(new Dictionary<string, int> { { "coins_099", 3 }, { "promo_499", 1 } }, persister._data.purchasedSkus);
    }

    // An animation's "PlaySound" event, sent through its events listener as Unity's animation
    // events are, plays the sound its sound-event helper holds; the helper keeps the source.
    [Fact]
    public void AnAnimationsSoundEventPlaysItsSound()
    {
        Host.Reset();
        var audioGo = new GameObject("AudioPlayer");
        audioGo.SetActive(false);
        var player = audioGo.AddComponent<AudioPlayer>();
        player._masterMixer = new UnityEngine.Audio.AudioMixer();
        audioGo.SetActive(true);
        // The options' music and sound switches, both on, as the game sets them at start.
        player.SetGroupEnabled(AudioPlayer.SoundGroup.Music, true);
        player.SetGroupEnabled(AudioPlayer.SoundGroup.Important, true);

        var animGo = new GameObject("CoinBurst");
        animGo.SetActive(false);
        var listener = animGo.AddComponent<AnimationEventsListener>();
        var soundEvent = animGo.AddComponent<GenericAnimationSoundEvent>();
        soundEvent._eventListener = listener;
        soundEvent._sound = new FCSoundClip { _audioClip = AudioClip.Create("coin_burst", 44100, 1, 44100, false) };
        animGo.SetActive(true);

        listener.RegisterEvent("Completed");
        Host.Frame();
        Assert.Null(soundEvent._soundSource);

        listener.RegisterEvent("PlaySound");
        Host.Frame();
        Assert.NotNull(soundEvent._soundSource);
        Assert.Equal("coin_burst", soundEvent._soundSource.clip.name);
        Assert.True(soundEvent._soundSource.isPlaying);
    }
}
