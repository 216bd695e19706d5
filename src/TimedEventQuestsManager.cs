/*
 * Runs timed-event quests on top of the slot machine. Tuning text is parsed into per-event lists
 * of quest sets, one set per level, and persisted data holds each event's current level and a
 * version entry. The slot machine's spin, payout, big-win and bonus-game events feed progress into
 * the current set and refresh its progress bars. When every quest in the set is complete at the
 * end of a spin sequence, a Reward is built and a dialog is forced; GiveRewardAndIncreaseLevel
 * then pays it, clears progress, saves and starts the next set. Promo and in-game asset bundles
 * are downloaded per event and held by bundle name until unloaded.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Awake publishes the single instance through the static instance field, and other code reaches
/// the manager there.
/// </summary>
public class TimedEventQuestsManager : MonoBehaviour
{
    private const string FOLDER_PREFIX = "TimedEventQuestPrefabs/";
    /// <summary>
    /// Each prefab prefix is joined with the event id to name an asset inside a bundle, e.g.
    /// ENTER_PROMO + "e1" gives "TimedEventQuestEnterPromo-e1".
    /// </summary>
    private const string ENTER_PROMO = "TimedEventQuestEnterPromo-";
    private const string PROGRESS_BAR_PREFIX = "TimedEventQuestProgressBar-";
    private const string PROGRESS_BAR_PREFIX_TABLET = "TimedEventQuestProgressBarTablet-";
    private const string PROGRESS_BAR_ROOT_PREFIX_TABLET = "TimedEventQuestTabletProgressBarRoot-";
    private const string DIALOG_PREFIX = "TimedEventQuestDialog-";
    private const string REWARD_PREFIX = "TimedEventQuestReward-";
    private const string MAP_COMPLETE_PREFIX = "TimedEventQuestMapComplete-";
    /// <summary>
    /// Bundle names are prefix + event id and double as keys in _eventAssetBundles.
    /// "timedeventquestingame_" does not contain "timedeventquest_", so a Contains check on this
    /// prefix matches only promo bundles.
    /// </summary>
    private const string ASSET_BUNDLE_PREFIX = "timedeventquest_";
    private const string IN_GAME_ASSET_BUNDLE_PREFIX = "timedeventquestingame_";
    /// <summary>
    /// Appended to an event id, e.g. "e1-version", to store the event's data version in the same
    /// dictionary as its level; DebugSetTimedQuestLevel skips such keys.
    /// </summary>
    private const string VERSION = "-version";
    /// <summary>
    /// Tag used both for the back-to-lobby loading block and for the window block added in
    /// OnLobbyShow.
    /// </summary>
    public const string LOADING_BLOCK_INFO = "TimedEventQuests: loading promo";

    public static TimedEventQuestsManager instance;

    // Each event will have a autoincrementing value associated with its quests.
    // Each level holds 1 or more quests.
    private Dictionary<string, List<List<Quest>>> _questsPerEvent;
    /// <summary>
    /// Download requests keyed by full bundle name, stored once a bundle has loaded and removed
    /// after the delayed release in the unload methods.
    /// </summary>
    private Dictionary<string, DownloadRequest> _eventAssetBundles;
    /// <summary>
    /// OnEndOfSpinSequenceDone reads this with the indexer for the current event, so
    /// SetEventEndDate must have run for that event before quests are played.
    /// </summary>
    private Dictionary<string, DateTime> _eventEndTimes;
    /// <summary>
    /// Rebuilt on every tuning load, holding per event the sum of the coin rewards of the quests
    /// that open each level set.
    /// </summary>
    private Dictionary<string, double> _eventTotalPrizes;
    private SlotMachine _slotMachine;
    /// <summary>
    /// Set by SetQuestsForLevel; most methods index the quest, bundle and end-time dictionaries
    /// with it.
    /// </summary>
    private string _currentEvent;
    /// <summary>
    /// One bar per current quest, at the same index, so UpdateProgress(i) refreshes the bar of
    /// _currentQuests[i].
    /// </summary>
    private List<TimedEventQuestProgressBar> _progressBars;
    /// <summary>
    /// Only created in the non-widescreen layout; when present the bars sit under its
    /// _progressBarRoot and their description panels under its _moreInfoRoot.
    /// </summary>
    private TimedEventQuestProgressBarRoot _tabletRoot;
    private PersistedData _data;
    /// <summary>
    /// A single pending callback: each LoadPromoAssetBundle overwrites it, and
    /// EventDownloadComplete calls it once for a promo bundle and then clears it.
    /// </summary>
    private Action _downloadCompleteCb;
    /// <summary>
    /// Set when OnLobbyShow adds a window block and cleared when ShowEnterPromo removes it.
    /// </summary>
    private bool _addedWindowBlock;

    /// <summary>
    /// Quests of the current level set; an empty list is what the other methods treat as no active
    /// event.
    /// </summary>
    public List<Quest> _currentQuests { get; private set; }
    /// <summary>
    /// True from OnLobbyShow until StartQuests or EndQuests; SetUpSlotMachineForQuests reuses
    /// existing bars when it is true, and EventDownloadComplete keeps a promo bundle it would
    /// otherwise drop.
    /// </summary>
    public bool QuestsInProgress { get; private set; }
    /// <summary>
    /// Non-null only between the current set being found complete and GiveRewardAndIncreaseLevel
    /// paying it out.
    /// </summary>
    public TimedEventQuestMissionReward Reward { get; private set; }
    /// <summary>
    /// Set by LoadEventAssetBundles and cleared when EventDownloadComplete stores whichever bundle
    /// finishes loading first.
    /// </summary>
    public bool DownloadingEventAssetBundles { get; private set; }

    void Awake()
    {
        instance = this;
        _currentQuests = new List<Quest>();
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
        // The slot machine may not exist yet when this component wakes, so its events are hooked
        // from a coroutine.
        StartCoroutine(WaitForSlotMachine());
    }

    private IEnumerator WaitForSlotMachine()
    {
        // Polls once per frame until SlotMachine.instance is set.
        while (SlotMachine.instance == null)
        {
            yield return null;
        }
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnEndMinigame += OnAfterBonusGame;
        _slotMachine.OnPayout += OnPayout;
        _slotMachine._bigWin.OnHide += OnEndBigWin;
        _slotMachine.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
        // Adds AreCurrentQuestsComplete as a predicate to the slot machine's _shouldBlockOocFlow
        // list; OnDestroy removes the same method group.
        _slotMachine._shouldBlockOocFlow.Add(AreCurrentQuestsComplete);
    }

    void OnDestroy()
    {
        // Each handler added in WaitForSlotMachine and Awake is removed here, using the
        // _slotMachine reference that the coroutine assigned.
        _slotMachine.OnSpinStart -= OnSpinStart;
        _slotMachine.OnEndMinigame -= OnAfterBonusGame;
        _slotMachine.OnPayout -= OnPayout;
        _slotMachine._bigWin.OnHide -= OnEndBigWin;
        _slotMachine.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
        _slotMachine._shouldBlockOocFlow.Remove(AreCurrentQuestsComplete);
        TuningDataManager.instance.RemoveOnGotTuningDataCallback(OnTuningDataLoaded);
        DataPersister.instance.RemoveOnDataLoadedCallback(OnPersistedDataLoaded);
    }

    /// <summary>
    /// Keeps saved progress only when the stored version for this event equals versionNum. Example:
    /// stored 3, server sends 4, so both level and progress dictionaries are emptied and
    /// "e1-version" is written as 4, and GetLevelInEvent then starts the event at level 0.
    /// </summary>
    public void CheckEventPersistedData(string eventId, int versionNum)
    {
        // With either dictionary missing, nothing is compared or reset.
        if (_data.timedEventQuestLevel == null || _data.timedEventQuestProgress == null)
        {
            // Pain/PersistedData_OnBeforeDeserialize should handle this
            return;
        }

        string key = eventId + VERSION;
        if (_data.timedEventQuestLevel.ContainsKey(key))
        {
            FC.Debug.Log("TimedEventQuestsManager.CheckEventPersistedData: Using version " + _data.timedEventQuestLevel[key] + $" for event {eventId}");
            if (_data.timedEventQuestLevel[key] == versionNum)
            {
                return;
            }
        }
        
        // Reset the progress of the event
        FC.Debug.Log("TimedEventQuestsManager.CheckEventPersistedData: New version is " + versionNum + $" for event {eventId}");
        // Clear empties the whole dictionaries, including other events' levels and version
        // entries; only this event's version is written back.
        _data.timedEventQuestLevel.Clear();
        _data.timedEventQuestProgress.Clear();
        _data.timedEventQuestLevel.Add(key, versionNum);
    }
    
    // This must be called before checking the event persisted data, since that method resets the save data
    // based on the version number fetch from the server.
    public void SetEventEndDate(string eventId, DateTime endDate)
    {
        // Created on first use, so end dates can be set before tuning or persisted data arrive.
        if (_eventEndTimes == null)
        {
            _eventEndTimes = new Dictionary<string, DateTime>();
        }

        if (_eventEndTimes.ContainsKey(eventId))
        {
            FC.Debug.Log($"TimedEventQuestsManager.SetEventEndDate: Previous endTime for {eventId} was {_eventEndTimes[eventId]}");
        }
        
        // The indexer adds a new entry or replaces the old end date.
        _eventEndTimes[eventId] = endDate;
        FC.Debug.Log($"TimedEventQuestsManager.SetEventEndDate: endTime for {eventId} is now {endDate}");
    }
    
    public DateTime GetEventEndDate(string eventId)
    {
        if (_eventEndTimes != null && _eventEndTimes.ContainsKey(eventId))
        {
            return _eventEndTimes[eventId];
        }
        
        FC.Debug.LogError("TimedEventQuestsManager.GetEventEndDate: No end date for " + eventId);
        // An unknown event returns DateTime.MaxValue, a date that a "now is past the end"
        // comparison never reaches.
        return DateTime.MaxValue;
    }

    /// <summary>
    /// Reads the totals built in OnTuningDataLoaded and returns 0 for an event with no entry.
    /// </summary>
    public double GetEventPrizeTotal(string eventId)
    {
        if (_eventTotalPrizes.ContainsKey(eventId))
        {
            return _eventTotalPrizes[eventId];
        }
        
        FC.Debug.LogError("TimedEventQuestsManager.GetEventEndDate: No end date for " + eventId);
        return 0;
    }

    //check to see if you are involved in an event 
    public bool HasActiveQuests()
    {
        if (_currentQuests == null || _currentQuests.Count <= 0)
        {
            return false;
        }
        
        return true;
    }
    
    // Used to track the users current event 
    public string GetCurrentEventId()
    {
        // An empty string comes back whenever the quest list is empty, even if _currentEvent still
        // holds an id.
        if (HasActiveQuests())
        {
            return _currentEvent;
        }

        return String.Empty;
    }

    private void OnTuningDataLoaded(TuningData data)
    {
        // Format should be {key, level, type, glo, gli, name, desc, target, medal, [prizes]}
        // key = event id
        // level = quest level. Sets of quests are per level
        // type = who keeps track; server or client
        // name/desc = localization keys
        // target = progress amount
        // medal = present award
        // prizes = each prize is separated by a colon
        // 6 types of rewards:
        //     C = coin prize. Followed by amount.
        //     V = bonus game prize. Followed by codex-esque ID of the game.
        //     B = building prize. Followed by ID of the building.
        //     darkray = dark ray interactable prize. Followed by ID of the dark ray.
        //     M = map prize. Followed by ID of the map.
        //     P = picks prize. Followed by amount.
        if (string.IsNullOrEmpty(data._teq))
        {
            // Empty tuning text leaves any previously parsed _questsPerEvent in place.
            return;
        }

        // Parsing goes into a local dictionary that replaces _questsPerEvent only at the end,
        // while the prize totals are reset at once.
        Dictionary<string, List<List<Quest>>> teqList = new Dictionary<string, List<List<Quest>>>();
        _eventTotalPrizes = new Dictionary<string, double>();
        
        string[] lines = data._teq.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, count = lines.Length; i < count; i++)
        {
            string line = lines[i];

            // Whitespace-only lines and lines starting with '#' are skipped.
            if (string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#"))
            {
                continue;
            }
            
            // A line that ParseQuest rejects with null is skipped.
            Quest quest = Quest.ParseQuest(line);
            if (quest != null)
            {
                List<List<Quest>> questSets;
                if (teqList.TryGetValue(quest._timedEventKey, out questSets))
                {
                    // Levels in the data are 1-based. Example: levels 1, 1, 2 give set 0 with two
                    // quests and set 1 with one. A new set is appended at the end rather than at
                    // index level - 1, so levels 1 then 3 make set 1.
                    int level = quest._level - 1;
                    if (level >= questSets.Count)
                    {
                        var newSet = new List<Quest>();
                        newSet.Add(quest);
                        questSets.Add(newSet);
                        
                        // Only the quest that opens a set adds its coin reward to the event total;
                        // later quests of the same level do not.
                        if (_eventTotalPrizes.ContainsKey(quest._timedEventKey))
                        {
                            _eventTotalPrizes[quest._timedEventKey] += quest._timedEventCoinReward;
                        }
                        else
                        {
                            _eventTotalPrizes.Add(quest._timedEventKey, quest._timedEventCoinReward);
                        }
                    }
                    else
                    {
                        questSets[level].Add(quest);
                    }
                }
                else
                {
                    // The first quest of an event starts set 0 whatever its level number, and its
                    // coin reward starts the event's total.
                    questSets = new List<List<Quest>>();
                    var newSet = new List<Quest>();
                    newSet.Add(quest);
                    questSets.Add(newSet);
                    teqList.Add(quest._timedEventKey, questSets);
                    _eventTotalPrizes.Add(quest._timedEventKey, quest._timedEventCoinReward);
                }
            }
        }

        _questsPerEvent = teqList;
    }

    /// <summary>
    /// Keeps the persisted data reference and makes sure both quest dictionaries exist, so the
    /// other methods can index them without null checks.
    /// </summary>
    private void OnPersistedDataLoaded(PersistedData data)
    {
        _data = data;
        if (_data.timedEventQuestLevel == null)
        {
            _data.timedEventQuestLevel = new Dictionary<string, int>();
        }
        if (data.timedEventQuestProgress == null)
        {
            _data.timedEventQuestProgress = new Dictionary<string, ObscuredDouble>();
        }
    }

    /// <summary>
    /// With quests already in progress the existing bars are shown again and refreshed; otherwise
    /// SetUpUi builds them, which needs the in-game bundle to be loaded.
    /// </summary>
    public void SetUpSlotMachineForQuests()
    {
        if (QuestsInProgress)
        {
            if (_tabletRoot != null)
            {
                _tabletRoot.gameObject.SetActive(true);
            }
            
            for (int i = 0, count = _progressBars.Count; i < count; i++)
            {
                _progressBars[i].gameObject.SetActive(true);
                _progressBars[i].UpdateProgress(true);
            }
        }
        else
        {
            SetUpUi();
        }
        
        // Delegates add duplicates on +=, so these handlers should only be re-added after
        // OnLobbyShow or RemoveLobbyCallbacks has removed them.
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        UiManager.instance._onLobbyShow += OnLobbyShow;
    }

    public void SetQuestsForLevel(string id)
    {
        _currentEvent = id;
        // StartQuests appends to _currentQuests, so this expects the list to have been emptied by
        // EndQuests or CompleteQuests.
        StartQuests(GetLevelInEvent(_currentEvent));
    }

    /// <summary>
    /// Levels are stored under the plain event id and are 0-based; a missing entry is written as 0
    /// and returned.
    /// </summary>
    public int GetLevelInEvent(string eventId)
    {
        int level;
        if (!_data.timedEventQuestLevel.TryGetValue(eventId, out level))
        {
            level = 0;
            _data.timedEventQuestLevel.Add(eventId, level);
        }

        return level;
    }

    /// <summary>
    /// Builds the reward from the first quest of the set at a 0-based level, or returns null when
    /// the level is out of range.
    /// </summary>
    public TimedEventQuestMissionReward GetRewardForLevel(int level, string eventId)
    {
        if (level >= 0 && level < _questsPerEvent[eventId].Count)
        {
            List<Quest> set = _questsPerEvent[eventId][level];
            return new TimedEventQuestMissionReward(set[0]);
        }

        return null;
    }
    
    private void StartQuests(int level)
    {
        // A level at or past the last set leaves _currentQuests as it is, so no new quests start.
        if (level >= _questsPerEvent[_currentEvent].Count)
        {
            // All missions are completed, nothing to start
            return;
        }
        
        List<Quest> set = _questsPerEvent[_currentEvent][level];
        bool setComplete = true;
        for (int i = 0, count = set.Count; i < count; i++)
        {
            _currentQuests.Add(set[i]);
            // Saved progress is restored before IsComplete is asked, so a set finished in an
            // earlier session is seen as complete.
            set[i].DeserializeProgress();
            // One incomplete quest makes setComplete false for the rest of the loop.
            setComplete = setComplete && set[i].IsComplete();
        }

        if (setComplete)
        {
            // If the user is on a level that has been completed already but did not get the
            // chance to receive the reward, set it up so they get it when the level is loaded
            Reward = new TimedEventQuestMissionReward(_currentQuests[0]);
        }
        
        // With this false, the next SetUpSlotMachineForQuests builds the bars through SetUpUi.
        QuestsInProgress = false;
    }

    public bool AreCurrentQuestsComplete()
    {
        // An empty list counts as not complete, so no event means no blocking.
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return false;
        }
        
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            if (!_currentQuests[i].IsComplete())
            {
                return false;
            }
        }

        return true;
    }

    private void CompleteQuests()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        // Remove all the progress from the persisted data
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            // Each quest's saved progress is removed by its own progress key before the list is
            // emptied.
            _data.timedEventQuestProgress.Remove(_currentQuests[i].GetProgressKey());
        }
        _currentQuests.Clear();
    }

    /// <summary>
    /// Needs Reward to be set. Credits, tracking and cards are granted first, then progress is
    /// cleared, data is saved, and only after that is the level raised.
    /// </summary>
    public void GiveRewardAndIncreaseLevel()
    {
        Brain.instance._credits.AddCredits(Reward._coinReward, false, CreditBalanceModel.Giver.SlotMachineWin);
        TrackingEvent e = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.timed_quest);
        e.coin_source = (ulong) Reward._coinReward;
        e.sub3 = _currentEvent;
        // The level is read before the increment, so the tracking event records the 0-based level
        // that was just finished.
        e.sub4 = GetLevelInEvent(_currentEvent).ToString();
        TrackingEngine.UploadEvent(e, true);
        
        if (Reward._cardData != null && Reward._cardData.Length > 0)
        {
            for (int i = 0, count = Reward._cardData.Length; i < count; i++)
            {
                var pair = Reward._cardData[i];
                // Each pair's Key is the card count summed by GetCardTotal, and both Key and Value
                // are passed to GetRandomCards.
                CardManagerModel.GetRandomCards(pair.Key, pair.Value);
            }
        }

        Reward = null;
        CompleteQuests();
        DataPersister.instance.SaveData(forceUploadSave: true);
        
        // Levels are 0 indexed so get the value as the current level since it was increased
        // and use that to restart a new set of missions if possible
        int nextLevel = ++_data.timedEventQuestLevel[_currentEvent];
        if (nextLevel < _questsPerEvent[_currentEvent].Count)
        {
            // We still have another family of tasks. Start these quests
            StartQuests(nextLevel);
        }
    }

    public void EndQuests()
    {
        if (_currentQuests != null && _currentQuests.Count > 0)
        {
            _currentQuests.Clear();
        }

        // When a tablet root exists, destroying it takes the bars parented under it, so the bars
        // are only destroyed one by one in the widescreen layout.
        if (_progressBars != null && _progressBars.Count > 0)
        {
            if (_tabletRoot != null)
            {
                Destroy(_tabletRoot.gameObject);
                _tabletRoot = null;
            }
            else
            {
                for (int i = 0, count = _progressBars.Count; i < count; i++)
                {
                    Destroy(_progressBars[i].gameObject);
                }
            }
            _progressBars.Clear();
        }

        QuestsInProgress = false;
        // Releases the in-game bundle of the event, which UnloadInGameAssets does after a short
        // delay.
        UnloadInGameAssets(_currentEvent);
        PromoManager.ToggleNoPromos(false);
    }

    private void OnEndOfSpinSequenceDone()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;   
        }

        // Completion is not checked during free spins, or when free spins were just won.
        if (_slotMachine._inFreeSpinModeOrWonFreeSpins)
        {
            return;
        }

        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            // The first incomplete quest ends the check; if server time has reached the event end
            // the player is sent to the lobby, and either way no reward is built.
            if (!_currentQuests[i].IsComplete())
            {
                DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow();
                if (now >= _eventEndTimes[_currentEvent])
                {
                    // The event is over, so the user will not be unlocking the next quest
                    // send them to the lobby and remove callbacks so this will not be gotten again.
                    RemoveLobbyCallbacks();
                    UiManager.instance.ShowLobby();
                }
                return;
            }
        }
        
        // Load the reward which should be assigned to the first completed quest
        Reward = new TimedEventQuestMissionReward(_currentQuests[0]);
        // Auto-spin is turned off before the dialog is forced (ForceShow), so no further spins run
        // while the reward is pending.
        _slotMachine._isAutoSpinning = false;
        ShowDialog(_currentEvent, v2 =>
        {
            var dialog = v2.GetComponent<TimedEventQuestDialog>();
            // The dialog receives the 0-based level plus one, so level 0 is passed as 1.
            dialog.Init(_currentQuests, GetThemeIdForCurrentLevel(_currentEvent), GetLevelInEvent(_currentEvent) + 1,
                () =>
                {
                    // Send player back to the lobby
                    UiManager.instance.GoBack();
                }, true);
        });
    }

    public string GetThemeIdForCurrentLevel(string eventId)
    {
        // The first current quest's theme wins; with no quests the theme of the event's stored
        // level is looked up.
        if (_currentQuests != null && _currentQuests.Count > 0)
        {
            return _currentQuests[0]._themeId;
        }

        int level = GetLevelInEvent(eventId);
        return GetThemeIdForLevel(eventId, level);
    }

    public string GetThemeIdForLevel(string eventId, int level)
    {
        // Each set's theme is taken from its first quest; an out-of-range level logs an error and
        // gives an empty string.
        if (level >= 0 && level < _questsPerEvent[eventId].Count)
        {
            return _questsPerEvent[eventId][level][0]._themeId;
        }
        
        FC.Debug.LogError("TimedEventQuestsManager.GetThemeIdForLevel: Level " + level + " is not valid");
        return string.Empty;
    }
    
    
    //when a quest is completed, get % of part complete
    public double GetOverallQuestProgress()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return 0;
        }

        double totalPercent = 0;
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            totalPercent += _currentQuests[i].GetProgressPercent();
        }

        // An unweighted mean: quests at 100 and 50 give 75, whatever each quest's target is.
        return totalPercent / _currentQuests.Count;
    }

    private void UpdateProgress(int index)
    {
        _progressBars[index].UpdateProgress(false);
    }

    public void HideUI()
    {
        if (_tabletRoot != null)
        {
            // In the tablet layout the info panel is closed before the root is hidden, and the
            // individual bars are left as they are.
            if (_tabletRoot._moreInfoRoot != null)
            {
                _tabletRoot.HideInfoPanel(true);
            }
            _tabletRoot.gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0, count = _progressBars.Count; i < count; i++)
            {
                _progressBars[i].gameObject.SetActive(false);
            }   
        }
    }

    public void ShowUI()
    {
        if (_tabletRoot != null)
        {
            _tabletRoot.gameObject.SetActive(true);
        }
        else
        {
            for (int i = 0, count = _progressBars.Count; i < count; i++)
            {
                _progressBars[i].gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Requires _currentEvent to be set and its in-game bundle loaded, since both the root prefab
    /// and the bar prefab are loaded from it.
    /// </summary>
    private void SetUpUi()
    {
        int existing = 0;
        // In widescreen the bars go straight under the top bar's view root; otherwise they go
        // under the tablet root's _progressBarRoot.
        Transform root = LobbyTopBar.instance._timedEventQuestViewRoot;
        
        if (_tabletRoot != null)
        {
            if (!_tabletRoot.gameObject.activeSelf)
            {
                _tabletRoot.gameObject.SetActive(true);
            }
            root = _tabletRoot._progressBarRoot;
        }
        else if (!Brain._widescreen)
        {
            // The first non-widescreen setup instantiates the tablet root from the in-game bundle
            // under the top bar root.
            GameObject prefab = _eventAssetBundles[IN_GAME_ASSET_BUNDLE_PREFIX + _currentEvent]._assetBundle.LoadAsset<GameObject>(PROGRESS_BAR_ROOT_PREFIX_TABLET + _currentEvent);
            Transform newObj = prefab.transform.InstantiateAsChild(root, true);
            _tabletRoot = newObj.GetComponent<TimedEventQuestProgressBarRoot>();
            root = _tabletRoot._progressBarRoot;
        }
        
        if (_progressBars == null)
        {
            _progressBars = new List<TimedEventQuestProgressBar>();
        }
        else
        {
            existing = _progressBars.Count;
            // Bars beyond the quest count are destroyed and cut from the list. Example: 3 bars and
            // 2 quests give diff 1, so bar 2 is destroyed and GetRange keeps bars 0 and 1.
            int diff = existing - _currentQuests.Count;
            if (diff > 0)
            {
                for (int i = _progressBars.Count - 1; i > _currentQuests.Count - 1; i--)
                {
                    if (_tabletRoot != null)
                    {
                        // In the tablet layout a bar's description panel has been moved under
                        // _moreInfoRoot, so it is no longer a child of the bar and is destroyed
                        // separately.
                        Destroy(_progressBars[i]._descRoot.gameObject);
                    }
                    Destroy(_progressBars[i].gameObject);
                }
                _progressBars = _progressBars.GetRange(0, _currentQuests.Count);
            }
        }
        
        string barPrefix = Brain._widescreen ? PROGRESS_BAR_PREFIX : PROGRESS_BAR_PREFIX_TABLET;
        
        GameObject bar = _eventAssetBundles[IN_GAME_ASSET_BUNDLE_PREFIX + _currentEvent]._assetBundle.LoadAsset<GameObject>(barPrefix + _currentEvent);
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            TimedEventQuestProgressBar progressBar;
            // Indices below the old bar count reuse existing bars. Example: 1 old bar and 3 quests
            // reuse bar 0 and create bars 1 and 2.
            if (i >= existing)
            {
                Transform newBar = bar.transform.InstantiateAsChild(root, true);
                progressBar = newBar.GetComponent<TimedEventQuestProgressBar>();
                _progressBars.Add(progressBar);
                if (_tabletRoot != null && _tabletRoot._moreInfoRoot != null)
                {
                    // New bars move their description panel under the tablet's info panel, which
                    // HideUI closes together with the root.
                    progressBar._descRoot.transform.SetParent(_tabletRoot._moreInfoRoot);
                }
            }
            else
            {
                progressBar = _progressBars[i];
                if (!progressBar.gameObject.activeSelf)
                {
                    progressBar.gameObject.SetActive(true);
                }
            }
            progressBar.Init(_currentQuests[i]);
        }

        if (Brain._widescreen)
        {
            // Only the y position changes, lining the bar area up with the reels holder while
            // keeping its x.
            LobbyTopBar.instance._timedEventQuestViewRoot.position = new Vector3(LobbyTopBar.instance._timedEventQuestViewRoot.position.x,
                SlotMachine.instance._reelsHolder.position.y);
        }
    }

    public double GetMinBet()
    {
        if (_currentQuests != null && _currentQuests.Count > 0)
        {
            // The minimum bet is taken from the first current quest alone, and 0 is returned when
            // there are none.
            return _currentQuests[0].GetMinBet();
        }

        return 0;
    }

    public void RemoveLobbyCallbacks()
    {
        UiManager.instance._onLobbyShow -= OnLobbyShow;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        // Unsubscribes the same two handlers that OnLobbyShow removes, then tears down quests,
        // bars and the in-game bundle.
        EndQuests();
    }

    private void OnLobbyShow()
    {
        // The handler removes itself, so it runs once for each SetUpSlotMachineForQuests.
        UiManager.instance._onLobbyShow -= OnLobbyShow;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        if (UILobby.instance._hasThemeToPlay)
        {
            // User is in a theme, stop the event and do not show the promo again
            EndQuests();
            return;
        }

        UiManager.instance.AddHideBackToLobbyBlock(LOADING_BLOCK_INFO);
        WindowManager.instance.AddWindowBlock(LOADING_BLOCK_INFO);
        _addedWindowBlock = true;

        // Setting this before the download matters: the window block added just above would
        // otherwise make EventDownloadComplete drop the promo bundle instead of showing the promo.
        QuestsInProgress = true;
        TimedEventQuestEnterPromo._showMapImmediately = true;
        // No tile is passed, so the download reports no status and ShowEnterPromo runs from the
        // completion callback.
        LoadPromoAssetBundle(null, _currentEvent, null, () => { ShowEnterPromo(_currentEvent); });
        HideUI();
    }

    private void OnSpinStart()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            Quest currentQuest = _currentQuests[i];
            // Quests with no type are left out of spin-start checks.
            if (currentQuest._type != Quest.Type.None && !currentQuest.IsComplete())
            {
                currentQuest.CheckSpinStartProgress();

                if (currentQuest.UpdateAtSpinStart())
                {
                    UpdateProgress(i);
                }
            }
        }
    }

    private void OnAfterBonusGame(MiniGameBase miniGame, TreasurePrize genericCoinPrize, bool showCongrats)
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        // Only WinX and WinXBonusGame quests gain the bonus prize amount with the current bet, but
        // every incomplete quest's bar is refreshed.
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            if (_currentQuests[i].IsComplete())
            {
                continue;
            }
            
            double bet = _slotMachine._model.GetBetAmount();
            if (_currentQuests[i]._type == Quest.Type.WinX || _currentQuests[i]._type == Quest.Type.WinXBonusGame)
            {
                _currentQuests[i].AddProgress(genericCoinPrize._quantity, bet);
            }
            UpdateProgress(i);
        }
    }

    private void OnPayout()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            Quest currentQuest = _currentQuests[i];
            // No progress is added here; bars are refreshed for typed quests that do not update at
            // spin start, and BigWinX quests wait for OnEndBigWin.
            if (currentQuest._type != Quest.Type.None 
                && !currentQuest.UpdateAtSpinStart() 
                && currentQuest._type != Quest.Type.BigWinX)
            {
                UpdateProgress(i);
            }
        }
    }

    private void OnEndBigWin()
    {
        // Big win counts as a separate payout, start separate stat
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            if (_currentQuests[i]._type != Quest.Type.None && _currentQuests[i]._type == Quest.Type.BigWinX)
            {
                UpdateProgress(i);
            }
        }
    }

    public void ShowEnterPromo(string eventId)
    {
        // The enter promo comes from the promo bundle and is queued rather than forced when the
        // window manager is busy.
        GameObject promoObj = _eventAssetBundles[ASSET_BUNDLE_PREFIX+ eventId]._assetBundle.LoadAsset<GameObject>(ENTER_PROMO + eventId);
        WindowManager.instance.TryShowWindow(new WindowRequest(promoObj, ENTER_PROMO + eventId, 1000), BusyBehaviour.Queue);
        // Only a block that OnLobbyShow added is removed here, and the flag is cleared so it is
        // not removed twice.
        if (_addedWindowBlock)
        {
            WindowManager.instance.RemoveWindowBlock("TimedEventQuests: loading promodone");
            _addedWindowBlock = false;
        }
    }

    public void ShowDialog(string eventId, Action<WindowV2> onCreatedCb, bool force = false)
    {
        // The dialog prefab comes from the in-game bundle; force chooses ForceShow, otherwise
        // ThrowAway is used.
        GameObject dialogObj = _eventAssetBundles[IN_GAME_ASSET_BUNDLE_PREFIX + eventId]._assetBundle.LoadAsset<GameObject>(DIALOG_PREFIX + eventId);
        WindowManager.instance.TryShowWindow(
            new WindowRequest(dialogObj, DIALOG_PREFIX + eventId, 0, onCreatedCb),
            force ? BusyBehaviour.ForceShow : BusyBehaviour.ThrowAway);
    }
    
    public void ShowRewardPopup(string eventId, Action<WindowV2> onCreatedCb, bool force = false)
    {
        // Reward and map-complete popups load from the promo bundle, unlike the in-game dialog.
        GameObject dialogObj = _eventAssetBundles[ASSET_BUNDLE_PREFIX  + eventId]._assetBundle.LoadAsset<GameObject>(REWARD_PREFIX + eventId);
        WindowManager.instance.TryShowWindow(
            new WindowRequest(dialogObj, REWARD_PREFIX + eventId, 0, onCreatedCb),
            force ? BusyBehaviour.ForceShow : BusyBehaviour.ThrowAway);
    }
    
    public void ShowMapCompletePopup(string eventId, Action<WindowV2> onCreatedCb, bool force = false)
    {
        GameObject dialogObj = _eventAssetBundles[ASSET_BUNDLE_PREFIX + eventId]._assetBundle.LoadAsset<GameObject>(MAP_COMPLETE_PREFIX + eventId);
        WindowManager.instance.TryShowWindow(
            new WindowRequest(dialogObj, MAP_COMPLETE_PREFIX + eventId, 0, onCreatedCb),
            force ? BusyBehaviour.ForceShow : BusyBehaviour.ThrowAway);
    }

    /// <summary>
    /// Starts two downloads, the in-game bundle without status or error callbacks and the promo
    /// bundle through LoadPromoAssetBundle, which reports to the tile and holds completeCb.
    /// </summary>
    public void LoadEventAssetBundles(UITileNew tile, string eventId, Action<DownloadRequest> errorCb, Action completeCb)
    {
        FC.Debug.Log("TimedEventQuestManager.LoadEventAssetBundle: Loading asset bundles for " + eventId);
        DownloadingEventAssetBundles = true;
        DownloadRequestCallbackGroup callbackGroup = new DownloadRequestCallbackGroup()
        {
            _successCb = EventDownloadComplete,
            _assetBundleLoadedCb = EventAssetBundleLoadedCallback
        };

        tile.DownloadStatus(0);
        DownloadManager.instance.DownloadTheme(IN_GAME_ASSET_BUNDLE_PREFIX + eventId, DownloadRequestSource.TimedQuest, callbackGroup);
        LoadPromoAssetBundle(tile, eventId, errorCb, completeCb);
    }

    private void LoadPromoAssetBundle(UITileNew tile, string eventId, Action<DownloadRequest> errorCb, Action completeCb)
    {
        var callbackGroup = new DownloadRequestCallbackGroup()
        {
            _successCb = (request) =>
            {
                // The tile may be null, as when OnLobbyShow starts the download.
                if (tile != null)
                {
                    tile.HideStatus();
                }
                return EventDownloadComplete(request);
            },
            _errorCb = errorCb,
            _assetBundleLoadedCb = EventAssetBundleLoadedCallback
        };
        
        if (tile != null)
        {
            callbackGroup._statusCb = tile.DownloadStatus;
        }

        // Only the latest completeCb is kept; an earlier pending callback is dropped.
        _downloadCompleteCb = completeCb;
        DownloadManager.instance.DownloadTheme(ASSET_BUNDLE_PREFIX + eventId, DownloadRequestSource.TimedQuest, callbackGroup);
    }
    
    /// <summary>
    /// Used as both the success and the bundle-loaded callback. The first call may arrive with no
    /// bundle, so it asks for the bundle to load and returns; the load then re-enters through
    /// EventAssetBundleLoadedCallback with the bundle present.
    /// </summary>
    private bool EventDownloadComplete(DownloadRequest download)
    {
        bool hasNamespace = download._theme.Contains(ASSET_BUNDLE_PREFIX);
        // A promo bundle that arrives while no quests are in progress and the windows are blocked,
        // a transition is running or the UI is not in the lobby is released at once.
        if (!QuestsInProgress && hasNamespace && (WindowManager.instance.IsBlocked() || UiManager.instance._inStateTransition || UiManager.instance._state != UiState.Lobby))
        {
            // The call back group completed, but this burdgens the next request
            // Get rid of the actual download request and just unload the asset bundle since
            // we dont care about caching the download
            if (download._assetBundle != null)
            {
                download.DoneWithAssetBundle(DownloadRequestSource.TimedQuest, true);
            }
            // Stripping the promo prefix gives the event id, e.g. "timedeventquest_e1" becomes
            // "e1", so the same event's in-game bundle is released too.
            UnloadInGameAssets(download._theme.Replace(ASSET_BUNDLE_PREFIX, string.Empty));
            UiManager.instance.RemoveBackToLobbyBlock(LOADING_BLOCK_INFO);
            return true;
        }
        
        if (download._assetBundle == null)
        {
            if (hasNamespace)
            {
                UiManager.instance.ShowBackToLobbyLoading(LOADING_BLOCK_INFO);
            }
            download.LoadAssetBundle(DownloadRequestSource.TimedQuest);
            return true;
        }
        
        if (_eventAssetBundles == null)
        {
            _eventAssetBundles = new Dictionary<string, DownloadRequest>();
        }

        // A reload of the same bundle replaces the stored request.
        if (!_eventAssetBundles.ContainsKey(download._theme))
        {
            _eventAssetBundles.Add(download._theme, download);        
        }
        else
        {
            _eventAssetBundles[download._theme] = download;
        }
        
        FC.Debug.Log("TimedEventQuestsManager.EventDownloadComplete: Asset bundle loaded for " + download._theme);
        if (hasNamespace)
        {
            UiManager.instance.ShowBackToLobbyLoading(LOADING_BLOCK_INFO);
            // A loaded promo bundle runs the pending callback once; with nothing waiting, both of
            // the event's bundles are released again.
            if (_downloadCompleteCb != null)
            {
                _downloadCompleteCb();
                _downloadCompleteCb = null;
            }
            else
            {
                if (download._assetBundle != null)
                {
                    download.DoneWithAssetBundle(DownloadRequestSource.TimedQuest, true);
                }
                UnloadInGameAssets(download._theme.Replace(ASSET_BUNDLE_PREFIX, string.Empty));
                UiManager.instance.RemoveBackToLobbyBlock(LOADING_BLOCK_INFO);
            }
        }
        // Cleared after whichever bundle finishes first, so it can turn false while the other
        // bundle is still downloading.
        DownloadingEventAssetBundles = false;
        return true;
    }
    
    private void EventAssetBundleLoadedCallback(DownloadRequest download)
    {
        EventDownloadComplete(download);
    }

    public void UnloadEventAssets(string eventId, Action cb = null)
    {
        // Nothing is released while the app is quitting.
        if (BrainForPausing._appIsQuitting)
        {
            return;
        }
        
        if (_eventAssetBundles != null && _eventAssetBundles.ContainsKey(ASSET_BUNDLE_PREFIX + eventId))
        {
            // The release is delayed briefly and the dictionary entry is removed, so a second
            // unload finds nothing to release.
            HelperMethods.CallAfterDelay(() =>
            {
                _eventAssetBundles[ASSET_BUNDLE_PREFIX + eventId].DoneWithAssetBundle(DownloadRequestSource.TimedQuest, true);
                _eventAssetBundles.Remove(ASSET_BUNDLE_PREFIX + eventId);
                UiManager.instance.UnloadAssets(0f);
                if (cb != null)
                {
                    cb();
                }
            }, 0.05f, false);
        }
        else if (cb != null)
        {
            cb();
        }
    }

    /// <summary>
    /// Same delayed release as UnloadEventAssets for the in-game bundle, without a callback.
    /// </summary>
    public void UnloadInGameAssets(string eventId)
    {
        if (BrainForPausing._appIsQuitting)
        {
            return;
        }
        
        if (_eventAssetBundles != null && _eventAssetBundles.ContainsKey(IN_GAME_ASSET_BUNDLE_PREFIX + eventId))
        {
            HelperMethods.CallAfterDelay(() =>
            {
                _eventAssetBundles[IN_GAME_ASSET_BUNDLE_PREFIX + eventId].DoneWithAssetBundle(DownloadRequestSource.TimedQuest, true);
                _eventAssetBundles.Remove(IN_GAME_ASSET_BUNDLE_PREFIX + eventId);
                UiManager.instance.UnloadAssets(0f);
            }, 0.05f, false);
        }
    }

    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h,
        List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Complete All Timed Quests", DebugCompleteQuests));
    }

    private void DebugCompleteQuests()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        // Marks each quest complete without refreshing the bars, unlike DebugCompleteQuest.
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            _currentQuests[i].DebugComplete();
        }
    }

    public void DebugCompleteQuest(int questIndex)
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        // An out-of-range index logs an error and changes nothing.
        if (questIndex < 0 || questIndex >= _currentQuests.Count)
        {
            FC.Debug.LogError("TimedEventQuestManager.DebugCompleteQuest: No quest index " + questIndex);
            return;
        }
        
        _currentQuests[questIndex].DebugComplete();
        _progressBars[questIndex].UpdateProgress(false);
    }

    public void DebugDisplayQuestData()
    {
        if (_currentQuests == null || _currentQuests.Count == 0)
        {
            return;
        }

        string debugInfo = string.Empty;
        // One line per quest, joined by newlines with none after the last.
        for (int i = 0, count = _currentQuests.Count; i < count; i++)
        {
            debugInfo += _currentQuests[i].GetInstructionTextSimple() + ", Percent: "+ _currentQuests[i].GetProgressPercent() + ", Progress: " + _currentQuests[i]._progress;
            if (i < _currentQuests.Count - 1)
            {
                debugInfo += "\n";
            }
        }

        FC.Debug.Log(debugInfo);
    }

    /// <summary>
    /// Sets every event's stored level to the given value and empties the current quests without
    /// starting new ones.
    /// </summary>
    public void DebugSetTimedQuestLevel(int level)
    {
        _currentQuests.Clear();
        List<string> events = new List<string>();
        // Keys are collected first so the dictionary is not written while it is being enumerated,
        // and version entries are skipped.
        foreach (var pair in _data.timedEventQuestLevel)
        {
            if (!pair.Key.Contains("version"))
            {
                events.Add(pair.Key);
            }
        }
        
        for (int i = 0, count = events.Count; i < count; i++)
        {
            _data.timedEventQuestLevel[events[i]] = level;
        }
    }
    
    /// <summary>
    /// Copies the coin reward and card data of the quest it is built from, which is the first quest
    /// of a set.
    /// </summary>
    public class TimedEventQuestMissionReward
    {
        public double _coinReward;
        public KeyValuePair<int,string>[] _cardData;

        public TimedEventQuestMissionReward(Quest quest)
        {
            _coinReward = quest._timedEventCoinReward;
            _cardData = quest._timedEventCardData;
        }

        public int GetCardTotal()
        {
            // Sums the card counts in the Keys. Example: pairs (2, x) and (3, y) give 5, and null
            // or empty card data gives 0.
            int total = 0;
            if (_cardData != null && _cardData.Length > 0)
            {
                for (int i = 0, count = _cardData.Length; i < count; i++)
                {
                    total += _cardData[i].Key;
                }
            }

            return total;
        }
    }
}
