using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

// Plain slips mended in src/ files A to O, each checked through the job that showed the wrong result.
public class SlipsATests
{
    // The slot machine with its model, as Brain and the machine's Awake leave them.
    internal static SlotMachine NewMachine(double bet)
    {
        new DataPersister();
        var brainGo = new GameObject("Brain");
        brainGo.SetActive(false);
        Brain brain = brainGo.AddComponent<Brain>();
        Brain.instance = brain;
        brain._xp = new ExpManagerModel(null);

        var machineGo = new GameObject("SlotMachine");
        machineGo.SetActive(false);
        SlotMachine machine = machineGo.AddComponent<SlotMachine>();
        SlotMachine.instance = machine;
        machine._model = new SlotMachineModel(brain, machine);
        machine._model._lastBetAmount = bet;
        return machine;
    }

    // The audio player with its mixer, as the boot scene holds it, with sound effects switched on.
    static AudioPlayer NewAudioPlayer()
    {
        var go = new GameObject("AudioPlayer");
        go.SetActive(false);
        AudioPlayer player = go.AddComponent<AudioPlayer>();
        player._masterMixer = new AudioMixer();
        player._secondaryMusicMixerGroup = new AudioMixerGroup { name = "Secondary Music" };
        go.SetActive(true);
        player.SetGroupEnabled(AudioPlayer.SoundGroup.Important, true);
        return player;
    }

    static FCSoundClip Clip(string name)
    {
        return new FCSoundClip { _audioClip = AudioClip.Create(name, 44100, 1, 44100, false) };
    }

    // A big win plays as many voice lines as the machine sets for its big-win type: a plain Big win
    // (no ReelSpinManager tiers) plays the Big count, not the Epic one.
    [Fact]
    public void BigWinPlaysTheVoiceLineCountOfItsOwnType()
    {
        Host.Reset();
        Core.ClearRaw();
        NewMachine(100);
        AudioPlayer player = NewAudioPlayer();
        var bigWinGo = new GameObject("BigWinText");
        bigWinGo.SetActive(false);
        Core.Register(bigWinGo.AddComponent<BigWinText>());

        var soundsGo = new GameObject("GenericBigWinSounds");
        soundsGo.SetActive(false);
        var sounds = soundsGo.AddComponent<GenericBigWinSounds>();
        var noTune = new[] { new GenericBigWinSounds.RangedSound() };
        sounds._machineSpecialBigWinSounds = noTune;
        sounds._machineSpecialSmallWinSounds = noTune;
        sounds._machineSpecialRanged5OAKSounds = new GenericBigWinSounds.RangedSound[0];
        FCSoundClip[] vos = { Clip("vo big"), Clip("vo mega"), Clip("vo epic") };
        sounds._bigWinVos = vos;
        sounds._numSoundPerBigWinType = new[] { 1, 2, 3 };
        sounds._timeInBigWinToPlaySpecialWinSound = 0.2f;
        soundsGo.SetActive(true);

        Assert.Equal(BigWinText.BigWinType.Big, BigWinText.GetBigWinType(1000.0 / 100));
        sounds.PlayBigWinSound(1000);
        Host.Run(1f);

        int played = player.GetComponentsInChildren<AudioSource>().Count(s => vos.Any(vo => vo._audioClip == s.clip));
        Assert.Equal(1, played);
    }

