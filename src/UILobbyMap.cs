/*
 * Shows a horizontally scrolling lobby map. The map is split into zones, and each zone holds one
 * node per level. The player's XP level is turned into a zone and a position within it, that
 * zone's prefab is loaded asynchronously, and one node is created per level. Each node is marked
 * completed, active, boss or locked and may carry a reward marker, and the map then scrolls to the
 * active node. Tuning, persisted and tournament data arrive later through callbacks and refresh
 * the existing nodes in place. A level-up animation walks the nodes one by one, loading the next
 * zone when it passes the last node. All of these paths share _currentZone, _currentZoneIndex,
 * _currentEventIndex and _instantiatedEvents, and a zone must be set up before any jump or refresh
 * reads them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Only one map is meant to exist at a time: the static Show creates it and the static Hide
/// destroys it.
/// </summary>
public class UILobbyMap : MonoBehaviour
{
    /// <summary>
    /// Set in Start only when empty. OnDestroy clears it only when it still points to this object,
    /// so a second map never overwrites or clears the first.
    /// </summary>
    public static UILobbyMap instance = null;
    const string ZONE_PREFIX = "Zone";

    public Transform _t;
    public UILobbyMapEvent _eventPrefab;
    public Button _noQuestButtonPrefab;
    public Transform _bossToolTip;
    public Transform _questToolTip;

    /// <summary>
    /// Number of levels in each zone, indexed by zone. For example, with {10, 15} zone 0 holds
    /// levels 1-10 and zone 1 holds levels 11-25.
    /// </summary>
    public int[] _zoneData;
    /// <summary>
    /// Asset names to load for each zone, indexed the same way as _zoneData.
    /// </summary>
    public string[] _zoneNames;

    public GameObject _lastZoneButton;
    public GameObject _nextZoneButton;

    /// <summary>
    /// Copied onto each loaded zone's ScrollRect in SetUpZone. AnimateLevelUp still switches
    /// scrolling off and back on.
    /// </summary>
    public bool _allowUserScroll;

    /// <summary>
    /// Used by AdjustZoneWidth to extend the content past whichever element ends the zone.
    /// </summary>
    public float _spacingAfterNextButton;
    public float _spacingAfterFinalNode;
    /// <summary>
    /// Timing for AnimateLevelUp: a pause after the last node of a zone completes, and the scroll
    /// time between nodes.
    /// </summary>
    public float _delayBetweenCompleteAnimations;
    public float _tweenToNodeTime;
    
    public bool _loaded { get; private set; }
    /// <summary>
    /// One node per shown level of the current zone, indexed by position within the zone. Its
    /// length comes from GetNodeTotalForCurrentZone.
    /// </summary>
    UILobbyMapEvent[] _instantiatedEvents;
    Button _noQuestButton;

    public ZoneMap _currentZone;
    int _currentZoneIndex;
    /// <summary>
    /// Zero-based position of the player's level within the current zone. A value of -1 means no
    /// node here is current. A value equal to the zone size means every node is complete.
    /// </summary>
    public int _currentEventIndex;
    /// <summary>
    /// The target of the level-up animation: the zone and position of the player's current XP
    /// level.
    /// </summary>
    int _finalEventIndex;
    int _finalZoneIndex;
    /// <summary>
    /// Zone and position used for the first load. During a level-up it holds the previously active
    /// level instead of the current one.
    /// </summary>
    KeyValuePair<int, int> _finalZonePosition;

    /// <summary>
    /// Stored statically because Show sets it before the instance exists. It is consumed once the
    /// first zone is loaded.
    /// </summary>
    static bool _openLobbyImmediately;

    public static bool _showLevelUp;
    /// <summary>
    /// Zero-based global index of the level whose node was last made active.
    /// </summary>
    public static int _lastActiveLevel;
    static bool _firstLoadComplete;

    Transform _toolTip;

    /// <summary>
    /// Key is the one-based level at which a theme unlocks, and value is the index into the theme
    /// settings. It stays null until tuning data arrives, so node setup checks for null first.
    /// </summary>
    Dictionary<int, int> _themeUnlocksDictionary;
    /// <summary>
    /// Key is the one-based pinata unlock level, and value is the index in the unlock list, passed
    /// on as the pinata rank.
    /// </summary>
    Dictionary<int, int> _pinataUnlocksDictionary;

    /// <summary>
    /// Registers for tuning, persisted and tournament data, then starts the first zone load. The
    /// loading block added here is removed only after a zone loads.
    /// </summary>
    void Start()
    {
        if(instance == null)
        {
            instance = this;
        }

        UiManager.instance.AddHideBackToLobbyBlock("LobbyMapLoading");

        // When tuning data was not yet downloaded, the tuning callback waits a frame before
        // rebuilding. The flag is cleared after the first callback, so every later callback waits
        // a frame as well.
        _tuningDataWasLoaded = TuningDataManager.instance._tuningDataDownloaded;
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);

        TournamentDataManager.instance.TournamentListUpdated += OnTournamentListUpdated;

        // The tournament list may have arrived before this subscription, so it is applied now.
        if (TournamentDataManager.instance._tournaments != null && TournamentDataManager.instance._tournaments.Length > 0)
        {
            OnTournamentListUpdated(TournamentDataManager.instance._tournaments);
        }

        StartCoroutine(LoadingCor());

        _t.SetAsFirstSibling();
    }

    #region Loading and Setup Methods
    /// <summary>
    /// Runs entirely before its single yield. It picks the zone to load and the starting node, then
    /// requests the zone asset.
    /// </summary>
    IEnumerator LoadingCor()
    {
        _finalZonePosition = GetZoneAndPositionFromLevel((int)DataPersister.instance._data.xpLevel);
        // For a level-up, the final position is kept as the animation target, and the map starts
        // at the level after _lastActiveLevel. For example, _lastActiveLevel 4 is level 5, so the
        // map starts at position 4 of zone 0 when zone 0 has at least five levels.
        if(_showLevelUp)
        {
            _finalEventIndex = _finalZonePosition.Value;
            _finalZoneIndex = _finalZonePosition.Key;
            _finalZonePosition = GetZoneAndPositionFromLevel((_lastActiveLevel + 1));

            FC.Debug.Log("UILobbyMap.Start: Preparing to show lobby level up animation");
        }

        _currentEventIndex = _finalZonePosition.Value;
        AsynchronousLoadingManager._instance.RequestGameObjectLoad(_zoneNames[_finalZonePosition.Key], true,
            OnZoneLoaded);
        yield break;
    }

    /// <summary>
    /// A null asset is ignored, so _loaded stays false and the loading block is not removed.
    /// </summary>
    void OnZoneLoaded(GameObject go)
    {
        if (go != null)
        {
            StartCoroutine(OnZoneLoadedCor(go));
        }
    }

    /// <summary>
    /// SetUpZone must run before JumpToEvent, because the jump reads the new nodes and their world
    /// positions. The loading block is removed three frames later.
    /// </summary>
    IEnumerator OnZoneLoadedCor(GameObject go)
    {
        SetUpZone(go, _finalZonePosition.Key);
        JumpToEvent(_currentEventIndex, 0f, _openLobbyImmediately);

        yield return null;
        yield return null;
        yield return null;

        if (UiManager.instance != null)
        {
            UiManager.instance.HideBackToLobbyLoading("LobbyMapLoading");
        }

        // The level-up starts only after the loading block is gone. Clearing _showLevelUp here
        // means the later SetUpZone calls inside the animation skip the final-node widening.
        if (_showLevelUp)
        {
            StartCoroutine(AnimateLevelUp());
            _showLevelUp = false;
        }

        _loaded = true;
        _firstLoadComplete = true;

        _openLobbyImmediately = false;
    }

    /// <summary>
    /// Refreshes only when a zone is already built. Otherwise the pending first load reads the new
    /// data itself.
    /// </summary>
    void OnDataLoaded(PersistedData persistedData)
    {
        if (_instantiatedEvents != null && _instantiatedEvents.Length > 0)
        {
            UpdatePosition();
        }
    }

    void OnTuningDataLoaded(TuningData data)
    {
        StartCoroutine(OnTuningDataLoadedCor(data));
    }

    bool _tuningDataWasLoaded;
    /// <summary>
    /// Rebuilds the reward dictionaries from tuning data. If nodes exist, it also refreshes them,
    /// or it defers the refresh until tournaments arrive.
    /// </summary>
    IEnumerator OnTuningDataLoadedCor(TuningData data)
    {
        if (!_tuningDataWasLoaded) {
            yield return null;
            FC.Debug.Log("UILobbyMap.OnTuningDataLoadedCor: Frame wait over, loading tuning data.");
        }

        _tuningDataWasLoaded = false;

        UaTrackerWrapper._instance.ProcessConversionData(null);

        //setup theme unlock dictionary
        _themeUnlocksDictionary = new Dictionary<int, int>();
        var themesSettings = GameSettings.instance._themeSpecificSettings;

        // Only themes that require a level are mapped. An unlock level of 0 is treated as level 1.
        // Dictionary.Add throws if two themes share an unlock level.
        for (int i = 0, count = themesSettings.Length; i < count; ++i)
        {
            if (themesSettings[i].RequiresLevel())
            {
                int level = themesSettings[i]._unlockLevel;
                if(level == 0)
                {
                    level = 1;
                }

                _themeUnlocksDictionary.Add(level, i);
            }
        }

        var pinataUnlocks = PinataUpgradeManager.GetPinataUnlockList();
        _pinataUnlocksDictionary = new Dictionary<int, int>();
        // Unlock levels of 1 or below are skipped, so only later pinata ranks get a node marker.
        for (int i = 0, count = pinataUnlocks.Count; i < count; i++)
        {
            if (pinataUnlocks[i] > 1)
            {
                _pinataUnlocksDictionary.Add(pinataUnlocks[i], i);
            }
        }

        // With no tournament list yet, _tournamentNode is reset and the refresh is deferred.
        // OnTournamentListUpdated then performs it once the list arrives.
        if (instance != null && _instantiatedEvents != null && _instantiatedEvents.Length > 0)
        {
            if (TournamentDataManager.instance._tournaments != null && TournamentDataManager.instance._tournaments.Length > 0)
            {
                OnTournamentListUpdated(TournamentDataManager.instance._tournaments);
            }
            else
            {
                _tournamentNode = -1;
                _waitingForTournaments = true;
                yield break;
            }

            SetEventStatus();

            if (_currentEventIndex != -1)
            {
                JumpToEvent(_currentEventIndex);
            }
        }
    }
    #endregion

    /// <summary>
    /// Only the first tournament's unlock level is used, converted to a zero-based level index. For
    /// example, unlockLevel 8 marks the node that shows level 8 (index 7). The nodes are redrawn
    /// only when a tuning refresh is waiting for this list.
    /// </summary>
    void OnTournamentListUpdated(Tournament[] tournaments)
    {
        if (tournaments != null && tournaments.Length > 0)
        {
            _tournamentNode = tournaments[0].unlockLevel - 1;
        }
        else
        {
            _tournamentNode = -1;
        }

        if (_waitingForTournaments)
        {
            SetEventStatus();

            if (_currentEventIndex != -1)
            {
                JumpToEvent(_currentEventIndex);
            }

            _waitingForTournaments = false;
        }
    }

    /// <summary>
    /// Forwards to every node of the current zone, so it needs a zone to be set up first.
    /// </summary>
    public void SetButtonsActive(bool val)
    {
        foreach (var e in _instantiatedEvents)
        {
            if (val)
            {
                e.EnableButtons();
            }
            else
            {
                e.DisableButtons();
            }
        }
    }

    /// <summary>
    /// Updates the existing nodes in place after data changes. It resizes the node array, sets each
    /// node's state and reward, rebuilds the zone buttons, then redoes the width, path heights and
    /// tooltip position.
    /// </summary>
    void SetEventStatus()
    {
        FC.Debug.Log("UILobbyMap.SetEventStatus: Updating lobby nodes with new tuning data.");

        // The layout group is enabled so node positions are laid out again. It is disabled again
        // after the width and path heights are applied.
        _currentZone._layoutGroup.enabled = true;

        //Since themes can be added and removed, just wipe out the current tooltip and re-instantiate it
        if (_toolTip != null)
        {
            Destroy(_toolTip.gameObject);
            _toolTip = null;
        }

        int totalLevelsInPreviousZones = GetTotalLevelsInZones(_currentZoneIndex);
        int totalNodes = GetNodeTotalForCurrentZone(_currentZoneIndex);

        // The level cap may have changed. Extra nodes are destroyed, and new slots stay null so
        // the loop below creates them. For example, going from 10 nodes to 7 destroys nodes 7-9.
        if(totalNodes != _instantiatedEvents.Length)
        {
            UILobbyMapEvent[] events = new UILobbyMapEvent[totalNodes];

            for(int i = 0; i < _instantiatedEvents.Length; i++)
            {
                if(i < totalNodes)
                {
                    events[i] = _instantiatedEvents[i];
                }
                else
                {
                    Destroy(_instantiatedEvents[i].gameObject);
                }
            }

            _instantiatedEvents = events;
        }

        UILobbyMapEvent toolTippedEvent = null;
        bool noLevelNodeMoved = false;
        for (int i = 0, count = _currentZone._eventPositions.Length; i < count; ++i)
        {
            // Slots past the level cap are hidden. This also hides the next-zone button, because
            // the zone is not full.
            if(i >= _instantiatedEvents.Length)
            {
                _currentZone._eventPositions[i].gameObject.SetActive(false);
                noLevelNodeMoved = true;
                continue;
            }

            int levelIndex = totalLevelsInPreviousZones + i;
            // A slot left empty by the resize gets a fresh node. Its position object is
            // reactivated because an earlier refresh may have hidden it.
            if (_instantiatedEvents[i] == null)
            {
                _currentZone._eventPositions[i].gameObject.SetActive(true);
                _instantiatedEvents[i] = Instantiate(_eventPrefab);
                Transform t = _instantiatedEvents[i].transform;
                t.SetParent(_currentZone._eventPositions[i], true);
                _instantiatedEvents[i].GetLayoutElement();

                t.localPosition = Vector3.zero;
                _instantiatedEvents[i].SetLevel(levelIndex + 1);
                // levelIndex is declared inside the loop, so each listener captures its own level.
                _instantiatedEvents[i]._activeState._spinButton.onClick.AddListener(() => {
                    ShowSlotMachineSelection(levelIndex);
                });
            }

            bool isBossNode = QuestManager.instance.IsBossNode(levelIndex);
            // Order of checks: the current node is active, earlier nodes are complete, and later
            // nodes are boss nodes or locked.
            if (i == _currentEventIndex)
            {
                _instantiatedEvents[i].SetActive(isBossNode, false);
                if (SetupToolTips(levelIndex + 1))
                {
                    toolTippedEvent = _instantiatedEvents[i];
                }
                _lastActiveLevel = levelIndex;
            }
            else if (i < _currentEventIndex)
            {
                _instantiatedEvents[i].SetComplete(false, false);
            }
            else if (isBossNode)
            {
                _instantiatedEvents[i].SetBossNode();
            }
            else
            {
                _instantiatedEvents[i].SetLocked();
            }

            // Reward markers are chosen in this order: theme, pinata, treasure, tournament. The
            // dictionary keys are one-based levels, hence levelIndex + 1. Only the current and
            // later nodes animate their gift.
            bool shouldAnimateGift = i >= _currentEventIndex;
            if (_themeUnlocksDictionary != null && _themeUnlocksDictionary.ContainsKey(levelIndex + 1))
            {
                _instantiatedEvents[i].SetUnlockedReward(shouldAnimateGift, GameSettings.instance.LobbyThemes[_themeUnlocksDictionary[levelIndex + 1]]._id);
            }
            else if (_pinataUnlocksDictionary != null && _pinataUnlocksDictionary.ContainsKey(levelIndex + 1))
            {
                _instantiatedEvents[i].SetUnlockedReward(shouldAnimateGift, null, pinataRank: _pinataUnlocksDictionary[levelIndex + 1]);
            }
            else if (QuestManager.instance.IsTreasureNode(levelIndex))
            {
                _instantiatedEvents[i].SetUnlockedReward(shouldAnimateGift, null, isTreasure: true);
            }
            else if (TournamentDataManager.instance._tournamentsOnTuning && _tournamentNode == levelIndex)
            {
                _instantiatedEvents[i].SetUnlockedReward(shouldAnimateGift, null, isTournament: true);
            }
            else
            {
                // Nodes are reused here, so any earlier reward marker must be cleared, unlike the
                // fresh nodes in SetUpZone.
                _instantiatedEvents[i].ResetRewardState();
            }
        }

        // Listeners are removed before being added again, so repeated refreshes do not stack up
        // duplicate zone-switch handlers.
        ResetNextAndPreviousZoneButtons();
        if(_currentZoneIndex > 0)
        {
            _currentZone._prevZoneButtonParent.gameObject.SetActive(true);
            _currentZone._prevZoneButton.onClick.AddListener(GoToPreviousZone);
        }

        if(_currentZoneIndex < _zoneData.Length - 1 && !noLevelNodeMoved)
        {
            _currentZone._nextZoneButtonParent.gameObject.SetActive(true);
            _currentZone._nextZoneButton.onClick.AddListener(GoToNextZone);
        }

        Canvas.ForceUpdateCanvases();
        AdjustZoneWidth();
        _currentZone._layoutGroup.enabled = false;
        AdjustNodeHeightToPath();

        // The tooltip is placed only after the layout is final, so its anchor position is current.
        if (toolTippedEvent != null)
        {
            _toolTip.position = toolTippedEvent._toolTipPos.position;
        }
    }

    void ResetNextAndPreviousZoneButtons()
    {
        _currentZone._prevZoneButton.onClick.RemoveAllListeners();
        _currentZone._nextZoneButton.onClick.RemoveAllListeners();
        _currentZone._prevZoneButtonParent.gameObject.SetActive(false);
        _currentZone._nextZoneButtonParent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unsubscribes so that later data callbacks are not delivered to this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        DataPersister.instance.RemoveOnDataLoadedCallback(OnDataLoaded);
        TuningDataManager.instance.RemoveOnGotTuningDataCallback(OnTuningDataLoaded);
        TournamentDataManager.instance.TournamentListUpdated -= OnTournamentListUpdated;

        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The old zone is kept until the new one is built, so a failed (null) load leaves the current
    /// map unchanged. _currentEventIndex must already hold the position for the target zone.
    /// </summary>
    void SwitchZones(int zoneIndex)
    {
        ZoneMap oldZone = _currentZone;
        AsynchronousLoadingManager._instance.RequestGameObjectLoad(_zoneNames[zoneIndex], true,
            (GameObject go) =>
            {
                //Do Nothing if the loaded asset is null
                if (go != null)
                {
                    //setup new one
                    SetUpZone(go, zoneIndex);
                    if (_currentEventIndex != -1)
                    {
                        JumpToEvent(_currentEventIndex);
                    }

                    //get rid of old
                    Destroy(oldZone.gameObject);
                }
            }
        );
    }

    /// <summary>
    /// Builds a freshly loaded zone: it parents and stretches the zone, creates one node per shown
    /// level with its state and reward, shows the zone buttons and places the nodes along the path.
    /// It sets _currentZone and _currentZoneIndex, which everything else reads.
    /// </summary>
    void SetUpZone(GameObject go, int zoneIndex)
    {
        go.transform.SetParent(transform);
        ZoneMap zoneMap = go.GetComponent<ZoneMap>();

        //Force Custom stuff
        zoneMap._rT.offsetMin = Vector2.zero;
        zoneMap._rT.offsetMax = Vector2.zero;

        zoneMap._scrollRect.enabled = _allowUserScroll;

        zoneMap._rT.SetAsFirstSibling();

        int totalLevelsInPreviousZones = GetTotalLevelsInZones(zoneIndex);
        _currentZoneIndex = zoneIndex;
        _currentZone = zoneMap;

        //Handle Events
        int totalNodes = GetNodeTotalForCurrentZone(zoneIndex);
        _instantiatedEvents = new UILobbyMapEvent[totalNodes];

        UILobbyMapEvent toolTippedEvent = null;
        bool noLevelNodeMoved = false;
        for (int i = 0, count = zoneMap._eventPositions.Length; i < count; ++i)
        {
            // Positions past the level cap are hidden, and the next-zone button then stays hidden.
            if(i >= totalNodes)
            {
                zoneMap._eventPositions[i].gameObject.SetActive(false);
                noLevelNodeMoved = true;
                continue;
            }

            UILobbyMapEvent ev = Instantiate(_eventPrefab);
            Transform t = ev.transform;
            t.SetParent(zoneMap._eventPositions[i], true);
            ev.GetLayoutElement();
            
            t.localPosition = Vector3.zero;
            int levelIndex = i + totalLevelsInPreviousZones;

            bool isBossNode = QuestManager.instance.IsBossNode(levelIndex);
            if (i == _currentEventIndex)
            {
                ev.SetActive(isBossNode, false);
                if (SetupToolTips(levelIndex + 1))
                {
                    toolTippedEvent = ev;
                }
                _lastActiveLevel = levelIndex;
            }
            else if (i < _currentEventIndex)
            {
                ev.SetComplete(false, false);
            }
            else if (isBossNode)
            {
                ev.SetBossNode();
            }
            else
            {
                ev.SetLocked();
            }

            bool shouldAnimateGift = i >= _currentEventIndex;
            if (_themeUnlocksDictionary != null && _themeUnlocksDictionary.ContainsKey(levelIndex + 1))
            {
                ev.SetUnlockedReward(shouldAnimateGift, GameSettings.instance.LobbyThemes[_themeUnlocksDictionary[levelIndex + 1]]._id);
            }
            else if (_pinataUnlocksDictionary != null && _pinataUnlocksDictionary.ContainsKey(levelIndex + 1))
            {
                ev.SetUnlockedReward(shouldAnimateGift, null, pinataRank: _pinataUnlocksDictionary[levelIndex + 1]);
            }
            else if (QuestManager.instance.IsTreasureNode(levelIndex))
            {
                ev.SetUnlockedReward(shouldAnimateGift, null, isTreasure: true);
            }
            else if (TournamentDataManager.instance._tournamentsOnTuning && _tournamentNode == levelIndex)
            {
                ev.SetUnlockedReward(shouldAnimateGift, null, isTournament: true);
            }

            ev.SetLevel(levelIndex + 1);
            ev._activeState._spinButton.onClick.AddListener(() => {
                ShowSlotMachineSelection(levelIndex);
            });

            _instantiatedEvents[i] = ev;
        }

        go.transform.localScale = Vector3.one;
        _currentZone = zoneMap;

        //Setup Prev/Next Zone Buttons
        if (_currentZone != null)
        {
            if (_currentZoneIndex > 0)
            {
                _currentZone._prevZoneButtonParent.gameObject.SetActive(true);
                _currentZone._prevZoneButton.onClick.AddListener(GoToPreviousZone);
            }

            if(_currentZoneIndex < _zoneData.Length - 1 && !noLevelNodeMoved)
            {
                _currentZone._nextZoneButtonParent.gameObject.SetActive(true);
                _currentZone._nextZoneButton.onClick.AddListener(GoToNextZone);
            }
        }
        else
        {
            FC.Debug.LogError("Current zone is null");
        }

        // Only the first load of a level-up reaches this, because _showLevelUp is cleared right
        // after. The index is clamped because a level past the last zone maps one position past
        // the end.
        if(_showLevelUp && _currentZoneIndex == _finalZoneIndex)
        {
            int finalNode = _finalEventIndex < _instantiatedEvents.Length ? _finalEventIndex : _instantiatedEvents.Length - 1;
            _instantiatedEvents[finalNode].SetActiveMinWidth();
        }

        // Layout is forced first so AdjustZoneWidth reads up-to-date node positions.
        Canvas.ForceUpdateCanvases();
        AdjustZoneWidth();
        _currentZone._layoutGroup.enabled = false;
        AdjustNodeHeightToPath();

        if(toolTippedEvent != null)
        {
            _toolTip.position = toolTippedEvent._toolTipPos.position;
        }
    }
    
    /// <summary>
    /// Gives each node the height of the path at its x position. The node's x is mapped to a 0-1
    /// fraction of the path's x span, and that fraction is used as the path percentage. For
    /// example, a path from x 100 to x 1100 puts a node at x 600 at 0.5.
    /// </summary>
    void AdjustNodeHeightToPath()
    {
        Tween tween = _currentZone._nodePath.GetTween();
        float minX = tween.PathGetPoint(0).x;
        // This is the path's x span (end minus start), not an end coordinate.
        float maxX = tween.PathGetPoint(1).x - minX;

        for (int i = 0, count = _instantiatedEvents.Length; i < count; ++i)
        {
            var level = _instantiatedEvents[i];
            float medX = level.transform.parent.localPosition.x;

            // because tweener.PathGetPoint can't accept wrapped values
            float unwrappedTP = (medX - minX) / maxX;
            float wrappedTP = (unwrappedTP > 1f ? unwrappedTP - 1f : unwrappedTP);
            Vector3 pathPoint = tween.PathGetPoint(wrappedTP);
            // x is set to 0, so the node stays centred on its position object and only its height
            // changes.
            level.transform.localPosition = new Vector3(0f, pathPoint.y);
        }

        _currentZone._nodePath.transform.localPosition = new Vector3(_currentZone._nodePath.transform.localPosition.x, 0f);
    }

    /// <summary>
    /// The content ends past the next-zone button when it is shown, otherwise past the last node.
    /// Each case uses its own spacing.
    /// </summary>
    void AdjustZoneWidth()
    {
        float zoneWidth = 0;
        if(_currentZone._nextZoneButtonParent.gameObject.activeSelf)
        {
            zoneWidth = _currentZone._nextZoneButtonParent.localPosition.x + _spacingAfterNextButton;
        }
        else
        {
            zoneWidth = _instantiatedEvents[_instantiatedEvents.Length - 1].transform.parent.localPosition.x + _spacingAfterFinalNode;
        }

        _currentZone._eventsRoot.GetComponent<RectTransform>().sizeDelta = new Vector2(zoneWidth, 0f);
    }

    //check if there is a tooltip that matches this level, and show it if needed
    public bool SetupToolTips(int level)
    {
        // Returns false without creating a tooltip. The multi-theme quest tooltip is checked
        // before the boss tooltip. A tooltip still held from an earlier call also makes this
        // return true.
        if (!QuestManager.instance._scatterFlow)
        {
            //If we are on set tunings with FTUE, make sure that we don't do anything
            return false;
        }

        if (QuestManager.instance.GetFirstMultiThemeLevel() == level && ToolTipShowDataManager.ShouldShow(ToolTipShowData.Type.FirstMultiThemeQuest))
        {
            _toolTip = FCUtils.InstantiateAsChild(_questToolTip, _currentZone._eventsRoot);
        }
        else if (QuestManager.instance.GetFirstBossNode() == level && ToolTipShowDataManager.ShouldShow(ToolTipShowData.Type.FirstBossNode))
        {
            _toolTip = FCUtils.InstantiateAsChild(_bossToolTip, _currentZone._eventsRoot);
        }


        if (_toolTip != null)
        {
            _toolTip.SetAsLastSibling();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Converts a one-based level into (zone index, zero-based position). With {10, 15}, level 12
    /// gives (1, 1). A level beyond all zones gives the last zone and its size + 1; for example,
    /// level 30 gives (1, 16). Callers clamp this value to the last node.
    /// </summary>
    KeyValuePair<int, int> GetZoneAndPositionFromLevel(int level)
    {
        for (int i = 0, count = _zoneData.Length; i < count; ++i)
        {
            if (level <= _zoneData[i])
            {
                return new KeyValuePair<int, int>(i, level-1);
            }
            level -= _zoneData[i];
        }
        FC.Debug.Log("Level too high for zone data! Returning highest position.");
        return new KeyValuePair<int, int>(_zoneData.Length - 1, _zoneData[_zoneData.Length - 1] + 1);
    }
    /// <summary>
    /// With {10, 15} and level 12: for zone 0 it returns 10, so all of that zone's nodes are
    /// complete; for zone 1 it returns 1; level 5 asked for zone 1 returns -1.
    /// </summary>
    int GetPositionInZone(int zoneIndex, int level)
    {
        KeyValuePair<int, int> res = GetZoneAndPositionFromLevel(level);

        // If the returned zone is greater than the zone index, we need to return the zone's data (the max value)
        if (res.Key > zoneIndex)
        {
            return _zoneData[zoneIndex];
        }
        // if the returned zone is less than the zone index, we need to return -1 to indicate it's a previous zone
        else if (res.Key < zoneIndex)
        {
            return -1;
        }
        // otherwise, we need to return the position in the zone
        else
        {
            return res.Value;
        }

    }
    /// <summary>
    /// Sums the sizes of the zones before the given index, so zone 0 gives 0. Adding this sum turns
    /// a position within the zone into a global level index.
    /// </summary>
    int GetTotalLevelsInZones(int index)
    {
        int total = 0;
        for (int i = 0; i < index; ++i)
        {
            total += _zoneData[i];
        }
        return total;
    }

    /// <summary>
    /// A max level of -1 means no cap, so the whole zone is shown. Otherwise maxLevel + 1 levels
    /// exist. For example, with {10, 15} and max level 14, zone 0 gets 10 nodes and zone 1 gets 5.
    /// </summary>
    int GetNodeTotalForCurrentZone(int zone)
    {
        int maxLevel = QuestManager.instance.GetMaxLevel();
        if(maxLevel == -1)
        {
            return _zoneData[zone];
        }

        int totalLevelsInPreviousZones = GetTotalLevelsInZones(zone);
        int totalNodes = (maxLevel + 1) - totalLevelsInPreviousZones;

        if(totalNodes > _zoneData[zone])
        {
            return _zoneData[zone];
        }

        return totalNodes;
    }

    /// <summary>
    /// Ignored while a level-up is animating. The position in the target zone is computed before
    /// the switch, because SetUpZone reads it.
    /// </summary>
    public void GoToNextZone()
    {
        if(_animatingLevelUp)
        {
            return;
        }

        if (_currentZoneIndex > _zoneData.Length - 1)
        {
            FC.Debug.LogError("Highest zone! ZoneIndex:" + _currentZoneIndex);
            return;
        }

        _currentEventIndex = GetPositionInZone(_currentZoneIndex + 1, (int)DataPersister.instance._data.xpLevel);
        SwitchZones(_currentZoneIndex + 1);
    }

    /// <summary>
    /// Same as GoToNextZone, but for the zone before; zone 0 is rejected.
    /// </summary>
    public void GoToPreviousZone()
    {
        if(_animatingLevelUp)
        {
            return;
        }

        if (_currentZoneIndex == 0)
        {
            FC.Debug.LogError("Lowest zone! ZoneIndex:" + _currentZoneIndex);
            return;
        }

        _currentEventIndex = GetPositionInZone(_currentZoneIndex - 1, (int)DataPersister.instance._data.xpLevel);
        SwitchZones(_currentZoneIndex - 1);
    }
    bool _animatingLevelUp;
    /// <summary>
    /// Scrolls the current zone so the chosen node lines up horizontally with the scroll rect's
    /// position. An index past the end uses the last node. Any openLobby request uses
    /// _currentEventIndex, not eventIndex.
    /// </summary>
    public void JumpToEvent(int eventIndex, float time = 0f, bool openLobby = false, float delay = 0f)
    {
        UILobbyMapEvent ev = eventIndex < _instantiatedEvents.Length ? _instantiatedEvents[eventIndex] :
            _instantiatedEvents[_instantiatedEvents.Length - 1];

        float distanceToTravel = _currentZone._scrollRect.transform.position.x - ev.transform.position.x;

        Vector3[] eventCorners = new Vector3[4];
        Vector3[] scrollRectCorners = new Vector3[4];

        _currentZone._eventsRoot.gameObject.GetComponent<RectTransform>().GetWorldCorners(eventCorners);
        _currentZone._scrollRect.gameObject.GetComponent<RectTransform>().GetWorldCorners(scrollRectCorners);

        // GetWorldCorners fills corners as bottom-left, top-left, top-right, bottom-right, so 1 is
        // a left-edge corner and 2 a right-edge corner. Moving right is limited by the left edges,
        // and moving left by the right edges.
        int bottomCorner = distanceToTravel > 0 ? 1 : 2;
        float padding = scrollRectCorners[bottomCorner].x - eventCorners[bottomCorner].x;

        // The move is capped at the gap between the content edge and the viewport edge. For
        // example, a move of 300 with a gap of 120 becomes 120.
        if(Math.Abs(distanceToTravel) > Math.Abs(padding))
        {
            distanceToTravel = padding;
        }
       
        if (time > 0)
        {
            // The zone is told about the scroll position on every tween update, and the lobby
            // opens only when the tween completes.
            _currentZone._eventsRoot.DOMoveX(_currentZone._eventsRoot.position.x + distanceToTravel, time, false).OnUpdate(() =>
            {
                _currentZone.OnScrollRectMoved(_currentZone._scrollRect.normalizedPosition);
            }).OnComplete(() =>
            {
                if (openLobby)
                {
                    ShowSlotMachineSelection(_currentEventIndex + GetTotalLevelsInZones(_currentZoneIndex));
                }
            }).SetDelay(delay); ;
        }
        else
        {
            _currentZone._eventsRoot.position = new Vector3(_currentZone._eventsRoot.position.x + distanceToTravel, 
                _currentZone._eventsRoot.position.y, _currentZone._eventsRoot.position.z);

            _currentZone.OnScrollRectMoved(_currentZone._scrollRect.normalizedPosition);

            if (openLobby)
            {
                ShowSlotMachineSelection(_currentEventIndex + GetTotalLevelsInZones(_currentZoneIndex));
            }
        }
    }

    /// <summary>
    /// Called after persisted data reloads. The zone switch is asynchronous, so the jump and
    /// refresh here still act on the old zone's nodes. The load callback then builds the new zone
    /// and jumps again.
    /// </summary>
    public void UpdatePosition()
    {
        KeyValuePair<int, int> results = GetZoneAndPositionFromLevel((int)DataPersister.instance._data.xpLevel);
        if (_currentEventIndex != results.Value || _currentZoneIndex != results.Key)
        {
            _currentEventIndex = results.Value;
            if(_currentZoneIndex != results.Key)
            {
                SwitchZones(results.Key);
            }

            JumpToEvent(_currentEventIndex, 0.5f);
        }
        SetEventStatus();
    }

    /// <summary>
    /// Plays the level-up: each node from the current one up to the target is shown completing,
    /// scrolling between nodes, and the target node then becomes active. Windows are blocked and
    /// scrolling is off while it runs.
    /// </summary>
    IEnumerator AnimateLevelUp(float delay = 1f, bool alreadyWindowBlocked = false)
    {
        FC.Debug.Log("UILobbyMap.AnimateLevelUp: Showing animation: final zone: " + (_currentZoneIndex == _finalZoneIndex));

        if(_currentZone == null)
        {
            FC.Debug.LogError("UILobbyMap.AnimateLevelUp: _currentZone is null!");
        }

        if(_currentZone._scrollRect == null)
        {
            FC.Debug.LogError("UILobbyMap.AnimateLevelUp: _currentZone._scrollRect is null!");
        }

        _currentZone._scrollRect.enabled = false;
       
        if(!alreadyWindowBlocked)
        {
            WindowManager.instance.AddWindowBlock("lobby level up animation");
        }
        _animatingLevelUp = true;
        yield return new WaitForSeconds(delay);


        // A value of -1 is what the zone transition below sets, so a new zone's animation starts
        // at node 0.
        int lastIndex = _currentEventIndex == -1 ? 0 : _currentEventIndex;

        int activeNode;
        if (_currentZoneIndex == _finalZoneIndex)
        {
            // A level past the last zone falls back to the last node, as JumpToEvent does.
            if (_finalEventIndex >= _instantiatedEvents.Length)
            {
                _finalEventIndex = _instantiatedEvents.Length - 1;
            }
            activeNode = _finalEventIndex;
        }
        else
        {
            if(_instantiatedEvents == null)
            {
                FC.Debug.LogError("UILobbyMap.AnimateLevelUp: _instantiatedEvents is null!");
            }

            // Outside the final zone the target is past the last node. The loop therefore always
            // reaches the zone transition.
            activeNode = _instantiatedEvents.Length;
        }

        //Show all the nodes going to the final node (AKA the first one the user didn't get yet)
        for (int i = lastIndex; i < activeNode; ++i)
        {
            _instantiatedEvents[i].AnimateComplete();
            // After the last node of a zone, the next zone is loaded with _currentEventIndex set
            // to -1, so all of its nodes start boss or locked. The coroutine then restarts there
            // with the window block already held.
            if (i == _instantiatedEvents.Length - 1)
            {
                yield return new WaitForSeconds(_delayBetweenCompleteAnimations);

                _currentEventIndex = -1;

                ZoneMap oldZone = _currentZone;

                if(_currentZone._nextZoneButtonParent == null)
                {
                    FC.Debug.LogError("UILobbyMap.AnimateLevelUp: _currentZone._nextZoneButtonParent is null!");
                }

                _currentZone._nextZoneButtonParent.DOPunchScale(new Vector3(.2f, .2f, .2f), 0.7f).SetEase(Ease.OutQuint);

                yield return new WaitForSeconds(1.2f);

                if(_zoneNames[_currentZoneIndex + 1] == null)
                {
                    FC.Debug.LogError("UILobbyMap.AnimateLevelUp: _zoneNames[_currentZoneIndex + 1] is null!");
                }

                AsynchronousLoadingManager._instance.RequestGameObjectLoad(_zoneNames[_currentZoneIndex + 1], true, (go) =>
                {
                    if (go != null)
                    {
                        SetUpZone(go, _currentZoneIndex + 1);
                        JumpToEvent(0);

                        if (oldZone == null)
                        {
                            FC.Debug.LogError("UILobbyMap.AnimateLevelUp: oldZone is null!");
                        }

                        Destroy(oldZone.gameObject);

                        StartCoroutine(AnimateLevelUp(.5f, true));
                    }
                });
                yield break;
            }

            // Each step scrolls to the next node and waits for the tween before completing it.
            JumpToEvent(i + 1, _tweenToNodeTime);
            yield return new WaitForSeconds(_tweenToNodeTime);
        }

        _currentEventIndex = _finalEventIndex;
        _instantiatedEvents[_currentEventIndex].AnimateActive();
        yield return new WaitForSeconds(_instantiatedEvents[_currentEventIndex]._activeState._waitForIdle);

        // Converts the position within the zone back into a global zero-based level index.
        _lastActiveLevel = _currentEventIndex + GetTotalLevelsInZones(_currentZoneIndex);

        //setup tooltips for level ups
        SetupToolTips(_lastActiveLevel + 1);

        //tooltips level up animation
        if (_toolTip != null)
        {
            _toolTip.position = _instantiatedEvents[_currentEventIndex]._toolTipPos.position;
        }
        
        _currentZone._scrollRect.enabled = true;
        _animatingLevelUp = false;
        WindowManager.instance.RemoveWindowBlock("lobby level up animation over");
    }

    bool _waitingForTournaments;
    bool _tournamentLevelSet;
    int _tournamentNode = -1;
    /// <summary>
    /// levelIndex is a zero-based global level. The request is dropped when the lobby or persisted
    /// data is missing. When no machines are unlocked and tuning data is absent, a downloading
    /// dialog is shown instead.
    /// </summary>
    public void ShowSlotMachineSelection(int levelIndex, bool currentLevel = false, string themeId = "", bool fromTournament = false)
    {
        if (UILobby.instance == null || !DataPersister.instance._loadedData)
        {
            return;
        }

        if (DataPersister.instance._data.unlockedMachines.Count == 0 && !TuningDataManager.instance._tuningDataDownloaded)
        {
            Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "need tuning data 1st time you see slot machine selection");
            return;
        }

        // Converts the position within the current zone to a global level index.
        if (currentLevel)
        {
            levelIndex = _currentEventIndex + GetTotalLevelsInZones(_currentZoneIndex);
        }

        // A given theme id is handed to the lobby before the quest level is set.
        if(themeId.IsNotEmpty())
        {
            UILobby.instance.SetNextThemeToPlay(themeId, true, fromTournament);
        }

        QuestManager.instance.SetLevelIndex(levelIndex);
        UILobbyContainer container = UILobby.instance._container;

        if (container != null)
        {
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.lobby)
            {
                sub4 = levelIndex.ToString(),
                sub6 = container.name,
                val = Time.time,
                cnt = 1
            });

            container.Show();
        }
    }

    #region static methods
    /// <summary>
    /// True while GameLoadingManager is creating the map, so repeated Show calls do not create a
    /// second map.
    /// </summary>
    static bool _loadingMap;

    /// <summary>
    /// Does nothing if a map exists or is being created. The openLobbyImmediately flag is read once
    /// the first zone has loaded.
    /// </summary>
    public static void Show(bool openLobbyImmediately = false)
    {
        //If we are already loading the map, return out since we don't need to do anything.
        if (instance == null && !_loadingMap)
        {
            _loadingMap = true;
            _openLobbyImmediately = openLobbyImmediately;
            GameLoadingManager.instance.CreateLobbyMap((UILobbyMap map) => {
                _loadingMap = false;
            });
        }
    }

    /// <summary>
    /// Clears instance at once instead of waiting for OnDestroy, so a Show call right after this
    /// creates a new map.
    /// </summary>
    public static void Hide()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
            instance = null;
        }
    }

    #endregion
}
