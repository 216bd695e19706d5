/*
 * Collects analytics events and uploads them to the tracking server in batches.
 * TrackingEngine.UploadEvent is the entry point: it logs on request, stops while tracking is
 * disabled, hands the event to TrackingEventManager and routes events whose mmpName is "IAP" to
 * the purchase hooks. TrackingEventManager buffers events until the game is fully loaded and a
 * player guid exists, stamps each with player and game state and queues it; after OnFullyLoaded a
 * coroutine posts up to 20 queued events per request, one request at a time, retrying a failed
 * batch after a random delay. TrackingEvent holds the serialized fields and fills defaults from
 * game state when built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;
using Debug = ZENLANIX.Debug;

public static class TrackingEngine {
    /// <summary>
    /// When set, every event is logged as JSON before anything else happens, even while tracking is
    /// disabled.
    /// </summary>
    public static bool debugLog = false;
    private static bool _initialized = false;
    public static bool isEnabled = true;
    public static bool isSandbox = true;

    private static void InitTokens() {
        _initialized = true;
    }

    public static void UploadEvent(TrackingEvent e, bool sendToOurTrackingSystem = true) {
        if (debugLog) {
            Debug.LogWarning("TrackingEvent: " + JsonWriter.Serialize(e));
        }

        if (CudlrMelroNor._trackingLogs) {
            Debug.LogWarning("TrackingEvent: " + e);
        }

        // Both debug logs above still run when tracking is off; nothing below does.
        if (!isEnabled) {
            return;
        }

        if (!_initialized) {
            InitTokens();
        }

        // When false, the event skips the batched queue; only the IAP branch below can still act
        // on it.
        if (sendToOurTrackingSystem) {
            TrackingEventManager.UploadUserEvent(e);
        }

        // Do not set mmpName from function call, otherwise it will not come with event 
        if (!string.IsNullOrEmpty(e.mmpName) && e.mmpName == "IAP") {
            // mmpName carries JsonIgnore, so it steers this branch without appearing in the
            // uploaded batch JSON.
            SocialNetworkFacebook.LogPurchase(e);
            SpinTracking.AddedCoinsToBankEvent(e.coin_source, e.mmpName);
        }
    }
}

public class TrackingEvent {
    public string gameId;

    public TrackingEventCategory cat;
    public TrackingEventType evt;
    public TrackingEventSub1 sub1;
    public TrackingEventSub2 sub2;
    public string sub3;
    public string sub4;
    public string sub5;
    public string sub6;

    public double val;
    public double val2;
    public string txt_val;
    public double cnt;

    public string playerGuid;
    public string deviceId;
    public string playerFbId;
    public string target_playerGuid;
    public string target_fbId;
    public string fb_req_id;

    public DateTime date;
    public int version_number;
    public int release_version;
    public string platform;

    public bool is_payer;
    public double bank_balance;
    public double experience;
    public int level;
    public int themesUnlocked;

    [JsonIgnore]
    public bool dev = false;

    [JsonIgnore]
    public string mmpName;

    public bool success;
    public float secs;
    public double usd;
    public double discount;

    public ulong bet;
    public ulong spins;
    public ulong wins;

    public ulong coin_source;
    public ulong coin_sink;

    public ulong gem_source;
    public ulong gem_sink;

    public ulong exp_source;

    public ulong win_multiple;
    public ulong win;
    public ulong value_add;

    public ulong vip_exp_source;
    public ulong vip_exp_sink;

    public ulong key_source;
    public ulong keys;

    public ulong vip_bonus;
    public ulong vip_exp;
    public ulong vip_lvl;

    // tournaments || side quests
    public string tournament;
    public int tournament_length;
    public ulong tournament_score; // tournament points || side quest count
    public ulong tournament_rank;
    public ulong tournament_gems_source;
    public string tournament_key;

    public string machine;
    public string previous_machine;

    public string feature;

    public string reward_1;
    public string reward_2;

    // store
    public string store;
    public string sku;
    public string refer;
    public string promo;

    // remote
    public string asset_bundle;
    public string option;

    // dialog opened
    public string page;
    public string dialog;
    public string action;

    public string TrackerToken;
    public string TrackerName;
    public string Network;
    public string Campaign;
    public string AdGroup;
    public string Creative;
    public string ClickLabel;
    public string AdjustDeviceId;
    public string AndroidId;
   
    public string segment;
    public string interaction;
    public string network;
    public string is_forced;

    public string quest_difficulty;
    public ulong quest_min_bet;

    /// <summary>
    /// Set once by the static constructor from the first dot-separated part of
    /// AppVersion.BaseVersion, e.g. "3.14.2" gives 3; a non-numeric part makes int.Parse throw, and
    /// the type initializer with it.
    /// </summary>
    static int release_version_cached;

    static TrackingEvent() {
        string[] parts = AppVersion.BaseVersion.Split('.');
        release_version_cached = int.Parse(parts[0]);
    }

    /// <summary>
    /// Each new event records the current machine, the active quest's difficulty text and minimum
    /// bet, the release version and the device id; with no quest manager or no active quest,
    /// difficulty stays "None" and minimum bet 0.
    /// </summary>
    public TrackingEvent() {
        gameId = "sga";

        machine = HelperMethods.CurrentSlotMachineName;

        quest_difficulty = "None";
        if (QuestManager.instance != null) {
            var quest = QuestManager.instance.GetCurrentQuest();
            if (quest != null && quest._type != Quest.Type.None) {
                quest_difficulty = quest.GetDifficultyText();
                quest_min_bet = (ulong) quest.GetMinBet();
            }
        }

        release_version = release_version_cached;
        deviceId = HelperMethods.DeviceId;
    }

    public TrackingEvent(TrackingEventCategory cat) : this() {
        this.cat = cat;
    }

    public TrackingEvent(TrackingEventCategory cat, TrackingEventType evt) : this() {
        this.cat = cat;
        this.evt = evt;
    }

    public override string ToString() {
        return 
            "cat=" + cat +
            ", evt=" + evt +
            " , feature=" + feature +
            ", sub1=" + sub1 +
            ", sub2=" + sub2 +
            ", sub3=" + sub3 +
            ", sub4=" + sub4 +
            ", sub5=" + sub5 +
            ", sub6=" + sub6 +
            ", interaction=" + interaction +
            ", txt_val=" + txt_val +
            ", dialog=" + dialog +
            ", action=" + action +
            ", val=" + val +
            ", val2=" + val2 +
            ", coinSource=" + coin_source +
            ", coinSink=" + coin_sink;
    }
}

public static class TrackingEventManager {
    /// <summary>
    /// Seconds between successful batch sends, and the lower bound of the random retry wait.
    /// </summary>
    private const float DELAY_BEFORE_SENDING_EVENT = 30f;
    /// <summary>
    /// Most events per request; once this many are queued, Loop sends without waiting for the
    /// timer.
    /// </summary>
    private const int MAX_EVENTS_TO_GROUP = 20;

    /// <summary>
    /// Created on the first event that arrives too early and discarded after OnFullyLoaded replays
    /// it.
    /// </summary>
    static List<TrackingEvent> _preEvents;
    static float _nextSendTime = 0f;
    /// <summary>
    /// True from Send until that batch uploads successfully, which keeps a single request in
    /// flight; it stays true through retries.
    /// </summary>
    static bool _isSending = false;
    static FCArrayQueue<TrackingEvent> _queue = new FCArrayQueue<TrackingEvent>(500);

    /// <summary>
    /// Gives each buffered event the server time, passes it through UploadUserEvent again, then
    /// drops the list. Each call starts another Loop coroutine.
    /// </summary>
    public static void OnFullyLoaded() {
        if (_preEvents != null) {
            for (int i = 0, iC = _preEvents.Count; i < iC; ++i) {
                _preEvents[i].date = ServerTimeManager.instance.GetServerTimeUtcNow();
                UploadUserEvent(_preEvents[i]);
            }

            _preEvents = null;
        }

        _nextSendTime = Time.time + DELAY_BEFORE_SENDING_EVENT;
        Brain.instance.StartCoroutine(Loop());
    }

    public static void SendNow() {
        _nextSendTime = 0;
        _isSending = false;
    }

    /// <summary>
    /// Checks every fifth frame. With 25 events queued and nothing in flight, it sends 20 at once;
    /// the other 5 wait for the next 30-second window after that batch succeeds, unless the queue
    /// reaches 20 again.
    /// </summary>
    static IEnumerator Loop() {
        while (true) {
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            yield return null;

            if (_queue.Count > 0 && !_isSending) {
                if (Time.time >= _nextSendTime || _queue.Count >= MAX_EVENTS_TO_GROUP) {
                    Send();
                }
            }
        }
    }

    /// <summary>
    /// Builds the request body: byte 0 holds the version number cast to a byte, byte 1 the admin
    /// flag, byte 2 zero, bytes 3 to 14 the first 12 hash characters as UTF-8, then the JSON array.
    /// </summary>
    static void Send() {
        _isSending = true;

        // Takes at most MAX_EVENTS_TO_GROUP events; any extra stay queued for a later send.
        int count = _queue.Count;
        if (count > MAX_EVENTS_TO_GROUP) {
            count = MAX_EVENTS_TO_GROUP;
        }

        TrackingEvent[] trackingEvents = new TrackingEvent[count];
        for (int i = 0; i < count; ++i) {
            TrackingEvent trackingEvent = _queue.Dequeue();
            trackingEvents[i] = trackingEvent;
        }

        string json = JsonWriter.Serialize(trackingEvents);
        string hash = StringExtensions.GetValidatingMessageHash(json);
        int byteCount = Encoding.UTF8.GetByteCount(json);
        byte[] bytes = new byte[byteCount + 12 + 3];
        bytes[0] = (byte) AppVersion._VersionNumber;
        bytes[1] = (byte) (DataPersister._isAdmin ? 1 : 0);
        bytes[2] = 0;
        Encoding.UTF8.GetBytes(hash, 0, 12, bytes, 3);
        Encoding.UTF8.GetBytes(json, 0, json.Length, bytes, 15);

        Brain.instance.StartCoroutine(Upload(bytes));
    }

    /// <summary>
    /// Only a response of exactly "0" with no error counts as success and reopens sending; anything
    /// else waits a random 30 to 60 seconds and posts the same bytes again, with no limit on
    /// attempts, while new events keep queueing.
    /// </summary>
    static IEnumerator Upload(byte[] bytes) {
        WWW post = new WWW(RemoteSaves.USER_TRACKING_DATA_URL + "/event3", bytes);
        yield return post;

        if (post.error == null && post.text == "0") {
            _isSending = false;
            _nextSendTime = Time.time + DELAY_BEFORE_SENDING_EVENT;
        } else {
            Debug.Log("uEvent batch upload failed. retrying soon. response = " + (post.error.IsNotEmpty() ? post.error : post.text));

            yield return new WaitForSeconds(UnityEngine.Random.Range(DELAY_BEFORE_SENDING_EVENT, 60f));
            Brain.instance.StartCoroutine(Upload(bytes));
        }
    }

    /// <summary>
    /// Rounds val and val2 to one decimal (12.34 becomes 12.3) and drops the fraction of
    /// bank_balance before deciding whether to buffer or queue.
    /// </summary>
    public static void UploadUserEvent(TrackingEvent uEvent) {
        if (uEvent.val != 0) {
            uEvent.val = Math.Round(uEvent.val, 1);
        }

        if (uEvent.val2 != 0) {
            uEvent.val2 = Math.Round(uEvent.val2, 1);
        }

        if (uEvent.bank_balance != 0) {
            uEvent.bank_balance = (long) uEvent.bank_balance;
        }

        // Until the game is fully loaded and a player guid exists, events are held for
        // OnFullyLoaded rather than queued.
        if (!Brain.FullyLoaded || DataPersister.instance == null || DataPersister.instance._data == null || DataPersister.instance._data.guid.IsEmpty()) {
            if (_preEvents == null) {
                _preEvents = new List<TrackingEvent>();
            }

            _preEvents.Add(uEvent);
            return;
        }

        PersistedData data = DataPersister.instance._data;

        if (ServerTimeManager.instance._hasServerTime) {
            uEvent.date = ServerTimeManager.instance.GetServerTimeUtcNow();
        }

        uEvent.playerGuid = data.guid;
        uEvent.playerFbId = DataPersister.instance._FacebookUserId;
        uEvent.platform = HelperMethods.OperatingSystem;
        uEvent.version_number = AppVersion.buildDateInt;

        uEvent.is_payer = false;
        if (data.numPurchases > 0) {
            uEvent.is_payer = true;
        }

        // Balance, level, experience and unlocked-machine count always come from saved data here,
        // replacing any caller values.
        uEvent.bank_balance = data.numCoins;
        uEvent.level = (int) data.xpLevel;
        uEvent.experience = data.xpAmount;

        uEvent.themesUnlocked = data.unlockedMachines == null ? 0 : data.unlockedMachines.Count;

        // Game-state extras are filled only once tuning data exists; bet and the tournament
        // descriptors keep values the caller already set.
        if (TuningDataManager._data != null) {
            if (uEvent.bet == 0 && SlotMachine.instance != null && SlotMachine.instance._model != null) {
                uEvent.bet = (ulong) SlotMachine.instance._model._lastBetAmount;
            }

            if (Brain.instance._vipManagerModel != null) {
                uEvent.vip_lvl = (ulong) Brain.instance._vipManagerModel.GetCurrentLevel();
            }

            // check if player is already playing a tournament
            if (TournamentDataManager.instance != null && TournamentDataManager.instance.CanPlayInTournament(false)) {
                uEvent.tournament_rank = (ulong) TournamentDataManager.instance.GetCurrentPlayerRank();
                uEvent.tournament_score = (ulong) TournamentDataManager.instance.GetTournamentPointsModel();

                Tournament tournamentData = TournamentDataManager._data;
                if (tournamentData != null) {
                    if (uEvent.tournament.IsEmpty()) {
                        uEvent.tournament = tournamentData.IsProgressiveTournament() ? "progressive" : "tournament";
                    }

                    if (uEvent.tournament_length == 0) {
                        uEvent.tournament_length = (int) tournamentData.durationMinutes;
                    }

                    if (uEvent.tournament_key.IsEmpty()) {
                        uEvent.tournament_key = tournamentData.key;
                    }
                }
            }

            // timed event quests
            if (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests()) {
                // An active timed-event quest overrides tournament and tournament_key, whether set
                // above or by the caller.
                uEvent.tournament = "TQ";
                uEvent.tournament_key = TimedEventQuestsManager.instance.GetCurrentEventId();
            }
        }

        _queue.Enqueue(uEvent);
    }
}

/// <summary>
/// Walks an ordered list of objectives one at a time: objectives and thresholds sit in parallel
/// queues, so each Add call pairs one objective with one value. SetReady must run after the Add
/// calls and before Track, because it loads the first objective and threshold.
/// </summary>
public class TrackingItem {
    public int ObjectivesLeft {
        get { return _objectives.Count; }
    }

    TrackingObjective _currentObjective;

    int _intValue = 0;
    Queue<int> _intValues;

    float _floatValue = 0f;
    Queue<float> _floatValues;

    Queue<TrackingObjective> _objectives = new Queue<TrackingObjective>();

    /// <summary>
    /// Optional actions run once when their objective completes; adding the same objective twice
    /// makes Dictionary.Add throw.
    /// </summary>
    Dictionary<TrackingObjective, Action> _extraCompleteObjectiveFunction = new Dictionary<TrackingObjective, Action>();

    Action _unTrackFunction;

    public TrackingItem() {
    }

    public void Destroy() {
        _unTrackFunction();
        _unTrackFunction = null;
    }

    public void SetReady(Action unTrackFunction) {
        if (_objectives.Count > 0) {
            _currentObjective = _objectives.Dequeue();
            if (_intValues != null) {
                _intValue = _intValues.Dequeue();
            } else if (_floatValues != null) {
                _floatValue = _floatValues.Dequeue();
            }
        }

        _unTrackFunction = unTrackFunction;
    }

    public void AddIntItem(TrackingObjective objective, int amt, Action completeObjectiveFunc = null) {
        if (_intValues == null) {
            _intValues = new Queue<int>();
        }

        _objectives.Enqueue(objective);
        _intValues.Enqueue(amt);
        if (completeObjectiveFunc != null) {
            _extraCompleteObjectiveFunction.Add(objective, completeObjectiveFunc);
        }
    }

    public void AddFloatItem(TrackingObjective objective, float amt, Action completeObjectiveFunc = null) {
        if (_floatValues == null) {
            _floatValues = new Queue<float>();
        }

        _objectives.Enqueue(objective);
        _floatValues.Enqueue(amt);
        if (completeObjectiveFunc != null) {
            _extraCompleteObjectiveFunction.Add(objective, completeObjectiveFunc);
        }
    }

    public void Track(SlotMachineModel.SpinType spinType, int counter) {
        if (spinType == SlotMachineModel.SpinType.Paid) {
            Track(counter);
        }
    }

    /// <summary>
    /// Compares the running count from the event with the current threshold. With thresholds 1 and
    /// 10 left, counter 1 completes Spin1 and loads 10, counters 2 to 9 do nothing, and 10
    /// completes Spin10; a call completes at most one objective, so a count that skips several
    /// thresholds finishes them over successive calls.
    /// </summary>
    public void Track(int counter) {
        if (SlotMachine.instance == null || !SlotMachine.instance._simulatorSkipLogs) {
            Debug.Log(_currentObjective + ": " + counter + " vs " + _intValue);
        }

        if (counter >= _intValue) {
            // CompleteObjective returns false if the objective is already recorded, but the extra
            // action and the advance still happen.
            Tracking.CompleteObjective(_currentObjective);
            if (_extraCompleteObjectiveFunction.ContainsKey(_currentObjective)) {
                _extraCompleteObjectiveFunction[_currentObjective]();
                _extraCompleteObjectiveFunction.Remove(_currentObjective);
            }

            if (_objectives.Count > 0) {
                _intValue = _intValues.Dequeue();
                _currentObjective = _objectives.Dequeue();
            } else {
                Debug.Log("out of objectives (" + _currentObjective + "). running untrack.");
                // No objectives remain, so the unsubscribe action detaches this item from its
                // event.
                _unTrackFunction();
            }
        }
    }

    public void Track(float counter) {
        if (counter >= _floatValue) {
        }
    }
}
