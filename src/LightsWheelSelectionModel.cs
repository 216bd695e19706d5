using System;
using UnityEngine;

/// <summary>
/// Holds the wheel's prize table and the outcome of every spin, all fixed in the constructor before
/// anything is shown.
/// </summary>
public class LightsWheelSelectionModel
{
    public URandom.ShuffleBagCollection<int> _prizeWeights;
    public LightSelectionPrizeData[] _prizes;
    public int[] _selectionOrder;
    public int _prizeShortNotationNumberIndex;
    public int[] _winningSelections;
    public double _totalWinnings;
    public int[] _spinsToBonusCount;

    private double _lastBetAmount;

    public class LightSelectionPrizeData
    {
        public string _type;
        public double _value;
        public double _baseValue;
        public int _weight;

        public LightSelectionPrizeData(string type, double value)
        {
            _type = type;
            _value = value;
        }
    }

    /// <summary>
    /// Parsing must run before CalculateTotalSpins, because the spin count is read from the
    /// _spinsToBonusCount row that ParseWeightsFile fills in.
    /// </summary>
    public LightsWheelSelectionModel(string weights)
    {
        _lastBetAmount = SlotMachine.instance._model._lastBetAmount;
        ParseWeightsFile(weights);
        
        // The spin count depends on how many free spins the current spin awarded, so the model
        // must be built after that spin result exists.
        var numSpins = CalculateTotalSpins();

        _winningSelections = new int[numSpins];
            
        // Initially assume we will randomly pick the winnings.
        // The next code will check if we are using server spins, in which case the selections have already been made,
        // and we will use the ones defined in the server spin.
        byte[] serverSpinSelections = null;
        if (ServerSpinsManager.UseServerSpins)
        {
            ServerSpin currentSpin = ServerSpinsManager.GetLinkedNextSpin();
            if (currentSpin == null)
            {
                ZENLANIX.Debug.LogError("LightsWheelSelectionModel: Wheel selection data not found in server spin");
            }
            else
            {
                serverSpinSelections = currentSpin._bonusWheelSelections;
                // A length mismatch is only logged. A shorter server array has its missing entries
                // picked at random in the loop below, and a longer one has its extra entries ignored.
                if (serverSpinSelections.Length != numSpins)
                {
                    ZENLANIX.Debug.LogError("LightsWheelSelectionModel: Wrong number of selections");
                }
            }
        }
        
        for (int i = 0; i < numSpins; ++i)
        {
            bool selectedFromServerSpin = false;
            
            // Assume the selection is random and choose from available weights.
            int winningSelection = _prizeWeights.Next();
            
            // If we have a server spin it might be overriding the random selection,
            // so lets check what we have.
            if (serverSpinSelections != null && i < serverSpinSelections.Length)
            {
                // Server values are used directly as indexes into _prizes. An index outside the
                // prize table throws.
                winningSelection = serverSpinSelections[i];
                selectedFromServerSpin = true;
            }

            _winningSelections[i] = winningSelection;
            double prizeAmount = _prizes[winningSelection]._value;
            // The total is the sum of bet-scaled prize values, so it already reflects the current
            // bet.
            _totalWinnings += prizeAmount;

            if (selectedFromServerSpin)
            {
                ZENLANIX.Debug.Log(string.Format("Wheel selection from server spin. idx: {0}, prizeAmount: {1}", winningSelection, prizeAmount));
            }
        }
    }

    private void ParseWeightsFile(string data)
    {
        // For empty data the model stays unparsed, and CalculateTotalSpins then fails on the null
        // _spinsToBonusCount.
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        // The file needs at least four non-empty lines: amounts, weights, labels, and
        // spins-to-bonus counts. Blank lines are dropped before the rows are indexed.
        string[] lines = data.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        string[] amounts = lines[0].Split(',');
        string[] weights = lines[1].Split(',');
        string[] labels = lines[2].Split(',');
        string[] spinsToBonusCount = lines[3].Split(',');

        // The weight and label rows must have at least as many entries as the amounts row, or the
        // indexing below throws.
        int len = amounts.Length;
        _prizeWeights = new URandom.ShuffleBagCollection<int>(0, Brain.instance._rnd._rand);
        _prizes = new LightSelectionPrizeData[len];

        // We need to scale the amounts to be relative from the base bet, so we can display the
        // correct prize based on the player's bet.
        float baseBet = HelperMethods.GetBaseBet(SlotMachine.instance._themeConfig);
        double minPrize = Double.MaxValue;
        for (int i = 0; i < len; ++i)
        {
            double baseAmount = Double.Parse(amounts[i], System.Globalization.CultureInfo.InvariantCulture);
            // The amount is scaled by the ratio of the bet to the base bet. For example, base
            // amount 50, base bet 25 and a bet of 100 give 100 × (50 / 25) = 200.
            double appliedAmount = _lastBetAmount * (baseAmount / baseBet);
            int weight = Int32.Parse(weights[i]);
            string label = labels[i];

            _prizes[i] = new LightSelectionPrizeData(label, appliedAmount)
            {
                _baseValue = baseAmount,
                _weight = weight
            };

            // The bag holds prize indexes, so Next() returns a position in _prizes.
            _prizeWeights.Add(i, weight);

            if (appliedAmount < minPrize)
            {
                minPrize = appliedAmount;
            }
        }

        // One short-notation index is taken from the smallest prize, so that all prizes can be
        // displayed in the same notation.
        HelperMethods.ConvertToShortNumberNotation(minPrize, out _prizeShortNotationNumberIndex, -1);

        len = spinsToBonusCount.Length;
        _spinsToBonusCount = new int[len];
        for (int i = 0; i < len; ++i)
        {
            _spinsToBonusCount[i] = Int32.Parse(spinsToBonusCount[i]);
        }
    }

    private int CalculateTotalSpins()
    {
        int numSpins = 1;
        // This uses the count from the first free-spins payline. It must be a valid index into the
        // _spinsToBonusCount row.
        int freeSpinsAwarded = SlotMachine.instance._model._currentSpinResultSummary._freeSpinsPaylines[0]._count;

        // Out-of-range counts, including negative ones, are only logged, and the wheel falls back
        // to a single spin.
        if (freeSpinsAwarded > _spinsToBonusCount.Length - 1 
            || freeSpinsAwarded < 0)
        {
            ZENLANIX.Debug.LogError("LightsWheelSelectionModel: Somehow we trying to do the selection screen with " + freeSpinsAwarded + "free spins??");
        }
        else
        {
            numSpins = _spinsToBonusCount[freeSpinsAwarded];
        }

        return numSpins;
    }
}
