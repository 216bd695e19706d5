using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

/// <description>
/// This class manages the display and logic of the hourly bonus
/// (aka Daily Book Collection / CARD COLLECTION)
/// </description>
public class Bonus : MonoBehaviour
{
    public event Action _onBonusCollected;
    public event Action _onBonusReady;

    public static Bonus instance;

    public Button _displayButton;
    public Button _additionalOnButton;

    public GameObject _coinSprite;
    private float _fbToggleTime = 5; // time until fb connect flashes, must be int, aka whole seconds
    public GameObject _displayDecoration;
    public Button _offButton;

    public GameObject _fbConnectObject;

    public TextBoxProxy _displayTextBox;
    public TextBoxProxy _timerTextBox;
    public string _bonusReadyText = "READY!";

    public GameObject _coinSource;

    public bool _hideButtonBackground = false;

    public GameObject _lockedRoot;
    public TextBoxProxy _lockedText;
    public ReviewButtonLobby _reviewButtonLobby;

    public bool _CollectingBonus
    {
        get { return _isCollectingBonus; }
    }

    public GameObject _background;
    public bool _hideBackgroundInReadyState = false;

    public GameObject _downloadingState;
    public TextBoxProxy _downloadingText;

    [SerializeField] Transform _tooltipParent;
    [SerializeField] Transform _lockIcon;

    private PersistedData _pd;
    protected BonusModel _bonusModel;
    protected bool _isCollectingBonus;
    protected bool _wasBonusReady;
    protected uint _fbToggleClock;
    // NOTE: Cached time checking. This avoids checking DateTime.UtcNow on every
    // single frame. This creates less garbage to collect at the end of the frame as we reference
    // DateTime on every frame to check whether an hour has passed or not
    // The cache is updated whenever a bonus is collected or the UI becomes active
    private DateTime _cachedCollectEndTime;
    // NOTE: We only want to re-write bonus UI if one of our cached values changed
    private bool _dirty = false;

    public HourlyBonusPinataWindow _PinataWindow { get; private set; }
    public bool _showingBonus = false;
    private float _lastUpdateTime = 0f;

    private DownloadRequest _pinataBonusRequest = null;
    private bool _showPinataImmediately;
    private int _unlockLevel;

    bool _isBonusReady = false;
    public bool _IsBonusReady
    {
        get
        {
            return _isBonusReady;
        }
    }

    public bool _ShowingFBConnect
    {
        get
        {
            if (!_IsBonusReady) return false;
            if (!_IsFBToggleState) return false;
            return true;
        }
    }

    public bool _IsFBToggleState
    {
        get
        {
            // FB connect shows only after the first _fbToggleTime seconds of the level, and only
            // during the upper half of the _fbToggleClock cycle. The clock counts once per BUpdate
            // second up to 2 × 5 and then restarts, so the prompt alternates about every 5
            // seconds.
            if (_fbConnectObject == null ||
                FB.IsLoggedIn ||                             // logged in
                Time.timeSinceLevelLoad <= _fbToggleTime ||  // new user
                _fbToggleClock < _fbToggleTime)              // cyclic re-init
            {
                return false;
            }
            return true;
        }
    }

    public bool ShouldShowReviewButton
    {
        get
        {
            if (!_reviewButtonLobby.ShouldShowButton()) return false;
            // The review prompt only appears when the remaining seconds are at most the bonus
            // period minus 5. For example, with a 3600 s period it appears once 3595 s or less
            // remain, which is never in the first 5 seconds after a collect.
            bool closeToNextBonus = SecondsUntilNextBonus() <= ((int)BonusModel.GetBonusTime(Brain.instance)) - _fbToggleTime;
            return closeToNextBonus;
        }
    }

    // because we stagger the fb connect / off toggle states every 5 seconds, this boolean is the one to look at
    public bool _IsOffToggleState
    {
        get
        {
            if (FB.IsLoggedIn)                              // logged in to FB
                return true;

            if (Time.timeSinceLevelLoad <= _fbToggleTime)   // new user
                return true;

            // This is the complement of the clock half used by _IsFBToggleState. The off state and
            // the FB connect prompt therefore take turns.
            if (_fbToggleClock >= _fbToggleTime)            // cyclic re-init
            {
                return false;
            }
            return true;
        }
    }

