/*
 * Runs a roulette mini-game over several rounds. Start builds a grid of _numRounds by _numSlices
 * slices from tuning text, spawns the balls and begins round 0. Each round re-creates the active
 * balls and launches them after _startDelay. Each ball that stops lowers _ballCount, and when the
 * count reaches zero, every active ball is scored by the angle it rests at. A ball stays in play
 * if its slice is Progress, and all scored balls stay in play if any of them landed on
 * AllProgress. When no ball is left, the reward screen shows and the game ends; otherwise the next
 * round's slices appear. Ball 0 is the player's.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RouletteBonus : MiniGameBase
{
    public float _startDelay, _textRadius;
    public TextAsset _tmpTuning;
    public int _numBalls, _numRounds, _numSlices;
    public RouletteSlice _slicePrefab;
    public RouletteBall _ballPrefab;
    public Transform _sliceRoot, _ballRoot;
    public float _ballStartSpeed, _ballStartY, _ballRadius;
    public Vector2[] _ballStartVelocityMod, _ballStartMod;
    public TextBoxProxy _roundText;
    public GameObject _rewardScreen;
    public TextBoxProxy _rewardScreenWinnings;
    public TextBoxProxy _instructionText;
    
    int _ballCount;
    RouletteSlice[][] _roundSlices;
    RouletteBall[] _balls;
    int _currentRound;
    bool[] _activeBalls;

    protected override void Start()
    {
        // Each slice's prize is its tuning multiplier times this base: a multiplier of 2.5 pays
        // 2,500.
        double baseValue = 1000;
        // With no Brain instance, the game runs in quick-play mode and skips the base start-up.
        if (!QuickPlay())
        {
            base.Start();
        }

        // Balls change their velocity by fixed amounts in each FixedUpdate, so this step length of
        // about 1/30 s sets how quickly they move and slow.
        Time.fixedDeltaTime = 0.03333f;
        _currentRound = 0;

        _activeBalls = new bool[_numBalls];
        for (int i = 0; i < _numBalls; i++)
            _activeBalls[i] = true;
        SetupSlices(baseValue);
        SetupBalls();
        StartRound();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (UiManager.instance != null)
        {
            // The static physics flag is cleared and the settings reapplied only while a UiManager
            // instance still exists.
            UiManager._needsPhysics = false;
            UiManager.instance.SetPhysicsSettings();
        }
    }

    bool QuickPlay() => Brain.instance == null;
   
    void SetupSlices(double baseValue)
    {
        _roundSlices = new RouletteSlice[_numRounds][];
        string[] data = _tmpTuning.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < _numRounds; i++)
        {
            _roundSlices[i] = new RouletteSlice[_numSlices];
            float radIncrement = 360f / _numSlices;
            for (int j = 0; j < _numSlices; j++)
            {
                // Each slice sits at the centre of its arc: with 8 slices each arc is 45 degrees,
                // so slice 0 is at 22.5 and slice 1 is at 67.5.
                float angle = radIncrement / 2 + radIncrement * j;
                RouletteSlice slice = Instantiate(_slicePrefab);
                slice.transform.SetParent(_sliceRoot);
                slice.transform.localRotation = Quaternion.Euler(90, -angle, 0.0f);
                slice.transform.localPosition = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad) * _textRadius, 0.448f, Mathf.Sin(angle * Mathf.Deg2Rad) * _textRadius);
                
                slice.Init(data[i * _numSlices + j], baseValue);
                // All slices start hidden; StartRound shows only the current round's set.
                slice.gameObject.SetActive(false);
                _roundSlices[i][j] = slice;
            }
        }
    }

    void SetupBalls()
    {
        _balls = new RouletteBall[_numBalls];
        // Only indices still active get a new ball, so a ball that has left the game stays missing
        // in later rounds. The ball argument is not used while the slots are being filled.
        ForEachActiveBall((ball, i) =>
        {
            RouletteBall b = Instantiate(_ballPrefab);
            b.transform.SetParent(_ballRoot);
            b.Init(i, OnBallStopped, OnBallDropIn);
            _balls[i] = b;
        });
    }

    IEnumerator StartRoundCor()
    {
        ForEachActiveBall((ball, i) =>
        {
            // _ballStartMod and _ballStartVelocityMod need one entry per ball index; positions are
            // offsets scaled by _ballRadius at height _ballStartY.
            ball.transform.localPosition = new Vector3(_ballStartMod[i].x * _ballRadius, _ballStartY, _ballStartMod[i].y * _ballRadius);
        });

        yield return new WaitForSeconds(_startDelay);

        ForEachActiveBall((ball, i) =>
        {
            Vector3 vel = new Vector3(_ballStartVelocityMod[i].x * _ballStartSpeed, 0.0f, _ballStartVelocityMod[i].y * _ballStartSpeed);
            ball.StartRound(vel);

            if (ball._player)
                _instructionText.gameObject.SetActive(true);

            // One count per launched ball; OnBallStopped removes one, and the round ends when the
            // count falls back to zero.
            _ballCount++;
        });
    }

    void ForEachActiveBall(Action<RouletteBall, int> cb)
    {
        for (int i = 0; i < _numBalls; i++)
        {
            if (_activeBalls[i])
            {
                cb(_balls[i], i);
            }
        }
    }

    void OnBallDropIn(RouletteBall ball)
    {
        if (ball._player)
            _instructionText.gameObject.SetActive(false);
    }

    void OnBallStopped(RouletteBall ball)
    {
        _ballCount--;
        if (_ballCount <= 0)
        {
            StartCoroutine(EndCurrentRound());
        }
    }

    IEnumerator GetWinningsForRound()
    {
        Dictionary<int, bool>  newActiveStatus = new Dictionary<int, bool>();
        bool allProgress = false;
        for (int i = 0; i < _numBalls; i++)
        {
            if (!_activeBalls[i])
                continue;

            RouletteBall ball = _balls[i];
            // Atan2 returns -180 to 180, and the loops wrap that into 0 to 360. For example, -90
            // becomes 270, which with 8 slices gives index 270/45 = 6. That is the same arc as the
            // slice placed around 247.5 to 292.5.
            float angle = Mathf.Atan2(ball.transform.localPosition.z, ball.transform.localPosition.x) * Mathf.Rad2Deg;
            while (angle > 360.0f)
                angle -= 360.0f;
            while (angle < 0.0f)
                angle += 360.0f;
            int index = (int)(angle / (360.0f / _numSlices));
            RouletteSlice slice = GetSlice(_currentRound, index);

            // The new status is collected first and applied after the loop, so an AllProgress
            // slice keeps every scored ball in play, including balls scored earlier.
            newActiveStatus.Add(i, slice._bonus == RouletteSlice.BonusType.Progress);
            if (slice._bonus == RouletteSlice.BonusType.AllProgress)
                allProgress = true;

            double winAmount = slice.GetWinnings();
            if (winAmount > 0)
            {
                _totalCoinsCreditBalance.AddCredits(winAmount, QuickPlay());
                _totalWinnings += winAmount;                    
                ball.ShowCollect();                
                // Each paying ball adds a one-second pause, so the collect effects play one after
                // another.
                yield return new WaitForSeconds(1.0f);
            }
        }

        foreach (var status in newActiveStatus)
        {
            // Balls that were already out are not in the dictionary and stay out.
            _activeBalls[status.Key] = allProgress || status.Value;
        }
    }

    RouletteSlice GetSlice(int round, int index)
    {
        // Rounds past the last tuned round reuse the final round's slices: with 3 rounds, round 5
        // reads row 2.
        return _roundSlices[Math.Min(round, _numRounds - 1)][index];
    }

    bool IsPlayerActive()
    {
        return _activeBalls[0];
    }

    IEnumerator EndCurrentRound()
    {        
        yield return StartCoroutine(GetWinningsForRound());

        // If no ball kept Progress, the game ends here and the reward screen shows the total.
        if (!_activeBalls.Any((b) => b))
        {            
            _rewardScreen.SetActive(true);            
            _rewardScreenWinnings.text = _totalWinnings.ToString("N0");
            StartCoroutine(EndGame(4.0f));
            yield break;
        }

        // The finished round's slices are hidden before the round number moves on.
        for (int i = 0; i < _numSlices; i++)
            GetSlice(_currentRound, i).gameObject.SetActive(false);                
        _currentRound++;                
        StartRound();
    }

    void StartRound()
    {
        // Round text is one-based.
        _roundText.text = "Round " + (_currentRound + 1);                
        for (int i = 0; i < _numSlices; i++)
        {
            RouletteSlice slice = GetSlice(_currentRound, i);
            slice.gameObject.SetActive(true);
            // Validity follows the player ball: once ball 0 is out, only AllWin slices still pay.
            slice.SetValid(IsPlayerActive());
        }

        // Every old ball object is destroyed, including inactive ones, before SetupBalls spawns
        // fresh balls for the active indices.
        for (int i = 0; i < _numBalls; i++)
        {
            if (_balls[i] != null)
                Destroy(_balls[i].gameObject);
        }
        SetupBalls();
        StartCoroutine(StartRoundCor());
    }
}
