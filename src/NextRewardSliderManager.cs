/*
 * Builds a level-sorted list of upcoming rewards once tuning data arrives and tracks which one the
 * player reaches next. Theme unlocks and free-max-bet levels (one level above each treasure quest
 * level) are added; _nextRewardIndex points at the first entry above the player's next level, or
 * is -1 when none is left. ShowReward passes that entry to the slider taken from the slot machine
 * UI on machine load and then advances the index. When the next entry is a theme, its icon is
 * downloaded in the background ahead of time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NextRewardSliderManager : MonoBehaviour
{
    /// <summary>
    /// One reward to announce; which fields matter depends on _type, which is set by the
    /// constructor used.
    /// </summary>
    public class NextRewardEntry
    {
        public RewardType _type;
        public int _level;
        public string _themeId;
        public int _pinataRank;

        public NextRewardEntry(ThemeSpecificSettings theme)
        {
            _type = RewardType.Theme;
            _level = theme._unlockLevel;
            _themeId = theme._theme._id;
        }

        public NextRewardEntry(int pinataRank, int level)
        {
            _type = RewardType.Pinata;
            _level = level;
            _pinataRank = pinataRank;
        }

        public NextRewardEntry(int freeMaxBetLevel)
        {
            _type = RewardType.FreeMaxBet;
            _level = freeMaxBetLevel;
        }
    }

    public enum RewardType
    {
        FreeMaxBet,
        Pinata,
        Theme
    }

    public static NextRewardSliderManager instance;

    private List<NextRewardEntry> _rewardEntries;
    /// <summary>
    /// -1 means no reward is left to announce.
    /// </summary>
    private int _nextRewardIndex;
    private NextRewardSlider _slider;

    /// <summary>
    /// Awake subscribes to both singletons right away, so TuningDataManager and SlotMachine
    /// instances must already exist.
    /// </summary>
    private void Awake()
    {
        instance = this;
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        SlotMachine.instance.OnLoad += OnMachineLoad;
    }

    private void OnTuningDataLoaded(TuningData data)
    {
        // The coroutine first yields once, so the list is built one frame after the tuning data
        // arrives.
        Brain.instance.StartCoroutine(OnTuningDataLoadedCor(data));
    }

    private void OnMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        // The slider is known only after a machine loads, and ShowReward relies on this having
        // happened.
        _slider = SlotMachine.instance._uiManagerSlotMachine._nextRewardSlider;
    }

    public void ShowReward()
    {
        if (_nextRewardIndex == -1)
        {
            return;
        }

        _slider.ShowSlider(_rewardEntries[_nextRewardIndex]);
        UpdateRewardIndex();
    }

    public void UpdateRewardIndex()
    {
        if (_nextRewardIndex == -1)
        {
            return;
        }

        // current level should be 1 lower, have already told them about the upcomming reward at levelup
        if (_rewardEntries[_nextRewardIndex]._level <= (int)DataPersister.instance._data.xpLevel + 1)
        {
            // Example: for an entry at level 10 with xpLevel 9, 10 <= 10 holds and the index moves
            // on; with xpLevel 8 it stays. Each call advances at most one step.
            _nextRewardIndex++;

            // Running past the end sets -1, which turns ShowReward and this method into no-ops
            // until CheckForNextReward recomputes the index.
            if (_nextRewardIndex >= _rewardEntries.Count)
            {
                _nextRewardIndex = -1;
                return;
            }
        }

        //Check for images that would need to be downloaded
        CheckForUpcomingThemeIcon();
    }

    private IEnumerator OnTuningDataLoadedCor(TuningData data)
    {
        yield return null;

        //Populate Theme List, 
        _rewardEntries = new List<NextRewardEntry>();

        ThemeSpecificSettings[] themesSettings = GameSettings.instance._themeSpecificSettings;
        for (int i = 0, n = themesSettings.Length; i < n; i++)
        {
            // Only themes that require a level and are not tagged ComingSoon become entries.
            if (themesSettings[i].RequiresLevel() && themesSettings[i]._theme._TagType != ThemeSelectorTags.TagType.ComingSoon)
            {
                _rewardEntries.Add(new NextRewardEntry(themesSettings[i]));
            }
        }

        //Populate FreeMaxBet
        List<int> addedLevels = new List<int>();
        List<int> treasureQuests = QuestManager.instance._treasureQuestLevels;
        for (int i = 0, n = treasureQuests.Count; i < n; i++)
        {
            // The reward goes on the level after each treasure quest level, and addedLevels drops
            // duplicates: quest levels 4, 4 and 9 give entries at 5 and 10.
            int level = treasureQuests[i] + 1;
            if (addedLevels.Contains(level))
            {
                continue;
            }

            _rewardEntries.Add(new NextRewardEntry(level));
            addedLevels.Add(level);
        }

        // List.Sort is not stable, so entries that share a level can end up in any order relative
        // to each other.
        _rewardEntries.Sort(SortRewards);

        CheckForNextReward();

        CheckForUpcomingThemeIcon();
    }

    private void CheckForUpcomingThemeIcon()
    {
        //Check for images that would need to be downloaded
        if (_nextRewardIndex != -1 && _rewardEntries[_nextRewardIndex]._type == RewardType.Theme)
        {
            string filename = TournamentDataManagerModel.IconFilenameForTheme(_rewardEntries[_nextRewardIndex]._themeId);
            // The prefetch starts only if the icon is not already on disk; its success callback
            // only logs.
            if (!DownloadManager.instance.IsFileDownloaded(filename))
            {
                DownloadRequestCallbackGroup cb = new DownloadRequestCallbackGroup();
                cb._successCb = BackgroundDownloadSuccess;
                DownloadManager.instance.DownloadFile(filename, DownloadRequestSource.NextRewardSlider, cb, DownloadFlags.Texture | DownloadFlags.Background);
            }
        }
    }

    private bool BackgroundDownloadSuccess(DownloadRequest request)
    {
        ZENLANIX.Debug.Log("NewRewardSliderManager.BackgroundDownloadSuccess: Finished downloading " + request._filename);
        return true;
    }

    public void CheckForNextReward()
    {
        // The index is reset first, so it stays -1 if no entry is above the level.
        _nextRewardIndex = -1;

        // With xpLevel 7 the target is 8, so the first entry at level 9 or higher is picked; this
        // is the nearest reward only because the list is sorted.
        int level = (int)DataPersister.instance._data.xpLevel + 1;
        for (int i = 0, n = _rewardEntries.Count; i < n; i++)
        {
            if (_rewardEntries[i]._level > level)
            {
                _nextRewardIndex = i;
                break;
            }
        }
    }

    /// <summary>
    /// Sorts by ascending level only; equal levels compare as 0.
    /// </summary>
    private static int SortRewards(NextRewardEntry a, NextRewardEntry b)
    {
        if (a._level > b._level)
        {
            return 1;
        }
        else if (a._level < b._level)
        {
            return -1;
        }

        return 0;
    }
}
