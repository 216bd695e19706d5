/*
 * Drives the lights-style slot screen: the top info panel that switches between bonus and jackpot
 * areas, a counting bonus multiplier, a shared glow material, the cabinet and background art, and
 * theme animations with their sounds. A single instance is reached through the static field. Start
 * subscribes to SlotMachine load, disable and bet-change events and to ReelSpinManager quick-stop,
 * and OnDestroy removes the same handlers. On load it puts the theme's chance voice into slot 0 of
 * the VOChance list in ReelSpinManager's shared sound dictionary, and on disable it restores the
 * saved clip. Theme animations are created inactive under the reels holder and played by fading
 * their Spine skeletons in and out, while Update counts down the timed credits highlight.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using AnimationState = Spine.AnimationState;
using Random = System.Random;

public class UiManagerLights : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; other code reaches the screen through this field.
    /// </summary>
    public static UiManagerLights instance;

    public Image[] _bgImages;

    public TextBoxProxy _bonusCredits;
    public string _bonusCreditsSuffix;
    public TextBoxProxy _bonusMultiplier;
    public TextBoxProxy _bonusTotal;
    public string _bonusTotalSuffix;

    public Image _bonusImage;
    public ParticleSystem[] _bonusImageVfx;

    public GameObject _bonusRoot;
    public GameObject _jackpotRoot;
    public GameObject _topInfoPanel;
    public TextBoxProxy _jackpotDescription;

    public Image _jackpotDimmedImage;

    public Transform _laughingHeadRoot;

    public Image[] _sideCabinetImages;

    public Texture2D _machineRainbow { get; private set; }

    /// <summary>
    /// Falls back to the machine texture when no reels texture was set.
    /// </summary>
    public Texture2D _reelsRainbow { get { return __reelsRainbow == null ? _machineRainbow : __reelsRainbow; } private set { __reelsRainbow = value; } }

    /// <summary>
    /// Falls back down the chain symbols, then reels, then machine; SetThemeVfx(m, null, null, c)
    /// makes both this getter and the reels getter return m.
    /// </summary>
    public Texture2D _symbolsRainbow { get { return __symbolsRainbow == null ? _reelsRainbow : __symbolsRainbow; } private set { __symbolsRainbow = value; } }

    public Texture2D _rainbowTexture;
    public Texture2D _aniticipationTexture;

    public GameObject _tbGlow;
    public GameObject[] _otherGlows;
    public Material _glowMaterial;
    public CanvasGroup _glowGroup;

    public GameObject _creditsHighlight;
    public GameObject _levelHighlight;

    public CustomSlotMachineParts _customSlotMachineParts;

    /// <summary>
    /// Searched by style in SetSideCabinets, where the first matching entry wins.
    /// </summary>
    public Cabinet[] _cabnets;

    [System.Serializable]
    public class Cabinet
    {
        public enum Styles
        {
            Silver,
            Gold
        }

        public Styles _style;
        public Sprite _sprite;
    }

    /// <summary>
    /// Target multiplier; UpdateBonusDataCor steps _currentDisplayedMultiplier up to it one unit at
    /// a time.
    /// </summary>
    private int _currentBonusMultiplier;
    private int _currentDisplayedMultiplier;
    /// <summary>
    /// Per-step credit amount, multiplied by the displayed multiplier to form the shown total.
    /// </summary>
    private double _bonusCreditsValue;

    /// <summary>
    /// Non-null while the counting coroutine runs, so UpdateBonusData never starts a second one.
    /// </summary>
    private Coroutine _updateBonusCor;

    private GameObject _laughingHead;

    private GameObject[] _reelAnimation;

    private Texture2D __reelsRainbow;
    private Texture2D __symbolsRainbow;

    private Color _themeAnticipationColor;

    /// <summary>
    /// The VOChance clip that was in slot 0 before the theme replaced it; written back on disable.
    /// </summary>
    private FCSoundClip _originalChance;

    private void Awake()
    {
        // A second instance only logs; the newer one still takes over the static field.
        if (instance != null)
        {
            ZENLANIX.Debug.LogError("Oops, multiple UiManagerLights instances");
        }

        instance = this;
    }

    private void Start()
    {
        // Copies the material so the SetFloat and SetColor calls in SetMachineVfx change only this
        // screen's glow and not the shared asset.
        if(_glowMaterial != null)
            _glowMaterial = new Material(_glowMaterial);
        else
            _glowMaterial = new Material(Shader.Find("Unlit/Texture"));

        if(_tbGlow != null)
            _tbGlow.GetComponent<Image>().material = _glowMaterial;
        foreach (var otherGlow in _otherGlows)
        {
            otherGlow.GetComponent<Image>().material = _glowMaterial;
        }
        
        // This local shadows the static field and refers to the SlotMachine singleton.
        SlotMachine instance = SlotMachine.instance;
        instance.OnLoad += OnSlotMachineLoad;
        instance.OnBeforeDisable += OnSlotMachineDisable;
        instance.OnBetAmountChange += OnBetAmountChange;

        ReelSpinManager.instance.OnQuickStop += OnQuickStop;

        // Replaces any inspector value, so theme animations are always parented under the reels
        // holder.
        _laughingHeadRoot = instance._reelsHolder;
    }

    private void OnDestroy()
    {
        SlotMachine instance = SlotMachine.instance;
        instance.OnLoad -= OnSlotMachineLoad;
        instance.OnBeforeDisable -= OnSlotMachineDisable;
        instance.OnBetAmountChange -= OnBetAmountChange;

        ReelSpinManager.instance.OnQuickStop -= OnQuickStop;

        UiManagerLights.instance = null;
    }

    /// <summary>
    /// The new bet amount is ignored; only the jackpot overlay is refreshed.
    /// </summary>
    private void OnBetAmountChange(double obj)
    {
        UpdateJackpotOverlay();
    }

    private void OnQuickStop()
    {
        EndLaughingHead();
    }

    private void UpdateJackpotOverlay()
    {
        if (GameSettings.instance._isLights == true && TournamentDataManager.instance.ProgressiveTournamentActive() && _jackpotDescription != null)
        {
            // The description is hidden while the player is betting in the tournament, but its
            // text is still refreshed.
            _jackpotDescription.gameObject.SetActive(!TournamentDataManager.instance.IsBettingInTournament());
            _jackpotDescription.text = TournamentDataManager.instance.GetProggressiveDescription();
        }
    }

    public void ToggleDimmedJackpotImage(bool active)
    {
        _jackpotDimmedImage.enabled = active;
    }

    private void OnSlotMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        if (TournamentDataManager.instance.ProgressiveTournamentActive())
            ShowJackpotArea();

        //chance filler
        if (ReelSpinManager.instance != null)
        {
            var sfxDict = ReelSpinManager.instance._audio._sfxDict;
            List<FCSoundClip> vo;
            // vo stays null when the key is missing, and an empty list saves nothing, so there is
            // then nothing to restore on disable.
            sfxDict.TryGetValue(ReelSpinSFX.VOChance, out vo);
            if (vo != null)
                _originalChance = vo.Count > 0 ? vo[0] : null;

            // Makes sure a list exists. A missing key gets a placeholder clip that is overwritten
            // in slot 0 below, and a null entry gets an empty list that takes an Add.
            if (sfxDict.ContainsKey(ReelSpinSFX.VOChance) == false)
            {
                var soundList = new List<FCSoundClip>();
                sfxDict.Add(ReelSpinSFX.VOChance, soundList);
                soundList.Add(new FCSoundClip());
            }
            else if (sfxDict[ReelSpinSFX.VOChance] == null)
            {
                sfxDict[ReelSpinSFX.VOChance] = new List<FCSoundClip>();
            }
            // A theme chance without an audio clip writes null into slot 0 instead of keeping the
            // default clip.
            FCSoundClip overrideChance = themeConfig._chance._audioClip == null ? null : themeConfig._chance;
            if (sfxDict[ReelSpinSFX.VOChance].Count > 0)
            {
                sfxDict[ReelSpinSFX.VOChance][0] = overrideChance;
            }
            else
            {
                sfxDict[ReelSpinSFX.VOChance].Add(overrideChance);
            }
        }

        // AnimateCredits(false) without force hides the highlight only when the minimum-time flag
        // is set; otherwise it just zeroes the countdown.
        AnimateCredits(false);
        AnimateLevel(false);
    }

    /// <summary>
    /// Destroys the created animation, clears the caller's field through ref, and sets the sound
    /// entry to null rather than removing it. SetReelAnimationSound later replaces a null entry
    /// with a new list.
    /// </summary>
    private void DisableAnimation(ref GameObject anim, ReelSpinSFX sfx)
    {
        if (anim != null)
        {
            Destroy(anim);
            anim = null;
            if (ReelSpinManager.instance._audio._sfxDict.ContainsKey(sfx))
            {
                ReelSpinManager.instance._audio._sfxDict[sfx] = null;
            }
        }
    }

    private void OnSlotMachineDisable()
    {
        DisableAnimation(ref _laughingHead, ReelSpinSFX.ThemeLaughingHead);
        CustomLightsUiSetup.useLaughingHead = false;

        if (_reelAnimation != null)
        {
            for (int i = 0; i < _reelAnimation.Length; i++)
            {
                // Every non-null reel animation nulls the same ThemeReelAnimation entry, so the
                // shared sound is dropped once any of them is destroyed.
                DisableAnimation(ref _reelAnimation[i], ReelSpinSFX.ThemeReelAnimation);
            }
        }
        CustomLightsUiSetup.useReelAnimation = false;

        HideTopInfoPanel();

        if (ReelSpinManager.instance != null && _originalChance != null)
        {
            // Indexes slot 0 directly; the load step above ensured the list holds at least one
            // element.
            ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.VOChance][0] = _originalChance;
            _originalChance = null;
        }

        AnimateCredits(false);
        AnimateLevel(false);
    }

    /// <summary>
    /// The bonus and jackpot areas share the top panel, so showing one hides the other and the
    /// jackpot description.
    /// </summary>
    public void ShowBonusArea()
    {
        ShowTopInfoPanel();
        SetJackpotAreaStatus(false);
        FCUtils.SafeSetStatus(_jackpotDescription, false);
        SetBonusAreaStatus(true);
    }

    public void HideBonusArea()
    {
        // Hiding the bonus returns to the jackpot area while a progressive tournament runs;
        // otherwise the whole panel is hidden.
        if (TournamentDataManager.instance.ProgressiveTournamentActive())
            ShowJackpotArea();
        else
            HideTopInfoPanel();

        SetBonusAreaStatus(false);
    }

    private void SetBonusAreaStatus(bool val)
    {
        FCUtils.SafeSetStatus(_bonusRoot, val);
    }

    private void SetJackpotAreaStatus(bool val)
    {
        FCUtils.SafeSetStatus(_jackpotRoot, val);
    }

    public void ShowJackpotArea()
    {
        ShowTopInfoPanel();
        SetJackpotAreaStatus(true);
        SetBonusAreaStatus(false);
        UpdateJackpotOverlay();
    }

    public void HideTopInfoPanel()
    {
        FCUtils.SafeSetStatus(_topInfoPanel, false);
    }

    public void ShowTopInfoPanel()
    {
        FCUtils.SafeSetStatus(_topInfoPanel, true);
    }

    public Tween PunchJackpotAreaScale(float scale, float animTime, int vibrato = 0,  float elasticity = 0)
    {
        // The punch vector has a z of zero, so only x and y are punched. The returned tween lets
        // callers chain or wait on it.
        var scaleVector = new Vector3(scale, scale);
        return _topInfoPanel.transform.DOPunchScale(scaleVector, animTime, vibrato, elasticity);
    }

    public void SetSideCabinets(Cabinet.Styles style)
    {
        Sprite sprite = null;
        foreach (Cabinet cab in _cabnets)
        {
            if (cab._style == style)
            {
                sprite = cab._sprite;
                break;
            }
        }
        
        // If no cabinet has the style, the side images keep their current sprite.
        if (sprite != null)
        {
            foreach (var cabImage in _sideCabinetImages)
            {
                if (cabImage != null)
                {
                    cabImage.sprite = sprite;
                }
            }
        }
    }

    /// <summary>
    /// Resets both counters to zero and stores the per-step credits, so it must run before
    /// UpdateBonusData for the totals to be right.
    /// </summary>
    public void SetBonusDataInitial(double bonusCredits, Sprite icon)
    {
        _bonusCreditsValue = bonusCredits;
        if (_bonusCredits != null)
            _bonusCredits.text = HelperMethods.ConvertToShortNumberNotation(bonusCredits) + _bonusCreditsSuffix;

        if (_bonusTotal != null)
            _bonusTotal.text = "0" + _bonusTotalSuffix;

        _currentBonusMultiplier = _currentDisplayedMultiplier = 0;

        if (_bonusMultiplier != null)
            _bonusMultiplier.text = "0";

        if (_bonusImage != null)
            _bonusImage.sprite = icon;

        // Particle objects are switched on with emission off, so the coroutine only toggles
        // emission.
        for (int i = 0, count = _bonusImageVfx.Length; i < count; i++)
        {
            _bonusImageVfx[i].gameObject.SetActive(true);
            _bonusImageVfx[i].enableEmission = false;
        }
    }

    /// <summary>
    /// Adds to the target. A running coroutine picks up the new target because its loop re-reads it
    /// each step.
    /// </summary>
    public void UpdateBonusData(int additonalMultiplier)
    {
        _currentBonusMultiplier += additonalMultiplier;

        if (_updateBonusCor == null)
            _updateBonusCor = StartCoroutine(UpdateBonusDataCor());
    }

    IEnumerator UpdateBonusDataCor()
    {
        var totalParticles = _bonusImageVfx.Length;

        // Example: with 500 credits, UpdateBonusData(3) shows 1, 2, 3 with totals 500, 1000, 1500,
        // half a second apart.
        while (_currentDisplayedMultiplier < _currentBonusMultiplier)
        {
            _currentDisplayedMultiplier++;

            if (_bonusMultiplier != null)
                _bonusMultiplier.text = _currentDisplayedMultiplier.ToString();

            if (_bonusTotal != null)
                _bonusTotal.text = HelperMethods.ConvertToShortNumberNotation(_currentDisplayedMultiplier * _bonusCreditsValue) + _bonusTotalSuffix;

            if (_bonusImage != null)
                _bonusImage.transform.DOPunchScale(new Vector3(1.3f, 1.3f), 0.5f, 0, 0);

            for (int i = 0; i < totalParticles; i++)
            {
                _bonusImageVfx[i].enableEmission = true;
                _bonusImageVfx[i].Play();
            }

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < totalParticles; i++)
            {
                _bonusImageVfx[i].enableEmission = false;
            }
        }

        // Cleared so the next UpdateBonusData starts a new coroutine.
        _updateBonusCor = null;
    }

    /// <summary>
    /// Passing null for reels or symbols lets the getters above fall back to the next texture.
    /// </summary>
    public void SetThemeVfx(Texture2D machine, Texture2D reels, Texture2D symbols, Color themeSecondary)
    {
        _machineRainbow = machine;
        _reelsRainbow = reels;
        _symbolsRainbow = symbols;
        _themeAnticipationColor = themeSecondary;
    }

    public void SetBackground(Sprite bg)
    {
        foreach (var image in _bgImages)
        {
            image.sprite = bg;
        }
    }

    public void SetLaughingHead(GameObject anim, Vector2 pos, Vector2 scale, FCSoundClip laughingHeadSound)
    {
        // The flag is true only when a prefab was supplied.
        CustomLightsUiSetup.useLaughingHead = SetAnimation(out _laughingHead, anim, pos, scale, laughingHeadSound, ReelSpinSFX.ThemeLaughingHead, _laughingHeadRoot);
    }

    public void SetupReelAnimations(int size)
    {
        // Index slots for SetReelAnimation, which must be called with index below size. Size zero
        // also leaves an empty ThemeReelAnimation sound list.
        _reelAnimation = new GameObject[size];
        if (size == 0)
        {
            if (ReelSpinManager.instance._audio._sfxDict.ContainsKey(ReelSpinSFX.ThemeReelAnimation))
            {
                ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.ThemeReelAnimation] = new List<FCSoundClip>();
            }
            else
            {
                ReelSpinManager.instance._audio._sfxDict.Add(ReelSpinSFX.ThemeReelAnimation, new List<FCSoundClip>());
            }
        }
    }

    public void SetReelAnimation(GameObject anim, Vector2 scale, FCSoundClip sound, Vector3 pos, int index)
    {
        // The flag reflects only the most recent call. These animations are parented under the
        // same root as the laughing head.
        CustomLightsUiSetup.useReelAnimation = SetAnimation(out _reelAnimation[index], anim, pos, scale, sound, ReelSpinSFX.ThemeReelAnimation, _laughingHeadRoot);
    }

    public bool SetAnimation(out GameObject setAnim, GameObject anim, Vector2 pos, Vector2 scale, FCSoundClip sound, ReelSpinSFX sfx, Transform root)
    {
        // The sound is registered before the prefab check, so a sound is set even when there is no
        // animation.
        SetReelAnimationSound(sound, sfx);

        if (anim == null)
        {
            setAnim = null;
            return false;
        }

        var laughHead = Instantiate(anim);
        setAnim = laughHead;
        laughHead.SetActive(false);
        var laughTran = laughHead.transform;
        // worldPositionStays false keeps pos and scale relative to the root. The copy stays
        // inactive until PlayAnimation.
        laughTran.SetParent(root, false);
        laughTran.localPosition = pos;
        laughTran.localScale = scale;
        return true;
    }

    public static void SetReelAnimationSound(FCSoundClip sound, ReelSpinSFX sfx)
    {
        // A missing sound or clip leaves the existing entry untouched.
        if (sound == null || sound._audioClip == null)
        {
            return;
        }

        var rsm = ReelSpinManager.instance;
        List<FCSoundClip> currentSound = null;
        // Only slot 0 is written, so any later clips in the list are kept; a null entry becomes a
        // new one-element list.
        if (rsm._audio._sfxDict.TryGetValue(sfx, out currentSound))
        {
            if (currentSound == null)
            {
                currentSound = new List<FCSoundClip> {sound};
                rsm._audio._sfxDict[sfx] = currentSound;
            }
            else if (currentSound.Count > 0)
            {
                currentSound[0] = sound;
            }
            else
            {
                currentSound.Add(sound);
            }
        }
        else
        {
            rsm._audio._sfxDict.Add(sfx, new List<FCSoundClip> {sound});
        }
    }

    public void PlayLaughingHeadAnimation()
    {
        PlayAnimation(_laughingHead);
    }

    public void PlayReelAnimation(int reelId)
    {
        // Ids at or past the array length are ignored.
        if (_reelAnimation != null && _reelAnimation.Length > 0 && reelId < _reelAnimation.Length)
        {
            var reelAnimation = _reelAnimation[reelId];
            if (reelAnimation != null)
            {
                PlayAnimation(reelAnimation);
            }
        }
    }

    public void PlayAnimation(GameObject go)
    {
        // Returns while the root is still active, so repeat calls during playback do not restart
        // it.
        if (go == null || go.activeSelf)
            return;

        var anims = go.GetComponentsInChildren<SkeletonAnimation>(true);
        for (int i = 0, count = anims.Length; i < count; i++)
        {
            var anim = anims[i];
            anim.Reset();
            anim.overrideVertexColor = true;
            // Each skeleton fades in from transparent to white over 0.35 seconds through its
            // vertex colour.
            DOTween.To(() => 0f, alpha => anim.vertexColor = Color.white * alpha, 1f, 0.35f);
            anim.gameObject.SetActive(true);
            // When a track ends, the skeleton fades back out over 0.35 seconds and is then
            // deactivated.
            anim.state.End += (state, index) => DOTween.To(() => 1f, alpha => anim.vertexColor = Color.white * alpha, 0f, 0.35f).OnComplete(() => anim.gameObject.SetActive(false));
        }

        if(go.activeSelf == false)
            go.SetActive(true);

        var particles = go.GetComponentInChildren<ParticleSystem>();
        if (particles != null)
        {
            particles.Play();
            // Only the first particle system found is used. The root is deactivated after its
            // duration, which lets PlayAnimation run again; without particles the root stays
            // active and later calls return at the check above.
            HelperMethods.CallAfterDelay(() => {FCUtils.SafeSetStatus(go, false);}, particles.duration);
        }
    }

    public void EndLaughingHead()
    {
        EndAnimation(_laughingHead);
    }

    private void EndAnimation(GameObject go)
    {
        if (go == null || go.activeSelf == false)
        {
            return;
        }

        var anims = go.GetComponentsInChildren<SkeletonAnimation>(true);
        for (int i = 0, count = anims.Length; i < count; i++)
        {
            // Clearing tracks ends the current entries, which runs the fade-out handlers added in
            // PlayAnimation.
            anims[i].state.ClearTracks();
        }
    }

    public void SetMachineVfx(ReelSpinVFXConfiguration vfx)
    {
        if(vfx == null || vfx._type == ReelSpinVFXConfiguration.ReelSpinVfxType.None)
        {
            _glowGroup.alpha = 0f;
        }
        else
        {
            if (_glowGroup != null)
            {
                // The configured intensity is used directly as the canvas group alpha, from 0 to
                // 1.
                _glowGroup.alpha = vfx._intensity;
            }
            if (_glowMaterial)
            {
                if (vfx._type == ReelSpinVFXConfiguration.ReelSpinVfxType.Rainbow)
                {
                    _glowMaterial.SetFloat("_RainbowMode", 1);
                    _glowMaterial.SetFloat("_RainbowSpeed", vfx._rainbowSpeed);
                    _glowMaterial.SetFloat("_RainbowStart", vfx._rainbowStart);

                    // Top and bottom glow are shown first, so only the side-only type turns them
                    // off.
                    FCUtils.SafeSetStatus(_tbGlow, true);

                    switch (vfx._rainbowType)
                    {
                        case ReelSpinVFXConfiguration.RainbowType.RainbowSideOnly:
                            FCUtils.SafeSetStatus(_tbGlow, false);
                            // Side-only then falls through to the plain rainbow texture and white
                            // tint.
                            goto case ReelSpinVFXConfiguration.RainbowType.Rainbow;
                        case ReelSpinVFXConfiguration.RainbowType.Rainbow:
                            _glowMaterial.SetTexture("_Rainbow", _rainbowTexture);
                            _glowMaterial.SetColor("_Color", Color.white);
                            break;
                        case ReelSpinVFXConfiguration.RainbowType.ThemeAnticipation:
                            _glowMaterial.SetTexture("_Rainbow", _aniticipationTexture);
                            _glowMaterial.SetColor("_Color", _themeAnticipationColor);
                            break;
                        case ReelSpinVFXConfiguration.RainbowType.ThemeSpin:
                            _glowMaterial.SetTexture("_Rainbow", _machineRainbow);
                            _glowMaterial.SetColor("_Color", Color.white);
                            break;
                    }
                }
                else if (vfx._type == ReelSpinVFXConfiguration.ReelSpinVfxType.SolidColor)
                {
                    // Solid colour turns rainbow mode off and tints with the config colour.
                    _glowMaterial.SetFloat("_RainbowMode", 0);
                    _glowMaterial.SetColor("_Color", vfx.GetColor());
                }
            }
        }
    }

    private void FadeGlow(Color to, float time, Color from = default(Color), System.Action onComplete = null)
    {
        // default(Color) is transparent black and means no start colour was given, so the tween
        // starts from the material's current colour.
        DOTween.To(() => from == default(Color) ? _glowMaterial.GetColor("_Color") : from, color => _glowMaterial.SetColor("_Color", color), to, time)
            .OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    public void AnimateCredits(bool val, bool force = false)
    {
        if (_creditsHighlight == null)
            return;

        // Hiding without the minimum-time flag only zeroes the countdown, leaving the highlight on
        // unless force is set. With the flag set, it is hidden.
        if (!val)
        {
            if (!_minTimeAnimation)
            {
                _creditsAnimTime = 0;
            }
            else
            {
                _creditsHighlight.SetActive(val);
            }

            if (force)
            {
                _creditsHighlight.SetActive(val);
            }
        }
        else
        {
            // Showing clears the flag; AnimateCreditsFor sets it again after this call.
            _minTimeAnimation = false;
            _creditsHighlight.SetActive(val);
        }
    }

    public void AnimateLevel(bool val)
    {
        if (_levelHighlight == null)
            return;

        _levelHighlight.SetActive(val);
    }

    private bool _minTimeAnimation;
    private float _creditsAnimTime;

    private static DG.Tweening.Core.DOGetter<float> brt;

    public void AnimateCreditsFor(float time)
    {
        AnimateCredits(true);
        // Short times are raised to two seconds and marked. Example: 0.5 gives a 2-second
        // countdown, and the hide at its end takes effect. Example: 5 leaves the flag false, so
        // the end of the countdown only zeroes the timer.
        if (time < 2)
        {
            time = 2;
            _minTimeAnimation = true;
        }
        else
        {
            _minTimeAnimation = false;
        }
        _creditsAnimTime = time;
    }

    void Update()
    {
        var prevValue = _creditsAnimTime;
        // Uses the value from before the subtraction so AnimateCredits(false) runs once, on the
        // frame the countdown crosses zero. A timer left negative fails the greater-than-zero
        // check on later frames.
        if (_creditsAnimTime > 0)
        {
            _creditsAnimTime -= Time.deltaTime;
            if (_creditsAnimTime < 0 && prevValue > 0)
            {
                AnimateCredits(false);
            }  
        }
    }
}
