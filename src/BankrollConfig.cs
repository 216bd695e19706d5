/*
 * Describes one bankroll simulation setup as Unity component fields and expands it into a flat
 * list of single-run configs. GetConfigs walks nested configs recursively; only a config without
 * children produces runs, one copy per _numRuns. During a run, Activate seeds the quest level, and
 * SaveConditionMet steps through the save conditions in array order, moving to the next one only
 * after the current one passes.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BankrollConfig : MonoBehaviour
{
    public DebugGameplayTracker.BankrollType _type;

    public int _numRuns = 1;
    public int _maxSpins = 5000;
    public double _startCredits = 10000000;

    public BankrollSaveCondition[] _saveConditions;
    public bool _increaseMinBetForQuest;
    public bool _dynamicTuning;
    public bool _bonusCountsAsHit;
    public int _startQuestLevel;

    public BankrollConfig[] _nestedConfigs;

    private int _conditionIndex;

    /// <summary>
    /// A copy has _numRuns 1 and no nested configs, so it is always a single leaf run. Its
    /// _conditionIndex starts at 0, and it shares the save-condition array with its source by
    /// reference.
    /// </summary>
    private BankrollConfig(BankrollConfig other)
    {
        _numRuns = 1;
        _maxSpins = other._maxSpins;
        _startCredits = other._startCredits;
        _type = other._type;
        _increaseMinBetForQuest = other._increaseMinBetForQuest;
        _dynamicTuning = other._dynamicTuning;
        _startQuestLevel = other._startQuestLevel;
        _saveConditions = other._saveConditions;
        _bonusCountsAsHit = other._bonusCountsAsHit;
    }

    /// <summary>
    /// A later condition is never tested until the earlier ones have passed. This returns false
    /// once every condition has passed, or when none are set.
    /// </summary>
    public bool SaveConditionMet()
    {
        if (_saveConditions != null && _conditionIndex < _saveConditions.Length)
        {
            BankrollSaveCondition condition = _saveConditions[_conditionIndex];
            if (condition.ConditionMet())
            {
                // Next save condition
                ++_conditionIndex;
                return true;
            }
        }

        return false;
    }

    public void Activate()
    {
        // The quest index passed is one below the level, so level 3 starts quest 2. A level of
        // zero or below leaves both the XP level and the quest untouched.
        if (_startQuestLevel > 0)
        {
            DataPersister.instance._data.xpLevel = _startQuestLevel;
            QuestManager.instance.StartNewQuest(SlotMachine.instance._themeId, _startQuestLevel - 1);
        }
    }

    /// <summary>
    /// When any nested config is present, this config's own _numRuns is ignored and the result is
    /// the children's expansions joined in order. For example, two leaf children with _numRuns 2
    /// and 3 give 5 configs.
    /// </summary>
    public BankrollConfig[] GetConfigs()
    {
        List<BankrollConfig> configs = new List<BankrollConfig>();
        if (_nestedConfigs == null || _nestedConfigs.Length == 0)
        {
            for (int i = 0; i < _numRuns; ++i)
            {
                configs.Add(new BankrollConfig(this));
            }
        }
        else
        {
            for (int i = 0; i < _nestedConfigs.Length; ++i)
            {
                configs.AddRange(_nestedConfigs[i].GetConfigs());
            }
        }

        return configs.ToArray();
    }
}
