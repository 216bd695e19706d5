using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;


public class LevelUpModel
{
    public List<List<TreasurePrizeWeight>> _jackpotPrizeDef;
    
    public List<TreasurePrizeWeight> _jackpotPrizeDefaultsDef;

    // This is a list (for each jackpot level) of lists of Prizes to be awarded on level up. Level=>[TreasurePrizeWeight, TreasurePrizeWeight, ...]
    public List<List<TreasurePrizeWeight>> _jackpotPrizesDefPick2;

    // This is a list of prizes generated from the getprizes function.
    public List<TreasurePrizeWeight> _prizesToGive {get; private set;}
    
    // How many prizes should be generated and given on Level Up.
    public int _numOfPrizesRequired = 2;
    
    // How many prizes does the player get to pick.
    public int _numOfPrizesToPick = 2;

    private Brain _brain;

    static Dictionary<string, int> jackpotLevels;

    public LevelUpModel(Brain brain)
    {
        _brain = brain;
        // Registers this model on the brain so other systems reach it through there.
        _brain._levelUpModel = this;
    }

    // Check to see if a server specified type of prize was gonna be given out by level up.
    // Its a little hacky, isn't it?
    public bool CheckForPrizeType(TreasurePrizeType type)
    {
        // Before GeneratePrizes runs, every type reports false.
        if (_prizesToGive == null || _prizesToGive.Count == 0)
        {
            FC.Debug.LogWarning("LevelUpModel.CheckForPrizeType: we haven't generated prizes yet.");
            return false;
        }           
        
        for(int i = 0, iLen = _prizesToGive.Count; i < iLen; i++)
        {
            if(_prizesToGive[i]._type == type)
            {
                return true;
            }
        }    
        return false;
    }

    // Populates the list of prizes   
    public void GeneratePrizes()
    {      
        // Generate the list of prizes      
        int jackpotLevel = _brain._xp._expLevel;
        _prizesToGive = GetPrizes(jackpotLevel, _numOfPrizesRequired, _numOfPrizesToPick);      
        
        // Send tracking event
        TrackingEvent levelUpEvent = new TrackingEvent (TrackingEventCategory.collect, TrackingEventType.level_up)
        {
            level = jackpotLevel
        }; 
        
        //Fill out the reward section
        int prizePosition = 0; //Updates so that position 1 gets assigned to reward_1, and position 2 gets assigned to reward_2
        // Amount-based prizes are summed into the source fields, and the ulong cast drops any
        // fraction. For example, 2.5 becomes 2.
        for(int i = 0, iLen = _prizesToGive.Count; i < iLen; i++)
        {
            TreasurePrizeWeight prize = _prizesToGive[i];
            switch(prize._type)
            {
            case TreasurePrizeType.CoinVariableAmount:
                {
                    levelUpEvent.coin_source += (ulong)prize._quantity;
                    break;
                }
            case TreasurePrizeType.ExperienceVariableAmount:
                {
                    levelUpEvent.exp_source += (ulong)prize._quantity;
                    break;
                }
            case TreasurePrizeType.VIPPoints:
                {
                    levelUpEvent.vip_exp_source += (ulong)prize._quantity;
                    break;
                }
            case TreasurePrizeType.Key:
                {
                    levelUpEvent.key_source += (ulong)prize._quantity;
                    break;
                }
            case TreasurePrizeType.None:
                {
                    break;
                }
            default:
                {
                    // Other prize types fill reward_1 and then reward_2. A third such prize would
                    // overwrite reward_2.
                    if(prizePosition == 0)
                    {
                        levelUpEvent.reward_1 = prize._type.ToString();
                        levelUpEvent.val = prize._quantity;
                    }
                    else
                    {
                        levelUpEvent.reward_2 = prize._type.ToString();
                        levelUpEvent.val2 = prize._quantity;
                    }
                    prizePosition++;
                    break;
                }
            }           
        }
        
        TrackingEngine.UploadEvent(levelUpEvent, true);
    }

    public void GivePrizes()
    {
        // GeneratePrizes must run first, since _prizesToGive is only assigned there.
        for(int i = 0, iLen = _prizesToGive.Count; i < iLen; i++)
        {
            TreasurePrizeWeight prizeWeight = _prizesToGive[i];

            // None entries are placeholders from one-prize rows and award nothing.
            if(prizeWeight._type == TreasurePrizeType.None)
            {
                continue;
            }

            TreasurePrize prize = TreasurePrizeDefinitions.instance._prizeDict[prizeWeight._type];
            // The quantity comes from the level row and must be set before GivePrize runs.
            prize._quantity = prizeWeight._quantity;
            prize.GivePrize(null, SyncType.Model, CreditBalanceModel.Giver.Other, false, true, false);
        }
    }

    // Returns a shuffled list of prizes taken from the tuning data for the given level.
    // jackpotLevel is the level the player is up to.
    List<TreasurePrizeWeight> GetPrizes(int jackpotLevel, int numOfPrizesRequired, int numOfPrizesToPick)
    {
        List<TreasurePrizeWeight> prizes = new List<TreasurePrizeWeight>();
        // Level 0 is the empty placeholder list, and levels outside the table yield no prizes.
        if(jackpotLevel > 0 && jackpotLevel < _jackpotPrizesDefPick2.Count)
        {
            List<TreasurePrizeWeight> levelToPick = _jackpotPrizesDefPick2[jackpotLevel];
            
            if(numOfPrizesToPick > levelToPick.Count)
            {
                FC.Debug.LogError("Not enought prizes in data array");
            }
            
            // Takes the first entries in table order, so each level must hold at least
            // numOfPrizesToPick entries. For example, one five-token row gives exactly two.
            for(int i = 0; i < numOfPrizesToPick; i++)
            {
                prizes.Add(levelToPick[i]);
            }
            
            // Shuffling happens after selection, so it only changes the order the picks are
            // presented in.
            HelperMethods.Shuffle<TreasurePrizeWeight>(prizes, _brain._secureRnd);
        }
        
        return prizes;
    }

