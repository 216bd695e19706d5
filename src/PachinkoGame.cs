/*
 * Runs a pachinko bonus round. Start prices each bucket from the last bet and sets the ball count
 * from the spin's minigame plays, then AfterShow plays an intro. Taps read in Update go to
 * HandleClick, which spends a ball and launches it from the top of the board. FixedUpdate culls
 * balls that stall, age out or fall away, and refunds each one through AddBall. When BallRemoved
 * sees no balls in play and none left, EndGamePachinko shows the total, raises OnTallyComplete and
 * ends the game, unless _endGameManually leaves that to EndGameManually.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;


public class PachinkoGame : MiniGameBase
{
    /// <summary>
    /// Half-width of the valid drop zone, measured from the board's x position in world units.
    /// Awake also assigns it to Physics.sleepThreshold.
    /// </summary>
    public const float BOUNDARY = 500f;
    public const double IAP_BALLS = 20;

    /// <summary>
    /// Raised at the end of Start, but only when the start is not delayed. PachinkoGameFlowHints
    /// and PachinkoGameIntroOutro subscribe to it.
    /// </summary>
    public Action<PachinkoGame> OnStart;
    /// <summary>
    /// Raised after a ball is launched, once the remaining count has already been reduced.
    /// </summary>
    public Action<PachinkoGame> OnBallDrop;
    /// <summary>
    /// Raised once the total has been tallied, either when the win banner closes or directly when
    /// there is no banner.
    /// </summary>
    public Action<PachinkoGame> OnTallyComplete;

    [Header("Main Pachinko Settings")]
    public Transform _ballRoot;
    public PachinkoBall _ballPrefab;
    public GameObject _ballInBucketParticlePrefab;
    public GameObject _ballCollisionParticlePrefab;
    public PachinkoBucket[] _buckets;
    public PachinkoPeg[] _pegs;
    public TextBoxProxy _ballsRemainingText;
    public TextBoxProxy _helpText;

    [Header("Animation Settings")]
    public bool _fancyTween;
    public float _startAnimTime;
    public DG.Tweening.Ease _pegEase;
    public DG.Tweening.Ease _bucketEase;
    public float _bigBucketAnimTime;
    public DG.Tweening.Ease _bigBucketEaseUp;
    public DG.Tweening.Ease _bigBucketEaseDown;
    public bool _endGameManually;

    [Header("Banners")]
    public BonusGameSpineBanner _totalWinBanner;
    public UnityEngine.UI.Image _tapTextImage;
    public float _introBannerAnimTime;

    [Header("Editor Config")]
    public bool _testMode;
    [Tooltip("number of test balls per pixel")]
    public int _numTestBalls;
    [Tooltip("how many frames between yields (higher is less yields)")]
    public int _testFrameDelay;

    /// <summary>
    /// Default ball count. Start replaces it with the spin's minigame plays when that number is
    /// above 1.
    /// </summary>
    public double _ballTotal = 10;
    public bool _use3DPhysics = true;
    /// <summary>
    /// Balls currently on the board. FixedUpdate scans this set for stalled balls, and BallRemoved
    /// ends the game only when it is empty.
    /// </summary>
    public HashSet<PachinkoBall> _balls = new HashSet<PachinkoBall>();

    /// <summary>
    /// Stored as a float but changed only in whole steps, so the exact comparisons with 0 hold.
    /// </summary>
    public float _ballsRemaining { get; set; }
    /// <summary>
    /// Set from outside; PachinkoGameIntroOutro keeps it false until its intro has finished.
    /// </summary>
    public bool _allowDrop { get; set; }

    float _nextBallStopCheckTime;
    float _nextBallSpawnTime;
    Camera _camera;
    Vector3 _helpTextPos;
    Vector3 _helpTextScale;
    /// <summary>
    /// Set by a tap during the plain intro to cut short its 2-second wait.
    /// </summary>
    bool _forceStartGame;
    float _startTime;
    bool _tapTextShowing;
    public static PachinkoGame instance;
    /// <summary>
    /// Guards EndGamePachinko so the end sequence runs at most once.
    /// </summary>
    bool _gameEnded;

    protected override void Awake()
    {
        // Outside play mode, Awake returns before touching global physics settings or the static
        // instance.
        if (!Application.isPlaying)
        {
            return;
        }

        _testMode = false;

        PachinkoGame.instance = this;
        base.Awake();

        _miniGameType = TrackingEventType.pachinko;
        _trackingName = "pachinko_bonus";

        // These global physics settings are sized for a board measured in hundreds of units: balls
        // launch at y 788 and are culled below -2000.
        if (_use3DPhysics)
        {
            Physics.bounceThreshold = 150;
            Physics.sleepThreshold = PachinkoGame.BOUNDARY;
            Physics.solverIterationCount = 3;
            Physics.gravity = new Vector3(0, -1200, 0);
        }

        // OnDestroy clears this flag again and reapplies the physics settings.
        UiManager._needsPhysics = true;
        UiManager.instance.SetPhysicsSettings();
        // The first stall check waits 5 seconds. After that, FixedUpdate checks every 1.5 seconds.
        _nextBallStopCheckTime = Time.time + 5f;
        _camera = UiManager.instance._cameraUi;
        _forceStartGame = false;
        if (_helpText != null)
        {
            _helpTextScale = _helpText.transform.localScale;
            _helpTextPos = _helpText.transform.localPosition;
            // The help text starts offset and enlarged; AfterShowCor later moves it back to its
            // stored position and scale.
            _helpText.transform.localPosition = new Vector3(312f, -333f, 0f);
            _helpText.transform.localScale = _helpTextScale * 1.5f;
        }
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        Vector3 localPosition = base.transform.localPosition;
        localPosition.z = -600f;
        base.transform.localPosition = localPosition;

        base.Start();

        // Bucket values are set before the delayed-start return, so buckets are priced either way.
        SetBucketValue();

        // With a delayed start, the ball count is not set and OnStart is not raised here.
        if (_delayedStart)
        {
            return;
        }

        double balls = _ballTotal;
        // Example: 0 or 1 plays keep _ballTotal (10 by default), while 15 plays give 15 balls.
        int winBasedBalls = SlotMachine.instance._lastSpinResultSummary._minigamePlays;
        if (winBasedBalls > 1)
        {
            balls = winBasedBalls;
        }
        SetBallsRemaining((int)balls);

        if (OnStart != null)
        {
            OnStart.Invoke(this);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UiManager._needsPhysics = false;
        UiManager.instance.SetPhysicsSettings();
    }

    void FixedUpdate()
    {
        if (Time.time >= _nextBallStopCheckTime)
        {
            // Throttles the scan to one pass per 1.5 seconds.
            _nextBallStopCheckTime = Time.time + 1.5f;

            if (_balls.Count <= 0)
            {
                return;
            }

            foreach (PachinkoBall ball in _balls)
            {
                if (ball._caught)
                {
                    continue;
                }

                bool fallenOutOfWorld = false;

                // Any uncaught ball alive for 20 seconds or more counts as lost.
                if (ball._spawnTime <= Time.time - 20f)
                {
                    fallenOutOfWorld = true;
                }

                if (ball._rb != null)
                {
                    if (ball._rb.position.y <= -2000f)
                    {
                        fallenOutOfWorld = true;
                    }

                    // For 3D bodies, the counter rises when the body is asleep or nearly still and
                    // resets otherwise.
                    if (ball._rb.IsSleeping())
                    {
                        ball._sleepingCheckCounter++;
                    }
                    else if (ball._rb.velocity.sqrMagnitude <= 0.05f && ball._rb.angularVelocity.sqrMagnitude <= 0.05f)
                    {
                        ball._sleepingCheckCounter++;
                    }
                    else
                    {
                        ball._sleepingCheckCounter = 0;
                    }
                }

                if (ball._rb2D != null)
                {
                    if (ball._rb2D.position.y <= -2000f)
                    {
                        fallenOutOfWorld = true;
                    }

                    // For 2D bodies, this test and the distance test each add to the counter. A
                    // sleeping ball that has also moved under 30 units gains 2 per check and
                    // reaches 3 on the second check.
                    if (ball._rb2D.IsSleeping())
                    {
                        ball._sleepingCheckCounter++;
                    }
                    else if (ball._rb2D.velocity.sqrMagnitude <= 0.05f && ball._rb2D.angularVelocity <= 0.05f)
                    {
                        ball._sleepingCheckCounter++;
                    }

                    // The tracked position only updates once a ball has moved 30 units or more, so
                    // slow creeping still counts as stalled.
                    float distanceMoved = (ball._lastTrackedPosition - ball._t.position).magnitude;
                    if (distanceMoved < 30)
                    {
                        ball._sleepingCheckCounter++;
                    }
                    else
                    {
                        ball._lastTrackedPosition = ball._t.position;
                        ball._sleepingCheckCounter = 0;
                    }
                }

                // Three stalled checks (about 4.5 seconds for a 3D ball), or a lost ball, destroy
                // the ball. AddBall then gives the player a ball back.
                if (ball._sleepingCheckCounter >= 3 || fallenOutOfWorld)
                {
                    StartCoroutine(ball.Destroy());
                    AddBall();
                }
            }
        }
    }

    /// <summary>
    /// Each bucket's value is the bet times its multiplier rounded to 2 decimals, with a floor of
    /// 1. For example, a bet of 50 with multiplier 0.333 gives 50 × 0.33 = 16.5, while a bet of 2
    /// with 0.25 gives 0.5, raised to 1.
    /// </summary>
    void SetBucketValue()
    {
        // Falls back to child buckets when none are assigned in the inspector.
        if (_buckets == null || _buckets.Length == 0)
        {
            _buckets = GetComponentsInChildren<PachinkoBucket>();
        }

        double betAmount = SlotMachine.instance._model._lastBetAmount;

        // In this tournament mode, the base is the bonus-game points for the bet rather than the
        // bet itself.
        if (TournamentDataManager.instance.GuamStyleTournamentPoints())
        {
            betAmount = TournamentDataManagerModel.GetBonusGameBasePointsForBet(betAmount);
        }

        double minValue = double.MaxValue;
        int minValueIndex = 0;
        for (int i = 0; i < _buckets.Length; i++)
        {
            PachinkoBucket bucket = _buckets[i];
            double multiplier = System.Math.Round(bucket._coinValue, 2);
            double value = betAmount * multiplier;
            if (value < 1)
            {
                value = 1;
            }

            bucket.SetCoinValue(value);
            if (value < minValue)
            {
                minValue = value;
                minValueIndex = i;
            }
        }

        // The smallest value is formatted first. The power it yields is then passed into every
        // other bucket's formatting.
        int suffixPow;
        _buckets[minValueIndex].SetCoinValueString(minValue.ConvertToShortNumberNotation(out suffixPow));

        for (int i = 0, len = _buckets.Length; i < len; ++i)
        {
            // Skips the already-labelled minimum and any bucket whose multiplied value is 0.
            if(i == minValueIndex || _buckets[i]._coinValueAfterMultiplier == 0)
            {
                continue;
            }

            int pow;
            _buckets[i].SetCoinValueString(((double)_buckets[i]._coinValueAfterMultiplier).ConvertToShortNumberNotation(out pow, suffixPow));
        }
    }

    protected override void AfterShow()
    {
        StartCoroutine(AfterShowCor());
    }

    IEnumerator AfterShowCor()
    {
        // In the fancy path, pegs grow from zero scale, buckets rise 200 units into place, and
        // then the HIGH bucket pulses.
        if (_fancyTween)
        {
            _helpText.transform.localPosition = _helpTextPos;
            _helpText.transform.localScale = _helpTextScale;

            for (int i = 0; i < _pegs.Length; i++)
            {
                _pegs[i].transform.localScale = Vector3.zero;
            }

            Vector3 bucketOffset = new Vector3(0f, 200f, 0f);
            Vector3[] bucketStart = new Vector3[_buckets.Length];
            Transform middleBucket = null;

            for (int i = 0; i < _buckets.Length; i++)
            {
                bucketStart[i] = _buckets[i].transform.position;
                _buckets[i].transform.position -= bucketOffset;
                if (_buckets[i]._bucketValue == PachinkoBucket.BucketValue.HIGH)
                {
                    // The last bucket marked HIGH is the one pulsed after the rise.
                    middleBucket = _buckets[i].transform;
                }
            }

            yield return new WaitForSeconds(3.5f);

            // A single tween drives every peg's scale together, with an overshoot of 2.5 on the
            // peg ease.
            DOTween.To(() => Vector3.zero, scale => {
                for (int i = 0, len = _pegs.Length; i < len; ++i)
                {
                    _pegs[i].transform.localScale = scale;
                }
            }, Vector3.one, _startAnimTime).SetEase(_pegEase, 2.5f);

            // Tweens an offset from -200 to 0 and adds it to each stored start position, so every
            // bucket slides up to its original place.
            DOTween.To(() => -bucketOffset, pos => {
                for (int i = 0, len = _buckets.Length; i < len; ++i)
                {
                    _buckets[i].transform.position = bucketStart[i] + pos;
                }
            }, Vector3.zero, _startAnimTime).SetEase(_bucketEase);

            yield return new WaitForSeconds(_startAnimTime);

            Vector3 startScale = middleBucket.localScale;

            // The pulse grows the bucket to 1.5× over half of _bigBucketAnimTime, shrinks it back
            // over the other half, and then plays the prize sound.
            middleBucket.DOScale(middleBucket.localScale * 1.5f, _bigBucketAnimTime * .5f).SetEase(_bigBucketEaseUp);

            yield return new WaitForSeconds(_bigBucketAnimTime * .5f);

            middleBucket.DOScale(startScale, _bigBucketAnimTime * .5f).SetEase(_bigBucketEaseDown).OnComplete(delegate ()
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._prizeWinSound);
            });

            // Once _showing is false, taps drop balls instead of forcing the intro to end.
            _showing = false;
        }
        else
        {
            // The plain path waits for the banner, then for up to 2 seconds or until a tap sets
            // _forceStartGame.
            yield return new WaitForSeconds(_introBannerAnimTime);

            // Store starting time
            _startTime = Time.time;

            // Wait until default intro time has passed or force start game flag is set
            while (Time.time < _startTime + 2.0f && !_forceStartGame)
            {
                yield return null;
            }

            _showing = false;

            if (_helpText != null)
            {
                _helpText.transform.DOLocalMove(_helpTextPos, 0.5f);
                _helpText.transform.DOScale(_helpTextScale, 0.5f);
            }

            // Show tap to drop
            if (_tapTextImage != null)
            {
                _tapTextImage.gameObject.SetActive(true);
                // From() fades the hint in from zero alpha. The "tap" id lets HandleClick kill
                // this fade.
                _tapTextImage.DOFade(0.0f, 0.3f).From().SetId("tap");
                _tapTextShowing = true;
            }
        }
    }

    public void SetBallsRemaining(float balls)
    {
        _ballsRemaining = balls;
        UpdateBallsRemainingText();
    }

    /// <summary>
    /// Refunds a ball and reverses the drop count kept in _trackingVal1.
    /// </summary>
    public void AddBall()
    {
        _ballsRemaining += 1;
        _trackingVal1--;
        UpdateBallsRemainingText();
    }

    void UpdateBallsRemainingText()
    {
        _ballsRemainingText.text = string.Format("x {0}", _ballsRemaining.ToString());
    }

    /// <summary>
    /// With view false, coins are added to the total without crediting the on-screen balance.
    /// </summary>
    public void AddCoins(double coins, bool view = true)
    {
        if (view)
        {
            _totalCoinsCreditBalance.AddCredits(coins, true, false, CreditBalanceModel.Giver.SlotMachineWin, TournamentDataManager.instance.GuamStyleTournamentPoints() ? "<sprite=0>" : string.Empty);
        }

        _totalWinnings += coins;
    }

    /// <summary>
    /// With camera coordinates, the tap is projected at the camera-to-board distance, and any x
    /// outside ±BOUNDARY of the board's x is rejected. For example, with the board at x 0, a tap
    /// landing at world x 520 does nothing. With cameraCoords false, x is used as given and is not
    /// bounds-checked.
    /// </summary>
    void HandleClick(Vector2 clickPosition, float zMod = 0f, bool cameraCoords = true)
    {
        if (_blockMinigame)
        {
            return;
        }

        if (!_allowDrop)
        {
            return;
        }

        Vector3 dropPosition = Vector3.zero;
        bool validDropLocation = true;
        float x;

        if (cameraCoords)
        {
            // x
            dropPosition = _camera.ScreenToWorldPoint(new Vector3(clickPosition.x, clickPosition.y, Vector3.Distance(_camera.transform.position, _t.position)));
            x = dropPosition.x;
            if (x <= -PachinkoGame.BOUNDARY + _t.position.x)
            {
                validDropLocation = false;
            }
            else if (x >= PachinkoGame.BOUNDARY + _t.position.x)
            {
                validDropLocation = false;
            }
        }
        else
        {
            dropPosition.x = clickPosition.x;
            x = dropPosition.x;
        }

        if (!validDropLocation)
        {
            return;
        }

        // A tap during the intro only ends the wait and spends no ball. It must also fall inside
        // the drop zone to count.
        if (_showing)
        {
            _forceStartGame = true;
            return;
        }

        // The first real drop fades out the tap hint.
        if (_tapTextShowing)
        {
            DOTween.Kill("tap");
            _tapTextImage.DOFade(0f, 0.3f).OnComplete(delegate ()
            {
                _tapTextImage.gameObject.SetActive(false);
            });
            _tapTextShowing = false;
        }

        if (_testMode == false)
        {
            // With no balls left, the tap is ignored and nothing is launched.
            if (_ballsRemaining == 0)
            {
                return;
            }
            _ballsRemaining -= 1;
            _trackingVal1++;
            UpdateBallsRemainingText();
        }
        else
        {
            // when we are testing, we don't remove the ball
            _ballsRemaining += 1;
            _trackingVal1--;
            UpdateBallsRemainingText();
        }

        PachinkoBall ball = Instantiate(_ballPrefab);

        ball._t.parent = _ballRoot;

        ball._t.localPosition = ball._t.localPosition;

        // The ball launches at the tap's x, at y 788, at the board's z plus zMod.
        ball.Launch(new Vector3(x, 788, _t.position.z + zMod));
        _balls.Add(ball);

        if (OnBallDrop != null)
        {
            OnBallDrop.Invoke(this);
        }
    }

    /// <summary>
    /// Outside test mode, the game ends only when no balls are in play and none remain to drop.
    /// </summary>
    public void BallRemoved()
    {
        if (!_testMode)
        {
            if (_balls.Count == 0 && _ballsRemaining == 0)
            {
                StartCoroutine(EndGamePachinko());
            }
        }
    }

    /// <summary>
    /// Only the first touch is read, and only on release. Drops are limited to one per 0.25 seconds
    /// of fixed time.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended)
            {
                if (Time.fixedTime >= _nextBallSpawnTime)
                {
                    _nextBallSpawnTime = Time.fixedTime + 0.25f;
                    HandleClick(touch.position);
                }
            }
        }
    }

    public IEnumerator EndGamePachinko()
    {
        if (_gameEnded)
        {
            yield break;
        }
        // Repeat calls return immediately after this.
        _gameEnded = true;

        yield return new WaitForSeconds(0.5f);

        // With a banner, the total shows after 1 second in all. OnTallyComplete and the end then
        // wait for the banner to close.
        if (_totalWinBanner != null)
        {
            yield return new WaitForSeconds(0.5f);

            _totalWinBanner.Show((double)_totalWinnings);
            _totalWinBanner._onClose += delegate()
            {
                if (OnTallyComplete != null)
                {
                    OnTallyComplete.Invoke(this);
                }

                // When _endGameManually is set, ending is left to EndGameManually, which
                // PachinkoGameIntroOutro calls after its outro.
                if (_endGameManually == false)
                {
                    StartCoroutine(EndGame(0f));
                }
            };
        }
        else
        {
            if (OnTallyComplete != null)
            {
                OnTallyComplete.Invoke(this);
            }

            if (_endGameManually == false)
            {
                StartCoroutine(EndGame(0.5f));
            }
        }
    }

    public void EndGameManually()
    {
        StartCoroutine(EndGame(0f));
    }

    protected override bool Advance()
    {
        return base.Advance();
    }
}
