/*
 * Simulates a whole pick bonus game up front from a text weight table. The constructor parses the
 * table into per-round weight lists and round settings. CalculateResults then builds and formats
 * each round's chests and draws picks until a round ends or the lives run out. The outcome is left
 * in public fields: the prizes per round, the picked chest indexes in pick order, the final
 * multiplier and the total winnings. With server spins on, a stored spin supplies the chest
 * contents and pick order instead of the random source.
 */
using NPack;
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using U = URandom.ShuffleBagCollection<int>; 
using ProgressivePick;

public class ProgressivePickGameModel
{
    /// <summary>
    /// Replaces the multiplier when a round's goodpicks target is reached.
    /// </summary>
    public const double EXCALIBUR_FINISH_MULTIPLIER = 2;

    public int _chestsNumber;
    public int _numberOfRounds = 1;
    public int _livesInitial;
    public double _winningsMultiplier;
    public bool _forceFirstGoodPick;
    public double _totalWinnings;
    public string _trackingName;
    /// <summary>
    /// One list per played round; rounds after all lives are lost get none.
    /// </summary>
    public List<List<PickChestPrize>> _allRoundsPrizes = new List<List<PickChestPrize>>();    
    /// <summary>
    /// Picked chest indexes across all rounds in pick order; chests opened by RevealAll are not
    /// enqueued.
    /// </summary>
    public Queue<int> _chestIndexesPicked = new Queue<int>();
    public List<RoundSettings> _roundSettings = new List<RoundSettings>();

    public event Action OnWeightsOut;

    Brain _brain;
    List<List<PickChestWeight>> _weights = new List<List<PickChestWeight>>();
    public static bool _fullGameTrigger = false;

    public ProgressivePickGameModel(Brain brain, string weightsData, int chestsNumber, int lives, bool forceFirstGoodPick = true)
    {
        _brain = brain;
        _chestsNumber = chestsNumber;
        _livesInitial = lives;
        _forceFirstGoodPick = forceFirstGoodPick;

        // Read the weights first
        ReadWeightTable(weightsData);

        // simulate results
        _totalWinnings = CalculateResults();
    }

    /// <summary>
    /// Rows starting with # are skipped, and blank lines are dropped by the split. A row starting
    /// with round opens a new weight list and a new RoundSettings that the following rows fill.
    /// Rows before the first round row fill a scratch list and settings that are never stored.
    /// </summary>
    void ReadWeightTable(string weightsData)
    {
        if (weightsData == null)
            return;

        string[] wrows = weightsData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        _weights.Clear();
        var thisRound = new List<PickChestWeight>();
        RoundSettings roundSetting = new RoundSettings();
        int numberOfRounds = 0;
        int rowCounter = 0;
        foreach (string str in wrows)
        {
            rowCounter++;
            if (str.StartsWith("#"))
                continue;

            string[] cols = str.Split(HelperMethods.SPLIT_COMMA_OR_SPACE, StringSplitOptions.RemoveEmptyEntries); // comma or space

            // Keyword rows are tested before weight rows, so a goodpicks row is not read as a
            // Grail weight even though it starts with g.
            if (str.StartsWith("round"))
            {
                thisRound = new List<PickChestWeight>();
                _weights.Add(thisRound);
                roundSetting = new RoundSettings();
                _roundSettings.Add(roundSetting);
                numberOfRounds++;
            }
            else if (str.StartsWith("tracking"))
            {
                if (cols.Length == 2)
                    _trackingName = cols[1];
            }
            else if (str.StartsWith("picks"))
            {
                if (cols.Length == 2)
                {
                    int picks = int.Parse(cols[1]);
                    roundSetting._picks = picks;
                }
            }
            else if (str.StartsWith("goodpicks"))
            {
                if (cols.Length == 2)
                {
                    int goodpicks = int.Parse(cols[1]);
                    roundSetting._goodpicks = goodpicks;
                }
            }
            else if (cols.Length >= 3)
            {
                PickChestWeight w = new PickChestWeight();
                w._multiplier = 1;
                if (str.StartsWith("c")) w._type = PrizeType.Coins;
                else if (str.StartsWith("s")) w._type = PrizeType.Skull;
                else if (str.StartsWith("g")) w._type = PrizeType.Grail;
                else if (str.StartsWith("n")) w._type = PrizeType.None;
                else if (str.StartsWith("f")) w._type = PrizeType.FreeSpins;
                else if (str.StartsWith("r")) w._type = PrizeType.RevealAll;
                else if (str.StartsWith("m"))
                {
                    // Multiplier. The 4th column holds how many choices it has
                    w._type = PrizeType.Multiplier;
                    // For example, m 0 1 2 2 70 3 30 adds the pairs (2,70) and (3,30) from columns
                    // 4 to 7. One value is drawn here at parse time, so every chest made from this
                    // row shares it.
                    int weights = int.Parse(cols[3]);
                    var multipliers = new U(_brain._secureRnd._rand);
                    for (int i = 4; i < weights * 2 + 4; i += 2)
                        multipliers.Add(int.Parse(cols[i]), int.Parse(cols[i + 1]));

                    w._multiplier = multipliers.Next();
                }

                float amount = float.Parse(cols[1], System.Globalization.CultureInfo.InvariantCulture);
                int q = int.Parse(cols[2]);
                w._quantity = q;
                w._amount = amount;
                if (cols[0].EndsWith("G"))
                    w._guaranteed = true;
                thisRound.Add(w);
            }
            else
            {
                ZENLANIX.Debug.LogError("Parse error at line #" + rowCounter + " : " + str);
            }
        }
        _numberOfRounds = numberOfRounds;
    }

