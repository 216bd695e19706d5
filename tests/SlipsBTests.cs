using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Plain slips mended in the files P to Z, each checked through the component's own job.
public class SlipsBTests
{
    // An effect object that pulses another object (its _TargetGameObject), as a prefab sets it up.
    [Fact]
    public void ScalePulseOnAnotherObjectEasesBackFromItsPeak()
    {
        Host.Reset();
        var target = new GameObject("Coin").transform;
        var go = new GameObject("PulseFx");
        go.SetActive(false);
        var fx = go.AddComponent<SD_FX_gameObjects>();
        fx._TargetGameObject = target.gameObject;
        fx._scaleMax = new Vector3(2f, 2f, 2f);
        go.SetActive(true);

        var scales = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            Host.Frame();
            scales.Add(target.localScale.x);
        }

        // The target grows to about twice its size, then shrinks back from there: the first
        // frames after the peak stay close to it instead of snapping to the effect object's scale.
        int peak = scales.IndexOf(Mathf.Max(scales.GetRange(0, 45).ToArray()));
        Assert.True(scales[peak] > 1.9f);
        Assert.True(scales[peak + 1] > 1.8f);
        Assert.True(scales[peak + 2] > 1.8f);
        Assert.True(scales[scales.Count - 1] < scales[peak]);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    // A spin on a machine with no voice pack, whose sound table (as SetupSoundDict builds it then)
    // maps the scatter trigger to no clips: two reels that both play the trigger and the looping
    // rumble for a second have the rumble run on from the first reel through the second.
    [Fact]
    public void ReelSoundsExtendALoopWhenTheScatterTriggerHasNoClips()
    {
        Host.Reset();
        SlipsATests.NewMachine(100);
        var audioGo = new GameObject("AudioPlayer");
        audioGo.SetActive(false);
        AudioPlayer.instance = audioGo.AddComponent<AudioPlayer>();
        var pack = audioGo.AddComponent<AudioPlayerGlobalAudio>();
        pack._defaultBonusSymbolHits = new FCSoundClip[0];
        pack._defaultScatterSymbolHits = new FCSoundClip[0];
        pack._lights_rumble = new FCSoundClip { _looping = true };
        AudioPlayer.instance._globalAudio = pack;
        var spinsGo = new GameObject("ReelSpinManager");
        spinsGo.SetActive(false);
        var audio = spinsGo.AddComponent<ReelSpinAudioAssistant>();
        audio.SetupSoundDict();

        var reels = new List<ReelSpinInfo>();
        for (int i = 0; i < 2; i++)
        {
            reels.Add(new ReelSpinInfo(1f) { _sfx = new List<ReelSpinSFX> { ReelSpinSFX.ScatterTrigger, ReelSpinSFX.Rumble }, _sfxTime = 1f });
        }
        audio.PotentiallyExtendSounds(reels);

        Assert.Equal(2f, reels[0]._sfxTime);
        Assert.Equal(0f, reels[1]._sfxTime);
    }

