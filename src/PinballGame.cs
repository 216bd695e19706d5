/*
 * Runs the pinball bonus round as a mini game. Once the environment is initialized, it hides the
 * reels, hooks the plunger and drop targets, creates the UI and ball, and sets global physics
 * values. Each frame Update sends keys or UI buttons to the plunger while a ball sits in the
 * plunger lane, and to the flippers otherwise. Prize hits add coins, free spins or multiplier to a
 * shared Result. When the ball dies, that Result becomes a free-spin count handed to the slot
 * machine, and the results screen is shown. Without a slot machine instance the round runs in a
 * debug mode with a fixed bet and a scene reload.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PinballGame : MiniGameBase
{
    public const string TAG_BALL = "Ball";
    public const string TAG_BUMPER = "Bumper";
    public const string TAG_PRIZE = "Prize";

    public enum PrizeType
    {
        Coin,
        FreeSpin,
        Multiplier
    }

    [Header("Pinball Settings")]
    [SerializeField][Space(20)] private Transform _ballPrefab;
    [SerializeField] private PinballUI _uiPrefab;
    [SerializeField] private PinballResultsUI _resultsUiPrefab;
    [SerializeField] private ScoreAnimator _scorePrefab;
    [Header("Physics Settings")]
    public FloatRange _power;

    [Header("Sound Settings")]
    [SerializeField] private FCSoundClip[] _bumperHitSounds;

    private PinballUI _ui;
    private PinballResultsUI _resultsUi;
    private PinballBall _ball;
    private Transform _ballStart;
    private bool _leftUp;
    private bool _rightUp;
    private bool _gameOver;
    private bool _initialized;
    private bool _debug;
    private UIAlphaAnimator _uiAlphaAnimator;

    [Header("Tuning")]
    public int _baseFreeSpinsAmount = 5;
    /// <summary>
    /// Roughly twice normal gravity. SetupPhysics applies it globally.
    /// </summary>
    [SerializeField] private Vector3 _gravity = new Vector3(0, -19.81f, 0);
   

    /// <summary>
    /// Accumulates the round's winnings. _multiplier starts at 1 and scales only the free spins
    /// when the round ends.
    /// </summary>
    public class Result
    {
        public ObscuredDouble _coins;
        public ObscuredDouble _freeSpins;
        public ObscuredDouble _multiplier = 1f;
    }


    public Result result {get; private set;}

    public PinballEnvironment _env {get; private set;}

    protected override void Awake()
    {
        // With no slot machine the scene is running on its own, so base mini-game setup and UI
        // dimming are skipped.
        if (SlotMachine.instance == null) _debug = true;
        if(!_debug)
        { 
            base.Awake();
            _uiAlphaAnimator = SlotMachine.instance.GetMechanicsView<UIAlphaAnimator>();
            if(_uiAlphaAnimator != null)
            {
                _uiAlphaAnimator.SetAlpha(0);
            }
        }
        result = new Result();
    }

    protected override void Start()
    {
        if(!_debug)
        {
            base.Start();
        }

        // FindObjectOfType returns the first PinballEnvironment in the scene, and InitCor then
        // waits for it to finish its own setup.
        var env = FindObjectOfType<PinballEnvironment>();
        StartCoroutine(InitCor(env));
    }

    private IEnumerator InitCor(PinballEnvironment env)
    {
        _env = env;

        // Yields frame by frame until the environment has moved the reels and spawned the table,
        // because _obj does not exist before then.
        while (!_env._initialized)
        {
            yield return 1;
        }

        _env.HideReels();
        _env._cameras.LookOverall(false);
        _env._obj._plunger.Init(this);
        foreach(var dropTarget in _env._obj._dropTargets)
        {
            dropTarget.OnShow += DropTargetOnShow;
        }

        CreateUI();
        CreateBall(_env._obj._ballStart);
        SetupPhysics();
        _initialized = true; 
    }

    private void CreateUI()
    {
        _ui = Instantiate(_uiPrefab);
        _ui.transform.SetParent(transform);
        // Coins won during the round are credited to the UI's own credit balance.
        _totalCoinsCreditBalance = _ui._creditBalance;
        _ui.SetMulitplier(result._multiplier);
        _ui.SetFreeSpins(result._freeSpins);
    }

    private void CreateBall(Transform start)
    {
        var ball = Instantiate(_ballPrefab, start.position, start.rotation);
        _ball = ball.GetComponent<PinballBall>();
        _ball.OnPrizeHit += BallOnPrizeHit;
        _ball.OnDie += BallOnDie;
    }

    private void SetupPhysics()
    {
        // These are global Time and Physics settings, and this class does not restore them. A 0.01
        // s fixed step means 100 physics steps per second.
        UiManager._needsPhysics = true;
        Time.maximumDeltaTime = 1f;
        Time.fixedDeltaTime = 0.01f;
        Physics.bounceThreshold = 0.1f;
        Physics.sleepThreshold = 0.15f;
        Physics.solverIterationCount = 16;
        Physics.gravity = _gravity;
    }

    private void Update()
    {
        if(!_initialized) return;

        // A ball inside the plunger lane trigger switches controls to the plunger. Once the lane
        // is empty, flipper controls apply.
        if(_env._obj._trigger._balls.Count > 0)
        {
            _ui.SetMode(PinballUI.Mode.Plunger);
            _ui.SetPower(_env._obj._plunger._powerNormalized);
            if(Input.GetKey(KeyCode.Space) || _ui._plungerButtonStatus)
            {
                _env._obj._plunger._active = true;
            }
            else 
            {
                _env._obj._plunger._active = false;
            }
        }
        else
        {
            _ui.SetMode(PinballUI.Mode.Flipper);

            if(Input.GetKey(KeyCode.LeftArrow) || _ui._leftStatus)
            {
                _leftUp = true;
            }
            else
            {
                _leftUp = false;
            }

            if(Input.GetKey(KeyCode.RightArrow) || _ui._rightStatus)
            {
                _rightUp = true;
            }
            else
            {
                _rightUp = false;
            }
        }

        // Flippers are updated every frame in both modes. In plunger mode _leftUp and _rightUp
        // keep their last values.
        UpdateFlipper(left: true);
        UpdateFlipper(left: false);
    

        // Escape ends the round at once, as if the ball had died. BallOnDie does not use its ball
        // argument.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            BallOnDie(null);
        }

        if(_debug && Input.GetKeyDown(KeyCode.R))
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }

    private void UpdateFlipper(bool left)
    {
        var state = left ? _leftUp : _rightUp;
        var flippers = left ? _env._obj._leftFlippers : _env._obj._rightFlippers;

        foreach(var f in flippers)
        {
            f._active = state;
        }
    }

    private void BallOnPrizeHit(PinballBall ball, PinballPrize prize)
    {
        if(_gameOver) return;

        switch(prize._prizeType)
        {
            case TreasurePrizeType.CoinVariableAmount :

                // GetValue is a multiple of the bet. For example, a value of 2 with a last bet of
                // 1000 gives 2000 coins.
                double coins = CoinsBasedOnBet(prize.GetValue());

                if(_totalCoinsCreditBalance != null)
                {
                    _totalCoinsCreditBalance.AddCredits(coins, false, false,
                        CreditBalanceModel.Giver.SlotMachineWin, string.Empty,
                        LastBetAmount(), 0f, false, false);
                }

                result._coins += coins;
                
                    // Of the three prize types, only coin prizes are set inactive here. Free-spin
                    // and multiplier prizes stay active.
                    prize._active = false;
                    prize.CountDown();
                    prize.IncNumberOfCollisions();
                
                ShowScore(prize.transform, coins.ToString("N0"));
                break;
            case TreasurePrizeType.FreeSpins :
                result._freeSpins += prize.GetValue();
                var freeSpinsText = string.Format("+1 {0} FREE SPIN{1}", 
                    prize.GetValue().ToString("N0"),
                    prize.GetValue() > 1 ? "S" : string.Empty);

                ShowScore(prize.transform, freeSpinsText);
                _ui.SetFreeSpins(result._freeSpins);
               
                    prize.IncNumberOfCollisions();
                
                break;
            case TreasurePrizeType.Multiplier :
                result._multiplier += prize.GetValue();
                ShowScore(prize.transform, "x" + prize.GetValue().ToString("N0"));
                _ui.SetMulitplier(result._multiplier);
                
                    prize.IncNumberOfCollisions();
                

                break;
            default :
                ZENLANIX.Debug.LogError("Prize type not supported: " + prize._prizeType);
                break;
        }


        // A group counts as collected when none of its prizes is _active. Its group prize is then
        // awarded through a recursive call, which runs the same group check for that prize.
        if(!string.IsNullOrEmpty(prize._groupName))
        {
            var group = _env._obj.GetGroup(prize._groupName);
            if(group != null)
            {
                bool allCollected = true;
                foreach(var g in group._prizes)
                {
                    if(g._active)
                    {
                        allCollected = false;
                        break;
                    }
                }

                if(allCollected)
                {
                    BallOnPrizeHit(ball, group._groupPrize);
                }
            }
            else
            {
                ZENLANIX.Debug.LogError("group not found " + prize._groupName);
            }
        }
    }

    private void BallOnDie(PinballBall ball)
    {
        // _endingGame and _done belong to the base class. This method runs both from the ball's
        // death and from Escape.
        if(_endingGame || _done) return;

        _gameOver = true;

        // For example, base 5 with 3 free spins and multiplier 2.5 gives 5 + (int)7.5 = 12.
        int fs = _baseFreeSpinsAmount + (int)(result._freeSpins * result._multiplier);

        if(SlotMachine.instance != null)
        {
            SlotMachine.instance._model.SetFreeSpins(fs);
        }

        ShowResults(fs);
    }

    private void BumperOnHit(PinballBumper bumper, Collision collision)
    {
        // A bumper sound plays only for impacts faster than 2 units per second.
        if(collision.relativeVelocity.magnitude > 2)
        {
            AudioPlayer.instance.PlayRandomSoundEffect(_bumperHitSounds);
        }        
    }

    /// <summary>
    /// Runs when any drop target rises again. It pays every target that is still hidden, at each
    /// prize's _secondaryValue times the last bet. The target that raised the event already reads
    /// as not hidden, so it is skipped. For example, two hidden targets with values 1 and 3 at a
    /// bet of 1000 pay 4000.
    /// </summary>
    private void DropTargetOnShow(PinballDropTarget target)
    {
        double coins = 0;
        foreach(var dt in _env._obj._dropTargets)
        {
            if(!dt._hidden) continue;

            var pr = dt.GetComponent<PinballPrize>();
            if(pr == null) continue;

            if(pr._prizeType == TreasurePrizeType.CoinVariableAmount)
            {
                double c = CoinsBasedOnBet(pr._secondaryValue);
                coins += c;
                ShowScore(dt._initialPosition, c.ToString("N0"));
            }
        }

        if(_totalCoinsCreditBalance != null)
        {
            _totalCoinsCreditBalance.AddCredits(coins, false, false,
                CreditBalanceModel.Giver.SlotMachineWin, string.Empty,
                LastBetAmount(), 0f, false, false);
        }

        result._coins += coins;
    }

    private double LastBetAmount()
    {
        // 1000 is the bet used in debug mode, when there is no slot machine.
        double b = 1000;
        if(!_debug)
        {
            b = SlotMachine.instance._model._lastBetAmount;
        }
        
        return b;
    }

    private double CoinsBasedOnBet(float coins)
    {
        return LastBetAmount() * coins;
    }

    private void ShowScore(Transform target, string text)
    {
        ShowScore(target.position, text);
    }

    private void ShowScore(Vector3 at, string text)
    {
        var score = Instantiate(_scorePrefab, at, Quaternion.identity);
        if(score != null)
        {
            score.Animate(text, _env._cameras._camOverlay);
        }
    }

    private void ShowResults(int totalFS)
    {
        // A second BallOnDie call stops here, so only one results screen and one close callback
        // are created.
        if(_resultsUi != null) return;

        // _closeCb is a base-class callback. This one brings back the reels and the close camera
        // and restores the slot UI alpha that was zeroed in Awake.
        _closeCb += () =>{
            _env.ShowReels();
            _env._cameras.LookClose(false);
            if(_uiAlphaAnimator != null)
            {
                _uiAlphaAnimator.SetAlpha(1);
            }
        };

        _resultsUi = Instantiate(_resultsUiPrefab);
        if(_resultsUi != null)
        {
            _resultsUi.transform.SetParent(transform);
            _resultsUi.Show(this, totalFS, ()=>
            {
                // The close action starts the base class's EndGame coroutine. In debug mode it
                // also reloads the scene right away.
                StartCoroutine(EndGame(1));
                if(_debug)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
            });
        }
    }
}
