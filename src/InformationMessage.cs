/*
 * Describes one configurable line of text for the slot information bar. It records which events
 * may show it, as a flag set so one message can serve several events, along with the template text
 * and a condition with up to three arguments. It also says whether the message lives in an ordered
 * list or a weighted shuffle bag, and holds an optional delegate that replaces the enum condition
 * when set.
 */
using ZENLANIX;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

[Serializable]
public class InformationMessage
{
    /// <summary>
    /// Receives the same argument the condition check gets, such as a payline result on win events;
    /// a non-null delegate takes precedence over _condition.
    /// </summary>
    public delegate bool CheckConditionDelegate(object arg);

    /// <summary>
    /// Each value is a single bit, so values combine, and every set bit files the message under
    /// that event when messages are processed.
    /// </summary>
    [Flags] public enum ShowEvent
    {
        OnLoad = 1 << 0,
        OnSpin = 1 << 1,
        OnStopAndWin = 1 << 2,
        OnNoWin = 1 << 3,
        OnWin = 1 << 4,
        OnStopAndWinFS = 1 << 5,
        OnNoWinFS = 1 << 6,
        OnWinFS = 1 << 7,
        OnFSCountUpEnded = 1 << 8,
    }
    [EnumFlags] [SerializeField] public ShowEvent _showEvent = ShowEvent.OnLoad;
    public string _text;
    public Condition _condition = Condition.None;
    /// <summary>
    /// _arg1 is the threshold for most conditions and the inclusive lower bound of the range
    /// conditions, where _arg3 is the exclusive upper bound; _arg2 names the symbol.
    /// </summary>
    public float _arg1 = 0;
    public SymbolValue _arg2;
    public float _arg3 = 0;
    public int _weight = 1;
    public Storage _storage;
    public string _tag;
    public string _data; //used for custom mechanics
    public CheckConditionDelegate CheckCondition;

    
    public enum Storage
    {
        OrderedList,
        ShuffleBag,
    }

    public enum Condition
    {
        None,
        NotBettingMax,
        BettingMax,
        FinalFreeSpin,
        NumberOfFreeSpinsRemainingEqualTo,
        NumberOfFreeSpinsRemainingGreaterThan,
        NumberOfSymbolsEqualTo,
        NumberOfSymbolsLessThan,
        NumberOfSymbolsGreaterThan,
        WinInARowNoMultipliers, //match check only symbol
        WinInARowWithMultipliers, //match check only symbol
        WinAny, //match check symbol, if it's NULL it checks for any
        EndFreeSpins,
        PayoutGreaterThan,
        FreeSpinsWonGreaterThan,
        BonusGamePlaysGreaterThan,
        LevelUpPercentGreaterThan,
        LevelUpPercentLessThan,
        LevelUpPercentInRange,
        NumberOfSymbolsPerReelsEqualTo,
        NumberOfSymbolsPerReelsLessThan,
        NumberOfSymbolsPerReelsGreaterThan,
        NumberOfSymbolsPerReelsInRange,
        ShowProgressiveDetails,
        RetriggerFreeSpinsGreaterThan,
        NoRetriggerFreeSpinsGreaterThan,
        SpecialSpinsGreaterThan,
        PaylineIndexEquals
    }
}
