/*
 * Accumulates per-run slot statistics by listening to SlotMachine spin events between AddCallbacks
 * and RemoveCallbacks. OnSpinStarted records paid bets and spin counts. OnEndOfSpinSequenceDone
 * routes each finished sequence's payout into the Stat for its spin type, refreshes the balance
 * and, in a bankroll test, triggers server saves and run completion. Other code feeds in bonus,
 * quest and dynamic-tuning amounts and the balance range. The output methods render every Stat as
 * text, with return-to-player ratios measured against _creditsSpent.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BankrollStats
{
    /// <summary>
    /// Copied from the credit balance at each sequence end and reported as the final credits.
    /// </summary>
    public double _credits;
    /// <summary>
    /// Sum of bet amounts of paid spins only. It is the denominator of every Rtp figure.
    /// </summary>
    public double _creditsSpent;

    public double _minCredits;
    public double _maxCredits;

    /// <summary>
    /// Amount counts paid spins only, while Count counts every spin started (see OnSpinStarted).
    /// </summary>
    public Stat _spins;
    /// <summary>
    /// Count is the number of paid spins; hits are those paid spins whose result summary reports
    /// free spins won.
    /// </summary>
    public Stat _freeSpinSequences;

    public Stat _paidWinnings;
    public Stat _freeWinnings;
    public Stat _specialWinnings;
    /// <summary>
    /// Five slots, one per bonus game id 0 to 4, selected through SetCurrentBonusGame.
    /// </summary>
    public Stat[] _bonusWinnings;
    public Stat _dynamicTuningDiff;
    public Stat _questWinnings;

    /// <summary>
    /// Receives Bonus-type sequence payouts and AddBonusWinnings. It is null until
    /// SetCurrentBonusGame is called or AddBonusWinnings falls back to slot 0.
    /// </summary>
    private Stat _currentBonusGame;

    public int _bet;
    public bool _bankrupt;

    private int _runIndex;

    /// <summary>
    /// Rebuilt on every read, so it is always current. Quest rewards and the dynamic tuning diff
    /// are excluded, and the fixed indices require exactly five bonus slots.
    /// </summary>
    public Stat _totalWinnings
    {
        get
        {
            return Stat.AddStats(
                "Total Winnings",
                Stat.DisplayStats.All,
                _paidWinnings,
                _freeWinnings,
                _specialWinnings,
                _bonusWinnings[0],
                _bonusWinnings[1],
                _bonusWinnings[2],
                _bonusWinnings[3],
                _bonusWinnings[4]);
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance. It is set here when a bankroll test asks for a
    /// server save.
    /// </summary>
    public static bool _waitingForSave;

    public BankrollConfig _config { get; private set; }

    public bool _bankrollTest { get; private set; }
    public bool _addSpinPayoutToBonus;

    /// <summary>
    /// The flags passed to each Stat decide which fields its GetOutput prints; bonus stats, for
    /// example, show only amount, hits and Rtp.
    /// </summary>
    public BankrollStats(BankrollConfig config, int runIndex, bool bankrollTest)
    {
        _config = config;
        _runIndex = runIndex;
        _bankrollTest = bankrollTest;

        _spins = new Stat("Spins", Stat.DisplayStats.Amount | Stat.DisplayStats.Count);
        _freeSpinSequences = new Stat("Free Spin Sequences", Stat.DisplayStats.Hits | Stat.DisplayStats.HitRate);

        _paidWinnings = new Stat("Paid Winnings", Stat.DisplayStats.All);
        _freeWinnings = new Stat("Free Winnings", Stat.DisplayStats.All);
        _specialWinnings = new Stat("Special Winnings", Stat.DisplayStats.All);
        _bonusWinnings = new Stat[5];
        for (int i = 0; i < _bonusWinnings.Length; ++i)
        {
            _bonusWinnings[i] = new Stat("Bonus" + (i + 1) + " Winnings", Stat.DisplayStats.Amount | Stat.DisplayStats.Hits | Stat.DisplayStats.Rtp);
        }
        _dynamicTuningDiff = new Stat("Dynamic Tuning Diff", Stat.DisplayStats.All);
        _questWinnings = new Stat("Quest Rewards", Stat.DisplayStats.Amount | Stat.DisplayStats.Count | Stat.DisplayStats.Rtp);
    }

    /// <summary>
    /// Must be balanced by RemoveCallbacks. Subscribing twice would run each handler twice per
    /// event and double every count.
    /// </summary>
    public void AddCallbacks()
    {
        SlotMachine machine = SlotMachine.instance;
        machine.OnSpinStarted += OnSpinStarted;
        machine.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
    }

    public void RemoveCallbacks()
    {
        SlotMachine machine = SlotMachine.instance;
        machine.OnSpinStarted -= OnSpinStarted;
        machine.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
    }

    /// <summary>
    /// id indexes the five bonus slots, so it must be 0 to 4.
    /// </summary>
    public void SetCurrentBonusGame(int id)
    {
        _currentBonusGame = _bonusWinnings[id];
    }

    /// <summary>
    /// Reads the model's spin type and result summary as they stand when the spin starts.
    /// </summary>
    private void OnSpinStarted()
    {
        SlotMachineModel model = SlotMachine.instance._model;

        SlotMachineModel.SpinType type = model._spinType;
        if (type == SlotMachineModel.SpinType.Paid)
        {
            _creditsSpent += SlotMachine.instance._model._currentBetAmount;
        }

        // current number of spins taking place
        _spins.Add(type == SlotMachineModel.SpinType.Paid ? 1 : 0);

        // number of spins that triggered free spin eventually
        if (type == SlotMachineModel.SpinType.Paid)
        {
            _freeSpinSequences.Add(model._currentSpinResultSummary.WonFreeSpins() ? 1 : 0);
        }
    }

    private void OnEndOfSpinSequenceDone()
    {
        SlotMachineModel model = SlotMachine.instance._model;
        SpinResultSummary spinResults = model._currentSpinResultSummary;

        Stat winningsStat = null;
        // Spin types not listed leave winningsStat null, so nothing is recorded for them.
        switch (spinResults._spinType)
        {
            case SlotMachineModel.SpinType.Paid:
                winningsStat = _paidWinnings;
                break;
            case SlotMachineModel.SpinType.FreeSpin:
                winningsStat = _freeWinnings;
                break;
            case SlotMachineModel.SpinType.Special:
                winningsStat = _specialWinnings;
                break;
            case SlotMachineModel.SpinType.Bonus:
                winningsStat = _currentBonusGame;
                break;
        }

        if (winningsStat != null)
        {
            // Free-spin carry-over is credited to the sequence together with its payout.
            double totalWinnings = spinResults._totalPayout + spinResults._freeSpinCarryOver;
            winningsStat.Add(totalWinnings);

            // Add counts only positive amounts as hits. So a zero-pay sequence that awarded free
            // spins, or that played a minigame in a bankroll test with _bonusCountsAsHit, is given
            // its hit here; the && terms bind before ||.
            if (totalWinnings == 0)
            {
                if (spinResults._freeSpins > 0 || _bankrollTest && _config._bonusCountsAsHit && spinResults._minigamePlays > 0)
                {
                    winningsStat.AddHits(1);
                }
            }
        }

        _credits = CreditBalance.instanceTotalCredits._actualCredits;

        // Both checks run after the balance refresh. A sequence that reaches the spin limit can
        // still request its save first.
        if (_bankrollTest)
        {
            // Save at save condition
            if (_config.SaveConditionMet())
            {
                _waitingForSave = true;
                DataPersister.instance.SaveToServer(true, true, true);
            }

            if (MaxSpinsReached())
            {
                DebugGameplayTracker.instance.CompleteRun();
            }
        }
    }

    /// <summary>
    /// With no bonus game selected, the amount goes to the first bonus slot, which then stays
    /// selected.
    /// </summary>
    public void AddBonusWinnings(double winnings)
    {
        if (_currentBonusGame == null)
        {
            _currentBonusGame = _bonusWinnings[0];
        }
        _currentBonusGame.Add(winnings);
    }

    public void AddDynamicTuningAmount(double winnings)
    {
        _dynamicTuningDiff.Add(winnings);
    }

    public void AddQuestWinnings(double winnings)
    {
        _questWinnings.Add(winnings);
    }


    /// <summary>
    /// Compares paid spins (_spins._amount), not all spins, against _maxSpins. Always false outside
    /// a bankroll test.
    /// </summary>
    public bool MaxSpinsReached()
    {
        return _bankrollTest && _spins._amount >= _config._maxSpins;
    }

    public void UpdateBalanceRange(double min, double max)
    {
        _minCredits = min;
        _maxCredits = max;
    }

    /// <summary>
    /// Full report that prints every stat even when it has no hits. The Rtp ratios are double
    /// divisions, so with nothing spent they show infinity or NaN instead of throwing.
    /// </summary>
    public string GetOutputString()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0}: {1:N0}\n", "Run Index", _runIndex);
        sb.AppendFormat("{0}: {1:N0}\n", "Start Credits", _config._startCredits);
        sb.AppendFormat("{0}: {1:N0}\n", "Final Credits", _credits);
        sb.AppendFormat("{0}: {1:N0}\n", "Min Credits", _minCredits);
        sb.AppendFormat("{0}: {1:N0}\n", "Max Credits", _maxCredits);
        sb.AppendFormat("{0}: {1:N0}\n", "Credits Spent", _creditsSpent);

        sb.AppendLine(_spins.GetOutput());
        sb.AppendLine(string.Empty);
        sb.AppendLine(_freeSpinSequences.GetOutput());
        sb.AppendLine(_totalWinnings.GetOutput(_creditsSpent));
        sb.AppendLine(_paidWinnings.GetOutput(_creditsSpent));
        sb.AppendLine(_freeWinnings.GetOutput(_creditsSpent));
        sb.AppendLine(_specialWinnings.GetOutput(_creditsSpent));
        for (int i = 0; i < _bonusWinnings.Length; ++i)
        {
            sb.AppendLine(_bonusWinnings[i].GetOutput(_creditsSpent));
        }
        sb.AppendLine(string.Empty);
        sb.AppendLine(_questWinnings.GetOutput(_creditsSpent));
        sb.AppendLine(_dynamicTuningDiff.GetOutput(_creditsSpent));

        return sb.ToString();
    }

    /// <summary>
    /// Compact report. Stats with no hits are left out, and detail fields depend on the tracker's
    /// _detailedOutput. Bonus lines use GetOutput's default and are always detailed.
    /// </summary>
    public string GetGameOutput()
    {
        bool detailedOutput = DebugGameplayTracker.instance != null && DebugGameplayTracker.instance._detailedOutput;

        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("{0}: {1:N0}\n", "Min Credits", _minCredits);
        sb.AppendFormat("{0}: {1:N0}\n", "Max Credits", _maxCredits);

        sb.AppendLine(_spins.GetOutput());
        sb.AppendLine(_freeSpinSequences.GetOutput());
        sb.AppendLine(_totalWinnings.GetOutput(_creditsSpent, detailedOutput));
        sb.AppendLine(_paidWinnings.GetOutput(_creditsSpent, detailedOutput));
        if (_freeWinnings._hits > 0)
        {
            sb.AppendLine(_freeWinnings.GetOutput(_creditsSpent, detailedOutput));
        }
        if (_specialWinnings._hits > 0)
        {
            sb.AppendLine(_specialWinnings.GetOutput(_creditsSpent, detailedOutput));
        }
        for (int i = 0; i < _bonusWinnings.Length; ++i)
        {
            if (_bonusWinnings[i]._hits > 0)
            {
                sb.AppendLine(_bonusWinnings[i].GetOutput(_creditsSpent));
            }
        }
        if (_questWinnings._hits > 0)
        {
            sb.AppendLine(_questWinnings.GetOutput(_creditsSpent, detailedOutput));
        }
        // Dynamic tuning amounts can be zero or negative and then register no hits, so a nonzero
        // count alone also shows the line.
        if (_dynamicTuningDiff._hits > 0 || _dynamicTuningDiff._count > 0)
        {
            sb.AppendLine(_dynamicTuningDiff.GetOutput(_creditsSpent, detailedOutput));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes the paid-spin count into _count of the free-spin-sequence and shown bonus stats, so
    /// hit percentages are per paid sequence. For example, 30 bonus hits over 1,000 paid sequences
    /// give "3.00% hits". These writes persist and change later reports.
    /// </summary>
    public string GetShortOutput()
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendLine(SlotMachine.instance._themeId);

        sb.AppendLine("Spins  : " + _spins._amount.ToString("N0"));

        sb.AppendLine("Total  : " + _totalWinnings.GetOutputShort(_creditsSpent));
        sb.AppendLine("Paid   : " + _paidWinnings.GetOutputShort(_creditsSpent));

        if (_freeWinnings._hits > 0)
        {
            _freeSpinSequences._count = _paidWinnings._count;
            sb.AppendLine("FS Seq : " + _freeSpinSequences.GetOutputShort(_creditsSpent));
            sb.AppendLine("FS     : " + _freeWinnings.GetOutputShort(_creditsSpent));
        }

        if (_specialWinnings._hits > 0)
        {
            sb.AppendLine("Special: " + _specialWinnings.GetOutputShort(_creditsSpent));
        }

        for (int i = 0; i < _bonusWinnings.Length; ++i)
        {
            if (_bonusWinnings[i]._hits > 0)
            {
                _bonusWinnings[i]._count = _paidWinnings._count;
                sb.AppendLine("Bonus" + (i + 1) + " : " + _bonusWinnings[i].GetOutputShort(_creditsSpent));
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Running total of added amounts, with a count of additions and of hits.
    /// </summary>
    public class Stat
    {
        /// <summary>
        /// Bit flags choosing which fields GetOutput prints. All (0xFF) sets every defined bit.
        /// </summary>
        [System.Flags]
        public enum DisplayStats
        {
            None =     0,
            Amount =   1 << 0,
            Hits =     1 << 1,
            Count =    1 << 2,
            HitRate =  1 << 3,
            Rtp =      1 << 4,
            All =      0xFF
        }

        public string _name;
        public double _amount;
        public int _hits;
        public int _count;

        public DisplayStats _flags;

        public Stat(string name, DisplayStats flags)
        {
            _name = name;
            _flags = flags;
        }

        /// <summary>
        /// Only positive amounts count as hits, so negative tuning diffs raise count but not hits.
        /// </summary>
        public void Add(double amount = 0)
        {
            _amount += amount;

            // how many times we've added an amount to this property
            _count++;

            // how many times we've addded a non-zero amount to this property
            if (amount > 0)
            {
                _hits++;
            }
        }

        /// <summary>
        /// Adds hits without touching amount or count, for zero-pay sequences that still count as
        /// hits.
        /// </summary>
        public void AddHits(int hits = 1)
        {
            _hits += hits;
        }

        /// <summary>
        /// The combined Stat takes the given name and flags, not those of its inputs. For example,
        /// inputs with hits 2 and 3 give 5.
        /// </summary>
        public static Stat AddStats(string name, DisplayStats flags, params Stat[] stats)
        {
            // this function is for calculating props that are equal to sum of regular
            // props such as 'Total Winnings', eg Paid + Free + Bn1 + Bn2 etc.
            // 'Total Winnings' is calculated as BankrollStat (that contains Stat class)
            
            // this function is suitable for that purpose since it adds each Stat variable
            // in Stat class separately

            // initialize Stat that will hold the combined winnings of all parts
            Stat record = new Stat(name, flags);

            for (int i = 0; i < stats.Length; ++i)
            {
                Stat stat = stats[i];
                record._amount += stat._amount;
                record._hits += stat._hits;
                record._count += stat._count;
            }

            return record;
        }

        /// <summary>
        /// True when any bit of flag is set in _flags.
        /// </summary>
        private bool HasFlag(DisplayStats flag)
        {
            return (_flags & flag) != DisplayStats.None;
        }

        /// <summary>
        /// With detailed false, only Amount and Rtp can appear. For example, amount 950 with
        /// totalAmount 1,000 prints "Rtp: 95.00%"; the default totalAmount of 0 suits only stats
        /// without the Rtp flag.
        /// </summary>
        public string GetOutput(double totalAmount = 0, bool detailed = true)
        {
            List<string> fields = new List<string>();

            if (HasFlag(DisplayStats.Amount))
            {
                fields.Add(string.Format("Amt: {0:N0}", _amount));
            }
            if (HasFlag(DisplayStats.Hits) && detailed)
            {
                fields.Add(string.Format("Hits: {0:N0}", _hits));
            }
            if (HasFlag(DisplayStats.Count) && detailed)
            {
                fields.Add(string.Format("Count: {0:N0}", _count));
            }
            if (HasFlag(DisplayStats.HitRate) && detailed)
            {
                fields.Add(string.Format("HitRate: {0:P2}", (double)_hits / _count));
            }
            if (HasFlag(DisplayStats.Rtp))
            {
                fields.Add(string.Format("Rtp: {0:P2}", _amount / totalAmount));
            }

            return _name + " - " + string.Join(", ", fields.ToArray());
        }

        /// <summary>
        /// Both values are scaled by 100 and printed with two decimals. For example, hits 25, count
        /// 100, amount 900 and total 1,000 give "25.00% hits, 90.00 rtp.".
        /// </summary>
        public string GetOutputShort(double totalAmount)
        {
            return (_hits * 100.0 / _count).ToString("N2") + "% hits, " + (_amount * 100.0 / totalAmount).ToString("N2") + " rtp.";
        }
    }
}
