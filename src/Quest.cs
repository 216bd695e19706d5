/*
 * Models one slot-machine quest, parsed from a tab-separated row, with three-element arrays
 * indexed by star difficulty (0 to 2) for target quantity, minimum bet and coin reward, plus
 * progress toward the current star's target. CheckSpinStartProgress reads the shared SlotMachine
 * model and spin result summary and passes counted amounts to AddProgress. AddProgress checks the
 * bet, applies bonus multipliers and writes through SetProgress, which persists progress to
 * daily-challenge, timed-event, per-quest or single current-quest storage. DeserializeProgress
 * reads it back scaled to the current star's target, so the star index must be set before progress
 * is loaded. The other methods build UI strings and completion checks from the same fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// All property setters are private, so outside code gets a filled quest from ParseQuest or
/// MakeDebugQuest. Empty gives one whose type is None and whose arrays are null.
/// </summary>
public class Quest {
    /// <summary>
    /// Theme ids compared with _themeId in ParseQuest to replace the display name for particular
    /// quest types.
    /// </summary>
    private const string WILD_DUEL_THEME = "Shinobi";
    private const string HERO_RESPIN_THEME = "SMB1";
    /// <summary>
    /// Null until a factory fills it. Reading _quantity on a quest from Empty therefore throws.
    /// </summary>
    private double[] __quantity = null; // Correspond to star difficulty [s,g,d]

    /// <summary>
    /// Target for the current star. Outside daily challenges it is doubled when the persisted
    /// hard-mode level equals this quest's level; for example, a raw 500 at level 7 with hard mode
    /// 7 reads as 1000. Stored progress fractions are scaled by this value, so a change to hard
    /// mode changes the progress restored by DeserializeProgress.
    /// </summary>
    public double _quantity {
        get {
            var value = __quantity[_starIndex];

            if (!_dailyChallenge && DataPersister.instance._data._questHardMode == _level) {
                value *= 2;
            }
            return value;
        }
    }

    /// <summary>
    /// Filled once by SetupSymbolValues from _extraData. It stays null for quests made by Empty or
    /// MakeDebugQuest.
    /// </summary>
    private SymbolValue[] _symbolValues = null;

    public Type _type { get; private set; } = Type.None;
    /// <summary>
    /// Only set when _type is Event. Otherwise it stays None and the Event branch of
    /// CheckSpinStartProgress adds nothing.
    /// </summary>
    public Event _event { get; private set; } = Event.None;

    public int _level { get; private set; }
    public string _themeId { get; private set; }
    /// <summary>
    /// Type-specific data: comma-separated symbol names for symbol quests, an event name for Event
    /// quests, or a bonus type name that TriggerXBonusGames compares against.
    /// </summary>
    public string _extraData { get; private set; }

    public double[] _starBets { get; private set; }
    public double[] _rewards { get; private set; }
    public string _displayName { get; private set; }
    /// <summary>
    /// Stays 0 when the row was parsed with noReward.
    /// </summary>
    public int _numChests { get; private set; }
    public bool _dailyChallenge { get; private set; }

    /// <summary>
    /// A non-null value selects the timed-event progress key format. A non-empty value also selects
    /// timed-event storage and disables quantity hiding. It is null when the row has no timed-event
    /// columns.
    /// </summary>
    public string _timedEventKey { get; private set; }
    public double _timedEventCoinReward { get; private set; }
    public KeyValuePair<int, string>[] _timedEventCardData { get; private set; }

    /// <summary>
    /// Absolute amount in the same units as _quantity (spins, coins, symbols), not a fraction. It
    /// can be fractional after bonus multipliers are applied and can exceed the target.
    /// </summary>
    public double _progress { get; private set; }
    /// <summary>
    /// Selects the entry in every per-star array. Index 0, 1 and 2 map to Silver, Gold and Diamond
    /// in GetDifficultyText.
    /// </summary>
    public int _starIndex { get; private set; }

    /// <summary>
    /// Builds a new instance on every read, so two reads never return the same object.
    /// </summary>
    public static Quest Empty {
        get { return new Quest(); }
    }

    /// <summary>
    /// Returns null, without logging, when the first column is blank. Returns null after logging
    /// when any parse fails, such as a bad number, an unknown Type or Event name, or too few
    /// columns. With noReward the reward and chest columns are skipped but still consumed, so later
    /// columns stay aligned. Tracing the indices: quantities are columns 5 to 7, bets 8 to 10,
    /// rewards 11 to 13, column 14 is skipped, chests are column 15, and the optional timed-event
    /// fields are columns 16 to 18.
    /// </summary>
    public static Quest ParseQuest(string questData, bool dailyChallenge = false, bool noReward = false) {
        var split = questData.Split('\t');
        try {
            int i = 0;
            // Split always returns at least one element, so this index is safe even for an empty
            // row.
            if (split[0].Trim().IsEmpty())
                return null;
            // _themeId(0) _levelIndex(1) (Type(2)Data(3)DisplayName(4)) (QP(5-7)BTM(8-10)Coins(11-13)) Unused<empty>= Unused<empty>+numChests+Special
            var result = new Quest {
                _themeId = split[i++],
                _level = int.Parse(split[i++]),
                _type = (Type)Enum.Parse(typeof(Type), split[i++]),
                _extraData = split[i++],
                _displayName = split[i++],
                __quantity = new double[3],
                _starBets = new double[3],
                _rewards = new double[3],
                _dailyChallenge = dailyChallenge
                
            };

            // Parse quantity for each star.
            for (int star = 0; star < 3; star++) {
                // InvariantCulture makes "1.5" parse the same way regardless of the device's
                // locale. The same applies to the bet and reward columns below.
                result.__quantity[star] = double.Parse(split[i++], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Parse bet amount for each star.
            for (int star = 0; star < 3; star++) {
                result._starBets[star] = double.Parse(split[i++], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Skip winnings if we don't need them.
            if (noReward) {
                // Moves past the three reward columns. _rewards is left all zeros, so
                // GetCoinWinnings returns 0.
                i += 3;
            } else {
                // Parse winnings for each star.
                for (int star = 0; star < 3; star++) {
                    result._rewards[star] = double.Parse(split[i++], System.Globalization.CultureInfo.InvariantCulture);
                }
            }

            // Get past the empty column.
            i++;

            // Number of chests associated with the quest.
            if (noReward) {
                // Moves past the chest column, leaving _numChests at 0.
                i++;
            } else {
                result._numChests = int.Parse(split[i++]);
            }

            // The timed-event fields are all or nothing. A row with only one or two of the three
            // trailing fields runs past the end of the array, and the whole quest is returned as
            // null.
            if (i < split.Length) {
                result._timedEventKey = split[i++];
                result._timedEventCoinReward = double.Parse(split[i++], System.Globalization.CultureInfo.InvariantCulture);
                result._timedEventCardData = CardManagerModel.ParseDropData(split[i++]);
            }

            // Quest Event Handling
            if (result._type == Quest.Type.Event) {
                // Underscores are removed before the case-sensitive enum parse, so "Animal_Zap"
                // becomes AnimalZap. An unrecognised name throws, and the quest is returned as
                // null.
                result._event = (Quest.Event)Enum.Parse(typeof(Quest.Event), result._extraData.Replace("_", string.Empty));
            }

            // Make exception for specific themes to allow for longer quest names
            if (result._type == Type.WinXBonusGame || 
                result._type == Type.TriggerXBonusGames) {
                if (result._themeId == WILD_DUEL_THEME) {
                    result._displayName = "Wild Duel";
                }
            }

            if (result._type == Type.WinXFreeSpins) {
                if (result._themeId == HERO_RESPIN_THEME) {
                    result._displayName = "Hero Respins";
                }
            }

            // Only daily challenges load progress here. Their stored value is absolute and does
            // not depend on the star index. Other quests load through SetStarIndex once their star
            // is known.
            if (result._dailyChallenge) {

                result.DeserializeProgress();
            }

            // Runs for every type. For types whose _extraData is not a symbol list, the result is
            // simply None entries.
            result.SetupSymbolValues();

            return result;
        } catch (System.Exception e) {
            // The exception is only logged. Execution then falls through to the null return below.
            ZENLANIX.Debug.LogError("Quest: error parsing: "+e.Message+"\ndata: "+questData);
        }
           
        return null;
    }

    /// <summary>
    /// Builds a quest with fixed values for every star. It does not set up symbol values or load
    /// progress, and _dailyChallenge stays false.
    /// </summary>
    public static Quest MakeDebugQuest(int level) {
        var result = new Quest {
            _themeId = "Sonic",
            _level = level,
            _type = Type.WinXBonusGame,
            _extraData = string.Empty,
            _displayName = string.Empty,
            __quantity = new double[3],
            _starBets = new double[3],
            _rewards = new double[3]
        };

        // Parse quantity for each star.
        for (int star = 0; star < 3; star++) {
            result.__quantity[star] = 300000;
        }

        // Parse bet amount for each star.
        for (int star = 0; star < 3; star++) {
            result._starBets[star] = 24000;
        }

        // Parse winnings for each star.
        for (int star = 0; star < 3; star++) {
            result._rewards[star] = 24000;
        }

        return result;
    }

    /// <summary>
    /// Sets progress to zero and persists the zero through SetProgress.
    /// </summary>
    public void Reset() {
        SetProgress(0);
    }

    /// <summary>
    /// Indexes by the current star. The result is 0 for quests parsed with noReward.
    /// </summary>
    public double GetCoinWinnings() {
        return _rewards[_starIndex];
    }

    /// <summary>
    /// The gem amount comes from QuestManager's chest data for the current star, not from the quest
    /// row.
    /// </summary>
    public double GetGemWinnings() {
        var chestInfo = GetChestInfo();

        return chestInfo._gemReward;
    }

    /// <summary>
    /// Kept in memory only. It is not persisted, and Reset does not clear it.
    /// </summary>
    public double _coinsWonDuringQuest { get; private set; }
    public void AddWinningsDuringQuest(double amount) {
        _coinsWonDuringQuest += amount;
    }

    /// <summary>
    /// Checks the storage targets in priority order: daily challenge, then timed event, then the
    /// scatter-flow per-quest dictionary, then the single current-quest percent. Apart from daily
    /// challenges, the stored value is GetProgressPercent, which is truncated to four decimals and
    /// capped at 1. Progress beyond the target is therefore not persisted.
    /// </summary>
    private void SerializeProgress() {
        if (_dailyChallenge) {
            // Daily challenges store the absolute _progress, not a fraction.
            DailyChallengeManager.SetChallengeProgress(_type, _progress);
        } else if (_timedEventKey.IsNotEmpty()) {
            DataPersister.instance._data.timedEventQuestProgress[GetProgressKey()] = GetProgressPercent();
        } else if (QuestManager.instance._scatterFlow || _timedEventKey.IsNotEmpty()) {
            var questProgress = (_timedEventKey.IsNotEmpty() ? DataPersister.instance._data.timedEventQuestProgress : DataPersister.instance._data.questProgress);
            questProgress[GetProgressKey()] = GetProgressPercent();
        } else {
            DataPersister.instance._data.currentQuestPercent = GetProgressPercent();
        }
    }

    /// <summary>
    /// Mirrors SerializeProgress, multiplying the stored fraction by the current _quantity. For
    /// example, a stored 0.25 with a target of 400 restores 100. Because the fraction is relative,
    /// switching stars maps the same fraction onto the new star's target.
    /// </summary>
    public void DeserializeProgress() {
        if (_dailyChallenge) {
            _progress = DailyChallengeManager.GetChallengeProgress(_type);
        } else if (QuestManager.instance._scatterFlow || _timedEventKey.IsNotEmpty()) {
            var questProgress = (_timedEventKey.IsNotEmpty() ? DataPersister.instance._data.timedEventQuestProgress : DataPersister.instance._data.questProgress);
            var progressKey = GetProgressKey();

            // Inserting a zero entry keeps the indexer below from throwing on a first read and
            // creates the key for later writes.
            if (!questProgress.ContainsKey(progressKey))
                questProgress.Add(progressKey, (ObscuredDouble)0);
            _progress = ((double)questProgress[progressKey]) * _quantity;
        } else {
            var questPercent = DataPersister.instance._data.currentQuestPercent;
            _progress = ((double)questPercent) * _quantity;
        }
    }

    /// <summary>
    /// Tests for null, not empty, so an empty timed-event key still produces the timed format. For
    /// example, key "E", type WinX, level 3 and no symbols gives "E-WinX-3", and a first symbol
    /// appends "-" plus its name. Without a timed key the result is theme plus level, such as
    /// "Sonic-4".
    /// </summary>
    public string GetProgressKey() {
        if (_timedEventKey != null) {
            var result = $"{_timedEventKey}-{_type}-{_level}";

            var symbolValue = GetSymbolValue();
            if (symbolValue != SymbolValue.None) {
                result += '-' + symbolValue.ToString();
            }
            return result;
        }
        return _themeId + '-' + _level;
    }

    // Used to restore progress from backup manager
    public void DebugDeserializeProgress(double percent) {
        // Sets progress in memory only, rounded down to a whole unit; it is not persisted here.
        _progress = Math.Floor(percent * _quantity);
    }

    /// <summary>
    /// Persists every change immediately, so each AddProgress call writes to storage.
    /// </summary>
    private void SetProgress(double progress) {
        _progress = progress;
        SerializeProgress();
    }

    /// <summary>
    /// Reads the machine's current board, payline results and result summary at call time, so it
    /// must run after the spin's results are in place. Types with no case here, such as FreeMaxBet
    /// or BreakTheIce, add nothing. The current bet is passed on so AddProgress can compare it
    /// against the star's minimum bet.
    /// </summary>
    public void CheckSpinStartProgress(bool includeBonus = true) {
        var model = SlotMachine.instance._model;
        var betAmount = model.GetBetAmount();
        var board = model._symbolCollectionManagerModel._finalBoard;
        var resultSummary = model._currentSpinResultSummary;

        switch (_type) {
            case Type.SpinX:
                AddProgress(1, betAmount, includeBonus);
                break;
            case Type.BetX:
                // RC-17759 - Sharing a max bet link will not count this quest
                if (model._spinType == SlotMachineModel.SpinType.Paid) {
                    // Progress here is the coins bet. double.MaxValue as the bet argument means
                    // the minimum-bet check in IsValidBet always passes.
                    AddProgress(betAmount, double.MaxValue, includeBonus);
                }
                break;
            case Type.MaxBet:
                if (SlotMachine.instance._model.IsMaxBetIndex()) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.FreeSpinX:
                if (model._spinType == SlotMachineModel.SpinType.FreeSpin) {
                    AddProgress(1, betAmount, includeBonus);   
                }
                break;
            case Type.BonusGameX:
                if (resultSummary._minigamePlays > 0) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.CollectSymbolX:
                // Counts every board cell that matches each target. A cell is counted once for
                // each listed target it matches; for example, two targets each appearing three
                // times add 6.
                SymbolValue[] targetSymbols = GetSymbolValues();
                
                int spins = 0;
                foreach (var symbolValue in targetSymbols) {
                    // In cases where desired symbol turned into respin wilds, don't count the symbol
                    if (resultSummary._specialSpins > 0) {
                        var respins = SlotMachine.instance._model.GetCustomMechanics<CustomRespins>();
                        
                        if (respins != null && symbolValue == respins._symbol) {
                            break;
                        }
                    }

                    for (int reel = 0; reel < board.Length; reel++) {
                        for (int position = 0; position < board[reel].Length; position++) {
                            var spinSymbol = board[reel][position];
                            if (spinSymbol._symbolValue == symbolValue) {
                                spins++;
                            }
                        }
                    }
                }
                
                if (spins > 0) {
                    AddProgress(spins, betAmount, includeBonus);
                }
                break;
            // Counts distinct board positions on winning paylines whose symbol matches a target. A
            // cell that is part of three winning lines counts once for that target.
            case Type.WinSymbolX:
                var winningSymbolValues = GetSymbolValues();
                var spinPaylines = model._currentPaylineResults;
                int wins = 0;
                
                foreach (var targetSymbol in winningSymbolValues) {
                    // A new list is created for each target, so the same cell can count once for
                    // each of several targets.
                    var resultPositions = new List<SymbolPosition>();
                    for (int p = 0; p < spinPaylines.Count; p++) {
                        var result = spinPaylines[p];
                        for (int s = 0; s < result._count; s++) {
                            var symPosition = new SymbolPosition(result._reelPositions[s], result._symbolPositions[s]);
                            var symbolValue = result._symbol;

                            // RC-16126 - Wildpoints in wild form will not count as a winning symbol
                            if (board[symPosition._reel][symPosition._position]._symbolValue == SymbolValue.Hi_Wild) {
                                symbolValue = SymbolValue.Hi_Wild;
                            }

                            if (symbolValue == targetSymbol &&
                                !resultPositions.Contains(symPosition)) {
                                wins++;
                                resultPositions.Add(symPosition);
                            }
                        }
                    }
                }
                
                if (wins > 0) {
                    AddProgress(wins, betAmount, includeBonus);
                }
                break;
            case Type.BigWinX:
                if (model._gotBigWin) {
                    AddProgress(1, betAmount, includeBonus);   
                }
                break;
            case Type.WinX:
                // Adds the spin's total payout in coins, including zero for a losing spin.
                AddProgress(resultSummary._totalPayout, betAmount, includeBonus);
                break;
            // Adds one per spin that pays out, awards minigame plays or awards free spins, however
            // many of these happen together.
            case Type.WinTimes:
                if (resultSummary._totalPayout > 0 ||
                    resultSummary._minigamePlays > 0 ||
                    resultSummary._freeSpins > 0) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.WinXFreeSpins:
                // On spin start for respins, progress is not added until its complete. 
                var respinMechanic = model.GetCustomMechanics<CustomRespins>();

                // Adds the payout when the respin mechanic reports its respins have ended, or when
                // the spin is a free spin.
                if (respinMechanic != null && respinMechanic._endedRespins) {
                    AddProgress(resultSummary._totalPayout, betAmount, includeBonus);
                } else if (model._spinType == SlotMachineModel.SpinType.FreeSpin) {
                    AddProgress(resultSummary._totalPayout, betAmount, includeBonus);
                }
                break;
            case Type.WinXBonusGame:
                var bonusGame = model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
                if (bonusGame != null && bonusGame._triggered) {
                    AddProgress(resultSummary._totalPayout, betAmount, includeBonus);
                }
                break;
            case Type.FreeSpinXTriggers:
                // Adds one per spin that awards free spins, but only while SlotMachine's
                // _inFreeSpinModeVfx flag is false.
                if (resultSummary._freeSpins > 0 &&
                    !SlotMachine.instance._inFreeSpinModeVfx) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.X5OAK:
                if (SlotMachine.instance.GotFiveOfAKind(resultSummary)) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.TriggerXBonusGames:
                if (resultSummary._minigamePlays > 0) {
                    // With _extraData set, a minigame only counts when the AlternatingBonusGame
                    // mechanic's current bonus type name matches _extraData exactly.
                    if (_extraData.IsNotEmpty()) {
                        var altBonusMech = SlotMachine.instance._model.GetCustomMechanics<AlternatingBonusGame>();
                        if (altBonusMech != null && altBonusMech._bonusType.ToString() == _extraData) {
                            AddProgress(1, betAmount, includeBonus);
                        }
                    } else {
                        AddProgress(1, betAmount, includeBonus);   
                    }
                } else {
                    // Without minigame plays, a triggered CustomRandomSymbolsWithConditions
                    // mechanic still counts as one bonus game.
                    var customBonus = model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
                    if (customBonus != null && customBonus._triggered) {
                        AddProgress(1, betAmount, includeBonus);
                    }
                }
                break;
            case Type.TriggerAnyFeature:
                if (resultSummary.WonAnyFeature()) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.TriggerXRespins:
                // Counts only when the spin awards special spins while the model's
                // _specialSpinCount is zero.
                if (resultSummary._specialSpins > 0 &&
                    model._specialSpinCount == 0) {
                    AddProgress(1, betAmount, includeBonus);
                }
                break;
            case Type.Event:
                // Dispatches on _event, which ParseQuest set from _extraData. Event.None matches
                // no case and adds nothing.
                switch (_event) {
                    case Event.AnimalZap: {
                        AnimalData animalData = null;
                        // Counts when the result summary holds mechanic data under the
                        // "animalValue" key; the data itself is not used.
                        if (resultSummary.TryGetMechanicData<AnimalData>("animalValue", out animalData)) {
                            AddProgress(1, betAmount, includeBonus);
                        }
                        break;
                    }
                    case Event.RespinX:
                        if (model._spinType == SlotMachineModel.SpinType.Special) {
                            AddProgress(1, betAmount, includeBonus);
                        }
                        break;
                    case Event.TriggerXLLRespin:
                        if (resultSummary.GetMechanicData<bool>("LIGHTNING_LINK_RESPINS")) {
                            AddProgress(1, betAmount, includeBonus);
                        }
                        break;
                }
                break;
        }
    }

    /// <summary>
    /// A bet below the current star's minimum discards the progress entirely, unless small bets are
    /// enabled. With includeBonus, the amount is multiplied by QuestManager's bonus percent and the
    /// quest-exp buff; for example, 1 spin times 1.5 times 1.0 adds 1.5. ShouldApplyBonusPercent is
    /// not consulted here.
    /// </summary>
    public void AddProgress(double progress, double bet, bool includeBonus = true) {
        if (IsValidBet(bet)) {
            if (includeBonus) {
                progress *= QuestManager.instance.GetBonusPercent();
                progress *= PromoAction.GetPassiveBuffMod(PromoAction.GiftType.QuestExp);
            }
            SetProgress(_progress + progress);
        }
    }

    /// <summary>
    /// Returns how far progress went past the target, or zero. For example, progress 1200 against a
    /// target of 1000 gives 200. Persisted progress is capped at 1, so overflow only exists in
    /// memory.
    /// </summary>
    public double GetProgressOverflow() {
        var overflow = _progress - _quantity;
        return overflow > 0 ? overflow : 0;
    }

    /// <summary>
    /// The index is not range-checked. A value outside the per-star arrays makes _quantity throw on
    /// the next read.
    /// </summary>
    public void SetStarIndex(int index, bool reset=false) {
        _starIndex = index;

        // Some quests need to be reset when the star index changes.
        // Run the reset parameter to force the quest to be reset.
        if (reset) {
            Reset();
        } else {
            DeserializeProgress();
        }
    }

    // Qualifying / Non-qualifying quests: RC-3369
    public bool ShouldApplyBonusPercent() {
        // Returns false in scatter flow and for bet-based or coin-win types. GetQuantity uses it
        // to decide whether the displayed target is reduced by the bonus.
        return !QuestManager.instance._scatterFlow &&
            _type != Type.MaxBet &&
            _type != Type.FreeMaxBet &&
            _type != Type.WinX && 
            _type != Type.WinXBonusGame && 
            _type != Type.WinXFreeSpins;
    }

    /// <summary>
    /// The global small-bets flag bypasses the check. Otherwise the bet must reach the current
    /// star's minimum, and a quest with no bet array, such as one from Empty, never qualifies.
    /// </summary>
    public bool IsValidBet(double bet) {
        if (BetAmountManager._smallBetsEnabled) {
            return true;
        }

        if (_starBets != null && _starIndex < _starBets.Length) {
            return bet >= _starBets[_starIndex];
        }
        return false;
    }

    public string GetDifficultyText() {
        return GetDifficultyText(_starIndex);
    }

    /// <summary>
    /// Inverse of GetChestIndex. Unknown values give an empty string here, and unknown names give
    /// -1 there.
    /// </summary>
    public static string GetDifficultyText(int levelIndex) {
        switch(levelIndex) {
            case 0: return "Silver";
            case 1: return "Gold";
            case 2: return "Diamond";
            default: return string.Empty;
        }
    }

    public static int GetChestIndex(string chestName) {
        switch(chestName) {
            case "Silver": return 0;
            case "Gold": return 1;
            case "Diamond": return 2;
            default: return -1;
        }
    }

    /// <summary>
    /// Looks up chest data in QuestManager by the current star.
    /// </summary>
    public QuestChestInfo GetChestInfo() {
        return QuestManager.instance.GetChestInfo(_starIndex);
    }

    // RC-8098 Clamp decimals to an accuracy of 4 places when displaying
    public double GetProgressPercent(bool forProgressBar = false) {

        // Casting to int truncates to four decimals. For example, 333 of 1000 gives 0.333, and
        // 9999.6 of 10000 gives 0.9999.
        var percent = (int)(_progress / _quantity * 10000) / 10000d;

        // Keeps a quest that has not reached its target below 100%, even if the arithmetic above
        // reaches 1.
        if (_progress < _quantity && percent >= 1) {
            percent = .9999;
        }

        if (forProgressBar && _type == Type.FreeMaxBet) {
            // FreeMaxBet bars show the remaining fraction; for example, 0.25 used displays as
            // 0.75. Other types are capped at 1 because progress can exceed the target.
            return Math.Max(0, 1f - percent);
        } else {
            return Math.Min(1, percent);
        }
    }

    /// <summary>
    /// Any type without a case, such as BreakTheIce or None, returns the "invalid quest type" text.
    /// </summary>
    public string GetTitleText() {
        switch (_type) {
            case Type.SpinX:
                return "Spin to Complete!";
            case Type.MaxBet:
                return "Bet Max to Complete!";
            case Type.FreeSpinX:
                return "Free Spin to Complete!";
            case Type.BonusGameX:
                return "Play Bonus Games to Complete!";
            case Type.CollectSymbolX:
                return string.Format("Collect {0} to Complete!", _displayName);
            case Type.WinSymbolX:
                return string.Format("Collect Winning {0} to Complete!", _displayName);
            case Type.BigWinX:
                return "Win Big to Complete!";
            case Type.WinX:
                return "Win Coins to Complete!";
            case Type.Event:
                return string.Format("Trigger {0} to Complete!", _displayName);
            case Type.BetX:
                return "Bet Coins to Complete!";
            case Type.WinTimes:
                return "Win to Complete!";
            case Type.FreeMaxBet:
                return "Max Bet for Free to Complete!";
            case Type.WinXFreeSpins: {
                var freeGameName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                return string.Format("Win Coins in {0} To Complete!", freeGameName);
            }
            case Type.WinXBonusGame: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                return string.Format("Win Coins in {0} To Complete!", bonusGameName);
            }
            case Type.X5OAK:
                return "Get 5-of-a-Kind Wins to Complete!";
            case Type.TriggerXBonusGames: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                return $"Play {bonusGameName} to complete!";
            }
            case Type.FreeSpinXTriggers:
                return "Trigger Free Spins to Complete!";
            case Type.TriggerAnyFeature:
                return "Trigger Any Feature to Complete!";
            case Type.TriggerXRespins:
                return $"Trigger {(_displayName.IsNotEmpty() ? _displayName : "Respins")} to Complete!";
            default:
                return "invalid quest type";
        }
    }

    public string GetInstructionTextSimple() {
        return GetInstructionTextSimpleForQuantity(_quantity);
    }

    /// <summary>
    /// Falls back to the no-quantity text when ShouldHideProgressQuantity hides large targets. The
    /// N0 format rounds to whole numbers and adds group separators, so 12000 shows as "12,000" in
    /// cultures that use commas.
    /// </summary>
    public string GetInstructionTextSimpleForQuantity(double quantity) {

        if (ShouldHideProgressQuantity(quantity)) {
            return GetInstructionTextNoQuantity();
        }

        string result;

        switch (_type) {
            case Type.SpinX:
                result = string.Format("Spins: {0:N0}", quantity);
                break;
            case Type.MaxBet:
                result = string.Format("Max Bets: {0:N0}", quantity);
                break;
            case Type.FreeSpinX:
                result = string.Format("Free Spins: {0:N0}", quantity);
                break;
            case Type.BonusGameX:
                result = string.Format("Bonus games: {0:N0}", quantity);
                break;
            case Type.CollectSymbolX:
                result = string.Format(" x{0:N0}", quantity);
                break;
            case Type.WinSymbolX:
                result = string.Format(" x{0:N0}", quantity);
                break;
            case Type.BigWinX:
                result = string.Format("Big Wins: {0:N0}", quantity);
                break;
            case Type.WinX:
                result = string.Format("Win: {0}", quantity.ConvertToShortNumberNotation());
                break;
            case Type.Event:
                // Argument indices are swapped so the quantity comes before the display name.
                result = string.Format("Trigger: {1:N0} {0}", _displayName, quantity);
                break;
            case Type.BetX:
                result = string.Format("Bet: {0:N0}", quantity);
                break;
            case Type.WinTimes:
                result = string.Format("Wins: {0}", quantity);
                break;
            case Type.FreeMaxBet:
                result = string.Format("Free Max Bet for {0} seconds", quantity);
                break;
            case Type.WinXFreeSpins: {
                var freeGameName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                result = string.Format("{0} coins in {1}", quantity, freeGameName);
                break;
            }
            case Type.WinXBonusGame: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                result = string.Format("{0} coins in {1}", quantity, bonusGameName);
                break;
            }
            case Type.X5OAK:
                result = string.Format("5-of-a-Kind Wins: {0}", quantity);
                break;
            case Type.FreeSpinXTriggers:
                result = string.Format("Free Spin Triggers: {0}", quantity);
                break;
            case Type.TriggerXBonusGames: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Game";
                result = string.Format("{0} plays: {1}", quantity, bonusGameName);
                break;
            }
            case Type.TriggerAnyFeature:
                result = string.Format("Feature Triggers: {0}", quantity);
                break;
            case Type.TriggerXRespins:
                result = string.Format("{0} Triggers: {1}", _displayName.IsNotEmpty() ? _displayName : "Respin", quantity);
                break;
            default:
                return result = "invalid quest type";
        }
        return result;
    }

    /// <summary>
    /// skipBetCheck shows the raw target. Otherwise the target comes from GetQuantity, which may be
    /// reduced by the current bet's bonus.
    /// </summary>
    public string GetInstructionsText(bool skipBetCheck = false) {
        return GetInstructionsText(skipBetCheck ? _quantity : GetQuantity());
    }

    public string GetInstructionsText(double quantity) {

        if (ShouldHideProgressQuantity(quantity)) {
            return GetInstructionTextNoQuantity();
        }

        string result;

        switch (_type) {
            case Type.SpinX:
                result = string.Format("Spin {0:N0} times", quantity);
                break;
            case Type.MaxBet:
                result = string.Format("Max bet {0:N0} times", quantity);
                break;
            case Type.FreeSpinX:
                result = string.Format("Free spin {0:N0} times", quantity);
                break;
            case Type.BonusGameX:
                result = string.Format("Play {0:N0} Bonus games", quantity);
                break;
            case Type.CollectSymbolX:
                result = string.Format("Collect {1:N0} {0}", _displayName, quantity);
                break;
            case Type.WinSymbolX:
                result = string.Format("Collect {1:N0} winning {0}", _displayName, quantity);
                break;
            case Type.BigWinX:
                result = string.Format("Get {0:N0} big wins", quantity);
                break;
            case Type.WinX:
                result = string.Format("Win {0} coins", quantity.ConvertToShortNumberNotation());
                break;
            case Type.Event:
                result = string.Format("Trigger {1:N0} {0}", _displayName, quantity);
                break;
            case Type.BetX:
                // Shows progress as a percentage and ignores the quantity. P2 renders 0.4567 as
                // 45.67 with a culture-dependent percent sign.
                result = string.Format("{0:P2}", GetProgressPercent());
                break;
            case Type.WinTimes:
                result = string.Format("Win {0} times", quantity);
                break;
            case Type.FreeMaxBet:
                result = string.Format("Free Max Bet for {0} seconds", quantity);
                break;
            case Type.WinXFreeSpins: {
                var freeGameName = _displayName.IsNotEmpty() ? _displayName : "Free Spins";
                result = string.Format("Win {0} coins in {1}", quantity.ConvertToShortNumberNotation(), freeGameName);
                break;
            }
            case Type.WinXBonusGame: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                result = string.Format("Win {0} coins in {1}", quantity.ConvertToShortNumberNotation(), bonusGameName);
                break;
            }
            case Type.X5OAK:
                result = string.Format("Get {0} 5-of-a-Kind Wins", quantity);
                break;
            case Type.FreeSpinXTriggers:
                result = string.Format("Trigger Free Spins {0} times", quantity);
                break;
            case Type.TriggerXBonusGames: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Game";
                result = string.Format("Play {0} {1} times", bonusGameName, quantity);
                break;
            }
            case Type.TriggerAnyFeature:
                result = string.Format("Trigger {0} features", quantity);
                break;
            case Type.TriggerXRespins:
                result = string.Format("Trigger {0} {1}", quantity, _displayName.IsNotEmpty() ? _displayName : "Respins");
                break;
            default:
                return result = "invalid quest type";
        }
        // Turns a plural into a singular for a quantity of exactly one. For example, "Spin 1
        // times" becomes "Spin 1 time" and "Trigger 1 Respins" becomes "Trigger 1 Respin".
        if (quantity == 1 && result.EndsWith("s")) {
            result = result.Remove(result.Length - 1);
        }

        return result;
    }

    /// <summary>
    /// Covers BreakTheChains and BreakTheIce, which the other text methods do not handle.
    /// </summary>
    public string GetInstructionTextNoQuantity() {
        switch (_type) {
            case Type.SpinX:
                return "Spin";
            case Type.MaxBet:
                return "Max Bet";
            case Type.FreeSpinX:
                return "Free Spin";
            case Type.BonusGameX:
                return "Bonus Games";
            case Type.CollectSymbolX:
                return string.Format("Collect {0}", _displayName);
            case Type.WinSymbolX:
                return string.Format("Collect winning {0}", _displayName);
            case Type.BigWinX:
                return "Big Win";
            case Type.WinX:
                return "Win Coins";
            case Type.Event:
                return string.Format("Trigger {0}", _displayName);
            case Type.BetX:
                return "Bet Coins";
            case Type.WinTimes:
                return "Get Wins";
            case Type.FreeMaxBet:
                return "Free Max Bet";
            case Type.X5OAK:
                return "Get 5-of-a-Kind Wins";
            case Type.FreeSpinXTriggers:
                return "Trigger Free Spins";
            case Type.TriggerXBonusGames: {
                var bonusGameName = _displayName.IsNotEmpty() ? _displayName : "Bonus Games";
                return string.Format("Play {0}", bonusGameName);
            }
            case Type.TriggerAnyFeature:
                return "Trigger features";
            case Type.TriggerXRespins:
                return $"Trigger {(_displayName.IsNotEmpty() ? _displayName : "Respins")}";
            case Type.BreakTheChains:
                return "Break the Chains";
            case Type.BreakTheIce:
                return "Break the Ice";
            case Type.WinXFreeSpins:
                if (_displayName.IsNotEmpty()) {
                    return "Win in " + _displayName;
                } else {
                    return "Win in Free Spins";
                }
            case Type.WinXBonusGame:
                if (_displayName.IsNotEmpty()) {
                    return "Win in " + _displayName;
                } else {
                    return "Win in Bonus Games";
                }
            default:
                return "invalid quest type";
        }
    }

    public string GetProgressText() {
        return GetProgressText(GetQuantity());
    }

    public string GetProgressText(double quantity) {
        if (_type == Type.FreeMaxBet) {
            // FreeMaxBet shows the seconds left, computed from the raw target rather than the
            // quantity argument.
            return string.Format("Free Max Bet Seconds Left: {0}", (_quantity - _progress).ToString("0:00"));
        }
        var result = GetInstructionsText(quantity);

        // Completion forces 100%, so a finished quest whose truncated percent is 0.9999 still
        // shows "(100.00%)". Otherwise 0.4567 shows as "(45.67%)".
        var percent = IsComplete() ? 1 : GetProgressPercent();
        result += string.Format(" ({0:N2}%)", percent * 100);
        return result;
    }

    /// <summary>
    /// Never hides the quantity for daily challenges or timed events. In round-10 mode, non-win
    /// types hide their targets when symbol quests reach 1000 or other types reach 100. For
    /// example, SpinX with 150 is hidden but CollectSymbolX with 150 is shown.
    /// </summary>
    public bool ShouldHideProgressQuantity(double quantity) {
        if (_dailyChallenge ||
            _timedEventKey.IsNotEmpty()) {
            return false;
        }
        return QuestManager.instance._round10 && !(_type == Type.WinX || _type == Type.WinXBonusGame || _type == Type.WinXFreeSpins) &&
            (_type == Type.CollectSymbolX || _type == Type.WinSymbolX ? quantity >= 1000 : quantity >= 100);
    }

    /// <summary>
    /// For qualifying quests in round-5 mode, the displayed target is divided by the bonus for the
    /// current bet relative to the star's minimum-bet index, then rounded up. For example, 1000
    /// divided by 1.5 gives 666.67, which shows as 667.
    /// </summary>
    public double GetQuantity() {
        if (_dailyChallenge || !QuestManager.instance._round5Ian || !ShouldApplyBonusPercent()) {
            return _quantity;
        }
        var minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(GetMinBet());
        var currBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
        var progress = QuestManager.instance.GetBonusProgressLevel();
        double bonusPercent = progress.GetBonusPercent(minBetIndex, currBetIndex);
        bonusPercent *= PromoAction.GetPassiveBuffMod(PromoAction.GiftType.QuestExp);
        return Math.Ceiling(_quantity / bonusPercent);
    }

    public string GetDebugText() {
        return string.Format("({0:N0}/{1:N0})", _progress, _quantity);
    }

    /// <summary>
    /// Logs and returns 0 when the star has no bet. GetBetAmount(int) returns -1 in the same case
    /// instead.
    /// </summary>
    public double GetMinBet() {
        if (_starBets != null && _starIndex < _starBets.Length) {
            return _starBets[_starIndex];
        }
        ZENLANIX.Debug.LogError("Check bet indices here.");
        return 0;
    }

    public double GetBetAmount() {
        return GetBetAmount(_starIndex);
    }

    public double GetBetAmount(int index) {
        if (_starBets != null && index >= 0 && index < _starBets.Length) {
            return _starBets[index];
        }

        return -1;
    }

    /// <summary>
    /// Returns the stored array itself, so a caller's changes to it affect this quest. It is null
    /// when SetupSymbolValues never ran.
    /// </summary>
    public SymbolValue[] GetSymbolValues() {
        return _symbolValues;
    }

    /// <summary>
    /// An index at or past the end returns None, so an empty symbol list yields None for index 0.
    /// </summary>
    public SymbolValue GetSymbolValue(int index = 0) {
        return (index < _symbolValues.Length) ? _symbolValues[index] : SymbolValue.None;
    }

    /// <summary>
    /// Only the first call does anything. Names that fail to parse become None; for example,
    /// "Hi_Wild,Foo" becomes Hi_Wild and None. Enum.Parse also accepts numeric strings, so "3"
    /// becomes the value 3 whether or not it is named. Empty _extraData gives an empty array.
    /// </summary>
    private void SetupSymbolValues() {
        if (_symbolValues == null) {
            var symbols = _extraData.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            _symbolValues = new SymbolValue[symbols.Length];
            for (int i = 0; i < symbols.Length; i++) {
                SymbolValue symbolValue;
                try {
                    symbolValue = (SymbolValue)Enum.Parse(typeof(SymbolValue), symbols[i]);
                } catch (Exception) {
                    symbolValue = SymbolValue.None;
                }
                _symbolValues[i] = symbolValue;
            }
        }
    }

    /// <summary>
    /// Uses only the first target symbol. Each theme config entry with that value is checked in
    /// order: the animation's static sprite is used if an animation exists, otherwise the static
    /// symbol's sprite. A null at either step moves on to later entries, and null is returned if
    /// none has a sprite.
    /// </summary>
    public Sprite GetSymbolSprite() {
        var symbolValue = GetSymbolValue();
        if (symbolValue != SymbolValue.None) {
            var symbolConfig = SlotMachine.instance._themeConfig.GetSymbols();
            foreach (var symbol in symbolConfig) {
                if (symbol._value == symbolValue) {
                    var animSymbol = symbol._symbolAnimation;
                    if (animSymbol != null) {
                        var staticAnim = symbol._symbolAnimation._staticAnimationSR;
                        if (staticAnim != null) {
                            return staticAnim.sprite;
                        }
                    } else {
                        var staticSymbol = symbol._symbolStatic;
                        if (staticSymbol != null) {
                            return staticSymbol._normalSprite;
                        }
                    }
                }
            }
        }

        return null;
    }

    public void DebugComplete() {
        // Sets and persists progress at exactly the target.
        SetProgress(_quantity);
    }

    public void DebugAlmostComplete() {
        // Leaves one unit to go and persists it, so the next counted event completes the quest.
        SetProgress(_quantity - 1);
    }

    /// <summary>
    /// Multiplies the truncated percent back by the target and rounds. For example, 999.6 of 1000
    /// gives 0.9996, then 999.6, which rounds to 1000, so the quest is complete. Progress of 999.4
    /// rounds to 999 and is not complete.
    /// </summary>
    public bool IsComplete() {
        var percent = GetProgressPercent() * _quantity;
        return Math.Round(percent) >= _quantity;
    }

    /// <summary>
    /// Returns true for types whose count depends on the spin itself (its type or its bet) rather
    /// than its payout.
    /// </summary>
    public bool UpdateAtSpinStart() {
        return _type == Type.SpinX || _type == Type.FreeSpinX || _type == Type.BetX ||
            (_type == Type.Event && _event == Event.RespinX);
    }

    public override string ToString() {
        // Replaces newlines with commas, keeping the space that follows each newline.
        return ToStringNewLine().Replace('\n', ',');
    }

    public string ToStringNewLine() {
        if (_type == Type.None)
            return "quest type: None";
        // Placeholder indices are out of order, so the label order differs from the argument order
        // below.
        return string.Format(
            "_themeId: {0}\n " +
                "_level: {1}\n " +
                "_type: {2}\n " +
                "_displayName: {7}\n " +
                "_extraData: {3}\n " +
                "_numChests: {8}\n " +
                "_quantity: [{4}]\n " +
                "_betAmounts: [{5}]\n " +
                "_coinRewards: [{6}]",
            _themeId,
            _level,
            _type,
            _extraData,
            string.Join(", ", __quantity.Select(val => val.ConvertToShortNumberNotation()).ToArray()),
            string.Join(", ", _starBets.Select(val => val.ConvertToShortNumberNotation()).ToArray()),
            string.Join(", ", _rewards.Select(val => val.ConvertToShortNumberNotation()).ToArray()),
            _displayName,
            _numChests
        );
    }

    /// <summary>
    /// Parsed by exact name from column 2 of a quest row. A name that matches no member makes
    /// ParseQuest return null.
    /// </summary>
    public enum Type {
        None,
        SpinX,
        FreeSpinX,
        BonusGameX,
        CollectSymbolX,
        BigWinX,
        WinSymbolX,
        WinX,
        MaxBet,
        Event,
        BetX,
        WinTimes,
        FreeMaxBet,
        BreakTheIce,
        BreakTheChains,
        WinXFreeSpins,
        WinXBonusGame,
        CompleteOthers,
        FreeSpinXTriggers,
        PinataX,
        TriggerXBonusGames,
        X5OAK,
        TriggerAnyFeature,
        TriggerXRespins
    }

    /// <summary>
    /// Parsed from _extraData with underscores removed, and only when the type is Event.
    /// </summary>
    public enum Event {
        None,
        AnimalZap,
        RespinX,
        TriggerXLLRespin
    }
}
