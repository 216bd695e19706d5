/*
 * Plays the daily-bonus reward sequence as one coroutine timeline in three phases. First the gift
 * drops and shows "base × multiplier = total", and the total flies into the coin bank. Next a
 * day-progression bar completes the current day and sends the next day's multiplier into the gift.
 * Last, coins burst into the gift, and the gift closes and flies to the bottom-bar target before
 * the dialog hides. SetData must run before the window is shown, because Animate (started from
 * OnAfterShow) reads the days, canvas and target that SetData stores.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class DailyBonusDialog : WindowV2
{
    /// <summary>
    /// Set to whichever dialog ran Awake most recently.
    /// </summary>
    public static DailyBonusDialog instance = null;

    /// <summary>
    /// Indexed by the streak day count, so index 0 gives 2x and index 6 gives 8x; both SetData and
    /// the progression bar read it.
    /// </summary>
    public static int[] _dayToMultplier = new int[] { 2, 3, 4, 5, 6, 7, 8 };

    private double _baseCoins;
    private int _days;
    private int _multiplier;
    /// <summary>
    /// Worked in SetData as Round(base) × multiplier, e.g. 1234.6 coins on day index 2 → 1235 × 4 =
    /// 4940.
    /// </summary>
    private double _totalCoins;

    /// <summary>
    /// Coin bank balance before the bonus; CoinsHitBank adds _totalCoins to it for display.
    /// </summary>
    private double _currentCoins;
    private DailyGiftAndMultiplier _bottomBarGiftTarget;
    /// <summary>
    /// Gates hiding through CanHide; only set true at the very end of Animate.
    /// </summary>
    private bool _done;

    /// <summary>
    /// Taken from _root in SetData and later used to order the gift renderer against the dialog's
    /// canvas.
    /// </summary>
    private Canvas _rootCanvas;

    public double TotalBonus { get { return _totalCoins; } }

    [Header("Sounds")]
    public FCSoundClip _soundIntro = null;
    public FCSoundClip _soundGiftFall = null;
    public FCSoundClip _soundGiftOpen = null;
    public FCSoundClip _soundGiftPrizePop = null;
    public FCSoundClip _soundGiftTotalPop = null;
    public FCSoundClip _soundFadeOut = null;
    public FCSoundClip _soundTotalCoinsMove = null;
    public FCSoundClip _soundProgressionBarAppear = null;
    public FCSoundClip _soundProgressionBarCurrentDay = null;
    public FCSoundClip _soundProgressionBarNextDay = null;
    public FCSoundClip _soundCoinsFillGift = null;
    public FCSoundClip _soundMultiplierFillGift = null;
    public FCSoundClip _soundGiftClose = null;
    public FCSoundClip _soundGiftMoveToBar = null;
    public FCSoundClip _soundGiftHitBar = null;
    public FCSoundClip _soundCoinHit = null;

    [Header("Phase 1 Objects")]
    public CanvasGroup _title;
    public TextBoxProxy _coinBank;
    public GameObject _giftBox;
    public RectTransform _giftBoxFallEndPos;
    public RectTransform _giftBoxBaseCoinsHolder;
    public TextBoxProxy _giftBoxBaseCoins;
    public TextBoxProxy _giftBoxMultiplySymbol;
    public TextBoxProxy _giftBoxMultiplier;
    public TextBoxProxy _giftBoxEqualsSymbol;
    public TextBoxProxy _giftBoxTotalCoins;
    public CanvasGroup _giftBoxTotalCoinsCg;

    [Header("Phase 1 Timings")]
    public float _startDelay;
    public float _moveOutOfBoxDelay;
    public float _scaleUpOutOfBoxTime;
    public float _scaleUpOutOfBoxStartScale;
    public AnimationCurve _scaleUpOutOfBoxCurve;
    public float _moveOutOfBoxTime;
    public float _moveOutOfBoxTimeInterval;
    public float _totalCoinsScaleUpTime;
    public float _cleanupDelay;
    public float _cleanupScaleDownTime;
    public float _cleanupScaleDownInterval;
    public float _titleFadeTime;
    public float _cleanupTotalCoinsMoveDelay;
    public float _cleanupTotalCoinsMoveTime;
    public float _cleanupTotalCoinsScaleDown;
    public Ease _cleanupTotalCoinsMoveEase;
    public float _cleanupTotalCoinsFadeDelay;
    public float _cleanupTotalCoinsFadeTime;
    public float _coinsHittingBankScaleUp;
    public float _coinsHittingBankScaleDelay;
    public float _coinsHittingBankScaleTime;
    public AnimationCurve _coinsHittingBankScaleCurve;

    [Header("Phase 2 Objects")]
    public CanvasGroup _dayProgression;
    public DailyBonusProgressionDay[] _progressionDays;

    [Header("Phase 2 Timings")]
    public float _phase2StartDelay;
    public float _progressionStartScale;
    public float _progressionScaleUpTime;
    public AnimationCurve _progressionScaleUpCurve;
    public float _progressionFadeInTime;
    public float _progressionCompleteDayDelay;
    public float _progressionCompleteDayScaleUp;
    public float _progressionCompleteDayScaleUpTime;
    public AnimationCurve _progressionCompleteDayScaleUpCurve;
    public float _progressionCompleteDayChangeArtDelay;
    public float _progressionCompleteDayChangeArtTime;
    public float _progressionNextDayDelay;
    public float _progressionNextDayScaleUp;
    public float _progressionNextDayScaleUpTime;
    public AnimationCurve _progressionNextDayScaleUpCurve;
    public float _progressionMultiplierMoveToGiftDelay;
    public float _progressionMultiplierMoveToGiftScaleUp;
    public float _progressionMultiplierMoveToGiftTime;
    public TextBoxProxy _multiplierInGiftBox;
    public AnimationCurve _progressionMultiplierMoveToGiftScaleUpCurve;

    [Header("Phase 3 Objects")]
    public SkeletonAnimation _giftBack;
    public SkeletonAnimation _giftFront;
    public Transform _coinExplosionSource;
    public Transform _coinExplosionTarget;
    public DailyGiftAndMultiplier _giftBoxInLobby;
    public GameObject[] _giftHitDecor;

    [Header("Phase 3 Timings")]
    public float _progressionFadeOutDelay;
    public float _progressionFadeOutTime;
    public float _progressionCoinSpewDelay;
    public float _progressionGiftShakeDelay;
    public float _progressionCoinSpewTime;
    public float _progressionGiftMoveDelay;
    public float _progressionGiftScreenFadeTime;
    public float _progressionGiftMoveTime;
    public AnimationCurve _progressionGiftMoveEase;
    public float _progressionGiftScaleTime;
    public float _progressionGiftMoveFinalScale;
    public AnimationCurve _progressionGiftMoveFinalScaleCurve;

    void Awake()
    {
        // Every animated piece starts hidden, zero-scaled or transparent, so the tweens in Animate
        // can grow or fade it in; the zero scales keep z at 1.
        instance = this;
        _done = false;
        _giftBox.SetActive(false);
        _giftBoxBaseCoinsHolder.localScale = new Vector3(0, 0, 1f);
        _giftBoxMultiplySymbol.color = new Color(1, 1, 1, 0);
        _giftBoxEqualsSymbol.color = new Color(1, 1, 1, 0);
        _giftBoxMultiplier.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 1);
        _giftBoxTotalCoinsCg.alpha = 0;
        _giftBoxTotalCoins.GetComponent<RectTransform>().localScale = new Vector3(0, 0, 1);
        _dayProgression.gameObject.SetActive(false);
        _giftBoxInLobby.gameObject.SetActive(false);
    }

    /// <summary>
    /// Stores the reward inputs, fills the gift's text fields and, when the shared credit balance
    /// exists, switches the bank target over to it.
    /// </summary>
    public void SetData(double baseCoins, int days, double coinBank, DailyGiftAndMultiplier bottomBarGiftTarget)
    {
        _days = days;
        // days is used directly as an array index, so it must fall inside _dayToMultplier's range.
        _multiplier = _dayToMultplier[_days];
        _baseCoins = baseCoins;
        _totalCoins = System.Math.Round(_baseCoins) * _multiplier;
        _currentCoins = coinBank;
        _bottomBarGiftTarget = bottomBarGiftTarget;
        _rootCanvas = _root.GetComponent<Canvas>();

        _giftBoxBaseCoins.text = _baseCoins.ToString("N0");
        _giftBoxMultiplier.text = _multiplier.ToString("N0") + "x";
        _giftBoxTotalCoins.text = _totalCoins.ToString("N0");

        _coinBank.text = _currentCoins.ToString("N0");

        #region New Credit Bank
        //New Credit Bank Related
        if (CreditBalance.instanceTotalCredits != null)
        {
            // Hides the dialog's own bank text and retargets _coinBank at the shared credit text
            // box, so the flying total and the CoinsHitBank update both land on the shared
            // display.
            _coinBank.gameObject.SetActive(false);
            _coinBank = CreditBalance.instanceTotalCredits._textBox;

            LobbyTopBar.instance.SetCreditsCanvasSorting(_rootCanvas, 0);
        }
        #endregion

        FC.Debug.Log("DailyBonus.SetData: days=" + _days + ", " + _baseCoins.ToString("N0") + " x " + _multiplier + " = " + _totalCoins.ToString("N0"));
    }

    protected override void OnAfterShow()
    {
        base.OnAfterShow();
        // Kicks off the whole timeline once the window has finished showing.
        StartCoroutine(Animate());
    }

    /// <summary>
    /// Each yield step lines up with the inspector timing fields, so changing one wait shifts every
    /// later effect.
    /// </summary>
    IEnumerator Animate()
    {
		if (AudioPlayer.instance != null)
			AudioPlayer.instance.FadeMusicWithLowPassFiler();
        PlaySound(_soundIntro);

        yield return new WaitForSeconds(_startDelay);

        _giftBox.SetActive(true);
        PlaySound(_soundGiftFall);
        yield return new WaitForSeconds(_moveOutOfBoxDelay);

        // Records the laid-out positions as end points, then moves the pieces onto the gift's
        // landing spot so they appear to fly out of the box.
        Vector3 baseCoinsHolderEndPos = _giftBoxBaseCoinsHolder.position;
        RectTransform giftBoxMultiplierRt = _giftBoxMultiplier.GetComponent<RectTransform>();
        Vector3 giftBoxMultiplierEndPos = giftBoxMultiplierRt.position;

        _giftBoxBaseCoinsHolder.position = _giftBoxFallEndPos.position;
        giftBoxMultiplierRt.position = _giftBoxFallEndPos.position;

        RectTransform giftBoxTotalCoinsRt = _giftBoxTotalCoins.GetComponent<RectTransform>();
        Transform giftBoxT = _giftBox.GetComponent<Transform>();

        // Tells the gift controller the bonus is taken and fades out its own gift graphic while
        // this one plays.
        if(DailyGiftController.instance)
        {
            DailyGiftController.instance.GetBonus_Complete();
            DailyGiftController.instance._offGiftCg.DOFade(0, 1);
        }

        PlaySound(_soundGiftPrizePop);
        _giftBoxBaseCoinsHolder.localScale = new Vector3(_scaleUpOutOfBoxStartScale, _scaleUpOutOfBoxStartScale, 1);
        _giftBoxBaseCoinsHolder.DOScale(new Vector3(1, 1, 1), _scaleUpOutOfBoxTime).SetEase(_scaleUpOutOfBoxCurve);
        // The offset bends the path upward by 150 units for the base coins and sideways by 30 for
        // the multiplier below.
        HelperMethods.DOCurvedMove(_giftBoxBaseCoinsHolder, baseCoinsHolderEndPos, new Vector3(0, 150, 0), _moveOutOfBoxTime);

        // The interval is split 0.8/0.2 so the × sign fades in just before the multiplier pops;
        // with an interval of 0.5 s it fades at 0.4 s and the multiplier pops at 0.5 s.
        yield return new WaitForSeconds(_moveOutOfBoxTimeInterval * 0.8f);
        _giftBoxMultiplySymbol.FadeColor(1, 0.15f);
        yield return new WaitForSeconds(_moveOutOfBoxTimeInterval * 0.2f);

        PlaySound(_soundGiftPrizePop);
        giftBoxMultiplierRt.localScale = new Vector3(_scaleUpOutOfBoxStartScale, _scaleUpOutOfBoxStartScale, 1);
        giftBoxMultiplierRt.DOScale(new Vector3(1, 1, 1), _scaleUpOutOfBoxTime * 0.75f).SetEase(_scaleUpOutOfBoxCurve);
        HelperMethods.DOCurvedMove(giftBoxMultiplierRt, giftBoxMultiplierEndPos, new Vector3(-30, 0, 0), _moveOutOfBoxTime * 0.75f);

        // Same pattern with a 0.6/0.4 split for the = sign ahead of the total.
        yield return new WaitForSeconds(_moveOutOfBoxTimeInterval * 0.6f);
        _giftBoxEqualsSymbol.FadeColor(1, 0.15f);
        yield return new WaitForSeconds(_moveOutOfBoxTimeInterval * 0.4f);

        PlaySound(_soundGiftTotalPop);
        giftBoxTotalCoinsRt.DOScale(new Vector3(1, 1, 1), _totalCoinsScaleUpTime).SetEase(_scaleUpOutOfBoxCurve);
        _giftBoxTotalCoinsCg.DOFade(1, 0.15f);

        yield return new WaitForSeconds(_cleanupDelay);

        PlaySound(_soundFadeOut);
        // Cleanup collapses each piece horizontally (x scale to 0) in order, half an interval
        // apart, while the total stays on screen.
        _giftBoxBaseCoinsHolder.DOScale(new Vector3(0, 1, 1), _cleanupScaleDownTime);
        yield return new WaitForSeconds(_cleanupScaleDownInterval * 0.5f);

        _giftBoxMultiplySymbol.FadeColor(0, _cleanupScaleDownTime * 0.4f);
        yield return new WaitForSeconds(_cleanupScaleDownInterval * 0.5f);

        giftBoxMultiplierRt.DOScale(new Vector3(0, 1, 1), _cleanupScaleDownTime);
        yield return new WaitForSeconds(_cleanupScaleDownInterval * 0.5f);

        _giftBoxEqualsSymbol.FadeColor(0, _cleanupScaleDownTime * 0.4f);
        yield return new WaitForSeconds(_cleanupScaleDownInterval * 0.5f);

        _title.DOFade(0, _titleFadeTime);

        yield return new WaitForSeconds(_cleanupTotalCoinsMoveDelay);

        PlaySound(_soundTotalCoinsMove);
        HelperMethods.DOCurvedMove(giftBoxTotalCoinsRt, _coinBank.GetComponent<RectTransform>().position, new Vector3(0, 50, 0), _cleanupTotalCoinsMoveTime).SetEase(_cleanupTotalCoinsMoveEase);
        giftBoxTotalCoinsRt.DOScale(new Vector3(_cleanupTotalCoinsScaleDown, _cleanupTotalCoinsScaleDown, 1), _cleanupTotalCoinsMoveTime);
        // Runs alongside the flight, so the bank's count and pulse are timed by
        // _coinsHittingBankScaleDelay rather than by the tween finishing.
        StartCoroutine(CoinsHitBank());

        yield return new WaitForSeconds(_cleanupTotalCoinsFadeDelay);
        _giftBoxTotalCoinsCg.DOFade(0, _cleanupTotalCoinsFadeTime);
        // Together with the previous wait this adds up to _cleanupTotalCoinsMoveTime, so phase 2
        // starts as the total's flight ends.
        yield return new WaitForSeconds(_cleanupTotalCoinsMoveTime - _cleanupTotalCoinsFadeDelay);


        RectTransform dayProgressionRT = _dayProgression.GetComponent<RectTransform>();
        _dayProgression.alpha = 0;
        _dayProgression.gameObject.SetActive(true);
        dayProgressionRT.localScale = new Vector3(_progressionStartScale, _progressionStartScale, 1);
        // Days before _days are shown already completed. With _days = 2, days 1–2 show done, day 3
        // animates to completed and day 4's 5x is the one sent to the gift.
        for (int i = 0, n = _progressionDays.Length; i < n; ++i )
        {
            bool completed = i < _days;
            _progressionDays[i].SetData(completed, i + 1, _dayToMultplier[i]);
        }

        yield return new WaitForSeconds(_phase2StartDelay);

       
        PlaySound(_soundProgressionBarAppear);
        _dayProgression.DOFade(1, _progressionFadeInTime);
        dayProgressionRT.DOScale(new Vector3(1, 1, 1), _progressionScaleUpTime).SetEase(_progressionScaleUpCurve);

        yield return new WaitForSeconds(_progressionCompleteDayDelay);

        PlaySound(_soundProgressionBarCurrentDay);
        StartCoroutine(_progressionDays[_days].AnimateCompletedDay(_progressionCompleteDayScaleUpTime, _progressionCompleteDayScaleUp, _progressionCompleteDayScaleUpCurve, _progressionCompleteDayChangeArtDelay, _progressionCompleteDayChangeArtTime));
        TextBoxProxy giftBoxMultiplier = null;
        // A next day only exists when _days + 1 is still within the bar; otherwise no multiplier
        // flies and the gift's multiplier text is hidden.
        if (_days + 1 < _progressionDays.Length)
        {
            yield return new WaitForSeconds(_progressionNextDayDelay);

            PlaySound(_soundProgressionBarNextDay);
            StartCoroutine(_progressionDays[_days + 1].AnimateNextDay(
                _progressionNextDayScaleUpTime,
                _progressionNextDayScaleUp,
                _progressionNextDayScaleUpCurve,
                _progressionMultiplierMoveToGiftDelay,
                _progressionMultiplierMoveToGiftTime,
                _progressionMultiplierMoveToGiftScaleUp,
                _progressionMultiplierMoveToGiftScaleUpCurve,
                _multiplierInGiftBox.transform.position
            ));

            // Delayed to match the moment the multiplier starts moving inside AnimateNextDay.
            PlaySound(_soundMultiplierFillGift, _progressionMultiplierMoveToGiftDelay);

            // Places the gift front renderer one sorting order below the dialog's canvas.
            _giftFront.GetComponent<Renderer>().sortingOrder = _rootCanvas.sortingOrder - 1;

            yield return new WaitForSeconds(_progressionNextDayScaleUpTime);

            giftBoxMultiplier = _progressionDays[_days + 1]._multiplier;
            // Reparenting out of _dayProgression keeps the flown multiplier visible when that
            // CanvasGroup fades out below; its text is then copied into the gift's own multiplier.
            giftBoxMultiplier.transform.SetParent(_dayProgression.transform.parent);
            _multiplierInGiftBox.text = giftBoxMultiplier.text;

            _multiplierInGiftBox.transform.localScale = new Vector3(_progressionMultiplierMoveToGiftScaleUp, _progressionMultiplierMoveToGiftScaleUp, 1);

        }
        else
        {
            // Waits the same combined time as the other branch so the later steps keep their
            // timing.
            yield return new WaitForSeconds(_progressionNextDayDelay + _progressionNextDayScaleUpTime);
            _multiplierInGiftBox.gameObject.SetActive(false);
        }

        // Subtracts the scale-up time both branches already waited, so the fade starts
        // _progressionFadeOutDelay after the next-day delay.
        yield return new WaitForSeconds(_progressionFadeOutDelay - _progressionNextDayScaleUpTime);
        
        _dayProgression.DOFade(0, _progressionFadeOutTime);

        yield return new WaitForSeconds(_progressionCoinSpewDelay);

        PlaySound(_soundCoinsFillGift);

       
        if (SpewManager.instance != null && SpewManager.instance._pile != null)
        {
            CoinPileController coinPile = SpewManager.instance._pile;
            coinPile.SetTarget(_coinExplosionTarget.position);
            // Coins are drawn one sorting order below the gift front, so the front layer covers
            // them as they fall in.
            coinPile.Explode(1, _coinExplosionSource.position, "FSW", _giftFront.GetComponent<Renderer>().sortingOrder - 1);
        }
        yield return new WaitForSeconds(_progressionGiftShakeDelay);

        PlaySound(_soundGiftClose);
        // Back and front close animations start together on track 0 without looping so the two
        // halves stay in sync.
        _giftBack.state.SetAnimation(0, "_box_close", false);
        _giftFront.state.SetAnimation(0, "_box_close-FRONT", false);
        yield return new WaitForSeconds(_progressionGiftMoveDelay);

        // Swaps the dialog's gift for the lobby copy that does the flight, and hides the loose
        // multiplier left over from phase 2.
        _giftBoxInLobby.gameObject.SetActive(true);
        giftBoxT.gameObject.SetActive(false);
        if (giftBoxMultiplier != null)
            giftBoxMultiplier.gameObject.SetActive(false);

        _rootCg.DOFade(0, _progressionGiftScreenFadeTime);
        if (UiManager.instance != null)
        {
            UiManager.instance.RemoveBlackLayer(_progressionGiftScreenFadeTime, 0);
        }

        PlaySound(_soundGiftMoveToBar);
        _giftBoxInLobby._giftRt.DOMove(_bottomBarGiftTarget.transform.position, _progressionGiftMoveTime, false).SetEase(_progressionGiftMoveEase);
        _giftBoxInLobby._giftRt.DOScale(0.6f, _progressionGiftScaleTime);
        // The copy fades only over the last 20% of the flight; with a 1 s move it fades from 0.8 s
        // to 1.0 s.
        _giftBoxInLobby._cg.DOFade(0, _progressionGiftMoveTime * 0.2f).SetDelay(_progressionGiftMoveTime * 0.8f);

        yield return new WaitForSeconds(0.3f);

        FCUtils.GameObjectsSetActive(_giftHitDecor, true);
        if(DailyGiftController.instance != null)
        {
            DailyGiftController.instance.SetDailyGiftMultiplierText();
            DailyGiftController.instance._offText.FadeColor(0, 0);
            DailyGiftController.instance._offGiftCg.DOFade(1, 0.3f);

            yield return new WaitForSeconds(0.5f);
            DailyGiftController.instance._offText.FadeColor(1,0.3f);
        }
        // Together with the first 0.3 s this covers the longer of the move and scale tweens; the
        // controller's extra 0.5 s, when present, only adds to it.
        yield return new WaitForSeconds(Mathf.Max(_progressionGiftMoveTime, _progressionGiftScaleTime) - 0.3f);
        if (AudioPlayer.instance != null)
            AudioPlayer.instance.RemoveMusicLowPassFilter();

        // Must be set before TryHide, since CanHide returns this flag.
        _done = true;

        if (LobbyTopBar.instance != null)
        {
            LobbyTopBar.instance.ResetCreditsCanvasSorting();
        }

        TryHide(false);
    }

    /// <summary>
    /// After its delay, shows the new balance, reloads the credits view from saved data and pulses
    /// the bank's scale.
    /// </summary>
    IEnumerator CoinsHitBank()
    {
        yield return new WaitForSeconds(_coinsHittingBankScaleDelay);

        RectTransform rt = _coinBank.GetComponent<RectTransform>();

        //Credit Area Related.
        {
            // Shows old balance plus bonus; e.g. 10,000 + 4,940 reads "14,940".
            _coinBank.text = (_totalCoins + _currentCoins).ToString("N0");
            Brain.instance._credits._view.LoadFromSavedData(DataPersister.instance._data);
        }


        rt.DOScale(new Vector3(_coinsHittingBankScaleUp, _coinsHittingBankScaleUp, 1), _coinsHittingBankScaleTime).SetEase(_coinsHittingBankScaleCurve);

        // The non-zero duration sends this hit through PlaySound's longer overload.
        PlaySound(_soundCoinHit, 0, 1);
    }

    protected override bool CanHide()
    {
        // Returns false until Animate has reached its end.
        return _done;
    }

    /// <summary>
    /// Does nothing without an AudioPlayer. A duration of 0 uses the short overload, while any
    /// other value plays the clip in the Important sound group with that duration.
    /// </summary>
    protected void PlaySound(FCSoundClip clip, float delay = 0, float duration = 0)
    {
        if (AudioPlayer.instance != null)
        {
            if (duration == 0)
                AudioPlayer.instance.PlaySoundEffect(clip, delay, 1);
            else
                AudioPlayer.instance.PlaySoundEffect(clip, delay, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, duration);
        }
    }
}