    public void ProcessTuningData(string prizes, int levelCap)
    {
        // If there's nothing in the prizes array, bail out.
        if (prizes.IsEmpty())
        {
            return;
        }
        
        // Create the empty level zero list.
        _jackpotPrizesDefPick2 = new List<List<TreasurePrizeWeight>>();
        _jackpotPrizesDefPick2.Add(new List<TreasurePrizeWeight>());
        
        //Iteration helpers
        int jackpotPrizesDefPick2Count = 1;
        int lineCount = 0;       
        string[] cols = new string[5];
        // For each match in the prizes string.
        //Level, Coin, Type, Coin, Type
        foreach(Match l in Regex.Matches(prizes, @"([\w \d\.]+)(?:[,:]*)([\n\r]*)"))
        {   
            cols[lineCount] = l.Groups[1].Value;
            lineCount++;

            // A row normally ends after five tokens: level, amount, type, amount, type.
            bool rowPrizeTypeIfOnePresent = lineCount == 5;
            bool rowIsComplete = false;

            //This will catch entries of only 3 where people will add a comma at the end.
            if(!rowPrizeTypeIfOnePresent && lineCount == 3 && l.Groups[2].Success && l.Groups[2].Value != string.Empty)
            {
                rowIsComplete = true;
            }

            if(rowPrizeTypeIfOnePresent || rowIsComplete)
            {
                lineCount = 0;
                if(rowIsComplete)
                {
                    // Three-token rows reuse the buffer, so the second prize slots are cleared to
                    // keep the previous row's values out.
                    cols[3] = null;
                    cols[4] = null;
                }

                int result = ProcessLine(cols, jackpotPrizesDefPick2Count, levelCap);

                if(result == -1)
                {
                    // Rows past levelCap stop all parsing, so levels must be listed in ascending
                    // order.
                    break;
                }
                else
                {
                    jackpotPrizesDefPick2Count = result;
                }
            }
        }
    }
    
    int ProcessLine(string[] cols, int jackpotPrizesDefPick2Count, int levelCap)
    {
        // int.Parse throws on a non-numeric level token, which aborts the whole tuning load.
        int jackpotLevel = int.Parse(cols[0]);
        if(jackpotLevel > levelCap)
        {
            return -1;
        }

        string prizeAmount0 = cols[1];
        string prizeType0 = cols[2];
        string prizeAmount1 = cols[3];
        string prizeType1 = cols[4];
        
        // Levels must be contiguous from 1. A level equal to the count opens a new list, and a
        // repeated lower level appends to its existing list.
        if (jackpotPrizesDefPick2Count > jackpotLevel || (jackpotLevel == -1))
        {
            // no need to alter _jackpotPrizesDefPick2 list
        }
        else if (jackpotLevel == jackpotPrizesDefPick2Count)
        {
            _jackpotPrizesDefPick2.Add((new List<TreasurePrizeWeight>()));
            jackpotPrizesDefPick2Count++;
        }
        else
        {
            FC.Debug.LogError("ERROR!!! tried to add a jackpot level, " + jackpotLevel
                              + ", but we already have that one. jackpot prize level = "
                              + jackpotPrizesDefPick2Count);
            return jackpotPrizesDefPick2Count;
        }

        // create the first TreasurePrizeWeight
        TreasurePrizeWeight treasurePrize0 = new TreasurePrizeWeight();
        treasurePrize0._type = TreasurePrizeTypeFromString(prizeType0);
        treasurePrize0._quantity = double.Parse(prizeAmount0, CultureInfo.InvariantCulture);
        _jackpotPrizesDefPick2[jackpotLevel].Add(treasurePrize0);

        //Now create the 2nd one if it's present
        TreasurePrizeWeight treasurePrize1 = new TreasurePrizeWeight();
        //Having a prize type of none means that there is only one prize for that level.
        if(prizeType1.IsNotEmpty())
        {
            treasurePrize1._type = TreasurePrizeTypeFromString(prizeType1);
            treasurePrize1._quantity = double.Parse(prizeAmount1, CultureInfo.InvariantCulture);
        }
        // The second entry is always added, even when the row has no second type, so each row
        // contributes exactly two entries. When empty it keeps the default field values.
        _jackpotPrizesDefPick2[jackpotLevel].Add(treasurePrize1);
        
        return jackpotPrizesDefPick2Count;
    }
    
    private TreasurePrizeType TreasurePrizeTypeFromString(string s)
    {
        // Unknown or misspelled type names are logged and fall back to coins. Matching is
        // case-sensitive apart from the two VIP spellings.
        TreasurePrizeType ret = TreasurePrizeType.CoinVariableAmount;
        switch (s)
        {
        case "Coin":
            ret = TreasurePrizeType.CoinVariableAmount;
            break;
        case "Max Bet":
            ret = TreasurePrizeType.MaxBet;
            break;

        case "Key":
            ret = TreasurePrizeType.Key;
            break;

        case "XP":
            ret = TreasurePrizeType.ExperienceVariableAmount;
            break;

        case "Vip Point":
        case "VIP Point":
            ret = TreasurePrizeType.VIPPoints;
            break;

        default:
            FC.Debug.LogError("Unknown treasure type: " + s);
            break;
        }
        return ret;
    }
}