    // A machine whose win tunes also play on a spin that wins free spins plays its tune for an
    // ordinary win as well, as the credits step assigns it.
    [Fact]
    public void AnOrdinaryWinPlaysItsTuneWhereFreeSpinWinsPlayTheirsToo()
    {
        Host.Reset();
        Core.ClearRaw();
        SlotMachine machine = NewMachine(100);
        DataPersister.instance._data = new PersistedData { sounds = true };
        AudioPlayer player = NewAudioPlayer();
        var bigWinGo = new GameObject("BigWinText");
        bigWinGo.SetActive(false);
        Core.Register(bigWinGo.AddComponent<BigWinText>());
        var tdmGo = new GameObject("TournamentDataManager");
        tdmGo.SetActive(false);
        TournamentDataManager.instance = tdmGo.AddComponent<TournamentDataManager>();
        var settingsGo = new GameObject("GameSettings");
        settingsGo.SetActive(false);
        GameSettings.instance = settingsGo.AddComponent<GameSettings>();
        GameSettings.instance._asset = settingsGo.AddComponent<GameSettingsAsset>();
        var spewGo = new GameObject("SpewManager");
        spewGo.SetActive(false);
        SpewManager.instance = spewGo.AddComponent<SpewManager>();

        var soundsGo = new GameObject("GenericBigWinSounds");
        soundsGo.SetActive(false);
        var sounds = soundsGo.AddComponent<GenericBigWinSounds>();
        sounds._machineSpecialBigWinSounds = new[] { new GenericBigWinSounds.RangedSound() };
        FCSoundClip tune = Clip("small win");
        sounds._machineSpecialSmallWinSounds = new[] { new GenericBigWinSounds.RangedSound { _clip = tune } };
        sounds._machineSpecialRanged5OAKSounds = new GenericBigWinSounds.RangedSound[0];
        sounds._playSoundOnFreeSpinsAvailable = true;
        soundsGo.SetActive(true);
        try
        {
            machine._model._currentSpinResultSummary = new SpinResultSummary(200);
            machine._model._currentPaylineResults = new System.Collections.Generic.List<PaylineResult>();
            machine.EmitOnBeforeCreditsAssign();
            Host.Run(0.1f);

            Assert.Contains(player.GetComponentsInChildren<AudioSource>(), s => s.clip == tune._audioClip);
        }
        finally
        {
            GameSettings.instance = null;
        }
    }

    // The machine's bet list as UiManager loads it for the theme: the bet tuning for the player's
    // level (small bets on, so the quest minimum is not needed).
    static SlotMachine MachineWithBets()
    {
        SlotMachine machine = NewMachine(100);
        Brain.instance._pd = new PersistedData { xpLevel = 1 };
        BetAmountManager.LoadTuningData(new TuningData { betAmounts = "1-99:100,200,500", _flags = new[] { BetAmountManager.SMALL_BETS_FLAG } });
        var quests = new GameObject("QuestManager");
        quests.SetActive(false);
        QuestManager.instance = quests.AddComponent<QuestManager>();
        machine._model._themeConfig = new GameObject("theme").AddComponent<SlotMachineThemeConfig>();
        machine._model._themeConfig._id = "classic";
        machine._model.UpdateBetAmounts();
        return machine;
    }

    // The bet dropdown, as its prefab holds it: a panel with a scroll list of entries and an arrow.
    static BetDropdownControl NewBetDropdown(out RectTransform panel)
    {
        var go = new GameObject("BetDropdown");
        go.SetActive(false);
        var dropdown = go.AddComponent<BetDropdownControl>();
        panel = new GameObject("Panel").AddComponent<RectTransform>();
        panel.SetParent(go.transform, false);
        panel.sizeDelta = new Vector2(2, 3);
        panel.gameObject.SetActive(false);
        dropdown._mainPanel = panel;
        dropdown._scrollRect = panel.gameObject.AddComponent<ScrollRect>();
        dropdown._contentPanel = new GameObject("Content").AddComponent<RectTransform>();
        dropdown._contentPanel.SetParent(panel, false);
        dropdown._arrow = new GameObject("Arrow").AddComponent<RectTransform>();
        dropdown._betAmount = go.AddComponent<TextBoxProxy>();
        var entryGo = new GameObject("Entry");
        entryGo.SetActive(false);
        var entry = entryGo.AddComponent<BetDropdownEntry>();
        entry._rt = entryGo.AddComponent<RectTransform>();
        entry._toggle = entryGo.AddComponent<Toggle>();
        entry._text = entryGo.AddComponent<TextBoxProxy>();
        dropdown._entryPrefab = entry;
        go.SetActive(true);
        return dropdown;
    }