    public bool _BonusChestTimerStillHasTimeLeft
    {
        get
        {
            return !_IsBonusReady;
        }
    }

    private void Awake()
    {
        instance = this;

        if (_displayButton == null)
            ZENLANIX.Debug.LogError("[TimedBonusController] Must have a display button reference");

        if (_offButton == null)
            ZENLANIX.Debug.LogError("[TimedBonusController] Must have an off button reference");

        _bonusModel = new BonusModel(Brain.instance);
        //This is used for the "feature" page.
        Brain.instance._bonusModel = _bonusModel;

        if (GameSettings.instance._isSegaOrAtlanta)
        {
            TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
            DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        }
    }

    void OnEnable()
    {
        // If the player goes someplace to change the bonus state, lets dirty ourselves
        // Not every place that can change (like 8-301) is guaranteed to check for this
        _dirty = true;
    }

    void OnDataLoaded(PersistedData pd)
    {
        // Data is loaded after we get the tuning data and also when collecting bonuses.
        CacheCollectEndTime();
    }

    void GotTuningData(TuningData data)
    {
        // Only players below the unlock level subscribe. OnLevelUp unsubscribes itself after the
        // level is reached.
        if (DataPersister.instance._data.xpLevel < data._hbu)
        {
            QuestManager.instance.OnQuestCompleteLevelUp += OnLevelUp;
        }

        // We got tuning data which contains the time for now - lets just cache off the end time
        // so we don't have to spam the DateTime system with querries
        CacheCollectEndTime();
    }

    public static bool IsUnlocked
    {
        get
        {
            return DataPersister.instance != null &&
                DataPersister.instance._data != null &&
                TuningDataManager._data != null &&
                DataPersister.instance._data.xpLevel >= TuningDataManager._data._hbu;
        }
    }

    void CacheCollectEndTime()
    {
        if (GameSettings.instance._isSegaOrAtlanta)
        {
            TuningData td = TuningDataManager._data;
            PersistedData pd = DataPersister.instance._data;

            // This is called from several callbacks that can arrive in either order. It quietly
            // waits until both tuning and persisted data exist.
            if (td == null || pd == null)
            {
                // We don't have everything loaded yet
                return;
            }

            // The end time is the collect start plus hourlyCollectTime seconds. For example, a
            // start at unix 1000 with 3600 gives an end at unix 4600.
            DateTime collectStart = HelperMethods.ConvertFromUnixTimestamp((long)pd.cardCollectStartTime);
            _cachedCollectEndTime = collectStart.AddSeconds(td.hourlyCollectTime);
            _dirty = true;
        }
    }

