/*
 * Runs an incentivised rate-the-app window. The player picks stars, and submitting with a rating
 * above 4 opens a store-review panel while any lower rating opens a feedback panel. The first
 * submit in each build also grants a coin gift. ShouldShowPopUpReviewScreen gates the pop-up on
 * tuning data, player level and persisted timing. SubmitReviewButtonPressed and BeforeClose write
 * the persisted fields it reads: last review time, last reviewed build, retry interval and a
 * per-build stop marker. Pressing the store button hands off to the Play Store and registers a
 * return-from-pause callback that hides the window when the app resumes.
 */
using UnityEngine;
using System;
using DG.Tweening;
using UnityEngine.UI;

public class ReviewScreen : FullScreenWindow
{
    public static ReviewScreen instance;

    public Transform _starRatingScreen;
    public Transform _feedbackScreen;
    public Transform _appStoreReviewScreen;
    public Image[] _starImages;
    public GameObject[] _starOnImages;
    public Color _inactiveStarColorColor;
    public Color _activeStarColor;
    public GameObject _submitButtonActive;
    public GameObject _submutButtonInactive;
    public Transform _coinSpewTransform;
    public TextBoxProxy _coinValueText;

    double _giftAmount;

    /// <summary>
    /// Stays -1 until a star is clicked; StarClick then stores the clicked star number, which is
    /// also the count of lit stars.
    /// </summary>
    int _currentStarRating = -1;

    /// <summary>
    /// _reviewing is true between the store hand-off and the return from pause; _anyButtonPressed
    /// blocks the close button and repeat Later presses once a choice has been made.
    /// </summary>
    bool _reviewing = false;
    bool _anyButtonPressed = false;

    /// <summary>
    /// Decides in BeforeClose whether closing counts as a declined pop-up, and is reset there after
    /// use; _finished is set on every close.
    /// </summary>
    public static bool _popUpReview;
    public static bool _finished;

    public static bool ShouldShowPopUpReviewScreen()
    {
        // A live instance blocks a second pop-up; rateAppVersion 0 disables the feature and 1
        // excludes paying players.
        if(TuningDataManager._data == null || TuningDataManager._data.rateAppVersion == 0 || instance != null)
            return false;
        if(TuningDataManager._data.rateAppVersion == 1 && Brain.instance.IsPayer())
            return false;

        if(TuningDataManager._data.incentReviewMinLevel <= 0 || DataPersister.instance._data.xpLevel < TuningDataManager._data.incentReviewMinLevel)
            return false;            
        if((float)TuningDataManager._data.incentReviewCoinAmount <= 0.0f)
            return false;                        
        
        PersistedDataLog log = DataPersister.instance._log;
        PersistedData data = DataPersister.instance._data;

        // Only builds that are not yet reviewed and not muted qualify. The UTC time is converted
        // to local time to compare with DateTime.Now, and MinValue means the pop-up was never
        // shown. Example: with interval 7, a pop-up shown on a Monday qualifies again after the
        // same time the following Monday.
        if(data.lastReviewAppVersion < AppVersion.buildDateInt && log.stopPopUpReviewThisVersion < AppVersion.buildDateInt)
        {
            DateTime nextTime = log.lastReviewAppTime.ToLocalTime().AddDays(log.currentReviewAppInterval);
            if(log.lastReviewAppTime == DateTime.MinValue || nextTime < DateTime.Now)
                return true;
        }
        return false;
    }

    override public void Start()
    {
        instance = this;
        _reviewing = false;
        _anyButtonPressed = false;

        _starRatingScreen.gameObject.SetActive(true);

        // The tuning value passes through float before being stored as double; N0 drops decimals
        // and adds group separators, so 1500 shows as "1,500 coins" in cultures that group with
        // commas.
        _giftAmount = (float)TuningDataManager._data.incentReviewCoinAmount;

        _coinValueText.text = _giftAmount.ToString("N0") + " coins";             
        
        base.Start();

        DoneLoading();
    }

    override protected bool Advance()
    {
        return false;
    }

