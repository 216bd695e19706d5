/*
 * Picks a random loading-screen hint from a list parsed out of tuning data, skipping hints whose
 * condition fails for the player. Awake registers for persisted data, tuning data and tournament
 * updates, and each callback just stores what it gets. GetHintString needs the tuning callback to
 * have run first, because _hints is only created there. The condition checks also read the
 * persisted data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class LoadingScreenHintManager : MonoBehaviour
{
    [Serializable]
    public class LoadingScreenHint
    {
        public string _hintText;
        public LoadingScreenHintCondition _condition;

        public LoadingScreenHint(string condition, string hint)
        {
            // Enum.Parse is case-sensitive here and throws on a name that is not a member, so
            // "pinataUnlocked" fails.
            _condition = (LoadingScreenHintCondition)Enum.Parse(typeof(LoadingScreenHintCondition), condition);
            _hintText = hint;
        }
    }

    public enum LoadingScreenHintCondition
    {
        None,
        PinataUnlocked,
        TournamentsLocked
    }

    private List<LoadingScreenHint> _hints;
    private int _lastHintIndex;

    private PersistedData _data;
    private TuningData _tuningData;
    private Tournament[] _tournaments;

    private void Awake()
    {
        DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        TournamentDataManager.instance.TournamentListUpdated += OnTournamentListUpdated;

        _lastHintIndex = -1;
    }

    private void OnTuningDataLoaded(TuningData data)
    {
        ParseTuningData(data._lt);
        _tuningData = data;
    }

    private void OnPersistedDataLoaded(PersistedData data)
    {
        _data = data;
    }

    void OnTournamentListUpdated(Tournament[] tournaments)
    {
        _tournaments = tournaments;
    }

    /// <summary>
    /// Draws again until the index differs from the previous pick and its condition holds, so the
    /// same hint never shows twice in a row unless it is the only valid one.
    /// </summary>
    public string GetHintString()
    {
        int index;

        bool anyValid = false;
        bool otherValid = false;
        for (int i = 0; i < _hints.Count; i++)
        {
            if (!IsHintValid(_hints[i])) continue;
            anyValid = true;
            if (i != _lastHintIndex) otherValid = true;
        }

        // With no valid hint, returns empty instead of sampling forever.
        if (!anyValid) return string.Empty;

        // Redraws until the pick is valid; if the last hint is the only valid one, otherValid is
        // false and it may repeat.
        do
        {
            index = UnityEngine.Random.Range(0, _hints.Count);

        } while ((index == _lastHintIndex && otherValid) || !IsHintValid(_hints[index]));

        _lastHintIndex = index;
        return ReplaceText(_hints[index]);
    }

    private bool IsHintValid(LoadingScreenHint hint)
    {
        switch (hint._condition)
        {
            case LoadingScreenHintCondition.PinataUnlocked:
                return _data.unlockedPinatas != null && _data.unlockedPinatas.Count > 0;

            case LoadingScreenHintCondition.TournamentsLocked:
                // Holds only while the first tournament's unlock level is above the player's XP
                // level.
                return _tournaments != null && _tournaments.Length > 0 && _tournaments[0].unlockLevel > _data.xpLevel;
        }

        return true;
    }

    private string ReplaceText(LoadingScreenHint hint)
    {
        switch (hint._condition)
        {
            case LoadingScreenHintCondition.PinataUnlocked:
                // hourlyCollectTime is in seconds here, so 7200 becomes "2".
                return hint._hintText.Replace("%HOUR%", (_tuningData.hourlyCollectTime / 3600f).ToString());

            case LoadingScreenHintCondition.TournamentsLocked:
                return hint._hintText.Replace("%LEVEL%", _tournaments[0].unlockLevel.ToString());
        }

        return hint._hintText;
    }

    private void ParseTuningData(string tuning)
    {
        _hints = new List<LoadingScreenHint>();

        // Letters before the first comma become the condition and the rest of that line becomes
        // the text, since '.' stops at a newline. For example, "None,Spin more!" gives None and
        // "Spin more!".
        string regex = @"([a-zA-Z]+),(.+)";
        
        foreach (Match m in Regex.Matches(tuning, regex))
        {
            _hints.Add(new LoadingScreenHint(m.Groups[1].Value, m.Groups[2].Value));
        }
    }
}