    // A reel symbol's special animation, played as a mechanic plays it on a swapped symbol, with
    // only its time: the symbol's own art stays hidden under the animation for that time, then
    // comes back.
    [Fact]
    public void ASpecialSymbolAnimationPlaysForItsWholeTime()
    {
        Host.Reset();
        var go = new GameObject("ReelSymbol");
        var symbol = go.AddComponent<ReelSymbol2D>();
        var art = new GameObject("Symbol");
        art.transform.SetParent(go.transform, false);
        typeof(ReelSymbol).GetField("_symbolRoot", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(symbol, art.transform);

        symbol.PlaySpecialSymbolAnimation(1f);
        Host.Run(0.5f);
        Assert.False(art.activeSelf);
        Host.Run(1f);
        Assert.True(art.activeSelf);
    }

    // A Super Monkey Ball symbol whose art group has only a static sprite, as its prefab sets it
    // up: a win plays that sprite as the symbol's animation.
    [Fact]
    public void SkinGroupWithoutAnAnimationPlaysItsStaticSprite()
    {
        Host.Reset();
        new GameObject("SkinOverrides").AddComponent<SymbolAnimationSkinOverrides>().SetSkin(SymbolValue.Mid7, "aiai");
        var go = new GameObject("Mid7");
        go.SetActive(false);
        SymbolAnimation anim = go.AddComponent<SymbolAnimation>();
        var skin = go.AddComponent<SMBCustomSymbolAnimationSkin>();
        var root = new GameObject("aiai");
        root.transform.SetParent(go.transform, false);
        var sprite = new GameObject("static").AddComponent<SpriteRenderer>();
        sprite.transform.SetParent(root.transform, false);
        skin._animationGroups = new[] { new SMBCustomSymbolAnimationSkin.AnimationsGroup { _name = "aiai", _root = root, _static = sprite } };
        go.SetActive(true);
        ReelSymbol symbol = new GameObject("symbol").AddComponent<ReelSymbol>();
        symbol.SetSpriteData(new SymbolSpriteData(SymbolValue.Mid7));
        Host.Frame();

        anim.Play(symbol, new PaylineController.PaylineAnimationState());

        Assert.Same(sprite.gameObject, anim._animatedGameObject);
        Assert.True(sprite.gameObject.activeSelf);
    }

    // A blinking symbol, as its prefab sets it up with a static sprite, whose payline animation is
    // paused halfway through a dim: the symbol shows its own colour again, not the dimmed one.
    [Fact]
    public void ABlinkingSymbolPausedMidBlinkShowsItsOwnColourAgain()
    {
        Host.Reset();
        float paylineTime = SlotMachine._paylineAnimTime;
        SlotMachine._paylineAnimTime = 3f;
        try
        {
            var go = new GameObject("Low1");
            go.SetActive(false);
            SymbolAnimation anim = go.AddComponent<SymbolAnimation>();
            anim._animations = new Spine.Unity.SkeletonAnimation[0];
            anim._staticAnimationSR = new GameObject("static").AddComponent<SpriteRenderer>();
            anim._staticAnimationSR.transform.SetParent(go.transform, false);
            go.AddComponent<SymbolAnimationBlinking>();
            go.SetActive(true);
            Host.Frame();

            anim.Play(null, new PaylineController.PaylineAnimationState());
            Host.Run(0.25f);
            Assert.NotEqual(Color.white, anim._staticAnimationSR.color);

            anim.Pause();
            Host.Run(0.25f);
            Assert.Equal(Color.white, anim._staticAnimationSR.color);
        }
        finally
        {
            SlotMachine._paylineAnimTime = paylineTime;
        }
    }

    // A win area with no indent, as a prefab may set it up: once a shown win is stopped and its
    // countdown runs out, the win's highlight objects are hidden again.
    [Fact]
    public void AWinAreaWithoutAnIndentHidesTheWinAfterItStops()
    {
        Host.Reset();
        SlipsATests.NewMachine(100);
        var glow = new GameObject("WinGlow");
        glow.SetActive(false);
        var go = new GameObject("WinArea");
        go.SetActive(false);
        var area = go.AddComponent<WinAreaAnimator>();
        TestScene.SetField(area, "_objects", new[] { glow });
        TestScene.SetField(area, "_disableObjects", new GameObject[0]);
        TestScene.SetField(area, "_particles", new ParticleSystem[0]);
        TestScene.SetField(area, "_disableNormalMessageBar", false);
        go.SetActive(true);

        area.Play();
        Host.Run(0.5f);
        Assert.True(glow.activeSelf);

        area.Stop();
        Host.Run(2.5f);
        Assert.False(glow.activeSelf);
    }

    // The max-bet tooltip shown again while it is still shrinking away stays on screen.
    [Fact]
    public void TooltipShownAgainWhileHidingStaysShown()
    {
        Host.Reset();
        var go = new GameObject("MaxBetToolTip");
        go.SetActive(false);
        var tooltip = go.AddComponent<SlotMachineToolTip>();
        tooltip._t = go.transform;
        go.SetActive(true);

        tooltip.Show("1,000");
        Host.Run(0.5f);
        tooltip.Hide();
        Host.Run(0.1f);
        tooltip.Show("1,000");
        Host.Run(0.5f);

        Assert.True(go.activeSelf);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }

    // The card manager with its tuning loaded (drop weights of 60, 30, 8 and 2 for common to
    // legendary), and a chest of it as its loot tuning line gives it.
    static LootTuning Chest(string loot)
    {
        var tuning = new GameObject("TuningDataManager").AddComponent<TuningDataManager>();
        TuningDataManager._data = new TuningData { cdw = "60\n30\n8\n2", clu = "1\n1\n1\n1", cca = "1\n1\n1\n1", cdd = loot, cl = "" };
        tuning._tuningDataDownloaded = true;
        new GameObject("CardManager").AddComponent<CardManagerOLD>();
        return LootTuning.Parse(loot);
    }

    // A chest of two cards with one to three kinds of card: when both cards are of one rarity,
    // they can't make three kinds, and the chest is still filled.
    [Fact]
    public void AChestWithMoreKindsThanItsCardsCanMakeIsStillFilled()
    {
        Host.Reset();
        LootTuning chest = Chest("2\t0\t0\t1\t3");

        Assert.True(System.Threading.Tasks.Task.Run(() =>
        {
            for (int i = 0; i < 100; i++)
            {
                chest.GetDrops();
            }
        }).Wait(5000));
    }

    // A chest of three cards with at least one rare and one epic: packs that roll few commons
    // to trade for them still hold three cards.
    [Fact]
    public void AChestWithMinimumRaritiesKeepsItsCardCount()
    {
        Host.Reset();
        LootTuning chest = Chest("3\t1\t1\t1\t1");

        for (int i = 0; i < 200; i++)
        {
            int cards = 0;
            foreach (LootTuning.DropData drop in chest.GetDrops())
            {
                cards += drop._numCards[0];
            }
            Assert.Equal(3, cards);
        }
    }

    // A lobby card whose loading animation has finished and removed itself, hidden with the lobby
    // and shown again: the card's next tap plays the animation again.
    [Fact]
    public void ACardPlaysItsLoadingAnimationAgainAfterTheLastOneEnded()
    {
        Host.Reset();
        var footprint = ScriptableObject.CreateInstance<PrefabFootprintConfig>();
        footprint.themeLoadingAnimation = "ThemeLoadingAnimation";
        Host.RegisterResource(footprint.themeLoadingAnimation, new GameObject("ThemeLoadingAnimation", typeof(RectTransform), typeof(ThemeSelectorAnimation)));
        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        asset._footprint._value = footprint;
        asset._themes._value = new SlotMachineLobbyConfig[0];
        new GameObject("GameSettings").AddComponent<GameSettings>()._asset = asset;
        new GameObject("Loading").AddComponent<AsynchronousLoadingManager>();
        var config = new GameObject("classic").AddComponent<SlotMachineLobbyConfig>();
        var card = new GameObject("Card").AddComponent<ThemeSelectorObjectAnimator>();

        card.PlayShortAnimation(config);
        Object.Destroy(ThemeSelectorAnimation._runningInstance.gameObject);
        Host.Frame();
        card.gameObject.SetActive(false);
        card.gameObject.SetActive(true);
        card.PlayShortAnimation(config);

        Assert.True(ThemeSelectorAnimation._runningInstance != null);
    }

    // A glow that fades in once as it is shown (no repeat), hidden and shown again as a pooled
    // effect is: it fades in again from its start value.
    [Fact]
    public void AMaterialFadeWithoutRepeatPlaysAgainWhenItsObjectIsShownAgain()
    {
        Host.Reset();
        var go = new GameObject("Glow");
        go.SetActive(false);
        var material = new Material((Shader)null);
        material.SetFloat("_Fade", 1f);
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        var fx = go.AddComponent<SD_MaterialFX>();
        fx._propertyName = "_Fade";
        fx._overrideStartValue = true;
        fx._loopType = DG.Tweening.LoopType.Restart;
        go.SetActive(true);
        Host.Run(1f);
        Assert.Equal(1f, fx._material.GetFloat("_Fade"));

        go.SetActive(false);
        go.SetActive(true);

        Assert.Equal(0f, fx._material.GetFloat("_Fade"));
    }
}