    public void SubmitReviewButtonPressed()
    {
        // Only a rating of 5 or more goes to the store panel; ratings 1 to 4 go to feedback.
        if(_currentStarRating > 4)
            ShowRateWindow();
        else
            ShowFeedbackWindow();

        PersistedDataLog log = DataPersister.instance._log;
        PersistedData data = DataPersister.instance._data;

        // Coins are paid only while this build is unreviewed; the assignment below marks the
        // build, so repeat submits in the same build pay nothing.
        if(data.lastReviewAppVersion != AppVersion.buildDateInt)
        {
            SpewManager.instance.SpewFakeCoins(_giftAmount, 0.25f, _coinSpewTransform, Vector3.zero, CreditBalance.instanceTotalCredits, 0.3f, false, null, CoinSpewType.Normal, null, true);            
            Brain.instance._credits.AddCredits(_giftAmount, false, CreditBalanceModel.Giver.SlotMachineWin);
        }
        
        // Recording the build here also makes BeforeClose skip its decline back-off. The interval
        // of 2 lets a later build prompt two days after this review.
        log.lastReviewAppTime = DateTime.UtcNow;
        data.lastReviewAppVersion = AppVersion.buildDateInt;
        log.currentReviewAppInterval = 2;
        data.lastReviewScore = _currentStarRating;

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review) {
            dialog = "rate_inital",
            interaction = "rate",
            value_add = (ulong) _currentStarRating,     
            coin_source = (ulong)_giftAmount   
        }, true);
    }

    public void ReviewButtonPressed()
    {
        _anyButtonPressed = true;
        _reviewing = true;

        // Hide is deferred until the app resumes from the store; BeforeClose removes this callback
        // too, so a closed window is not hidden again.
        BrainForPausing.instance.AddBackFromPauseCallback(BackFromPause);

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review){
            dialog = "rate_store",
            interaction = "rate"
            }, true);

        FC.Debug.Log("ReviewScreen: Review button pressed");
                
        DoNativeRateAppFlow();        
    }

    public static void DoNativeRateAppFlow()
    {
        bool testing = false;
        EtceteraAndroid.openReviewPageInPlayStore(testing);        
    }

    void BackFromPause()
    {
        BrainForPausing.instance.RemoveBackFromPauseCallback(BackFromPause);
        FC.Debug.Log("ReviewScreen: Back from pause");
        Hide();
        _reviewing = false;
    }

    void CloseButtonPressed()
    {
        // Ignored once any choice has been made, so closing during the store hand-off does
        // nothing.
        if(_anyButtonPressed) return;

        FC.Debug.Log("ReviewScreen: Close button pressed");
        Hide();
    }

    override protected void BeforeClose()
    {        
        PersistedDataLog log = DataPersister.instance._log;
        PersistedData data = DataPersister.instance._data;
        _finished = true;

        // Back-off for a declined pop-up in an unreviewed build: an interval below 7 becomes 7
        // days from now, and an interval of exactly 7 mutes this build. Example: a new build after
        // a review starts at interval 2. The first dismissal raises it to 7, and the second sets
        // the stop marker, which ShouldShowPopUpReviewScreen then rejects.
        if(_popUpReview && data.lastReviewAppVersion < AppVersion.buildDateInt)
        {
            log.lastReviewAppTime = DateTime.UtcNow;

            if(log.currentReviewAppInterval < 7)
            {
                log.currentReviewAppInterval = 7;
                FC.Debug.Log("ReviewScreen: New interval: 7");
            }
            else
            if(log.currentReviewAppInterval == 7)
            {
                log.stopPopUpReviewThisVersion = AppVersion.buildDateInt;
                FC.Debug.Log("ReviewScreen: New interval: NEXT VERSION (or 7 days, whichever is later)");
            }

            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review) {
                dialog = "rate_inital",
                interaction = "later",
            }, true);

            _popUpReview = false;
        }
        
        BrainForPausing.instance.RemoveBackFromPauseCallback(BackFromPause);
        base.BeforeClose();
    }

    public void LaterButtonPressed()
    {
        // Still allowed while waiting to return from the store so the player can leave; otherwise
        // only the first press counts.
        if(_anyButtonPressed && !_reviewing) return;
        _anyButtonPressed = true;

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review) {
            dialog = "rate_store",
            interaction = "later"
        }, true);

        Hide();
    }

    void ShowFeedbackWindow()
    {
        _starRatingScreen.gameObject.SetActive(false);

        // Scale is zeroed before activation so the tween grows the panel from nothing to full size
        // over 0.5 s.
        _feedbackScreen.localScale = new Vector3(0f,0f,0f);
        _feedbackScreen.gameObject.SetActive(true);

        _feedbackScreen.DOScale(new Vector3(1.0f,1.0f,1.0f), 0.5f);
    }

    void ShowRateWindow()
    {
        _starRatingScreen.gameObject.SetActive(false);

        _appStoreReviewScreen.localScale = new Vector3(0f,0f,0f);
        _appStoreReviewScreen.gameObject.SetActive(true);

        _appStoreReviewScreen.DOScale(new Vector3(1.0f,1.0f,1.0f), 0.5f);
    }

    public void FeedbackButtonPressed()
    {       
        OptionsScreen.SendFeedback(null, "Review Screen Feedback");
        Hide();
    }

    public void StarClick(int star)
    {
        _currentStarRating = star;

        // Has two display modes: it toggles per-star on-objects when that array matches
        // _starImages in length, otherwise it tints the star images. Example: star 3 of 5 lights
        // indices 0 to 2 and clears 3 and 4.
        if(_starOnImages != null && _starOnImages.Length == _starImages.Length)
        {
            for(int i = 0; i < _currentStarRating; i++)
                _starOnImages[i].SetActive(true);
            for(int i = _currentStarRating; i < _starOnImages.Length; i++)
                _starOnImages[i].SetActive(false);
        }
        else
        {
            for(int i = 0; i < _currentStarRating; i++)
                _starImages[i].color = _activeStarColor;
            for(int i = _currentStarRating; i < _starImages.Length; i++)
                _starImages[i].color = _inactiveStarColorColor;
        }


        // Swaps the inactive submit button for the active one the first time a star is chosen.
        if(!_submitButtonActive.activeInHierarchy)
        {
            _submitButtonActive.SetActive(true);
            _submutButtonInactive.SetActive(false);
        }
    }
}