    public void BUpdate()
    {
        if (!TuningDataManager.instance._tuningDataDownloaded)
        {
            return;
        }

        // NOTE: only run this loop once per second because we have all our times cached off.
        // Even if we are an hour late in checking for a stale bonus, its unlikely anything would 
        // even be different because of how the UI is set up and whether or not its visible.
        // This eliminated a bunch of garbage collect from whatever DateTime does to load and compare
        // times. I think we were creating around 600kB+ of garbage per minute of play.
        if (Time.unscaledTime - _lastUpdateTime < 1)
        {
            return;
        }
        _dirty = true;

        if (!_dirty)
        {
            return;
        }

        bool isBonusReady = true;

        // NOTE: Right now locking is tied to Gold Pass, not if the bonus is ready or not
        bool isBonusLocked = false;
        _unlockLevel = -1;

        if (GameSettings.instance._isSegaOrAtlanta)
        {
            var pd = DataPersister.instance._data;
            var td = TuningDataManager._data;

            // Early box only takes effect if Gold Pass IS NOT active AND you don't meet the level.
            bool isStandardLocked = !pd._goldPass && pd.xpLevel < td._hbu;

            if (isStandardLocked)
            {
                isBonusReady = false;
                isBonusLocked = true;
                _unlockLevel = td._hbu;
            }
            else
            {
                // NOTE: this checker reads from cached values
                // in Awake and BUpdate to avoid calling to the DateTime system. We want
                // to keep DateTime calls down to a minimum as all queries generate a bit of garbage
                DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
                // This compares against the cached end time rather than recomputing it. The cache
                // is refreshed only by CacheCollectEndTime, so any change to cardCollectStartTime
                // must be followed by a call to it.
                if (now >= _cachedCollectEndTime)
                {
                    isBonusReady = true;
                }
                else
                {
                    isBonusReady = false;
                }

                if (_lockedRoot.activeSelf)
                {
                    _lockedRoot.SetActive(false);
                }
            }
        }

        // Set our flag
        _isBonusReady = isBonusReady;
        _lastUpdateTime = Time.unscaledTime;

        // We don't need to do anymore checks/updating if in-guard
        if (_IsBonusReady)
        {
            // If we were ready and there hasn't been any changed (not /dirty/) then we can just return
            // otherwise run this block once if there's been a state change. It's a double check because
            // ticking clocks onscreen updating every second send garbage into the lobby
            if (_wasBonusReady && !_dirty)
            {
                return;
            }
            // If we were not ready and just now we are, then let's notify
            else if (!_wasBonusReady)
            {
                // OnBonusReady fires when the UI switches to a bonus ready state, which we now use
                // as a prompt to request a new server time to try and make sure we are as close to the
                // last coin reset time as possible.
                if (_onBonusReady != null)
                {
                    _onBonusReady();

                    // Reset this clock to 0. The bonus display should default to showing the coins
                    // rather than messages when a bonus is ready.
                    _fbToggleClock = 0;
                }
            }

            // update the state of the background to have it always show and use the same images in either state, useful for bingo hourly bonus
            if (_hideBackgroundInReadyState && _background != null && _background.activeSelf == true)
            {
                _background.SetActive(false);
            }

            // handle turning off the FB Connect button, if needed
            FCUtils.SafeSetStatus(_displayButton, true);
            FCUtils.SafeSetStatus(_displayButton.targetGraphic, true);
            FCUtils.SafeSetStatus(_offButton, false);
            FCUtils.SafeSetStatus(_offButton.targetGraphic, false);

            FCUtils.SafeSetStatus(_fbConnectObject, false);
            FCUtils.SafeSetStatus(_reviewButtonLobby, false);
            _displayButton.interactable = true;
            _additionalOnButton.interactable = true;

            // While the collect amount is being shown, the timer text box is left visible so the
            // count-up stays on screen.
            if (!_showingBonus)
            {
                SetActiveTimer(false);
            }

            FCUtils.SafeSetStatus(_displayTextBox, true);
            TextBoxProxy.SafeSetText(_displayTextBox, _bonusReadyText);

            // This is recorded after the ready UI is applied, so the next pass can skip the
            // redraw.
            _wasBonusReady = true;
            if (_displayDecoration != null)
            {
                _displayDecoration.SetActive(true);
            }
            
            if (_coinSprite != null)
            {
                _coinSprite.SetActive(false);
            }
        }
        else
        {
            // NOTE: don't update the "no bonus" state if we don't need to!
            if (!_wasBonusReady && !_dirty)
            {
                return;
            }

            if (_hideBackgroundInReadyState)
            {
                FCUtils.SafeSetStatus(_background, true);
            }

            _displayButton.gameObject.SetActive(false);
            _additionalOnButton.interactable = false;

            if (isBonusLocked)
            {
                // Player is locked out of getting a bonus.
                FCUtils.SafeSetStatus(_lockedRoot, true);
                // _unlockLevel was set to _hbu in this same pass, whenever isBonusLocked is true.
                _lockedText.text = "LEVEL " + _unlockLevel;
            }
            else
            {
                FCUtils.SafeSetStatus(_offButton, true);
                _offButton.targetGraphic.gameObject.SetActive(true);

                // turn off the button decoration, if we are using it
                FCUtils.SafeSetStatus(_displayDecoration, false);
            }

            FCUtils.SafeSetStatus(_coinSprite, true);

            // The clock advances only while the bonus stays not-ready, so the first not-ready pass
            // after a collect starts from the current count.
            if (!_wasBonusReady)
            {
                // feaure and classic!!!  (We do not want the 'unlock at level X to cycle')
                if (++_fbToggleClock > 2.0f * _fbToggleTime)
                {
                    _fbToggleClock = 0; //  reset so that we can go from 1 to 10 again in the Update function above
                }
            }
            _wasBonusReady = false;

            // Update relevant UI. Classic & FB update times live
            if (GameSettings.instance._isSegaOrAtlanta)
            {
                UpdateTimerText();
            }
            else
            {
                UpdateOffToggleState(); // set correct activity states on various pieces of UI
            }
        }

        _dirty = false;
    }