    /// <summary>
    /// Returns the total winnings in currency units. The ratio of that total to the current bet is
    /// checked against the server spin ratio, which stays 0 without server spins.
    /// </summary>
    double CalculateResults()
    {
        var rand = _brain._secureRnd._rand;
        bool runServerSpin = false;
        byte[] expandedReels = null;
        Queue<int> replacementPicks = new Queue<int>();
        double serverSpinRatio = 0;
        // runServerSpin is false here, so UseServerSpins alone decides. A random stored bonus spin
        // gives the chest contents through its expanded reel bytes and the forced pick indexes
        // through its symbol replacements.
        if (ServerSpinsManager.UseServerSpins && !runServerSpin)
        {
            List<ServerSpin> bonusGameSpins = ServerSpinsManager.LoadSpinsForBonusGame(SlotMachine.instance._themeConfig, SlotMachine.instance._themeId + "_Bonus", 0);
            int spinCount = bonusGameSpins.Count;
            int setNumber = UnityEngine.Random.Range(0, spinCount);
            ServerSpin bandits = bonusGameSpins[setNumber];
            expandedReels = bandits._expandReels;
            serverSpinRatio = bandits.GetRoundedWinRatio();
            for (int i = 0; i < bandits._symbolReplacements.Length; i++)
            {
                replacementPicks.Enqueue((int)bandits._symbolReplacements[i]);
            }
        }

        int pickCount = 0;
        int goodPickCount = 0;
        int lives = _livesInitial;
        double totalWinnings = 0;
        // Set once per game, not per round, so a multiplier won in one round also scales later
        // rounds.
        _winningsMultiplier = 1;

        int roundNr;
        for (roundNr = 0; roundNr < _numberOfRounds; roundNr++)
        {
            var prizes = CreatePrizesForRound(roundNr, expandedReels);
            FormatPrizeStrings(prizes);
            _allRoundsPrizes.Add(prizes);
            int pc = prizes.Count;

            bool lastRound = false;
            PickChestPrize pcp;
            int roundPickCount = 0;
            while (!lastRound)
            {
                bool chosenFreshPick = false;
                int randomRejectCounter = 0;
                int i;
                // Forced picks are used first, then random indexes. A prize already given is
                // redrawn, and so is a Skull on the game's first pick when _forceFirstGoodPick is
                // set. After 1000 rejections the last drawn prize is taken as it is.
                do
                {
                    if (replacementPicks != null && replacementPicks.Count > 0)
                        i = replacementPicks.Dequeue();
                    else
                        i = (int)rand.NextUInt32(0, (uint)pc);
                    pcp = prizes[i];
                    chosenFreshPick = !pcp._isGiven;
                    if (_forceFirstGoodPick && pickCount == 0 && pcp._type == PrizeType.Skull) // Prevent new players from losing 
                        chosenFreshPick = false; // Reject Skulls on the very first pick only 
                    randomRejectCounter++;
                    if (randomRejectCounter > 1000)
                    {
                        ZENLANIX.Debug.Log("ProgressivePickGameModel: Something wrong in while loop when picking prizes, breaking.");
                        break;
                    }
                }
                while (!chosenFreshPick);

                roundPickCount++;
                pickCount++;
                _chestIndexesPicked.Enqueue(i);
                pcp._isGiven = true;

                // Skull costs a life but still adds its amount. None and unlisted types only use
                // up a pick and do not count as good picks.
                switch (pcp._type)
                {
                    case PrizeType.Coins: case PrizeType.Diamonds:
                        totalWinnings += pcp._amount;
                        goodPickCount++;
                        break;
                    case PrizeType.Skull:
                        totalWinnings += pcp._amount;
                        lives--;
                        break;
                    case PrizeType.Grail:
                        totalWinnings += pcp._amount;
                        goodPickCount++;
                        lastRound = true;
                        break;
                    case PrizeType.Multiplier:
                        _winningsMultiplier *= pcp._multiplier;
                        totalWinnings += pcp._amount;
                        goodPickCount++;
                        break;
                    case PrizeType.FreeSpins:
                        goodPickCount++;
                        // The prize amount, truncated to int, becomes the slot machine's bonus
                        // free spins and is not added to winnings.
                        _brain._slotMachine._bonusGameFreeSpins = (int)pcp._amount;
                        break;
                    case PrizeType.RevealAll:
                        totalWinnings += pcp._amount;
                        goodPickCount++;

                        // Opens every remaining Coins or Diamonds chest and adds its amount; these
                        // are marked given but not enqueued.
                        for (int j = 0; j < pc; j++)
                        {
                            var p = prizes[j];
                            if (!p._isGiven && (p._type == PrizeType.Coins || p._type == PrizeType.Diamonds))
                            {
                                p._isGiven = true;
                                totalWinnings += p._amount;
                            }
                        }
                        lastRound = true;
                        break;
                }

                // Losing the last life stops picking before the round-end checks run.
                if (lives <= 0)
                    break;

                // A setting of -1 means no pick cap.
                if (_roundSettings[roundNr]._picks != -1)
                {
                    if (roundPickCount >= _roundSettings[roundNr]._picks)
                        lastRound = true;
                }

                if (_roundSettings[roundNr]._goodpicks != -1)
                {
                    // goodPickCount is not reset per round, so the game-wide count is compared
                    // here. The multiplier is set to 2, not multiplied by it.
                    if (goodPickCount == _roundSettings[roundNr]._goodpicks)
                    {
                        lastRound = true;
                        _winningsMultiplier = EXCALIBUR_FINISH_MULTIPLIER;
                    }
                }
            }

            // The multiplier scales the whole running total. Example: 100 in round one with x3
            // gives 300; adding 50 in round two gives 350, and the still-set x3 makes it 1050.
            totalWinnings *= _winningsMultiplier;

            if (lives <= 0)
                break;
        }

        if (!SlotMachine.instance._simulatorSkipLogs)
            ZENLANIX.Debug.Log("ProgressivePickGameModel: Total Winnings: " + totalWinnings + " from " + pickCount + " chests.");

        // Win ratio relative to the current bet
        double totalWin = totalWinnings / SlotMachine.instance._model._currentBetAmount;

        MiniGameBase.VerifyWinRatio(totalWin, serverSpinRatio);

        return totalWinnings;
    }

