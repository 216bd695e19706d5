/*
 * Shows a banner announcing a large win, either another player's from a queue kept in
 * DataPersister's log or the local player's own. Start waits until the UI is fully loaded and the
 * player's xpLevel is above 1. A CountdownTimer, timed by GetNextShowTime, then sets _readyToShow,
 * and LateUpdate shows the next queued notification once CanShowNotif allows it. CheckForUpdate
 * and GotNotifs fetch remote notifications, append the valid ones and sort the queue by win
 * amount. Each Show raises _showTier so later intervals grow, and time spent paused lowers it
 * again. Show and Hide share _isShowing, _inTransition and _delay, so a new show waits until
 * Hide's completion clears _isShowing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class WinNotification : MonoBehaviour
{
    /// <summary>
    /// Minimum gap between unforced remote fetches in CheckForUpdate; a forced call ignores it.
    /// </summary>
    private const int SECONDS_BETWEEN_SYNC = 30;

    /// <summary>
    /// Set by the most recent Awake; a second instance logs an error but still replaces the first.
    /// </summary>
    public static WinNotification instance;

    /// <summary>
    /// True from Show until Hide's completion callback runs; CanShowNotif and ShowAfterCancel both
    /// wait on it.
    /// </summary>
    public bool _isShowing { get; private set; }

    [System.Serializable]
    public struct NotifSkin
    {
        public NotifType _type;
        public Sprite _banner;
        public Sprite _bg;
        public Material _subTextMat;
    }

    public enum NotifType
    {
        None,
        Tournament,
        Big,
        Mega,
        Epic,
        Vip,
        Progressive,
    }

    /// <summary>
    /// SetSkin applies every entry whose _type matches, so with duplicate types the last one wins;
    /// a type with no entry keeps the previous art.
    /// </summary>
    public NotifSkin[] _skins;

    public RectTransform _panel;
    public Image _banner;
    public Image _bg;

    public Image _guestImage;
    public RectTransform _guestContainter;
    public RawImage _fbImage;
    public string _defaultCaption = "Facebook User";
    public TextBoxProxy _name;
    public TextBoxProxy _theme;
    public TextBoxProxy _coinAmount;

    /// <summary>
    /// Anchored x positions for the slide, used only when no Spine animation is assigned.
    /// </summary>
    public float _xHidden;
    public float _xShown;

    public float _showTimeSeconds;

    /// <summary>
    /// The queue lives in the persisted log, so unshown entries stay with the saved data; index 0
    /// is shown next.
    /// </summary>
    public List<WinNotif> _notifs {
        get
        {
            return DataPersister.instance._log.winNotifs;
        }
        set
        {
            DataPersister.instance._log.winNotifs = value;
        }
    }
    public System.DateTime _newestTimestamp
    {
        get
        {
            return DataPersister.instance._log.newestWinNotifTimestamp;
        }
        set
        {
            DataPersister.instance._log.newestWinNotifTimestamp = value;
        }
    }
    public int _newestTier
    {
        get
        {
            return DataPersister.instance._log.winNotifTier;
        }
        set
        {
            DataPersister.instance._log.winNotifTier = value;
        }
    }
    public System.DateTime _lastTierReset
    {
        get
        {
            return DataPersister.instance._log.lastTierReset;
        }
        set
        {
            DataPersister.instance._log.lastTierReset = value;
        }
    }

    public Sprite _defaultGuestSprite;

    /// <summary>
    /// When assigned, Show and Hide play these in/out animations instead of sliding, and Hide waits
    /// _spineAnimOutTime before deactivating the panel.
    /// </summary>
    public SkeletonAnimation _spineAnimation;
    public string _spineInAnimName;
    public float _spineAnimOutTime;
    public string _spineOutAnimName;

    private bool _inTransition = false;
    private Tween _currentSlideTween;

    /// <summary>
    /// Added in Awake; its callback only sets _readyToShow, and LateUpdate does the showing.
    /// </summary>
    private CountdownTimer _timer;

    private bool _readyToShow = false;

    /// <summary>
    /// Set to DateTime.MinValue in Start so the first unforced fetch is not throttled.
    /// </summary>
    private System.DateTime _lastSyncTime;

    /// <summary>
    /// Stays unset until WaitForLoaded assigns it; ShowWinNotifAfterBigWin checks it with
    /// HelperMethods.IsSet and returns early while it is unset.
    /// </summary>
    private System.DateTime _startTime;
    private System.DateTime _lastShowTime;
    /// <summary>
    /// Number of shows since start, lowered by one per whole hour paused; selects the delay range
    /// in GetNextShowTime.
    /// </summary>
    private int _showTier;

    private Coroutine _delay;

    void Awake()
    {
        if(instance != null)
        {
            ZENLANIX.Debug.LogError("WinNotification Error: multiple instances");
        }
        instance = this;

        // The panel starts hidden and Show activates it.
        _panel.gameObject.SetActive(false);
        _timer = this.gameObject.AddComponent<CountdownTimer>();
    }

    // Use this for initialization
    void Start()
    {
        _lastSyncTime = System.DateTime.MinValue;

        // Each data load requests an unforced fetch, which only happens if the queue is empty and
        // the throttle has elapsed.
        DataPersister.instance.AddOnDataLoadedCallback(new System.Action<PersistedData>((PersistedData data) =>
        {
            CheckForUpdate(false);    
        }));

        _showTier = 0;

        StartCoroutine(WaitForLoaded());
    }

    IEnumerator WaitForLoaded()
    {
        // No notification timer runs until the UI reports fully loaded and the player's xpLevel is
        // above 1.
        while(UiManager.instance == null || !UiManager.instance._fullyLoaded)
        {
            yield return null;
        }

        while (DataPersister.instance._data.xpLevel <= 1)
        {
            yield return null;
        }

        _startTime = System.DateTime.Now;
        StartTimer();
    }

    private void StartTimer()
    {
        // The timer spans from _startTime to the tier's next show time.
        _timer.StartTimer(_startTime, GetNextShowTime(), new System.Action(() =>
        {
            _readyToShow = true;
        }));
    }

    private void OnApplicationPause(bool paused)
    {
        if(paused)
        {
            _startTime = System.DateTime.Now;
        }
        else
        {
            var now = System.DateTime.Now;
            // Each whole hour paused lowers the tier by one, floored at 0: tier 3 paused for 2.5
            // hours truncates to 2 hours and becomes tier 1.
            _showTier = Mathf.Max(0, _showTier - (int)((now - _startTime).TotalHours) );
            _startTime = now;
        }
    }

    private System.DateTime GetNextShowTime()
    {
        // Integer Random.Range excludes its upper bound, so tier 0 waits 10 to 19 seconds. From
        // tier 5 up, the delay counts from the last show time rather than _startTime.
        switch (_showTier)
        {
            case 0:
                return _startTime.AddSeconds(UnityEngine.Random.Range(10, 20));
            case 1:
                return _startTime.AddSeconds(UnityEngine.Random.Range(60, 120));
            case 2:
                return _startTime.AddSeconds(UnityEngine.Random.Range(120, 300));
            case 3:
                return _startTime.AddSeconds(UnityEngine.Random.Range(300, 600));
            case 4:
                return _startTime.AddSeconds(UnityEngine.Random.Range(600, 1200));
            default:
                return _lastShowTime.AddSeconds(UnityEngine.Random.Range(600, 1200));
        }
    }

    public void CheckForUpdate(bool force = false)
    {
        if (_notifs == null)
        {
            _notifs = new List<WinNotif>();
        }

        // Without force, a fetch happens only when the queue is empty and 30 seconds have passed:
        // a fetch at 12:00:00 allows the next from 12:00:30.
        if (force || (_notifs.Count == 0 && _lastSyncTime.AddSeconds(SECONDS_BETWEEN_SYNC) <= System.DateTime.Now))
        {
            _lastSyncTime = System.DateTime.Now;
            RemoteSaves.instance.GetWinNotifications(new System.Action<WinNotif[]>(GotNotifs));
        }
    }

    private bool DoneLoading()
    {
        // Notifications are accepted only with at least one playable theme and the persisted log
        // and data present.
        if (UiManager.instance == null || UiManager.instance.GetNumPlayableThemes() == 0 || DataPersister.instance == null || DataPersister.instance._log == null || DataPersister.instance._data == null)
        {
            return false;
        }

        if (_notifs == null)
        {
            _notifs = new List<WinNotif>();
        }

        return true;
    }

    private void GotNotifs(WinNotif[] notifs)
    {
        // A batch arriving before loading is done is discarded, not kept for later.
        if (notifs == null || notifs.Length == 0 || !DoneLoading())
        {
            return;
        }

        foreach(var notif in notifs)
        {
            if(notif == null || !notif.IsValid())
            {
                continue;
            }

            _notifs.Add(notif);
            if(notif.timestamp  >  _newestTimestamp)
            {
                _newestTimestamp = notif.timestamp;
            }
            
        }

        // Both old and new entries are re-sorted by win, largest first, so the biggest win shows
        // next whatever its arrival order.
        _notifs = _notifs.OrderByDescending(notif => notif.win).ToList();
    }

    void LateUpdate()
    {
        // Checked every frame once the timer fires; while showing is blocked, _readyToShow stays
        // true and the check repeats.
        if (_readyToShow && CanShowNotif())
        {
            ShowNextNotification();
        }
    }

    public System.TimeSpan TimeLeftToShow()
    {
        return _timer._endTime - System.DateTime.Now;
    }

    public void ShowNextNotification()
    {
        if (_notifs != null && _notifs.Count > 0)
        {
            var notif = GetNextNotif(); 
            if (notif != null)
            {
                // Cleared first so LateUpdate cannot show again before the restarted timer fires.
                _readyToShow = false;

                SetData(notif);
                Show();
                StartTimer();
            }            
        }

        // Runs even when nothing was shown, so an emptied queue leads to a throttled fetch.
        CheckForUpdate();
    }

    /// <summary>
    /// Pops the front entry and recursively discards any with zero win or type None until a usable
    /// one or an empty queue remains.
    /// </summary>
    WinNotif GetNextNotif()
    {
        if (_notifs == null || _notifs.Count == 0)
        {
            return null;
        }

        var notif = _notifs[0];
        _notifs.RemoveAt(0);
        if (notif.win == 0 || notif.type == NotifType.None)
        {
            return GetNextNotif();
        }

        return notif;
    }

    bool CanShowNotif()
    {
        // Every condition must hold: nothing showing, no bonus game, no full-screen window or
        // state transition, daily bonus checked, lobby present, no active tournament and
        // BigWinText not blocking.
        return !_isShowing
            && SlotMachine.instance != null
            && !SlotMachine.instance._inBonusGame
            && UiManager.instance != null
            && UiManager.instance._currentFullScreenWindow == null
            && !UiManager.instance._inStateTransition
            && DailyGiftController.instance != null
            && DailyGiftController.instance._checkedDailyBonus
            && UILobby.instance != null
            && !TournamentDataManager.instance.TournamentActive(false)
            && !Core.Get<BigWinText>()._isBlockingFlow;
    }

    public void ShowWinNotifAfterBigWin(ulong winAmount, string id, NotifType type = NotifType.Epic)
    {
        if(!HelperMethods.IsSet(_startTime))
        {
            return;
        }

        var notif = new WinNotif();
        notif.machine = id;
        notif.win = winAmount;
        notif.type = type;
        // The local player's own win; without a Facebook id, SetData labels it "You!" instead of
        // "Guest".
        notif.fbId = SocialNetworkFacebook.UserId;

        notif.name = DataPersister.instance._FirstName;

        // A pending timed notification is deferred until the restarted timer fires again.
        _readyToShow = false;
        if (_isShowing)
        {
            // If a banner is up, it is hidden first and this one shows after Hide completes.
            StartCoroutine(ShowAfterCancel(notif, "You!"));
        }
        else
        {
            SetData(notif, "You!");
            Show();
            StartTimer();
        }
    }

    public void SetData(WinNotif notif, string noFacebookName = "")
    {
        if(notif == null)
        {
            return;
        }

        // The label uses the short name unless it is empty; if no theme id matches, the previous
        // label stays.
        var themes = GameSettings.instance._themes;
        for (int i = 0, max = themes.Length; i < max; ++i)
        {
            if (themes[i]._id == notif.machine)
            {

                if (themes[i]._shortName == string.Empty)
                {
                    _theme.text = themes[i]._name;
                }
                else
                {
                    _theme.text = themes[i]._shortName;
                }

                break;
            }
        }

        // N0 adds group separators, so 1234567 shows as "1,234,567" under a comma-grouping
        // culture.
        _coinAmount.text = "<sprite=0> " + notif.win.ToString("N0");

        SetSkin(notif.type);

        _guestImage.sprite = TournamentDataManager.instance.GetRandomGuestSprite();
        if(_guestImage.sprite == null)
        {
            _guestImage.sprite = _defaultGuestSprite;
        }

        // Cleared so ShowAfterDataLoaded waits for the new picture instead of reusing the previous
        // one.
        _fbImage.texture = null;

        if (!string.IsNullOrEmpty(notif.fbId))
        {
            _name.text = notif.name;
            _fbImage.gameObject.SetActive(true);
            _guestContainter.gameObject.SetActive(false);

            // The download component is created once and reused; its target image is set only when
            // it is created.
            FCQuadSpriteDownload quad = this.gameObject.GetComponent<FCQuadSpriteDownload>();
            if (quad == null)
            {
                quad = this.gameObject.AddComponent<FCQuadSpriteDownload>();
                quad._image = _fbImage;
            }

            quad.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(notif.fbId, false), null, null);

        }
        else
        {
            _name.text = (string.IsNullOrEmpty(noFacebookName)) ? "Guest" : noFacebookName;

            _fbImage.gameObject.SetActive(false);
            _guestContainter.gameObject.SetActive(true);
        }
    }

    public void SetSkin(NotifType type)
    {
        if(_skins == null || _skins.Length == 0)
        {
            return;
        }

        foreach(var skin in _skins)
        {
            if(skin._type == type)
            {
                _banner.sprite = skin._banner;
                _bg.sprite = skin._bg;
                _theme._tmProUGUI.fontMaterial = skin._subTextMat;
            }
        }
    }

    public void CancelDelayAndHide()
    {
        if(_delay != null)
        {
            StopCoroutine(_delay);
            _delay = null;
        }

        if (_inTransition)
        {
            DOTween.Kill(_currentSlideTween, true);            
        }
        Hide();
    }

    public IEnumerator ShowAfterCancel(WinNotif notif, string noFacebookName)
    {
        CancelDelayAndHide();

        // Waits for Hide's completion: _spineAnimOutTime with Spine, otherwise the 0.5-second
        // slide.
        while(_isShowing)
        {
            yield return 1;
        }

        SetData(notif, noFacebookName);
        Show();
        StartTimer();
    }

    public void Show()
    {
        if (_spineAnimation == null)
        {
            // Without Spine, the panel is placed at _xHidden before activation so the slide starts
            // from there.
            _panel.anchoredPosition = new Vector2(_xHidden, _panel.anchoredPosition.y);
            _panel.gameObject.SetActive(true);
        }

        _inTransition = true;
        _isShowing = true;

        // Every show raises the tier, including the player's own big wins, which lengthens the
        // next interval.
        _showTier++;
        _lastShowTime = System.DateTime.Now;

        StartCoroutine(ShowAfterDataLoaded());
    }

    IEnumerator ShowAfterDataLoaded()
    {
        if(_fbImage != null)
        {            
            // Waits while the Facebook image is active and its texture hasn't arrived; in guest
            // mode the image is inactive, so there is no wait.
            while(_fbImage.IsActive() && _fbImage.texture == null)
            {
                yield return 1;
            }            
        }

        if(_name != null && _name._tmProUGUI != null)
        {
            // One frame lets TextMeshPro refresh textInfo; a name made only of spaces, or an empty
            // one, is replaced with _defaultCaption.
            yield return 1;

            if (_name != null && _name.text != null && _name._tmProUGUI != null && _name._tmProUGUI.textInfo != null && _name._tmProUGUI.textInfo.spaceCount == _name.text.Length)
            {
                _name.text = _defaultCaption;
            }
        }

        if (_spineAnimation != null)
        {
            _panel.gameObject.SetActive(true);
            if (_spineAnimation.state != null)
            {
                _spineAnimation.state.SetAnimation(0, _spineInAnimName, false);
            }
            // On the Spine path the hide countdown starts at once, and _inTransition stays true
            // until Hide's delayed callback.
            _delay = StartCoroutine(DelayedHide(_showTimeSeconds));
        }
        else
        {
            Slide(_panel, _xShown, 0.5f, Ease.InOutCubic, 0, new System.Action(() => {
                _inTransition = false;            
                // The hide countdown begins only after the slide-in finishes.
                _delay = StartCoroutine(DelayedHide(_showTimeSeconds));
            }));
        }
    }

    IEnumerator DelayedHide(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        Hide();
        _delay = null;
    }

    public void Hide()
    {
        // Stops a pending DelayedHide so a manual Hide isn't followed by a second one.
        if (_delay != null)
        {
            StopCoroutine(_delay);
            _delay = null;
        }

        _inTransition = true;

        if (_spineAnimation != null)
        {
            if (_spineAnimation.state != null)
            {
                _spineAnimation.state.SetAnimation(0, _spineOutAnimName, false);
            }

            // The panel stays active until the out animation time passes, and only then does
            // _isShowing clear.
            HelperMethods.CallAfterDelay(new System.Action(() => {
                _panel.gameObject.SetActive(false);
                _inTransition = false;
                _isShowing = false;
            }), _spineAnimOutTime, false);
        }
        else
        {
            var onComplete = new System.Action(() => {
                _inTransition = false;
                _isShowing = false;
                _panel.gameObject.SetActive(false);
                // The guest sprite goes back to the default after each slide-out.
                _guestImage.sprite = _defaultGuestSprite;
            });

            Slide(_panel, _xHidden, 0.5f, Ease.InOutCubic, 0, onComplete);
        }
    }

    void Slide(RectTransform t, float to, float animTime, Ease easeType, float delay = 0.0f, System.Action onComplete = null)
    {
        if (t == null)
        {
            return;
        }

        // The flag stops OnKill from running onComplete again after a normal finish; a tween
        // killed early snaps to the target x and still runs onComplete once.
        bool ranOnComplete = false;
        _currentSlideTween = DOTween.To(() => t.anchoredPosition, x => t.anchoredPosition = x, new Vector2(to, t.anchoredPosition.y), animTime).SetEase(easeType).SetDelay(delay).OnComplete(new TweenCallback(() =>
        {
            ranOnComplete = true;
            if (onComplete != null)
            {
                onComplete();
            }
        })).OnKill(new TweenCallback(() =>
        {
            if(ranOnComplete)
            {
                return;
            }

            t.anchoredPosition = new Vector2(to, t.anchoredPosition.y);
            if (onComplete != null)
            {
                onComplete();
            }
        }));
    }
}