    // A click outside the open bet list closes it, and the bet button then opens it again at the
    // first press.
    [Fact]
    public void BetListClosedByAClickOutsideOpensAgainOnTheNextPress()
    {
        Host.Reset();
        MachineWithBets();
        var cameras = new GameObject("Cameras").AddComponent<CameraLocator>();
        cameras._ui = new GameObject("UiCamera").AddComponent<Camera>();
        RectTransform panel;
        BetDropdownControl dropdown = NewBetDropdown(out panel);
        Host.Frame();

        dropdown.OnShow();
        Host.Run(0.5f);
        Assert.True(panel.gameObject.activeSelf);

        Input.mousePosition = Vector3.zero;
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Run(0.5f);
        Assert.False(panel.gameObject.activeSelf);

        dropdown.OnShow();
        Host.Run(0.5f);
        Assert.True(panel.gameObject.activeSelf);
    }

    // The spin batches the credits step adds each spin to, as the debug console's tracking logs
    // show their events: after a batch of 20 paid spins the next spin at the same bet is no bet
    // change, and a later change reports the bet it changed from.
    [Fact]
    public void ANewSpinBatchAtTheSameBetSendsNoBetChange()
    {
        Host.Reset();
        SlotMachine machine = MachineWithBets();
        var changes = new System.Collections.Generic.List<string>();
        System.Action<string, string, LogType> logged = (message, stack, type) => { if (message.Contains("evt=change_bet")) changes.Add(message); };
        ZENLANIX.Debug._handleLogCallback += logged;
        CudlrMelroNor._trackingLogs = true;
        try
        {
            for (int spin = 0; spin < 21; spin++)
            {
                machine._spinTracking.AddSpinResult(100, new SpinResultSummary { _spinType = SlotMachineModel.SpinType.Paid });
            }
            Assert.Single(changes);

            machine._spinTracking.AddSpinResult(200, new SpinResultSummary { _spinType = SlotMachineModel.SpinType.Paid });
            Assert.Equal(2, changes.Count);
            Assert.Contains(", val=100,", changes[1]);
        }
        finally
        {
            CudlrMelroNor._trackingLogs = false;
            ZENLANIX.Debug._handleLogCallback -= logged;
        }
    }

    // The level-up banner (the slider) of a level past the tuning's prize table has no prize to
    // show: it slides in and out, and the reels, held while it shows, may spin again.
    [Fact]
    public void ALevelUpPastThePrizeTableLetsTheReelsSpinAgain()
    {
        Host.Reset();
        NewMachine(100);
        Brain brain = Brain.instance;
        brain._xp.RestoreFromDataPersister(new PersistedData { xpLevel = 3 });
        var levelUp = new LevelUpModel(brain);
        levelUp.ProcessTuningData("1,1000,Coin\n2,2000,Coin\n", 50);
        levelUp.GeneratePrizes();

        var go = new GameObject("LevelUpSlider", typeof(RectTransform));
        go.SetActive(false);
        var slider = go.AddComponent<LevelUpAnimationSilent>();
        slider._root = new GameObject("Root").AddComponent<RectTransform>();
        slider._root.SetParent(go.transform, false);
        slider._chestsRoot = new GameObject("Prizes").AddComponent<RectTransform>();
        slider._chestsRoot.SetParent(slider._root, false);
        slider._prizeViewPrefabs = new System.Collections.Generic.List<TreasurePrizeAnimator>();
        go.SetActive(true);
        Assert.True(LevelUpAnimationBase._block);

        slider.StartAnimation();
        Host.Run(1f);
        Assert.False(LevelUpAnimationBase._block);
    }

    // The loading screen's hint when the tuning holds a single hint: the next loading screen
    // shows it again.
    [Fact]
    public void TheOnlyLoadingHintShowsAgainOnTheNextLoadingScreen()
    {
        Host.Reset();
        var go = new GameObject("BackToLobbyLoadingScreen");
        go.SetActive(false);
        var hints = go.AddComponent<LoadingScreenHintManager>();
        TestScene.SetField(hints, "_lastHintIndex", -1);
        typeof(LoadingScreenHintManager).GetMethod("OnTuningDataLoaded", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(hints, new object[] { new TuningData { _lt = "None,Free spins cost no bet." } });
        Assert.Equal("Free spins cost no bet.", hints.GetHintString());

        string next = null;
        Assert.True(System.Threading.Tasks.Task.Run(() => next = hints.GetHintString()).Wait(5000));
        Assert.Equal("Free spins cost no bet.", next);
    }
}