    /// <summary>
    /// Returns null after raising OnWeightsOut when the round has no weight list. With playback
    /// bytes, each byte indexes the round's weight list and yields one chest, so the chest count is
    /// the byte count, not _chestsNumber.
    /// </summary>
    List<PickChestPrize> CreatePrizesForRound(int currentRound, byte[] playbackPicks = null)
    {        
        if (currentRound >= _weights.Count)
        {
            if (OnWeightsOut != null)
                OnWeightsOut();
            return null;
        }

        if (playbackPicks != null && playbackPicks.Length > 0)
        {
            List<PickChestPrize> pickPrizes = new List<PickChestPrize>();
            for (int i = 0; i < playbackPicks.Length; i++)
            {
                byte pick = playbackPicks[i];
                pickPrizes.Add(GetPrizeForWeight(_weights[currentRound][pick], pick));
            }
            return pickPrizes;
        }

        var pcpw = new List<PickChestPrize>();
        int guaranteedQuantity = 0;

        // create the chest weights = size of chests
        // note the 2 passes here - so we can gurrantee min # of prizes
        var prizes = new URandom.ShuffleBagCollection<PickChestPrize>(_brain._secureRnd._rand);
        var shallFlood = new URandom.ShuffleBagCollection<PickChestPrize>(_brain._secureRnd._rand); // no guaranteed

        // Each weight row adds _quantity prizes, into prizes when guaranteed and into shallFlood
        // otherwise, and each prize keeps the row's index.
        for (int i = 0; i < _weights[currentRound].Count; i++)
        {
            var w = _weights[currentRound][i];

            // add specific chests for number of specific weight
            for (int j = 0; j < w._quantity; j++)
            {
                var prize = GetPrizeForWeight(w, i);

                if (w._guaranteed)
                {
                    guaranteedQuantity++;
                    prizes.Add(prize);
                }
                else
                    shallFlood.Add(prize);
            }
        }

        // fill out the chest with guaranteed atleast
        for (int i = guaranteedQuantity; i < _chestsNumber; i++)
        {
            // Tops up with non-guaranteed prizes: 9 chests with 3 guaranteed draws 6. With more
            // guaranteed prizes than chests, none are drawn.
            if (shallFlood.Size > 0)
                prizes.Add(shallFlood.Next());
        }

        // copy out the weighted chest
        for (int i = 0; i < _chestsNumber; i++)
        {
            // Drawing from the mixed bag puts guaranteed and filler prizes in random chest order.
            var prize = prizes.Next();
            
            if (prizes.Size > 0) // "not empty" 
                pcpw.Add(prize);
        }

        if (!_brain._slotMachineModel.SimulatorRunning())
            ZENLANIX.Debug.LogFormat("ProgressivePickGameModel.CreatePrizesForRound: generated prizes {0} for round {1}", JsonWriter.Serialize(pcpw), currentRound.ToString());
        return pcpw;
    }

