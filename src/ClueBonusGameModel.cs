/*
 * Runs a complete pick bonus game as soon as the model is built, then keeps the result for
 * display. The constructor reads optional weights text into slot multipliers and draw weights,
 * builds a weighted bag and plays picks until a slot's hit count reaches the completion target or
 * 25 iterations pass. It then pays bet times that slot's multiplier. Each pick is stored as a Step
 * snapshot in _steps, and bag draws made after completion go to _unrevealedPrizes. In server spin
 * mode the picks come from a forced game's symbol array instead of the bag, and the resulting
 * ratio is checked against that game's ratio.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

[System.Serializable]
public class ClueBonusGameModel
{
    /// <summary>
    /// Pick outcomes: FirstPrize to FifthPrize hit slots 0 to 4 of a Step, Wild hits every slot,
    /// and Bump scales every slot's multiplier; None marks the initial step and means no forced
    /// pick.
    /// </summary>
    public enum Prize
    {
        None,
        Wild,
        Bump,
        FirstPrize,
        SecondPrize,
        ThirdPrize,
        FourthPrize,
        FifthPrize
    }

    /// <summary>
    /// Snapshot of the board after one pick: _prizeCount[i] is how many times slot i has been hit,
    /// _prizes[i] is that slot's multiplier of the bet, and _prize is the pick that produced this
    /// state (None for the initial step).
    /// </summary>
    [System.Serializable]
    public class Step
    {
        public List<int> _prizeCount;
        public List<double> _prizes;
        public Prize _prize;

        /// <summary>
        /// Five slots by default; with the four default INITIAL_PRIZES the fifth slot keeps a
        /// multiplier of 0.
        /// </summary>
        public Step()
        {
            _prizeCount = new List<int>() { 0, 0, 0, 0, 0 };
            _prizes = new List<double>() { 0, 0, 0, 0, 0 };
        }

        /// <summary>
        /// Copies element by element, overwriting existing slots and appending any extras; a
        /// shorter list leaves trailing slots as they were, e.g. {40,20,10,5} over five zeros gives
        /// {40,20,10,5,0}.
        /// </summary>
        public void SetPrizes(List<double> prizes)
        {
            for (int i = 0; i < prizes.Count; i++)
            {
                if (i >= _prizes.Count)
                {
                    _prizes.Add(prizes[i]);
                }
                else
                {
                    _prizes[i] = prizes[i];
                }
            }
        }

        /// <summary>
        /// Same overwrite-then-append rule as SetPrizes, applied to the hit counts.
        /// </summary>
        public void SetCounts(int[] counts)
        {
            for (int i = 0; i < counts.Length; i++)
            {
                if (i >= _prizeCount.Count)
                {
                    _prizeCount.Add(counts[i]);
                }
                else
                {
                    _prizeCount[i] = counts[i];
                }
            }
        }

        /// <summary>
        /// Wild: every slot gains one hit, so counts {3,0,1,0,0} with a target of 4 become
        /// {4,1,2,1,1} and slot 0 completes.
        /// </summary>
        public void IncrementCounts()
        {
            for (int i = 0; i < _prizeCount.Count; i++)
            {
                _prizeCount[i]++;
            }
        }

        public void IncrementCountAt(int prizeIndex)
        {
            _prizeCount[prizeIndex]++;
        }

        /// <summary>
        /// Bump: each multiplier grows by half, so 40 becomes 60 and 5 becomes 7.5; counts are
        /// untouched.
        /// </summary>
        public void MultiplyPrizes(float multiplier)
        {
            for (int i = 0; i < _prizes.Count; i++)
            {
                _prizes[i] *= multiplier;
            }
        }

        /// <summary>
        /// Copies values into this step's own lists, so changing the new step leaves the source
        /// step intact and _steps stays a true history.
        /// </summary>
        public void CreateFromStep(Step step)
        {
            SetPrizes(step._prizes);
            SetCounts(step._prizeCount.ToArray());
        }

        /// <summary>
        /// Debug text such as "Wild 1:40 1:20 …", giving count:multiplier for each slot.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(this._prize.ToString() + " ");
            for (int i = 0; i < _prizes.Count; i++)
            {
                builder.Append($"{_prizeCount[i]}:{_prizes[i]} ");
            }
            return builder.ToString();
        }
    }

    /// <summary>
    /// Fixed number of PlayGame iterations, so the picks made plus the unrevealed draws made
    /// afterwards total 25.
    /// </summary>
    private const int TOTAL_PRIZES_COUNT = 25;
    /// <summary>
    /// Hits a slot needs to win, unless a num_to_complete line overrides it.
    /// </summary>
    public const int NUM_TO_COMPLETE_DEFAULT = 4;
    private const float BUMP_MULTIPLIER = 1.5f;

    /// <summary>
    /// When true, picks are read from _forcedGame._reelShiftNewReelSymbols cast to Prize instead of
    /// being drawn at random.
    /// </summary>
    private bool _useServerSpins;
    private ServerSpin _forcedGame;

    public double _totalWinnings;
    /// <summary>
    /// _steps[0] is the state before any pick, so _steps.Count - 1 is the number of picks made.
    /// </summary>
    public List<Step> _steps { get; private set; }
    public List<Prize> _unrevealedPrizes { get; private set; }
    /// <summary>
    /// Weighted bag; random-mode picks and every unrevealed prize are drawn from it.
    /// </summary>
    URandom.ShuffleBagCollection<Prize> _weights;
    /// <summary>
    /// When positive, replaces the last bet as the base that multipliers apply to.
    /// </summary>
    public double PrizeBase { get; private set; }
    public int _numToComplete { get; private set; }

    /// <summary>
    /// Static override applied to every pick of the next game built; the constructor resets it to
    /// None, so it affects only one game.
    /// </summary>
    public static Prize _forcedPrize;

    /// <summary>
    /// Bet multipliers per slot, in slot order; a "weights" line in the data replaces the whole
    /// list.
    /// </summary>
    public List<double> INITIAL_PRIZES = new List<double>()
    {
        40, 20, 10, 5
    };
    /// <summary>
    /// Draw weights per pick type; FifthPrize is absent, so by default it is never drawn. Wild
    /// carries weight 1 of a total of 25.
    /// </summary>
    private Dictionary<Prize, int> INITIAL_WEIGHTS = new Dictionary<Prize, int>()
    {
        { Prize.Wild, 1 },
        { Prize.Bump, 2 },
        { Prize.FirstPrize, 4 },
        { Prize.SecondPrize, 4 },
        { Prize.ThirdPrize, 6 },
        { Prize.FourthPrize, 8 },
    };

    public ClueBonusGameModel(string weightsData, bool useCustomBonusFromSymbolsPrizeBase = false)
    {
        // Set before ReadWeights so that a num_to_complete line can override it.
        _numToComplete = NUM_TO_COMPLETE_DEFAULT;
        _useServerSpins = MiniGameBase.UseServerSpins();
        double winRatio = 0;
        if (_useServerSpins)
        {
            _forcedGame = MiniGameBase.GetRandomGame(0);
            winRatio = _forcedGame.GetRoundedWinRatio();
            if (!SlotMachine.instance._simulatorSkipLogs)
            {
                FC.Debug.Log("bonus game win ratio = " + winRatio);
            }
        }

        // ReadWeights fills the tables that InitialStep and CreateBag read, and PlayGame needs
        // both the first step and the bag.
        ReadWeights(weightsData);
        InitialStep();
        CreateBag();
        PlayGame();
        // PrizeBase is set after play but before DeterminePrize, which reads it through
        // GetBetAmount.
        if (useCustomBonusFromSymbolsPrizeBase)
        {
            var customBonusFromSymbols = SlotMachine.instance._model.GetCustomMechanics<CustomBonusFromSymbols>();
            if (customBonusFromSymbols != null)
            {
                PrizeBase = customBonusFromSymbols._bonusAmount;
                // The stored bonus amount is reset unless this is a simulator run with a tracker
                // whose _bonus100 is set; in that case it is reset only at _bonusIndex 99.
                if (!SlotMachine.instance._gameplaySimulator || DebugGameplayTracker.instance == null || !DebugGameplayTracker.instance._bonus100 || DebugGameplayTracker.instance._bonusIndex == 99)
                {
                    customBonusFromSymbols.ResetBonusAmount();
                }
            }
        }
        DeterminePrize();
        // Clears the static override so that the next game picks normally.
        _forcedPrize = Prize.None;

        if (_useServerSpins)
        {
            // Recomputes the achieved ratio from this game's winnings and passes it to
            // VerifyWinRatio together with the forced game's ratio.
            double pick2012WinRatio = _totalWinnings / GetBetAmount();
            MiniGameBase.VerifyWinRatio(pick2012WinRatio, winRatio);
        }
    }

    /// <summary>
    /// Reads text lines: "#" comments, "weights m1 m2 …" for slot multipliers, "num_to_complete N",
    /// and "&lt;prizename&gt; weight" for draw weights.
    /// </summary>
    void ReadWeights(string weightsData)
    {
        // Null data keeps the built-in tables.
        if (weightsData == null)
        {
            return;
        }
        //prep
        INITIAL_WEIGHTS.Clear();
        // Both tables are cleared once data is given, so data without a weights line leaves every
        // slot at a multiplier of 0.
        INITIAL_PRIZES.Clear();

        var lines = weightsData.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
        var lineNum = 0;
        foreach (var line in lines)
        {
            lineNum++;
            if (line.StartsWith("#") || line == string.Empty)
                continue;
            var split = line.Split(HelperMethods.SPLIT_COMMA_OR_SPACE, System.StringSplitOptions.RemoveEmptyEntries);
            if (line.StartsWith("weights"))
            {
                //skip 1st
                for (var index = 1; index < split.Length; index++)
                {
                    // "weights 40 20 10 5" gives INITIAL_PRIZES {40,20,10,5}; int.Parse throws on
                    // a fractional value.
                    INITIAL_PRIZES.Add(int.Parse(split[index]));
                }
            }
            else if (line.StartsWith("num_to_complete"))
            {
                _numToComplete = int.Parse(split[1]);
            }
            else //one of the prizes
            {
                Prize prize = Prize.None;
                var prizeCount = 1;
                if (line.StartsWith("wild"))
                {
                    prize = Prize.Wild;
                }
                else if (line.StartsWith("bump"))
                {
                    prize = Prize.Bump;
                }
                else if (line.StartsWith("firstprize"))
                {
                    prize = Prize.FirstPrize;
                }
                else if (line.StartsWith("secondprize"))
                {
                    prize = Prize.SecondPrize;
                }
                else if (line.StartsWith("thirdprize"))
                {
                    prize = Prize.ThirdPrize;
                }
                else if (line.StartsWith("fourthprize"))
                {
                    prize = Prize.FourthPrize;
                }
                else if (line.StartsWith("fifthprize"))
                {
                    prize = Prize.FifthPrize;
                }
                // An unrecognised name still parses its second token but is dropped by the None
                // check; a missing token makes split[1] throw, and a repeated name makes
                // Dictionary.Add throw.
                prizeCount = int.Parse(split[1]);
                if (prize != Prize.None)
                    INITIAL_WEIGHTS.Add(prize, prizeCount);
            }
        }
    }

    void InitialStep()
    {
        _steps = new List<Step>();
        Step initialStep = new Step();
        initialStep.SetPrizes(INITIAL_PRIZES);
        _steps.Add(initialStep);
    }

    void CreateBag()
    {
        // In play mode the bag uses the shared game RNG; outside play mode it uses a generator
        // seeded from the current tick count.
        if (Application.isPlaying)
        {
            _weights = new URandom.ShuffleBagCollection<Prize>(Brain.instance._rnd._rand);
        }
        else
        {
            int seed = (int)DateTime.UtcNow.Ticks;
            UnityRandom unityRandom = new UnityRandom(seed);
            _weights = new URandom.ShuffleBagCollection<Prize>(unityRandom._rand);
        }

        foreach (KeyValuePair<Prize, int> weightPair in INITIAL_WEIGHTS)
        {
            _weights.Add(weightPair.Key, weightPair.Value);
        }

        // Each forced pick is removed from the bag, so the later unrevealed draws come only from
        // what remains; DoneRemoving is called once, after all removals.
        if (_useServerSpins)
        {
            for (var i = 0; i < _forcedGame._reelShiftNewReelSymbols.Length; i++)
            {
                Prize pick1 = (Prize)_forcedGame._reelShiftNewReelSymbols[i];
                _weights.Remove(pick1);
                if (!SlotMachine.instance._simulatorSkipLogs)
                {
                    FC.Debug.Log("pick " + i + " = " + pick1);
                }
            }

            _weights.DoneRemoving();
        }
    }

    /// <summary>
    /// Example with target 4: picks First, First, Wild, First give counts {4,1,1,1,1} after four
    /// picks, and the remaining 21 iterations each draw one unrevealed prize.
    /// </summary>
    void PlayGame()
    {
        _unrevealedPrizes = new List<Prize>();
        Step currentStep = _steps[0]; //current state of steps
        var gameComplete = false;
        var count = 0; //keep track of steps taken
        // If no slot reaches the target within 25 picks, the last step has no winning slot and
        // DeterminePrize pays 0.
        while (count < TOTAL_PRIZES_COUNT) //can only play for a certain number of turns
        {
            count++;
            if (gameComplete) //add the rest of the unrevealed ones to the array if gameComplete
            {
                _unrevealedPrizes.Add(_weights.Next());
            }
            else if (!gameComplete)
            {
                //clone the next step
                Step nextStep = new Step();
                nextStep.CreateFromStep(currentStep);

                //get the next prize if the game is not complete
                if (_useServerSpins)
                {
                    // count - 1 is the zero-based pick number, so the forced array needs at least
                    // as many entries as there are picks until completion.
                    nextStep._prize = (Prize)_forcedGame._reelShiftNewReelSymbols[count - 1];
                }
                else
                {
                    nextStep._prize = _weights.Next();
                }
                // The static override takes precedence over both the forced and the random pick.
                if (_forcedPrize != Prize.None)
                    nextStep._prize = _forcedPrize;

                //determine the action taken
                switch (nextStep._prize)
                {
                    case Prize.Wild:
                        nextStep.IncrementCounts(); //add counts to all prize slot
                        break;
                    case Prize.Bump:
                        nextStep.MultiplyPrizes(BUMP_MULTIPLIER); //increase prizes by 50%
                        break;
                    case Prize.FirstPrize:
                        nextStep.IncrementCountAt(0);
                        break;
                    case Prize.SecondPrize:
                        nextStep.IncrementCountAt(1);
                        break;
                    case Prize.ThirdPrize:
                        nextStep.IncrementCountAt(2);
                        break;
                    case Prize.FourthPrize:
                        nextStep.IncrementCountAt(3);
                        break;
                    case Prize.FifthPrize:
                        nextStep.IncrementCountAt(4);
                        break;
                }
                //add step
                _steps.Add(nextStep);
                currentStep = nextStep;
                //determine is game is complete
                if (GameComplete(currentStep))
                {
                    gameComplete = true;
                }
            }
        }
    }

    /// <summary>
    /// Falls back to 1000 outside play mode.
    /// </summary>
    double GetBetAmount()
    {
        double resultAmount = 1000;
        if (Application.isPlaying)
        {
            resultAmount = PrizeBase > 0 ? PrizeBase : Brain.instance._slotMachineModel._lastBetAmount;
        }

        return resultAmount;
    }

    /// <summary>
    /// Pays the first slot whose count equals the target in the final step, e.g. bet 1000 on slot 0
    /// at 40 after one Bump (60) gives 60000.
    /// </summary>
    void DeterminePrize()
    {
        double betAmount = GetBetAmount();
        Step step = _steps[_steps.Count - 1];
        double prize = 0;
        Prize winPrize = Prize.None;
        for (int i = 0; i < step._prizeCount.Count; i++)
        {
            if (step._prizeCount[i] == _numToComplete)
            {
                prize = step._prizes[i];
                // This is the last pick made, which can be Wild rather than the slot's own prize;
                // it is used only in the log.
                winPrize = step._prize;
                break;
            }
        }
        _totalWinnings = betAmount * prize;
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            FC.Debug.Log("_totalWinnings=" + _totalWinnings.ToString("N0") + ", betAmount=" + betAmount.ToString("N0") + ", winRatio=" + prize.ToString("N2") + ", winPrize=" + winPrize + ", steps=" + _steps.Count + ", _numToComplete=" + _numToComplete);
        }
    }

    /// <summary>
    /// Equality is enough: counts rise by at most one per pick, and play stops at the first match.
    /// </summary>
    bool GameComplete(Step step)
    {
        for (int i = 0; i < step._prizeCount.Count; i++)
        {
            if (step._prizeCount[i] == _numToComplete)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the lowest matching slot, the same one DeterminePrize pays, or -1 when no slot is
    /// complete.
    /// </summary>
    public int WinIndex(Step step)
    {
        for (int i = 0; i < step._prizeCount.Count; i++)
        {
            if (step._prizeCount[i] == _numToComplete)
            {
                return i;
            }
        }
        return -1;
    }
}
