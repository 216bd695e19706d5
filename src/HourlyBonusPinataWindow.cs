/*
 * Runs a timed smash-the-pinata bonus window. Opening it seeds the coin and gem displays, caches
 * persisted data and places a hidden pinata, and StartBonus then makes that pinata tappable.
 * PlayIntro plays a three-two-one countdown before calling StartBonus. Each _onTap callback from
 * the pinata goes to OnPinataTap, which credits coins and spawns particle bursts until a tap
 * reports a break. StopBonus then stamps the collect time, shows the win banner, spawns a fresh
 * hidden pinata and shows the countdown panel, where CompleteTimerForGems or the debug reset can
 * clear the timer and start again. _bonusActive ties these together by blocking closing and the
 * buff and upgrade buttons during play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using FC;
using JsonFx.Json;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class HourlyBonusPinataWindow : WindowV2
{
    /// <summary>
    /// Raised at the end of StartBonus each time a round begins, including the start made from
    /// OnAfterShow. It is static, so subscribers hear from whichever window instance is running.
    /// </summary>
    public static event System.Action OnPinataPlay;
    /// <summary>
    /// Raised as the last step of StopBonus, after the win banner, the replacement pinata and all
    /// tracking events.
    /// </summary>
    public static event System.Action OnPinataComplete;

    /// <summary>
    /// Gem price for clearing the cooldown. CompleteTimerForGems charges it, and StopBonus writes
    /// it into _resetGemAmount when it shows the countdown panel.
    /// </summary>
    private const int GEMS_FOR_TIMER = 100;
    [Header("Pinata Animations")]
    public Transform _pinataRoot;
    public Transform[] _pinataPrefabs;
    public SkeletonAnimation _batAnimation;
    public Transform _batTextPos;
    public SkeletonAnimation _gloveAnimation;
    public Transform _gloveTextPos;
    public Transform _textRoot;
    public Transform _floatingTextNormalPrefab;
    public Transform _floatingTextBreakPrefab;
    public Transform _floatingTextEpicBreakPrefab;
    public SkeletonAnimation _epicExplosion;
    public string _epicExplosionAnimName;
    [Header("Vfx")]
    public ParticleSystem[] _currencyExplosions;
    public Transform _confettiVfx;
    public TextAsset _vfxTuning;
    public bool _useClientTuning = false;
    [Header("Config")]
    public float _tabletCreditBalanceY;
    /// <summary>
    /// Base break time before buffs. GetPinataBreakTime subtracts one for each unlocked glove or
    /// bat, and the debug slider can overwrite it at runtime.
    /// </summary>
    public float _pinataTimeToBreak;
    public float _pinataTapDuration;
    public float _tapsNeededMaxMultiplier;
    public int _tapsOverNeeded;
    public float _timeReductionAmount;
    /// <summary>
    /// Stored as a fraction. The debug slider shows it multiplied by 100, so 0.25 appears as 25 and
    /// OnTimeReductionMaxAmountChange divides it back.
    /// </summary>
    public float _timeReductionMax;
    public FloatRange _coinTextPositionRangeX;
    public FloatRange _coinTextPositionRangeY;
    /// <summary>
    /// Local Y passed to HidePinata when a pinata is parked, both for a fresh pinata and after a
    /// round ends.
    /// </summary>
    public float _pinataOffScreenYPos;
    [Header("UI")]
    public GameObject _unlockBat;
    public GameObject _unlockBatActive;
    public GameObject _unlockGlove;
    public GameObject _unlockGloveActive;
    public TextBoxProxy _batUnlockText;
    public CanvasGroup _playButtonGroup;
    public Button _playButton;
    public CanvasGroup _bonusCountdownGroup;
    public TextBoxProxy _hourlyBonusTimerText;
    public TextBoxProxy _resetGemAmount;
    public TextBoxProxy _upgradesTotal;
    public TextBoxProxy _pointsToNextUpgrade;
    public ProgressBarControl _pointsToNextUpgradeProgressBar;
    public Transform _upgradeImage;
    public Transform _upgradeImageBottom;
    public Transform _upgradeProjectilePrefab;
    public Transform _upgradeVFXPrefab;
    public Transform _upgradeVFXButtonPrefab;
    public TextBoxProxy _timer;
    public RectTransform _timerParent;
    public RectTransform _creditBalanceGroup;
    public CreditBalance _coinsBalance;
    public CreditBalance _gemsBalance;
    public CanvasGroup _bonusCreditsCanvasGroup;
    public CreditBalance _bonusCreditBalance;
    public ParticleSystem _creditsVfx;

    public CanvasGroup _closeButtonGroup;
    public Button _closeButton;

    public CanvasGroup _winBannerGroup;
    public CreditBalance _winBannerBalance;
    public GameObject[] _facebookObjectsToDisable;
    
    [Header("Intro Images")]
    public GameObject _introRoot;
    public Image _threeImage;
    public Image _twoImage;
    public Image _oneImage;
    public Image _smashImage;
    public TextBoxProxy _threeText;
    public TextBoxProxy _twoText;
    public TextBoxProxy _oneText;
    public TextBoxProxy _smashText;
    public CanvasGroup _hitText;
    [Header("Upgrade Window")]
    public Transform _pinataUpgradePrefab;
    public GameObject _upgradeRoot;
    public RectTransform _pinatasRoot;
    public float _pinataRootMinWidth;
    public float _pinataPrefabMinWidth;
    public TextBoxProxy _upgradeTotalText;
    /// <summary>
    /// Upgrade rows that ShowPinataUpgradeWindow builds on first opening and reuses on later
    /// openings.
    /// </summary>
    private List<Transform> _upgradePinatas;
    public RectTransform _mainPanel;
    /// <summary>
    /// Panel size applied in place of the default when Brain._widescreen is false.
    /// </summary>
    public Vector2 _tabletSizeDelta;
    [Header("Sounds")]
    public FCSoundClip[] _tapSounds;
    public FCSoundClip _bgm;
    public FCSoundClip _sfxAnnounce;
    public FCSoundClip _sfxBreak;
    public FCSoundClip _sfxClocktick;
    public FCSoundClip _sfxCountdown;
    public FCSoundClip _sfxFanfare;
    [Header("Debug Buttons")]
    public GameObject _debugRoot;
    public GameObject _debugResetButton;
    public GameObject _debugToggleButton;
    public Text _timeToBreakText, _bonusTimeText, _tapsNeedMultiplierText, _tapsNeedOverText, _timeReductionText, _maxTimeReductionText;
    public Slider _timeToBreakSlider, _bonusTimeSlider, _tapsNeedMultiplierSlider, _tapsNeedOverSlider, _timeReductionSlider, _maxTimeReductionSlider;

    /// <summary>
    /// True from the start of PlayIntro until one second into StopBonus. While it is set, CanHide
    /// refuses to close the window and the glove, Facebook and upgrade buttons return early.
    /// </summary>
    private bool _bonusActive;
    /// <summary>
    /// Only UpdateBuffStatus changes the buff flags, and it only ever sets them to true.
    /// _playAgainActive stops CompleteTimerForGems from charging twice until the countdown fade in
    /// ResetToPlayAgain finishes.
    /// </summary>
    private bool _batUnlocked, _gloveUnlocked, _playAgainActive;
    private HourlyBonusPinata _currentPinata;
    private CoinPileController _coinPile;
    private bool _timerReset;
    private Tween _creditBalanceBounce;
    /// <summary>
    /// Cached from DataPersister in OnBeforeShow, so any method that reads it needs the window to
    /// have been shown first.
    /// </summary>
    private PersistedData _data;
    private Coroutine _toolHitCor;
    /// <summary>
    /// Set from the latest positive coin amount passed to OnPinataTap. StopBonus pays it into the
    /// banner and coin displays and reports it in its tracking events.
    /// </summary>
    private double _winnings;
    /// <summary>
    /// Zeroed when the window shows and at each StartBonus, and reported as the val field of the
    /// collect event in StopBonus.
    /// </summary>
    [HideInInspector] public int _totalTaps;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it holds the most recently awakened window.
    /// </summary>
    public static HourlyBonusPinataWindow instance;

    static System.Action<string, string> _facebookLoginSuccess;
    static System.Action<string> _facebookLoginError;

    /// <summary>
    /// Registers the static instance and copies the inspector config into the debug sliders. The
    /// max reduction is multiplied by 100 to match the percent that OnTimeReductionMaxAmountChange
    /// expects.
    /// </summary>
    private void Awake()
    {
        instance = this;
        _timeToBreakSlider.value = _pinataTimeToBreak;
        _bonusTimeSlider.value = _pinataTapDuration;
        _tapsNeedMultiplierSlider.value = _tapsNeededMaxMultiplier;
        _tapsNeedOverSlider.value = _tapsOverNeeded;
        _timeReductionSlider.value = _timeReductionAmount;
        _maxTimeReductionSlider.value = _timeReductionMax * 100;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    /// <summary>
    /// Runs before the window appears. It seeds both balance displays from Brain's current totals
    /// and refreshes buff unlocks. Only when no pinata exists yet does it create a start pinata,
    /// hidden off screen, for StartBonus to bring in.
    /// </summary>
    protected override void OnBeforeShow()
    {
        base.OnBeforeShow();
        _coinsBalance.AddStartCredits((double) Brain.instance._credits._view._actualCredits);
        _gemsBalance.AddStartCredits((double) Brain.instance._gems._view._actualCredits);
        _data = DataPersister.instance._data;
        UpdateBuffStatus();
        if (_currentPinata == null)
        {
            GetNewPinata(true, false, true);
        }

        // The shared coin pile's wind zone is switched off while the window is up, and
        // OnBeforeHide switches it back on.
        _coinPile = SpewManager.instance._pile;
        _coinPile.ToggleWindZone(false);
        _winBannerBalance.Reset();
        _winBannerBalance.gameObject.SetActive(false);
        _totalTaps = 0;
        // An X of 352 is the resting spot for the balance group during play. StopBonus slides it
        // to 682 to make room for the win banner, and ResetToPlayAgain and PlayIntro slide it
        // back.
        _creditBalanceGroup.anchoredPosition = new Vector2(352, _creditBalanceGroup.anchoredPosition.y);
        _hitText.alpha = 0;
        _hitText.gameObject.SetActive(false);
        _closeButtonGroup.alpha = 0;
		
		// The reset and toggle debug buttons are shown only to admin accounts and hidden for
		// everyone else.
		if(DataPersister.IsAdmin)
		{
			_debugResetButton.SetActive(true);
			_debugToggleButton.SetActive(true);
		}
		else
		{
			_debugResetButton.SetActive(false);
			_debugToggleButton.SetActive(false);
		}
    }

    /// <summary>
    /// Starts a round as soon as the show transition ends, without the countdown intro.
    /// </summary>
    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        StartBonus();
    }

    /// <summary>
    /// Once the bonus balance stops counting up, the looping bounce is allowed to end. Its restart
    /// callback is replaced with one that clears the field, and auto-kill is switched back on, so
    /// the next coin add builds a fresh bounce tween.
    /// </summary>
    private void Update()
    {
        if(_creditBalanceBounce != null && !_bonusCreditBalance._uiIsUpdating)
        {
            _creditBalanceBounce.OnComplete(() => _creditBalanceBounce = null);
            _creditBalanceBounce.SetAutoKill(true);
        }
    }

    private void UpdateCreditBalances()
    {
        if (_gemsBalance == null || _coinsBalance == null)
        {
            return;
        }
        
        double gemDiff = (double)Brain.instance._gems._view._actualCredits - (double)_gemsBalance._actualCredits;
        if (gemDiff > 0)
        {
            _gemsBalance.AddCredits(gemDiff, false);
        }

        double coinDiff = (double)Brain.instance._credits._view._actualCredits - (double)_coinsBalance._actualCredits;
        if (coinDiff > 0)
        {
            _coinsBalance.AddCredits(coinDiff, false);
        }
    }

    /// <summary>
    /// Shows upgrade progress as pointsInLevel/level with a matching bar fill; for example, 3 and 5
    /// show "3/5" and fill 0.6. On a level-up it first fills the bar to 1. After the bar's ease
    /// time it calls itself with one more upgrade point, zero progress and the next level's
    /// requirement, so the bar visibly completes before restarting from empty.
    /// </summary>
    private void SetUpUpgradeData(int upgradePoints, int pointsInLevel, int level, bool levelUp, bool noAnim = false)
    {
        if (levelUp)
        {
            _pointsToNextUpgradeProgressBar.SetValue(1, noAnim);
            HelperMethods.CallAfterDelay(() => SetUpUpgradeData(upgradePoints + 1, 0, PinataUpgradeManager.GetPointsForNextUpgradeLevel(), false, noAnim), _pointsToNextUpgradeProgressBar._easeTime);
            // The upgrade burst plays only when animation is allowed, but the delayed redraw runs
            // either way.
            if (!noAnim)
            {
                AnimateUpgrade();
            }
            return;
        }
        TextBoxProxy.SafeSetText(_upgradesTotal, upgradePoints.ToString());
        TextBoxProxy.SafeSetText(_pointsToNextUpgrade, pointsInLevel + "/" + level.ToString("N0"));
        float levelAmount = pointsInLevel / (float)level;
        _pointsToNextUpgradeProgressBar.SetValue(levelAmount, noAnim);
    }

    /// <summary>
    /// Plays the level-up effect in three stages. First a burst appears on the upgrade image. After
    /// 0.1 s a projectile curves to the bottom marker over one second. On arrival the projectile is
    /// destroyed and a button burst appears at that marker.
    /// </summary>
    private void AnimateUpgrade()
    {
        Transform vfx = FCUtils.InstantiateAsChild(_upgradeVFXPrefab, _upgradeImage, true);
        vfx.SafeSetStatus(true);
        DOVirtual.DelayedCall(0.1f,
            () =>
            {
                Transform proj =
                    FCUtils.InstantiateAsChild(_upgradeProjectilePrefab, base.transform, true);
                proj.SafeSetStatus(true);
                proj.position = _upgradeImage.position;
                proj.DOCurvedMove(_upgradeImageBottom.position, new Vector3(200, 0), 1)
                    .OnComplete(() =>
                    {
                        Destroy(proj.gameObject);
                        Transform buttonVFX =
                            FCUtils.InstantiateAsChild(_upgradeVFXButtonPrefab, base.transform, true);
                        buttonVFX.SafeSetStatus(true);
                        buttonVFX.position = _upgradeImageBottom.position;
                    });
            });
    }

    /// <summary>
    /// Debug hook that records a play through AddPinataPlay(false), where PlayIntro passes true,
    /// and redraws progress with animation. Arguments are evaluated left to right, so the stored
    /// points and the level requirement are read before AddPinataPlay runs.
    /// </summary>
    public void DebugAddPoints()
    {
        SetUpUpgradeData(_data.upgradePoints, _data.pointsInUpgradeLevel, PinataUpgradeManager.GetPointsForCurrentUpgradeLevel(), PinataUpgradeManager.AddPinataPlay(false),false);
    }

    private void ShowPlayButton()
    {
        _bonusCountdownGroup.DOFade(0, 0.2f).OnComplete(() => _bonusCountdownGroup.gameObject.SetActive(false));
        _playButtonGroup.alpha = 0;
        _playButton.gameObject.SetActive(true);
        _playButtonGroup.DOFade(1, 0.2f);
        _playButton.interactable = true;
    }

    /// <summary>
    /// Clears the cooldown stamp without charging gems or checking _playAgainActive. It then
    /// notifies Bonus, fades out the result panels and starts a round at once, without the intro.
    /// </summary>
    public void DebugResetTimer()
    {
        DataPersister.instance._data.cardCollectStartTime = 0;
        _timerReset = true;
        Bonus.instance.PinataChangeCollectStatus();
        ResetToPlayAgain();
        StartBonus();
    }

    /// <summary>
    /// Buys an immediate replay. With at least GEMS_FOR_TIMER gems, say 250, it deducts 100 from
    /// both Brain's wallet and the window's gem display, leaving 150. It then zeroes the cooldown
    /// stamp, logs a spend event and starts a new round. With fewer gems nothing happens.
    /// </summary>
    public void CompleteTimerForGems()
    {
        if (_playAgainActive)
        {
            return;
        }

        int gemsNeeded = GEMS_FOR_TIMER;
        // Whether the player can afford it is checked against the shared gem display's count, not
        // Brain's model.
        ObscuredDouble gemCount = CreditBalance.instanceGems._actualCredits;
        if (gemsNeeded <= gemCount)
        {
            // Set before anything else, so a second tap during the fade-out cannot charge again.
            // ResetToPlayAgain clears it once the countdown panel has faded.
            _playAgainActive = true;
            Brain.instance._gems.AddCredits(-gemsNeeded, true, CreditBalanceModel.Giver.Other);
            _gemsBalance.AddCredits(-gemsNeeded, true);
            DataPersister.instance._data.cardCollectStartTime = 0;
            Bonus.instance.PinataChangeCollectStatus();
            _timerReset = true;
            TrackingEvent evt = new TrackingEvent(TrackingEventCategory.spend, TrackingEventType.hourly_bonus)
            {
                gem_sink = (ulong)gemsNeeded,
            };
            TrackingEngine.UploadEvent(evt, true);
            ResetToPlayAgain();
            StartBonus();
        }
    }

    /// <summary>
    /// Undoes the result layout from StopBonus. It slides the balances back to 352, fades out the
    /// win banner and the countdown panel, and deactivates each once its fade ends.
    /// </summary>
    private void ResetToPlayAgain()
    {
        _creditBalanceGroup.DOAnchorPosX(352, 0.5f);
        _winBannerGroup.DOFade(0, 0.2f).OnComplete(() => _winBannerGroup.gameObject.SetActive(false));
        _bonusCountdownGroup.DOFade(0, 0.2f).OnComplete(() =>
        {
            _playAgainActive = false;
            _bonusCountdownGroup.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// The glove unlocks with a Facebook login. When GoldPassDialog._goldPassOn is set, the bat
    /// needs HasGoldPass(); otherwise it needs Brain.IsPayer(), and the label text changes to
    /// match. An unlock swaps the locked image for the active one, and each unlocked buff takes one
    /// off GetPinataBreakTime.
    /// </summary>
    void UpdateBuffStatus()
    {
        if(SocialNetworkFacebook._loggedIn)
        {
            _gloveUnlocked = true;
            FCUtils.SafeSetStatusInv(_unlockGloveActive, _unlockGlove);
        }

        if (GoldPassDialog._goldPassOn)
        {
            _batUnlockText.text = "Gold Pass";
            if (DataPersister.instance._data.HasGoldPass())
            {
                _batUnlocked = true;
                FCUtils.SafeSetStatusInv(_unlockBatActive, _unlockBat);
            }
        }
        else
        {
            _batUnlockText.text = "Any Purchase";
            if (Brain.instance.IsPayer())
            {
                _batUnlocked = true;
                FCUtils.SafeSetStatusInv(_unlockBatActive, _unlockBat);
            }
        }
    }

    /// <summary>
    /// Ignored during a round. Otherwise it starts the Facebook login that unlocks the glove.
    /// </summary>
    public void GloveButtonPressed()
    {
        if(_bonusActive)
        {
            return;
        }
        FacebookButtonPressed();
    }

    public void BatButtonPressed()
    {
        if (_bonusActive)
        {
            return;
        }
    }

    /// <summary>
    /// Subtracts one from the configured break time for each unlocked buff. For example, 10 with
    /// both glove and bat gives 8, and with neither gives 10. There is no lower bound.
    /// </summary>
    public float GetPinataBreakTime()
    {
        float time = _pinataTimeToBreak;
        if(_gloveUnlocked)
        {
            time--;
        }
        if (_batUnlocked)
        {
            time--;
        }
        return time;
    }

    /// <summary>
    /// Refreshes the point totals, then builds one upgrade row per unlocked pinata, but only when
    /// no rows exist yet. The content width is the larger of the minimum root width and the per-row
    /// width times the row count. For example, 3 rows at 200 against a minimum of 800 gives 800,
    /// while 5 rows gives 1000.
    /// </summary>
    public void ShowPinataUpgradeWindow()
    {
        if (_bonusActive)
        {
            return;
        }
        _upgradeRoot.SetActive(true);
        RefreshUpgradePointTotals();
        if(_upgradePinatas == null || _upgradePinatas.Count == 0)
        {
            _upgradePinatas = new List<Transform>();
            int count = _data.unlockedPinatas.Count;
            _pinatasRoot.sizeDelta = new Vector2(Math.Max(_pinataRootMinWidth, _pinataPrefabMinWidth * count), 0);
            for (int i = 0; i < count; i++)
			{
				Transform t = FCUtils.InstantiateAsChild(_pinataUpgradePrefab, _pinatasRoot, true);
				PinataUpgradePrefab pPrefab = t.GetComponent<PinataUpgradePrefab>();
                pPrefab.Init(_data.unlockedPinatas[i]);
                // Each row reports a spent point through OnSpendUpgradePoint, so both totals
                // redraw.
                pPrefab.OnSpendUpgradePoint += RefreshUpgradePointTotals;
                _upgradePinatas.Add(t);
            }

            // The tablet panel size is applied only during that first build.
            if (!Brain._widescreen)
            {
                _mainPanel.sizeDelta = _tabletSizeDelta;
            }
        }
    }

    /// <summary>
    /// Ignored during a round. On success it re-runs UpdateBuffStatus so the glove unlocks at once;
    /// failures are only logged.
    /// </summary>
    public void FacebookButtonPressed()
    {
        if (_bonusActive)
        {
            return;
        }

        SocialNetworkFacebook.FacebookLogin((string firstName, string id)=>
        {
            FC.Debug.Log("HourlyBonusPinataWindow: FB connect success! firstName=" + firstName + ", id=" + id);
            UpdateBuffStatus();
        }, (string s) =>
        {
            FC.Debug.LogError("HourlyBonusPinataWindow: FB connect error! " + s);
        }, false);
    }

    public void CloseUpgradeWindow()
    {
        _upgradeRoot.SetActive(false);
    }

    /// <summary>
    /// Writes the same stored point count to both the main-screen total and the upgrade window's
    /// total.
    /// </summary>
    private void RefreshUpgradePointTotals()
    {
        _upgradesTotal.text = _data.upgradePoints.ToString();
        _upgradeTotalText.text = _data.upgradePoints.ToString();
    }

    public void PlayButtonTapped()
    {
        StartCoroutine(PlayIntro());
    }

    /// <summary>
    /// Sets _bonusActive first, then hides and disables the close and play buttons, resets the
    /// bonus counter and records the play toward upgrade progress before any wait. The upgrade
    /// arguments are read left to right, so the current points and level requirement are taken
    /// before AddPinataPlay(true) runs. The progress shown is one more than the stored count.
    /// </summary>
    private IEnumerator PlayIntro()
    {
        _bonusActive = true;
        _closeButtonGroup.DOFade(0, 0.2f);
        _closeButton.interactable = false;
        _playButtonGroup.DOFade(0, 0.2f).OnComplete(() => _playButton.gameObject.SetActive(false));
        _playButton.interactable = false;
        _bonusCreditsCanvasGroup.DOFade(1, 0.2f);
        _bonusCreditBalance.Reset();
        SetUpUpgradeData(_data.upgradePoints, _data.pointsInUpgradeLevel + 1, PinataUpgradeManager.GetPointsForCurrentUpgradeLevel(), PinataUpgradeManager.AddPinataPlay(true));

        yield return new WaitForSeconds(0.5f);
        // After a half-second pause the balance group slides to its play position, and the
        // coroutine waits for that slide to finish before the countdown.
        yield return _creditBalanceGroup.DOAnchorPosX(352, 0.5f).WaitForCompletion();
        
        float fadeInTime = 0.2f;
        float fadeOutTime = 0.4f;

        _introRoot.SetActive(true);
        // hard coded sequence with sfx
        Sequence introSequence = DOTween.Sequence();
        // Countdown timing: each number fades in over 0.2 s, plays the countdown sound and fades
        // out over 0.4 s. "Smash" fades out over 0.3 s instead, so StartBonus runs about 2.3 s
        // after the intro appears.
        TweenCallback playSfx = (() =>
        {
            AudioPlayer.instance.PlaySoundEffectForTime(_sfxCountdown, 0.5f);
        });
        introSequence.Append(_threeText.DOFade(1, fadeInTime).SetEase(Ease.InQuint))
                    .AppendCallback(playSfx)
                    .Append(_threeText.DOFade(0, fadeOutTime))
                    .Append(_twoText.DOFade(1, fadeInTime).SetEase(Ease.InQuint))
                    .AppendCallback(playSfx)
                    .Append(_twoText.DOFade(0, fadeOutTime))
                    .Append(_oneText.DOFade(1, fadeInTime).SetEase(Ease.InQuint))
                    .AppendCallback(playSfx)
                    .Append(_oneText.DOFade(0, fadeOutTime))
                    .Append(_smashText.DOFade(1, fadeInTime).SetEase(Ease.InQuint))
                    .AppendCallback(playSfx)
                    .Append(_smashText.DOFade(0, 0.3f).SetEase(Ease.OutExpo))
                    .OnComplete(() =>
                    {
                        StartBonus();
                        _introRoot.SetActive(false);
                    });
    }

    /// <summary>
    /// Makes the current pinata tappable, resets it and brings it on screen if it is hidden. It
    /// also hides the close button, shows the hit prompt and raises OnPinataPlay. It needs
    /// _currentPinata to exist, which OnBeforeShow and StopBonus ensure.
    /// </summary>
    private void StartBonus()
    {
        _totalTaps = 0;
        _currentPinata.Clickable = true;
        _currentPinata.Reset();
        if(_currentPinata.Hidden)
        {
            _currentPinata.ShowPinata();
        }
        _closeButtonGroup.DOFade(0, 0.2f);
        _hitText.gameObject.SetActive(true);
        _hitText.DOFade(1, 0.2f);

        if (OnPinataPlay != null)
        {
            OnPinataPlay();
        }
    }

    /// <summary>
    /// Ends a round. It first stamps the cooldown start with server time as a Unix timestamp,
    /// counts the collection and notifies Bonus. After one second it disables input and stops the
    /// pinata's tweens. The next 4.5 s show confetti, a fanfare and the win banner counting up
    /// _winnings. After that a new hidden pinata is made, the close button returns, the countdown
    /// panel shows the gem price and the collect events are sent.
    /// </summary>
    private IEnumerator StopBonus()
    {
        PersistedData pd = DataPersister.instance._data;
        DateTime startTime = ServerTimeManager.instance.GetServerTimeUtcNow();
        pd.cardCollectStartTime = HelperMethods.ConvertToUnixTimestamp(startTime);
        DataPersister.instance._log.pinataBonusesCollected++;
        Bonus.instance.PinataChangeCollectStatus();
        PinataUpgradeManager.ResetStartPinata();
        yield return new WaitForSeconds(1f);
        _bonusActive = false;
        _currentPinata.Clickable = false;
        // Kills the drop-in tween that GetNewPinata tagged "pinata", plus any tween targeting the
        // pinata itself, before the pinata is hidden.
        DOTween.Kill("pinata");
        DOTween.Kill(_currentPinata);

        _currentPinata.HidePinata(_pinataOffScreenYPos, false, true);
        Transform vfx = FCUtils.InstantiateAsChild(_confettiVfx, base.transform, true);
        AudioPlayer.instance.PlaySoundEffect(_sfxFanfare, 0f);
        _creditBalanceGroup.DOAnchorPosX(682, 0.5f);
        _winBannerGroup.gameObject.SetActive(true);
        _winBannerBalance.Reset();
        yield return _winBannerGroup.DOFade(1, 0.2f).WaitForCompletion();
        // The coins were already added to Brain's credits in OnPinataTap. These calls only advance
        // the banner and the window's own coin display.
        _winBannerBalance.AddCredits(_winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 3);
        _coinsBalance.AddCredits(_winnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 3);
        yield return new WaitForSeconds(4.5f);
        Destroy(vfx.gameObject);

        // Creates a start pinata and hides it at once, so the next StartBonus shows it. The old
        // pinata was made unclickable above, so the new one gets skipFirstGem set to false.
        GetNewPinata(true, false, true);

        _closeButtonGroup.DOFade(1, 0.2f);
        _closeButton.interactable = true;
        _resetGemAmount.text = GEMS_FOR_TIMER.ToString();
        _bonusCountdownGroup.gameObject.SetActive(true);
        _bonusCountdownGroup.DOFade(1, 0.2f);
        // The tracking event reports the winnings, this object's name, the tap total and the
        // unlocked pinata list as JSON, and the AppsFlyer event reuses those values.
        TrackingEvent evt = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.hourly_bonus)
        {
            coin_source = (ulong)_winnings,
            sub6 = name,
            val = _totalTaps,
            txt_val = JsonWriter.Serialize(DataPersister.instance._data.unlockedPinatas)
        };
        TrackingEngine.UploadEvent(evt, true);

        AppsFlyerExtension.AppsFlyerTrackingEvent afEvt = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_collect_hourly");
        afEvt.Add("coins", evt.coin_source.ToString());
        afEvt.Add("taps", evt.val.ToString("N0"));
        afEvt.Add("name", evt.sub6);
        afEvt.Send();

        SpinTracking.AddedCoinsToBankEvent(_winnings, TrackingEventType.hourly_bonus.ToString());
        if (OnPinataComplete != null)
        {
            OnPinataComplete();
        }
    }

    private IEnumerator TimerCountCor()
    {
        float timeLeft = _pinataTapDuration;
        bool lastTenSeconds = false;
        Tween textShake = null;
        int lastTickPlayed = (int) timeLeft;
        while(timeLeft > 0)
        {
            _timer.text = Mathf.FloorToInt(timeLeft).ToString("0:00");
            if(!lastTenSeconds && timeLeft < 11)
            {
                lastTenSeconds = true;
                _timer.color = Color.red;
                textShake = _timerParent.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1, 0).SetLoops(-1);
            }
            if(lastTenSeconds && (int)timeLeft < lastTickPlayed)
            {
                lastTickPlayed = (int) timeLeft;
                AudioPlayer.instance.PlaySoundEffect(_sfxClocktick, 0f);
            }
            timeLeft -= Time.deltaTime;
            yield return null;
        }
        if (textShake != null)
        {
            textShake.Kill(true);
        }
        _timer.color = Color.white;
        _timerParent.transform.localScale = Vector3.one;
        StartCoroutine(StopBonus());
    }
    
    IEnumerator ToolHitPinataCor()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            double coins = _currentPinata.CoinsPerTap * 0.5d;
            if (_batUnlocked)
            {
                ShowFloatingText(coins, false, _batTextPos.localPosition);
                _currentPinata.ToolHitPinata(coins);
				AudioPlayer.instance.PlayRandomSoundEffect(_tapSounds, 0f);
				AddCoinsToCreditBalanceWithAnimation(coins);
            }

            yield return new WaitForSeconds(0.5f);
            coins = _currentPinata.CoinsPerTap * 0.5d;
            if (_gloveUnlocked)
            {
                ShowFloatingText(coins, false, _gloveTextPos.localPosition);
                _currentPinata.ToolHitPinata(coins);
				AudioPlayer.instance.PlayRandomSoundEffect(_tapSounds, 0f);
				AddCoinsToCreditBalanceWithAnimation(coins);
            }
        }
    }

    /// <summary>
    /// Asks PinataUpgradeManager for a pinata and instantiates the prefab at index pData._rank
    /// under the pinata root. It then wires the pinata's tap callback to OnPinataTap and
    /// initialises it. skipFirstGem must be computed before _currentPinata is reassigned: it is
    /// true only when the previous pinata exists and was still clickable.
    /// </summary>
    private void GetNewPinata(bool startPinata, bool animateIn, bool hideImmediately = false)
    {
        bool setComplete;
        PinataData pData = PinataUpgradeManager.GetRandomPinata(startPinata, out setComplete);
        Transform t = FCUtils.InstantiateAsChild(_pinataPrefabs[pData._rank], _pinataRoot, true);
        bool skipFirstGem = _currentPinata != null && _currentPinata.Clickable;
        _currentPinata = t.GetComponent<HourlyBonusPinata>();
        _currentPinata._onTap += OnPinataTap;
        _currentPinata.Init(pData, this, setComplete, skipFirstGem);
        _currentPinata.Reset();
        if (animateIn)
        {
            // From() makes the pinata start at local Y 600 and drop to its placed Y over 0.3 s,
            // after a 0.7 s delay, with the announce sound at the start. The "pinata" id lets
            // StopBonus kill this tween.
            _currentPinata._t.DOLocalMoveY(600, 0.3f).From().SetDelay(0.7f).SetId("pinata").OnStart(() =>
                AudioPlayer.instance.PlaySoundEffect(_sfxAnnounce, 0f));
        }

        if(hideImmediately)
        {
            _currentPinata.HidePinata(_pinataOffScreenYPos, true);
        }
    }

    /// <summary>
    /// Handles each tap the pinata reports. It plays a tap sound, fades out the hit prompt on the
    /// first tap, credits positive amounts, spawns currency bursts and ends the round on a break.
    /// Each vfxConfig pair is an explosion index and a particle count; for example, (1, 20) clones
    /// _currencyExplosions[1] and emits 20 particles.
    /// </summary>
    private void OnPinataTap(double coinAmount, bool broken, List<KeyValuePair<int, int>> vfxConfig)
    {
        AudioPlayer.instance.PlayRandomSoundEffect(_tapSounds, 0f);
        if(_hitText.gameObject.activeSelf)
        {
            _hitText.DOFade(0, 1f).OnComplete(() => _hitText.gameObject.SetActive(false));
        }
        if (coinAmount > 0)
        {
            if (_currentPinata.Epic)
            {

                Vector2 floatingTextPos = new Vector2(_coinTextPositionRangeX.GetRandomValue(),
                    _coinTextPositionRangeY.GetRandomValue());
                ShowEpicText(floatingTextPos);
            }
            Brain.instance._credits.AddCredits(coinAmount, true);
            // Holds the amount from the latest tap that carried coins, which StopBonus later shows
            // and reports.
            _winnings = coinAmount;
        }
        for (int i = 0, c = vfxConfig.Count; i < c; i++)
        {
            Transform expVfx = FCUtils.InstantiateAsChild(_currencyExplosions[vfxConfig[i].Key].transform, base.transform, true);
            ParticleSystem ps =  expVfx.GetComponent<ParticleSystem>();
            ps.Emit(vfxConfig[i].Value);
        }

        // A break also starts StopBonus, which clears _bonusActive only after its one-second wait.
        if (broken)
        {
            if(_currentPinata.Epic)
            {
                _epicExplosion.state.SetAnimation(0, _epicExplosionAnimName, false);
            }
            AudioPlayer.instance.PlaySoundEffect(_sfxBreak, 0f);
            StartCoroutine(StopBonus());
        }
    }

    private void AddCoinsToCreditBalanceWithAnimation(double coinAmount)
    {
        Brain.instance._credits.AddCredits(coinAmount, true);
        if (_bonusCreditBalance == null)
        {
            return;
        }

        _bonusCreditBalance.AddCredits(coinAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 0.2f);
        if (_creditBalanceBounce == null)
        {
            _creditBalanceBounce = _bonusCreditBalance._textBox.transform.DOPunchScale(new Vector3(0.07f, 0.07f, 0.07f), 0.3f, 0).SetAutoKill(false).OnComplete(() =>
            {
                _creditBalanceBounce.Restart(true);
            });
        }
        else
        {
            _creditBalanceBounce.SetAutoKill(false).OnComplete(() => _creditBalanceBounce.Restart(true));
        }
    }

    private void ShowFloatingText(double coinAmount, bool broken, Vector3 pos)
    {

        Transform textPrefab = broken ? (_currentPinata.Epic ? _floatingTextEpicBreakPrefab : _floatingTextBreakPrefab) : _floatingTextNormalPrefab;
        Transform epicText = FCUtils.InstantiateAsChild(textPrefab, _textRoot, true);
        epicText.localPosition = pos;
        TextBoxProxy text = epicText.GetComponent<TextBoxProxy>();
        if(_currentPinata.Epic && broken)
        {
            text.text = "EPIC HIT" + "\n" + coinAmount.ToString("N0");
        }
        else
        {
            text.text = coinAmount.ToString("N0");
        }

        epicText.DOMoveY(epicText.position.y + 50, 1f);
        text.DOFade(0, 1f).SetDelay(0.5f).OnComplete(() => Destroy(text.gameObject));
    }

    /// <summary>
    /// Spawns an "EPIC HIT" label at the given local position. It rises 50 units over 1 s, starts
    /// fading at 0.5 s, and is destroyed when the fade ends at 1.5 s.
    /// </summary>
    private void ShowEpicText(Vector3 pos)
    {
        Transform epicText = FCUtils.InstantiateAsChild(_floatingTextEpicBreakPrefab, _textRoot, true);
        epicText.localPosition = pos;
        TextBoxProxy text = epicText.GetComponent<TextBoxProxy>();
        text.text = "EPIC HIT";

        epicText.DOMoveY(epicText.position.y + 50, 1f);
        text.DOFade(0, 1f).SetDelay(0.5f).OnComplete(() => Destroy(text.gameObject));
    }

    /// <summary>
    /// Restores the coin pile wind zone that OnBeforeShow switched off.
    /// </summary>
    protected override void OnBeforeHide()
    {
        base.OnBeforeHide();
        _coinPile.ToggleWindZone(true);
    }

    protected override bool CanHide()
    {
        return !_bonusActive;
    }

    /// <summary>
    /// Debug slider handler: each one shows its value on its label and overwrites the matching
    /// config field at runtime.
    /// </summary>
    public void OnBonusTimeSliderChange(float value)
    {
        _bonusTimeText.text = "Bonus time: " + value;
        _pinataTapDuration = value;
    }

    public void OnBreakTimeSliderChange(float value)
    {
        _timeToBreakText.text = "Seconds to Break: " + value;
        _pinataTimeToBreak = value;
    }

    public void OnTapsNeededMultiplierChange(float value)
    {
        _tapsNeedMultiplierText.text = "Max Taps Needed Multplier: " + value.ToString("N2");
        _tapsNeededMaxMultiplier = value;
    }

    public void OnTapsNeededOverChange(float value)
    {
        _tapsNeedOverText.text = "Taps Over Max Needed For Time Reduction: " + value;
        // Slider values are floats, so the taps-over count is truncated; 2.9 becomes 2.
        _tapsOverNeeded = (int) value;
    }

    public void OnTimeReductionAmountChange(float value)
    {
        _timeReductionText.text = "Time Reduction Amount: " + value.ToString("N2");
        _timeReductionAmount = value;
    }

    /// <summary>
    /// The slider works in percent, so 25 is stored as 0.25.
    /// </summary>
    public void OnTimeReductionMaxAmountChange(float value)
    {
        _maxTimeReductionText.text = "Time Reduction Max: " + value + "%";
        _timeReductionMax = value / 100;
    }

    /// <summary>
    /// Shows or hides the debug panel by flipping its current active state.
    /// </summary>
    public void ToggleDebugButtons()
    {
        _debugRoot.SetActive(!_debugRoot.activeSelf);
    }
}