    /// <summary>
    /// Only Coins, Multiplier and Skull get an amount: the weight's amount times the last bet, or
    /// times the tournament base points for that bet. Example: a Coins amount of 2.5 at a last bet
    /// of 40 gives 100.
    /// </summary>
    PickChestPrize GetPrizeForWeight(PickChestWeight w, int prizeIndex)
    {
        var prize = new PickChestPrize
        {
            _weightIndex = prizeIndex,
            _type = w._type,
            _multiplier = w._multiplier,
        };

        if (w._type == PrizeType.Coins || w._type == PrizeType.Multiplier || w._type == PrizeType.Skull)
        {
            if(TournamentDataManager.instance.GuamStyleTournamentPoints())
                prize._amount = w._amount* TournamentDataManagerModel.GetBonusGameBasePointsForBet(_brain._slotMachineModel._lastBetAmount);
            else                
                prize._amount = w._amount * (double)_brain._slotMachineModel._lastBetAmount;
        }

        return prize;
    }

    /// <summary>
    /// Every prize with a nonzero amount is formatted with the decimal count produced for the
    /// smallest positive amount, so all labels share one precision. Zero amounts get no text.
    /// </summary>
    void FormatPrizeStrings(List<PickChestPrize> prizes)
    {

        double minCoins;
        int min_coins_decimals = -1;

        minCoins = double.MaxValue;
        int minCoinIndex = 0;
        for (int i = 0, l = prizes.Count; i < l; i++)
        {
            if (prizes[i]._amount > 0 && prizes[i]._amount < minCoins)
            {
                minCoins = prizes[i]._amount;
                minCoinIndex = i;
            }
        }

        prizes[minCoinIndex]._formattedText = HelperMethods.ConvertToShortNumberNotation(minCoins, out min_coins_decimals);

        for (int i = 0, l = prizes.Count; i < l; i++)
        {
            if (i == minCoinIndex || prizes[i]._amount == 0)
                continue;

            int unused;
            prizes[i]._formattedText = HelperMethods.ConvertToShortNumberNotation(prizes[i]._amount, out unused, min_coins_decimals);
        }
    }
}