    void UpdateTimerText()
    {
        SetActiveTimer(true);

        DateTime collectStart = HelperMethods.ConvertFromUnixTimestamp(DataPersister.instance._data.cardCollectStartTime);
        DateTime collectEnd = collectStart.AddSeconds((float)TuningDataManager._data.hourlyCollectTime);
        ServerTimeManager stm = ServerTimeManager.instance;
        TimeSpan timeTilNextBonus = collectEnd - stm.GetServerTimeUtcNow();

        // Once the end time has passed, the text is set to a single space rather than a zero time.
        SetTimerText(timeTilNextBonus.TotalSeconds > 0 ? string.Format("{0}h {1}m", timeTilNextBonus.Hours, timeTilNextBonus.Minutes) : " ");
    }

    void OnLevelUp(int level)
    {
        if (level >= TuningDataManager._data._hbu)
        {
            // Resetting the start to unix 0 puts the end time in the past, so the bonus becomes
            // ready immediately after unlocking.
            DataPersister.instance._data.cardCollectStartTime = (ObscuredLong)0L;
            QuestManager.instance.OnQuestCompleteLevelUp -= OnLevelUp;
            _lockedRoot.SetActive(false);
            CacheCollectEndTime();
        }
    }

    protected void UpdateOffToggleState()
    {
        bool fb_connect_active = _IsFBToggleState && _fbConnectObject != null;
        bool review_button_active = _reviewButtonLobby != null && ShouldShowReviewButton;
        bool alt_prompt_active = fb_connect_active || review_button_active;

        //  ON
        if (!alt_prompt_active)
        {
            UpdateOffTimeFormat();  // turn off FB connect if its playing and turn on the timer/time left text!
        }
        FCUtils.SafeSetStatus(_fbConnectObject, fb_connect_active);
        FCUtils.SafeSetStatus(_reviewButtonLobby, review_button_active);
        FCUtils.SafeSetStatus(_offButton, !alt_prompt_active);
        FCUtils.SafeSetStatus(_displayButton, !alt_prompt_active);

        FCUtils.SafeSetStatus(_coinSprite, !alt_prompt_active);

        if (_offButton != null)
            FCUtils.SafeSetStatus(_offButton.targetGraphic, !alt_prompt_active);
    }

    protected void UpdateOffTimeFormat()
    {
        FCUtils.SafeSetStatus(_displayTextBox, false);

        if (!_showingBonus)
        {
            SetActiveTimer(true);
        }

        if (_hideButtonBackground && _displayButton != null)
        {
            FCUtils.SafeSetStatus(_displayButton.targetGraphic, false);
        }

        if (!_showingBonus)
        {
            TimeSpan ts = TimeToNextBonus();

            // A negative remaining time is clamped to zero before formatting.
            if (ts.TotalMilliseconds < 0)
            {
                ts = TimeSpan.Zero;
            }

            string timerText = DailyGiftController.TimeSpanToString(ts);

            SetTimerText(timerText);
        }
    }

