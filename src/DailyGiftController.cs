/*
 * Drives a daily-gift button through four visual states (loading, ready to collect, waiting,
 * locked) and grants the daily coin reward. Each BUpdate call works out the state from tuning
 * data, server time, persisted player data and gold-pass ownership. SetState then shows one
 * button, or only refreshes the countdown when nothing changed. GetGift checks readiness, computes
 * the bonus and moves the next collection time to the start of the following server-local day. It
 * then pays out through one of several presentation flows, advances the streak and saves.
 * SetUpWheelDataAndGrantPrize is a separate wheel-based grant that draws a weighted prize parsed
 * from tuning data, and both paths share _nextCollectionTime and the persisted lastDayPlayed and
 * daysPlayedInARow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Sirenix.OdinInspector;
using URandom;

public class DailyGiftController : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy only while it still refers to this component, so the
    /// most recently started controller wins.
    /// </summary>
    public static DailyGiftController instance;
    [SerializeField] private TextBoxProxy _text;
    [SerializeField] private GameObject _coinSource;
    [SerializeField] private bool _usePile;
    [SerializeField] private bool _useDailyBonusWindow;

    [SerializeField] [Header("On State")] private Button _onButton;
    [SerializeField] private DailyGiftAndMultiplier _onGiftAndMultiplier;
    [SerializeField] private TextBoxProxy _onText;
    [SerializeField] private string _displayTextValue = "COLLECT!";

    [SerializeField] [Header("Off State")] private Button _offButton;
    public CanvasGroup _offGiftCg;
    [SerializeField] private DailyGiftAndMultiplier _offGiftAndMultiplier;
    [SerializeField] private string _offTextPretext;
    public TextBoxProxy _offText;

    [Header("Locked State")]
    [SerializeField] private GameObject _lockedButton;

    [SerializeField] private TextBoxProxy _lockedText;
    [SerializeField] [Header("Loading State")] private GameObject _loadingButton;
    [SerializeField] private TextBoxProxy _loadingText;
    [SerializeField] private string _loadingTextValue = "LOADING!";

    [SerializeField] private FCSoundClip _giveSound;

    public enum State
    {
        Loading,
        On,
        Off, Locked
    }

    /// <summary>
    /// Recomputed on every BUpdate that is not throttled, and compared with _lastState inside
    /// SetState to decide whether the buttons need redrawing.
    /// </summary>
    public State _currentState { get; private set; }
    public bool _CollectingGift { get { return _isCollectingGift; } }

    /// <summary>
    /// Becomes true the first time _IsGiftReady gets past its tuning, server-time and
    /// persisted-data checks.
    /// </summary>
    [Header("Misc")] public bool _checkedDailyBonus;

    /// <summary>
    /// Returns the stored time as is; the backing field holds server-local time.
    /// </summary>
    public DateTime _NextCollectionTime { get { return _nextCollectionTime; } }
    /// <summary>
    /// Stays MinValue until persisted data loads. After that it is lastDayPlayed plus one day, and
    /// each grant sets it to midnight of the next server-local day.
    /// </summary>
    public DateTime _nextCollectionTime = DateTime.MinValue;

    private void OnEnable()
    {
        // Makes the next BUpdate skip its once-per-second throttle and fully reapply button
        // visibility after the object is re-enabled.
        _dirty = true;
    }

    /// <summary>
    /// Makes the gift collectable at once. The next collection time becomes now, and lastDayPlayed
    /// falls on the previous day, so the date check in SetUpWheelDataAndGrantPrize treats the next
    /// grant as consecutive.
    /// </summary>
    public void ResetCollectTime()
    {
        DateTime today = ServerTimeManager.instance.GetServerTimeLocal(false);
        DataPersister.instance._data.lastDayPlayed = today.AddDays(-1);
        _nextCollectionTime = today;
    }

    public List<BonusWheelPrize> _prizes { get; set; }
    public int _winningIndex { get; set; }
    public double _totalBonus { get; set; }
    public bool _gotReturnBonus { get; set; }
    public float _jackpotAmount {get;set;}
    /// <summary>
    /// Holds each prize index with the weight parsed for it; Next draws an index into _prizes. It
    /// stays null until ParseWeightsFile succeeds.
    /// </summary>
    private URandom.ShuffleBagCollection<int> _prizeWeights;

    public event Action OnGiftCollected;
    /// <summary>
    /// Set by GetGift when a grant starts and cleared by GetBonus_Complete. While true, BUpdate
    /// keeps the On state and GetGift refuses a second grant.
    /// </summary>
    protected bool _isCollectingGift;
    /// <summary>
    /// Whole seconds of unscaled time at the last BUpdate that ran, used to throttle work to once
    /// per second.
    /// </summary>
    protected float _prevUpdateSec;
    /// <summary>
    /// When true, BUpdate ignores its throttle and SetState reapplies every button even if the
    /// state is unchanged; SetState clears it.
    /// </summary>
    bool _dirty;
    State _lastState;

    void Start()
    {
        _dirty = true;
        _currentState = State.Loading;
        instance = this;
       

        if (_onButton == null)
        {
            ZENLANIX.Debug.LogError("[DailyGiftController] _onButton null reference");
        }
        if (_offButton == null)
        {
            ZENLANIX.Debug.LogError("[DailyGiftController] _offButton null reference");
        }
        if (_loadingButton == null)
        {
            ZENLANIX.Debug.LogError("[DailyGiftController] _loadingButton null reference");
        }

        // The callback derives the next collection time from the saved day. A lastDayPlayed of
        // 00:00 on day D gives 00:00 on day D+1, and the dirty flag forces a full redraw.
        DataPersister.instance.AddOnDataLoadedCallback((pd) =>
        {
            _nextCollectionTime = pd.lastDayPlayed.AddDays(1);

            SetDailyGiftMultiplierText();
            this._dirty = true;
        });
    }

    /// <summary>
    /// Out-of-range streaks are written back as 0 before indexing, so only indices 0 to 6 are read.
    /// A stored streak of 9 shows the day-0 multiplier, and the off-state label copies the on-state
    /// text.
    /// </summary>
    public void SetDailyGiftMultiplierText()
    {
        PersistedData pd = DataPersister.instance._data;
        if (pd.daysPlayedInARow < 0 || pd.daysPlayedInARow >= 7)
            pd.daysPlayedInARow = 0;

        _onGiftAndMultiplier._multiplier.text = DailyBonusDialog._dayToMultplier[pd.daysPlayedInARow] + "X";
        _offGiftAndMultiplier._multiplier.text = _onGiftAndMultiplier._multiplier.text;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// While not dirty, work is done only after tuning data has downloaded and only once per new
    /// whole second. If the previous run was at 12.4 s (floor 12), a call at 12.9 s is skipped and
    /// one at 13.1 s runs.
    /// </summary>
    public void BUpdate()
    {
        if (!_dirty)
        {
            bool sameSecond = _prevUpdateSec >= Mathf.Floor(Time.unscaledTime);
            if (sameSecond || !TuningDataManager.instance._tuningDataDownloaded)
                return;
        }

        // Priority: any missing manager, server time or loaded data means Loading. Owning a gold
        // pass, or the gold-pass feature being off, allows On or Off, and otherwise the state is
        // Locked.
        if ((TuningDataManager.instance == null) || (ServerTimeManager.instance == null) || !ServerTimeManager.instance._hasServerTime
            || !DataPersister.instance._loadedData)
        {
            _currentState = State.Loading;
        }
        else if (DataPersister.instance._data.HasGoldPass() || !GoldPassDialog._goldPassOn)
        {
            // _IsGiftReady can change state as a side effect on a first session. A collection in
            // progress keeps On even though the grant has already moved the next collection time
            // forward.
            if (_IsGiftReady || _isCollectingGift)
            {
                _currentState = State.On;
            }
            else
            {
                _currentState = State.Off;
            }
        }
        else
        {
            _currentState = State.Locked;
        }

        SetState(_currentState);

        // Stored after SetState, so further calls in the same second return early unless something
        // sets _dirty.
        _prevUpdateSec = Mathf.Floor(Time.unscaledTime);
    }

    /// <summary>
    /// Fast path: if the state is unchanged and nothing is dirty, only the Off countdown text is
    /// refreshed. Otherwise each case activates its own button and deactivates the other three.
    /// </summary>
    void SetState(State state)
    {
        if (!_dirty && state == _lastState)
        {
            if (state == State.Off)
            {
                _offText.text = _offTextPretext + TimeSpanToString(TimeToNextGift());
            }
            return;
        }

        _lastState = state;
        _dirty = false;

        switch (state)
        {
            case State.Loading:
                {
                    _loadingButton.SetActive(true);
                    _loadingText.text = _loadingTextValue;
                    _onButton.gameObject.SetActive(false);
                    _offButton.gameObject.SetActive(false);
                    _lockedButton.SetActive(false);
                    break;
                }
            case State.On:
                {
                    _onButton.gameObject.SetActive(true);
                    _onText.text = _displayTextValue;
                    _loadingButton.SetActive(false);
                    _offButton.gameObject.SetActive(false);
                    _lockedButton.SetActive(false);
                    break;
                }
            case State.Off:
                {
                    _offButton.gameObject.SetActive(true);
                    _offText.text = _offTextPretext + TimeSpanToString(TimeToNextGift());
                    _onButton.gameObject.SetActive(false);
                    _loadingButton.SetActive(false);
                    _lockedButton.SetActive(false);
                    break;
                }
            case State.Locked:
                {
                    _lockedButton.SetActive(true);
                    _lockedText.text = "Gold Pass";
                    _onButton.gameObject.SetActive(false);
                    _loadingButton.SetActive(false);
                    _offButton.gameObject.SetActive(false);
                    break;
                }
        }

        
    }



    /// <summary>
    /// Under five total minutes only minutes and seconds are shown (200 s gives "3m 20s"). With at
    /// least one day, 26 h 5 m gives "1d 2h 5m", and otherwise 4.5 h gives "4h 30m".
    /// </summary>
    public static string TimeSpanToString(TimeSpan ts)
    {
        string formatted = string.Empty;

        if (ts.TotalMinutes < 5)//Only display seconds if it's really close
        {
            formatted = string.Format("{0}m {1}s", ts.Minutes, ts.Seconds);
        }
        else if (ts.Days > 0)
        {
            formatted = string.Format("{0}d {1}h {2}m", ts.Days, ts.Hours, ts.Minutes);
        }
        else
        {
            formatted = string.Format("{0}h {1}m", ts.Hours, ts.Minutes);
        }

        return formatted;
    }

    /// <summary>
    /// The sound plays only for a valid clip. GetGift's result is ignored, so clicking when no
    /// grant can start plays the sound and nothing else.
    /// </summary>
    public void ButtonClicked_On()
    {
        if (FCSoundClip.IsValid(_giveSound))
        {
            AudioPlayer.instance.PlaySoundEffect(_giveSound);
        }
        GetGift();
    }

    /// <summary>
    /// Clicking the waiting button opens the purchase screen. The referral tag is assigned only
    /// after ShowIAPScreen returns.
    /// </summary>
    public void ButtonClicked_Off()
    {
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
        UiManager.instance.ShowIAPScreen(false);
        IAPScreenV2._refer = "collect_daily_bonus";
    }

    /// <summary>
    /// Positive while waiting, and zero or negative once due. Both operands come from the same
    /// server-local clock, so device time zone does not enter.
    /// </summary>
    public TimeSpan TimeToNextGift()
    {
        DateTime dnc = this._NextCollectionTime;
        DateTime nowNonUtcDt = ServerTimeManager.instance.GetServerTimeLocal(false);

        TimeSpan ts = dnc - nowNonUtcDt;

        return ts;
    }

    /// <summary>
    /// This getter has side effects: it marks _checkedDailyBonus and, on a first session, may
    /// initialise _nextCollectionTime or the persisted lastDayPlayed.
    /// </summary>
    public bool _IsGiftReady
    {
        get
        {
            if (!TuningDataManager.instance._tuningDataDownloaded)
                return false;

            if (!ServerTimeManager.instance._hasServerTime)
                return false;

            PersistedData pd = DataPersister.instance._data;
            if (pd == null)
                return false;

            if (!_checkedDailyBonus)
            {
                _checkedDailyBonus = true;
            }
            
            if (!pd.HasGoldPass() && GoldPassDialog._goldPassOn)
                return false;

            // First session (numSessions 0 or 1). When first-session gifts are enabled, one
            // settings variant stamps an unset next time as now, making the gift ready at once.
            // The other variant stays not ready until the log records a last slot machine. With
            // first-session gifts disabled and no lastDayPlayed, that date is seeded with now and
            // the first gift opens a day later.
            if (pd.numSessions <= 1) 
            {
                if (GameSettings.instance._giveDailyGiftOnFirstSession) // Daily bonus works on first login
                {
                    if (GameSettings.instance._isSegaOrAtlanta)
                    {
                        if (!_nextCollectionTime.IsSet()) // Prevents rewinding feature being used to double gifts
                        {
                            _nextCollectionTime = ServerTimeManager.instance.GetServerTimeLocal(false);
                        }
                    }
                    else
                    {
                        var lastSlotMachine = DataPersister.instance._log.lastSlotMachine;
                        if (string.IsNullOrEmpty(lastSlotMachine)) // First session state can be found in the logging
                            return false;
                    }
                }
                else if (!pd.lastDayPlayed.IsSet())
                {
                    pd.lastDayPlayed = ServerTimeManager.instance.GetServerTimeLocal(false);
                    _nextCollectionTime = pd.lastDayPlayed.AddDays(1);
                }
            }

            // Ready once server-local now reaches the next collection time; an exact tie counts as
            // ready.
            DateTime now = ServerTimeManager.instance.GetServerTimeLocal(false);
            DateTime nonUtcNextCollTime = this._NextCollectionTime;
            return now >= nonUtcNextCollTime;
        }
    }

    /// <summary>
    /// The coin effect starts at _coinSource when one is assigned, otherwise at this component's
    /// own transform.
    /// </summary>
    public bool GetGift()
    {
        Transform trans = (_coinSource == null)
            ? base.transform
            : _coinSource.transform;
        return GetGift(trans, CoinSpewType.NormalReversed);
    }

    /// <summary>
    /// Returns true only when a grant actually starts. It returns false when not ready, already
    /// collecting, tuning data is missing or, in window mode, the window manager is blocked. Past
    /// those checks, the date, streak, analytics and save steps all run whichever presentation flow
    /// is chosen.
    /// </summary>
    public bool GetGift(Transform effectSpawnLoc, CoinSpewType spewType, Action onSpewFinish = null)
    {
        if (_IsGiftReady && !_isCollectingGift)
        {
            if (!TuningDataManager.instance._tuningDataDownloaded)
            {
                ZENLANIX.Debug.Log("DailyGift.GetGift - trying to open chest but tuning data not downloaded yet.");
                return false;
            }

            if (_useDailyBonusWindow)
            {
                if (WindowManager.instance.IsBlocked())
                {
                    ZENLANIX.Debug.Log("Can't show DailyBonusDialog, WindowManager is blocked");
                    return false;
                }
            }

            ZENLANIX.Debug.Log("DailyGift.GetGift - opening chest!");
            _isCollectingGift = true;
            // Truncated to the date so the next collection opens at midnight rather than 24 hours
            // after this claim.
            DateTime today = ServerTimeManager.instance.GetServerTimeLocal(false).Date;
            float dailyBase = ((float)TuningDataManager._data.dailyBase);
            float firstDailyBonusBase = 0f;
            float vipMultiplier = 0f;
            // vipMultiplier ends up holding only the extra coins above base. With dailyBase 1000
            // and a multiplier of 1.5 it is 1500 - 1000 - 0 = 500, giving a total of 1500;
            // firstDailyBonusBase is 0 throughout this method.
            if (Brain.instance._vipManagerModel.GetCurrentLevel() > 0)
            {
                // order of calculation matters here because we're using floating point math
                var currentDailyGiftMultiplier = Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier();
                 vipMultiplier = (dailyBase + firstDailyBonusBase) * currentDailyGiftMultiplier;
                 vipMultiplier -= dailyBase;
                 vipMultiplier -= firstDailyBonusBase;
            }

            float totalBonus = dailyBase + vipMultiplier + firstDailyBonusBase;
            
            // Dates are persisted before any presentation flow, so a second click during an
            // animation already sees the gift as not ready.
            DataPersister.instance._data.lastDayPlayed = today;
            _nextCollectionTime = today.AddDays(1);
            _dirty = true;

            TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.daily_bonus);
            // The cast to ulong drops any fractional coins in the reported amount.
            trackingEvent.coin_source = (ulong)totalBonus;
            // Reported as streak plus one because the increment to daysPlayedInARow happens
            // further down.
            trackingEvent.val = DataPersister.instance._data.daysPlayedInARow + 1;
            TrackingEngine.UploadEvent(trackingEvent);

            SpinTracking.AddedCoinsToBankEvent(totalBonus, TrackingEventType.daily_bonus.ToString());
            AppsFlyerExtension.AppsFlyerTrackingEvent afEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_collect_daily");
            afEvent.Add("coins", trackingEvent.coin_source.ToString());
            afEvent.Add("consecutive_days_played", trackingEvent.val.ToString());
            afEvent.Send();

            bool shouldClaimDailyGift = true;

            // The first matching branch wins: classic without lights, then the bonus window, then
            // the coin pile, then the spew loop. Combining the completion delegate with a null
            // onSpewFinish leaves just GetBonus_Complete.
            if (GameSettings.instance._isClassic && !GameSettings.instance._isLights)
            {
                ZENLANIX.Debug.Log("DailyGift.GetGift - Classic flow");
                // The classic flow passes a tenth of the bonus both to AddCredits and to the
                // spew-duration calculation that sets how long the coin audio loops.
                Brain.instance._credits.AddCredits(totalBonus, true, CreditBalanceModel.Giver.SlotMachineWin, totalBonus / 10f);
                SpewManager.instance.LoopCoinAudio(CreditBalance.AnimationTimeForWinAmountSpew(totalBonus,totalBonus / 10f));
                HelperMethods.CallAfterDelay(new Action(GetBonus_Complete) + onSpewFinish, 0f);
            }
            else if (_useDailyBonusWindow)
            {
                ZENLANIX.Debug.Log("DailyGift.GetGift - _useDailyBonusWindow flow");
                // Credits come from the dialog's TotalBonus rather than totalBonus.
                // shouldClaimDailyGift is cleared so the floating win amount below is not shown.
                UiManager.instance.ShowDailyBonusWindow();
                if (DailyBonusDialog.instance != null)
                {
                    DailyBonusDialog.instance.SetData(totalBonus, DataPersister.instance._data.daysPlayedInARow, (double)DataPersister.instance._data.numCoins, _offGiftAndMultiplier);
                    Brain.instance._credits.AddCredits(DailyBonusDialog.instance.TotalBonus, false, CreditBalanceModel.Giver.SlotMachineWin);
                }

                shouldClaimDailyGift = false;
            }
            else if (_usePile)
            {
                ZENLANIX.Debug.Log("DailyGift.GetGift - CoinPile flow");
                // Credits and the pile explosion run after 0.4 s, while completion is scheduled at
                // 0.3 s and so fires first.
                HelperMethods.CallAfterDelay(
                    () =>
                    {
                        Brain.instance._credits.AddCredits(totalBonus, true, CreditBalanceModel.Giver.SlotMachineWin); 
                        CoinPileController cpc = SpewManager.instance._pile;
                        cpc.ToggleWindZone(true);
                        cpc.SetTarget(CreditBalance.instanceTotalCredits._coinTarget.position);
                        cpc.Explode(1.0f, effectSpawnLoc.position, "FSW");
                    }, 0.4f);
                HelperMethods.CallAfterDelay(new Action(GetBonus_Complete) + onSpewFinish, 0.3f);
            }
            else
            {
                ZENLANIX.Debug.Log("DailyGift.GetGift - SpewCoinsLoop flow");
                // Credits are added right away, and completion runs two seconds later alongside
                // the spew.
                Brain.instance._credits.AddCredits(totalBonus, false, CreditBalanceModel.Giver.SlotMachineWin);
                SpewManager.instance.SpewCoinsLoop(2, effectSpawnLoc, Vector3.zero, CreditBalance.instanceTotalCredits, default(Vector3), totalBonus);
                HelperMethods.CallAfterDelay(new Action(GetBonus_Complete) + onSpewFinish, 2);
            }

            if (RegularWinMessages.instance != null && shouldClaimDailyGift)
            {
                // The win text appears at the coin source position shifted down 50 and toward the
                // camera by 550 units.
                RegularWinMessages.instance.ShowWinAmount(totalBonus, (_coinSource != null ? _coinSource.transform : base.transform).position + new Vector3(0, -50, -550), 1.15f, 3.0f, 2.8f);
            }

            // The streak wraps after seven claims: a stored 6 becomes 7 and then 0. SaveData
            // persists it together with the new lastDayPlayed.
            DataPersister.instance._data.daysPlayedInARow++;
            if (DataPersister.instance._data.daysPlayedInARow >= 7)
            {
                DataPersister.instance._data.daysPlayedInARow = 0;
            }
            DataPersister.instance.SaveData(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Subscribers run before the flag clears, so a handler that calls GetGift still sees a
    /// collection in progress and gets false.
    /// </summary>
    public void GetBonus_Complete()
    {
        if(OnGiftCollected != null)
        {
            OnGiftCollected();
        }
        _isCollectingGift = false;
        _onGiftAndMultiplier._multiplier.text = _offGiftAndMultiplier._multiplier.text;
    }


    /// <summary>
    /// Both values are parsed from the third line of the wheel data. A level of 0 disables the
    /// low-level reroll.
    /// </summary>
    int _lowLevelBonusLevel;
    float _lowLevelBonusMultiplierLimit;
    /// <summary>
    /// The streak continues only when lastDayPlayed is exactly yesterday's date; any other gap,
    /// including the same day, resets it to 0. A continued streak also applies the returning
    /// multiplier. The increment is not wrapped here, but SetDailyGiftMultiplierText zeroes values
    /// of 7 or more when it next runs.
    /// </summary>
    public void SetUpWheelDataAndGrantPrize()
    {
        ParseWeightsFile(TuningDataManager._data._dailyWheelData);
        float vip = Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier();
        float returningPlayerMultiplier = 1f;
        
        DateTime today = ServerTimeManager.instance.GetServerTimeLocal(false).Date;
        DateTime lastDayPlayed = DataPersister.instance._data.lastDayPlayed.Date;
        DateTime yesterday = today.AddDays(-1);
        if (lastDayPlayed == yesterday.Date)
        {
            DataPersister.instance._data.daysPlayedInARow++;
            returningPlayerMultiplier = (float)TuningDataManager._data.dailyReturningMultiplier;
            _gotReturnBonus = true;
        }
        else
        {
            DataPersister.instance._data.daysPlayedInARow = 0;
        }

        _winningIndex = _prizeWeights.Next();

        ObscuredInt playerLevel = DataPersister.instance._data.xpLevel;
        if (_lowLevelBonusLevel > 0 && playerLevel < _lowLevelBonusLevel)
        {
            // Below the level threshold, draws repeat until the prize's base multiple reaches the
            // limit and the index is not 0. With dailyBase 1000 and a limit of 2, a 1500 prize
            // (1.5x) is redrawn.
            while (
               ((_prizes[_winningIndex]._value / (float)TuningDataManager._data.dailyBase) < _lowLevelBonusMultiplierLimit)
               || _winningIndex == 0)
            {
                _winningIndex = _prizeWeights.Next();
            }
        }
        // Prize values already include dailyBase from parsing. A 2000 prize with VIP 1.2 and
        // returning multiplier 1.5 gives 3600.
        _totalBonus = _prizes[_winningIndex]._value * vip * returningPlayerMultiplier;

        Brain.instance._credits.AddCredits(_totalBonus, false, CreditBalanceModel.Giver.SlotMachineWin);

        DataPersister.instance._data.lastDayPlayed = today;
        // This field is stamped with UTC now, unlike the server-local dates used elsewhere in this
        // class.
        DataPersister.instance._data.bcctd = ServerTimeManager.instance.GetServerTimeUtcNow();
        _nextCollectionTime = today.AddDays(1);

        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.daily_bonus);
        trackingEvent.coin_source = (ulong)_totalBonus;
        trackingEvent.sub6 = name;
        // Unlike GetGift, the reported value is the streak after this method has updated it, with
        // no plus one.
        trackingEvent.val = DataPersister.instance._data.daysPlayedInARow;
        TrackingEngine.UploadEvent(trackingEvent);
        SpinTracking.AddedCoinsToBankEvent(_totalBonus, TrackingEventType.daily_bonus.ToString());
        DataPersister.instance.SaveData(true);
    }

    /// <summary>
    /// Expects at least three non-empty lines: comma-separated prize multiples, matching
    /// comma-separated integer weights, then the level threshold and multiplier limit. Empty data
    /// returns and keeps any earlier prizes. For "1,2,5", "50,30,20", "10,2" with dailyBase 1000,
    /// prizes are 1000, 2000 and 5000 weighted 50/30/20. Players below level 10 then only receive
    /// 2x or more and never index 0.
    /// </summary>
    private void ParseWeightsFile(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }
        string[] lines = data.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        string[] prizesStr = lines[0].Split(',');
        string[] prizeWeightsStr = lines[1].Split(',');
        string[] values = lines[2].Split(',');
        // The prize list and bag are rebuilt only when the third line holds two values; otherwise
        // an error is logged and the previous ones stay in place.
        if (values.Length >= 2)
        {
            _prizeWeights = new ShuffleBagCollection<int>(0, Brain.instance._rnd._rand);
            _prizes = new List<BonusWheelPrize>();

            for (int i = 0, iLen = prizesStr.Length; i < iLen; i++)
            {
                float prize = float.Parse(prizesStr[i], System.Globalization.CultureInfo.InvariantCulture);

                _prizes.Add(new BonusWheelPrize(prize * ((float)TuningDataManager._data.dailyBase)));
                _prizeWeights.Add(i, Int32.Parse(prizeWeightsStr[i]));
            }
            _lowLevelBonusLevel = Int32.Parse(values[0]);
            _lowLevelBonusMultiplierLimit = float.Parse(values[1], System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            ZENLANIX.Debug.LogError("Bad input data.");
        }
    }

    /// <summary>
    /// Runs one million draws with the same low-level reroll at the player's current level and logs
    /// the distribution. No credits or persisted data change.
    /// </summary>
    public void TestDailyWheelWeights()
    {
        ParseWeightsFile(TuningDataManager._data._dailyWheelData);

        int[] prizeCounts = new int[_prizes.Count];


        ObscuredInt playerLevel = DataPersister.instance._data.xpLevel;


        for (int i = 0; i < 1000000; ++i)
        {
            int winningIndex = _prizeWeights.Next();

            //player at level X can only get a certain multiplier or higher
            if (_lowLevelBonusLevel > 0 && playerLevel < _lowLevelBonusLevel)
            {
                while (
                   ((_prizes[winningIndex]._value / (float)TuningDataManager._data.dailyBase) < _lowLevelBonusMultiplierLimit)
                   || winningIndex == 0)
                {
                    winningIndex = _prizeWeights.Next();
                }
            }

            prizeCounts[winningIndex]++;

            
        }


        string result = "";
        for (int i = 0; i < prizeCounts.Length; i++)
        {
            // Win rate is the count divided by one million, so 250000 wins give 0.25; the prize
            // text comes from BonusWheelPrize's own string conversion.
            result += "Index: " + i + ", Win Count: " + prizeCounts[i] + ", Win Rate: " + ((float)(prizeCounts[i]) / 1000000.0f) + ", Prize: " + _prizes[i] + "\n";
        }
        ZENLANIX.Debug.LogError(result);
    }
}