    /// <summary>
    /// Buttons the clicked on.
    /// </summary>
    public void ButtonClicked_On()
    {
        if (TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded)
        {
            return;
        }

        // The pinata is loaded from Resources only when the footprint names no hourly bonus
        // window. In that case the click does nothing unless the bonus is ready.
        if (GameSettings.instance._isSegaOrAtlanta && GameSettings.instance._footprint.hourlyBonusWindow.IsEmpty())
        {
            if (!_IsBonusReady)
            {
                return;
            }

            ZENLANIX.Debug.Log("Trying to load Pinata from resources");
            GameObject pinata = Resources.Load("Hourly Bonus Pinata Window") as GameObject;
            if (pinata != null)
            {
                WindowManager.instance.TryShowWindow(new WindowRequest(pinata, "pinata"), BusyBehaviour.Queue);
            }
            else
            {
                ZENLANIX.Debug.Log("Pinata not found!");
            }
        }
        else
        {
            WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.hourlyBonusWindow, null, BusyBehaviour.Queue, 0);
        }
    }

    public void ButtonClicked_Off()
    {
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);

        if (GameSettings.instance._isSegaOrAtlanta)
        {
            ShowTooltip();
            AnimateLock();
        }
        else if (!_IsFBToggleState)
        {
            // Outside Dorbetor/Atlanta, the off button opens the store only while the FB connect
            // prompt is not showing.
            UiManager.instance.ShowIAPScreen();
            IAPScreenV2._refer = "collect_hourly_bonus";
        }
    }

    public void ClickedFacebookButton()
    {
        LobbyBottomBar.instance.ConnectToFB("bottom bar");
    }

    private void ShowPinata()
    {
        if (_PinataWindow == null)
        {
            LoadPinata();
        }
        else
        {
            ZENLANIX.Debug.Log("Bonus.ShowPinata: Have pinata, showing now.");
            WindowManager.instance.TryShowWindow(new WindowRequest(_PinataWindow, "pinata"), BusyBehaviour.Queue);
            _showPinataImmediately = false;
        }
    }

    public void LoadPinata()
    {
        ZENLANIX.Debug.Log("Bonus.LoadPinata: Loading pinata.");
        DownloadRequestCallbackGroup drcg = new DownloadRequestCallbackGroup()
        {
            _successCb = PinataDownloadComplete,
            _statusCb = PinataDownloadStatus,
            _errorCb = PinataDownloadError,
            _assetBundleLoadedCb = PinataAssetBundleLoadedCallback
        };
        DownloadManager.instance.DownloadTheme("pinatabonus", DownloadRequestSource.PinataBonus, drcg);
    }

    private bool PinataDownloadComplete(DownloadRequest download)
    {
        // NOTE: This download callback is persistent - there's a chance this callback can complete at some point after
        // coming back from the game. If we don't check for these conditions, the callback will instantiate a new Pinata
        // which could cause a full widget history reset, which is baaaad
        bool can_init_new_pinata = (UiManager.instance._parentState == UiState.Lobby);

        if (_PinataWindow == null && _pinataBonusRequest == null && can_init_new_pinata)
        {
            _downloadingState.SetActive(false);
            // The first completion may arrive before the bundle is loaded. This requests the load,
            // and PinataAssetBundleLoadedCallback re-enters this method.
            if (download._assetBundle == null)
            {
                download.LoadAssetBundle(DownloadRequestSource.PinataBonus);
                return true;
            }
            else
            {
                // The request is kept so the bundle can be released in UnloadPinataAssets. While
                // it is held, later callbacks create no second window.
                _pinataBonusRequest = download;

                GameObject pinataBonus = download._assetBundle.LoadAsset<GameObject>("Hourly Bonus Pinata Window");
                _PinataWindow = Instantiate(pinataBonus).GetComponent<HourlyBonusPinataWindow>();
                _PinataWindow.gameObject.SetActive(false);

                ZENLANIX.Debug.Log("Bonus.PinataDownloadComplete: Pinata downloaded, loaded and instantiated.");

                if (_PinataWindow != null)
                {
                    if (_showPinataImmediately) ShowPinata();
                    return true;
                }
                else
                {
                    ZENLANIX.Debug.Log("Error: Hourly Bonus Pinata Window not found");
                }

                return false;
            }
        }

        // True is returned even when the callback is ignored.
        return true;
    }

    private void PinataDownloadStatus(int status)
    {
        _downloadingState.SetActive(true);
        _downloadingText.text = "Downloading... " + status + "%";
    }

    private void PinataDownloadError(DownloadRequest download)
    {
        _downloadingState.SetActive(true);
        _downloadingText.text = "Download Error";
        // The error text shows for one second and then hides.
        HelperMethods.CallAfterDelay(() =>
        {
            _downloadingState.SetActive(false);
        }, 1f);
        ZENLANIX.Debug.LogError("Bonus: Can't download pinata. " + download._error);
    }

    void PinataAssetBundleLoadedCallback(DownloadRequest download)
    {
        this.PinataDownloadComplete(download);
    }

    public void UnloadPinataAssets(WindowV2 window)
    {
        if (_PinataWindow != null)
        {
            Destroy(_PinataWindow.gameObject);
            _PinataWindow = null;
        }

        _showPinataImmediately = false;

        if (_pinataBonusRequest != null)
        {
            // The bundle is released 0.2 s later, after the window has been destroyed. The request
            // is then cleared so a new download can create a window.
            HelperMethods.CallAfterDelay(() =>
            {
                _pinataBonusRequest.DoneWithAssetBundle(DownloadRequestSource.PinataBonus, true);
                _pinataBonusRequest = null;

                UiManager.instance.UnloadAssets(0f, true);
            }, 0.2f);
        }
    }

    public void PinataChangeCollectStatus()
    {
        //Either classic or special window needs to check the time. Better to do it here at the start of the window's life
        CacheCollectEndTime();
    }

    public int SecondsUntilNextBonus()
    {
        return (int)TimeToNextBonus().TotalSeconds;
    }

    public TimeSpan TimeToNextBonus()
    {
        PersistedData pd = DataPersister.instance._data;
        TuningData td = TuningDataManager._data;

        // -1 means no collect has started yet. In that case the start is stamped with the current
        // server time, which writes persisted data, so the first read shows a full period
        // remaining.
        if (pd.cardCollectStartTime == -1)
        {
            pd.cardCollectStartTime = HelperMethods.ConvertToUnixTimestamp(ServerTimeManager.instance.GetServerTimeUtcNow());
        }

        DateTime collectStart = HelperMethods.ConvertFromUnixTimestamp(pd.cardCollectStartTime);
        DateTime collectEnd = collectStart.AddSeconds(td.hourlyCollectTime);

        return collectEnd - ServerTimeManager.instance.GetServerTimeUtcNow();
    }

    public bool GetBonus()
    {
        return GetBonus(_coinSource.transform, CoinSpewType.Normal);
    }

    public bool GetBonus(Transform _effectSpawnLoc, CoinSpewType _spewType, Action onSpewFinish = null)
    {
        // As DailyGiftController.GetGift: only a ready bonus, and one collection at a time;
        // _isCollectingBonus is cleared by GetBonus_Complete when the spew is done.
        if (!_IsBonusReady || _isCollectingBonus)
        {
            return false;
        }
        _isCollectingBonus = true;
        _isBonusReady = false;

        // The hourly bonus is the tuning's hourly base, as the daily gift is its daily base.
        float amount = (float)TuningDataManager._data.hourlyBase;
        Brain.instance._credits.AddCredits(amount, false, CreditBalanceModel.Giver.SlotMachineWin);

        // The next bonus is hourlyCollectTime from now; the cached end time follows the new start.
        DataPersister.instance._data.cardCollectStartTime = HelperMethods.ConvertToUnixTimestamp(ServerTimeManager.instance.GetServerTimeUtcNow());
        CacheCollectEndTime();

        // The coins fly to the balance, which counts them as they land (as ReviewScreen's gift),
        // while the timer counts the amount up in ten coin sounds, as the daily gift's classic
        // count-up (its bet a tenth of the bonus).
        SpewManager.instance.SpewFakeCoins(amount, 0.25f, _effectSpawnLoc, Vector3.zero, CreditBalance.instanceTotalCredits, 0.3f, false, new Action(GetBonus_Complete) + onSpewFinish, _spewType);
        StartCoroutine(ShowBonusCor(amount, 10f));

        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.hourly_bonus);
        trackingEvent.coin_source = (ulong)amount;
        TrackingEngine.UploadEvent(trackingEvent);
        SpinTracking.AddedCoinsToBankEvent(amount, TrackingEventType.hourly_bonus.ToString());
        AppsFlyerExtension.AppsFlyerTrackingEvent afEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_collect_hourly");
        afEvent.Add("coins", trackingEvent.coin_source.ToString());
        afEvent.Send();

        // Saved at once so the new collect time persists.
        DataPersister.instance.SaveData(true);
        return true;
    }

    IEnumerator ShowBonusCor(float amount, float steps)
    {
        // Forcing a redraw here lets the final number update once the coroutine ends.
        _dirty = true; // to cause last number update of 1.5e+3 (case of this in classic mode)
        _showingBonus = true;
        FCUtils.SafeSetStatus(_displayButton, false);

        SetActiveTimer(true);

        if (GameSettings.instance._isClassic)
        {
            // This counts up in 1/steps increments, one coin-sound length each. The exact final
            // amount is then written, because float steps may stop short of 1. For example, steps
            // = 3 shows 0, 1/3 and 2/3, then the full amount.
            for (float i = 0; i <= 1; i = i + (1.0f / steps))
            {
                SetTimerText((amount * i).ToString("N0"));
                yield return new WaitForSeconds(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH);
            }

            SetTimerText(amount.ToString("N0"));

            yield return new WaitForSeconds(1.5f);
        }
        else
        {
            SetTimerText(amount.ToString("N0"));

            // Outside classic mode, the amount blinks steps times, one second per blink.
            for (int i = 0; i < steps; i++)
            {
                yield return new WaitForSeconds(0.5f);
                SetActiveTimer(false);
                yield return new WaitForSeconds(0.5f);
                SetActiveTimer(true);
            }
        }

        _showingBonus = false;
    }

    void SetActiveTimer(bool status)
    {
        FCUtils.SafeSetStatus(_timerTextBox, status);
    }

    void SetTimerText(string val)
    {
        TextBoxProxy.SafeSetText(_timerTextBox, val);
    }

    protected void GetBonus_Complete()
    {
        if (_onBonusCollected != null)
        {
            _onBonusCollected();
        }

        // Raised before the collecting flag clears. Listeners still see _CollectingBonus as true.
        _isCollectingBonus = false;
        _dirty = true;
    }

    void ShowTooltip()
    {
        // _unlockLevel is -1 until a BUpdate pass finds the player locked.
        SmallTooltipBox.SetupAndShow("pinata-unlock", "Unlocks at\nLEVEL " + _unlockLevel, go =>
        {
            go.transform.SetParent(this._tooltipParent, false);
        }, null);
    }

    void AnimateLock()
    {
        if (_lockIcon != null)
        {
            float timing = 0.1f;
            // A rapid second click restarts the wiggle instead of stacking rotations. The sequence
            // swings to 20 degrees, yoyos five times and returns to 0, about 0.7 s in total.
            DOTween.Kill(_lockIcon.GetInstanceID());
            DOTween.Sequence()
                .Append(
                    _lockIcon.DORotate(new Vector3(0, 0, 20), timing)
                    )
                .Append(
                   _lockIcon.DORotate(new Vector3(0, 0, -20), timing).SetLoops(5, LoopType.Yoyo)
                   )
                .Append(
                _lockIcon.DORotate(new Vector3(0, 0, 0), timing)
                ).SetId(_lockIcon.GetInstanceID());
        }
    }
}
