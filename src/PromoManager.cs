/*
 * Holds the server's promo list, sorts it into buckets and decides when promo windows appear.
 * GotPromos restarts a coroutine that waits for loading, tuning, subscription and price data, then
 * splits the validated promos into subscription data, store promos, lobby tiles and per-trigger
 * lists. The state moves from WaitingForData to Transition when data arrives, and Init runs once
 * the loading screen is also hidden, hooking the lobby and slot machine events that settle the
 * state. TriggerPromo fills a queue that ShowNextPromoInQueue drains one window at a time:
 * download, bundle load, window, and on hide the next entry. A coroutine started by Init drops
 * expired active promos every two seconds and notifies listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class PromoManager {
    /// <summary>
    /// ChangeState refuses every change while Off or WaitingForData, so only GotPromosCor,
    /// GotNoPromos and ResetState move the manager into or out of those two states.
    /// </summary>
    private enum State {
        Off,                // not enabled
        WaitingForData,     // valid but waiting for data
        Lobby,              // lobby show
        SlotMachine,        // slot machine show
        /// <summary>
        /// Set by DownloadAndShowPromo; the download and bundle-load callbacks only go on to show a
        /// promo while the state is still this one.
        /// </summary>
        WaitingToShow,
        Transition,         // transitioning state, need to wait for both slot machine and lobby to show before auto-showing a promo
    }

    /// <summary>
    /// After this many counted shows in a row, ShowNextPromoInQueue drops every queued promo that
    /// lacks the IgnoreShowLimit action.
    /// </summary>
    private const int MAX_CONSEC_SHOWS = 2;
    public static bool _testMode = false;

	private static State _state;

	/// <summary>
	/// Time.time after which ShouldGetPromosWithSave asks for promos again; pushed five minutes
	/// ahead whenever promo data arrives and set to 0 by ResetSaveTimer.
	/// </summary>
	private static float _nextCheckTime = 0;

    /// <summary>
    /// Incremented when a promo window is created, unless the promo has DontAddShowLimit; reset on
    /// leaving Transition, when the queue is empty, or when the show limit leaves nothing to show.
    /// </summary>
    private static int _consecPromoShows = 0;

	/// <summary>
	/// Read only by OnLobbyShow, so it stops lobby auto-shows but not direct TriggerPromo calls.
	/// </summary>
	private static bool _blockPromos = false;
    /// <summary>
    /// Init needs both this flag and promo data; whichever of OnHideLoadingScreen and GotPromosCor
    /// happens second calls Init.
    /// </summary>
    private static bool _loadingScreenHidden = false;

    /// <summary>
    /// Null until GotPromosCor first finishes. Holds store promos and trigger-sorted promos but not
    /// tiles or subscription data, so the lookups by id below cannot find those.
    /// </summary>
    private static PromoInfo[] _allPromos = null;
	/// <summary>
	/// Keyed by each promo's own trigger type; lookups for TriggerType.Active use _activePromos
	/// instead of this map.
	/// </summary>
	private static Dictionary<PromoInfo.TriggerType, List<PromoInfo>> _sortedPromos = null;
	/// <summary>
	/// Kept sorted by SortPromoInfos; replaced as a whole on new data, pruned by CheckForActive and
	/// added to by AddActivePromo.
	/// </summary>
	private static List<PromoInfo> _activePromos = new List<PromoInfo>();
	private static List<PromoInfo> _coinStores = new List<PromoInfo>();
	/// <summary>
	/// Candidates waiting to be shown; entries are matched by url when removed, so every entry
	/// sharing a url goes at once.
	/// </summary>
	private static List<PromoInfo> _validPromoQueue = new List<PromoInfo>();
	private static List<PromoInfo> _promoTilesOnly = new List<PromoInfo>();

	/// <summary>
	/// DownloadInBgIfNeeded appends a url only when it is not already listed.
	/// </summary>
	public static List<string> _bgDownloadQueue = new List<string>();

	/// <summary>
	/// The download whose bundle is being loaded for showing; a second success callback with the
	/// same user data is ignored, and an empty queue clears it.
	/// </summary>
	private static DownloadRequest _lastRequest = null;

	private static string FREE_COINS_AUTO_SHOW = "freeCoinsAutoShow";

	/// <summary>
	/// Raised with the live _activePromos list itself whenever that list is rebuilt, pruned or
	/// added to.
	/// </summary>
	public static event Action<List<PromoInfo>> _onCheckedForActivePromos;
	public static event Action _onPromosUpdated;

	/// <summary>
	/// Starting in WaitingForData keeps TriggerPromo and ChangeState inert until GotPromos or
	/// GotNoPromos runs.
	/// </summary>
	static PromoManager() {
		_state = State.WaitingForData;
    }

    /// <summary>
    /// Handlers are removed before being added so a second Init, after ResetState and new data,
    /// does not register them twice. SetReadyState must come before OnLobbyShow: leaving Transition
    /// clears the queue and show count, and OnLobbyShow only auto-triggers in the Lobby state.
    /// </summary>
    private static void Init() {
        FC.Debug.Log("PromoManager.Init");
        UILobby.instance._onAfterShow -= OnLobbyShow;
        UILobby.instance._onAfterShow += OnLobbyShow;
        SlotMachine.instance.OnIntroComplete -= OnSlotMachineLoad;
        SlotMachine.instance.OnIntroComplete += OnSlotMachineLoad;

        SetReadyState();

		// do manually first bc lobby is already showing, then check every X
        OnLobbyShow();
        // The loop ends once ResetState puts the manager back in WaitingForData; the next Init
        // starts a fresh one.
        Brain.instance.StartCoroutine(CheckForActive());
    }

    /// <summary>
    /// False while Off, and false when the remote feature switch disables promos; TryShowPromo
    /// shows nothing then.
    /// </summary>
    public static bool IsEnabled() {
        return _state != State.Off && !GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.Promos);
    }

    public static void ToggleNoPromos(bool status) {
		_blockPromos = status;
        FC.Debug.Log("PromoManager: Block status is now: " + _blockPromos);
    }

    /// <summary>
    /// Each pass removes promos whose active time has ended, stepping the index back after RemoveAt
    /// so the element shifted into slot i is still checked. Listeners are told only when something
    /// was removed; then the loop sleeps two seconds.
    /// </summary>
    private static IEnumerator CheckForActive() {
        while (_state != State.WaitingForData) {
            bool removedPromo = false;
            for (int i = 0; i < _activePromos.Count; i++) {
                PromoInfo info = _activePromos[i];
                if (!info.InActiveTime()) {
                    _activePromos.RemoveAt(i);
                    i--;
                    removedPromo = true;
                    FC.Debug.Log(string.Format("PromoManager.CheckForActive: promo {0} is no longer active", info._id));
                }
            }
            if (removedPromo && _onCheckedForActivePromos != null) {
                _onCheckedForActivePromos(_activePromos);
            }
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Acts only in WaitingForData; once Off, TriggerPromo and ChangeState refuse everything until
    /// ResetState.
    /// </summary>
    public static void GotNoPromos() {
        if (_state == State.WaitingForData) {
            _state = State.Off;
            FC.Debug.Log("PromoManager.GotNoPromos: Promos Off");
        }
    }

    private static Coroutine _gotPromosCor = null;
    /// <summary>
    /// Stops an unfinished earlier GotPromosCor so only the most recent array is applied.
    /// </summary>
    public static void GotPromos(PromoInfo[] promoInfos) {
        if (_gotPromosCor != null) {
            Brain.instance.StopCoroutine(_gotPromosCor);
        }
        _gotPromosCor = Brain.instance.StartCoroutine(GotPromosCor(promoInfos));
    }

    private static IEnumerator GotPromosCor(PromoInfo[] promoInfos) {
        // Polls each frame until the game is loaded, tuning data exists, subscriptions are set up
        // and at least one SKU price is known, since validation and store checks depend on them.
        while (!Brain.FullyLoaded || TuningDataManager._data == null || !SubscriptionManager._isSetup || IAPManager.instance._skuPrices.Count == 0) {
            yield return null;
        }
        //wait another frame to just make sure IAPManager has initialized
        yield return null;
        // 300 seconds are added before the empty check, so even an empty response delays the next
        // fetch made with a save.
        _nextCheckTime = UnityEngine.Time.time + (60 * 5);	//wait 5 mins
        // An empty response clears these collections and returns before the state change and the
        // events, so a manager still waiting for data stays in WaitingForData and listeners are
        // not told.
        if (promoInfos == null || promoInfos.Length == 0) {
            _allPromos = new PromoInfo[0];
            _sortedPromos = new Dictionary<PromoInfo.TriggerType, List<PromoInfo>>();
            _activePromos = new List<PromoInfo>();
            yield break;
        }
        FC.Debug.Log(string.Format("got new promos count: {0}", promoInfos.Length));

        // Filled in locals and assigned to the fields together after sorting.
        List<PromoInfo> allPromos = new List<PromoInfo>();
        List<PromoInfo> activePromos = new List<PromoInfo>();
        List<PromoInfo> coinStorePromos = new List<PromoInfo>();
        List<PromoInfo> promoTilesOnly = new List<PromoInfo>();
        Dictionary<PromoInfo.TriggerType, List<PromoInfo>> sortedPromos = new Dictionary<PromoInfo.TriggerType, List<PromoInfo>>();
		List<PromoInfo> subscriptionData = new List<PromoInfo>();
        // Promos failing InitAndValidate are dropped. The branches are checked in order:
        // subscription data, store promo, tile, otherwise trigger-sorted. Store promos go into
        // _allPromos but not _sortedPromos, so triggers never pick them.
        foreach (PromoInfo promoInfo in promoInfos) {
            if (promoInfo.InitAndValidate()) {
				if (promoInfo.IsSubscriptionData()) {
					FC.Debug.Log(string.Format("PromoManager: Adding subscription data: {0}", promoInfo._id));
					subscriptionData.Add(promoInfo);
                } else if (promoInfo.IsCoinStorePromo()) {
                    FC.Debug.Log(string.Format("PromoManager: Adding coin store promo: {0}", promoInfo._id));
                    coinStorePromos.Add(promoInfo);
                    allPromos.Add(promoInfo);
                    DownloadInBgIfNeeded(promoInfo);
                } else if (promoInfo.IsPromoTileOnly()) {
                    FC.Debug.Log(string.Format("PromoManager: Adding promo tile: {0}", promoInfo._id));
                    promoTilesOnly.Add(promoInfo);
                } else {
                    allPromos.Add(promoInfo);
                    PromoInfo.TriggerType trigger = promoInfo._triggerType;
                    if (!sortedPromos.ContainsKey(trigger)) {
                        sortedPromos.Add(trigger, new List<PromoInfo>());
                    }
                    sortedPromos[trigger].Add(promoInfo);
                    FC.Debug.Log(string.Format("PromoManager: Adding sorted promo: {0}", promoInfo._id));
                    // Only trigger-sorted promos can start out in _activePromos.
                    if (promoInfo.InActiveTime()) {
                        FC.Debug.Log(string.Format("PromoManager: Adding active promo: {0}", promoInfo._id));
                        activePromos.Add(promoInfo);
                    }
                    // Event promos and store promos get their bundles queued for background
                    // download.
                    if (promoInfo._promoType == PromoInfo.PromoType.Event) {
                        DownloadInBgIfNeeded(promoInfo);
                    }
                }
            }
        }

        allPromos.Sort(SortPromoInfos);
        activePromos.Sort(SortPromoInfos);
        coinStorePromos.Sort(SortPromoInfos);
        promoTilesOnly.Sort(SortPromoInfos);
        foreach (KeyValuePair<PromoInfo.TriggerType, List<PromoInfo>> kvp in sortedPromos) {
            kvp.Value.Sort(SortPromoInfos);
        }

        _allPromos = allPromos.ToArray();
        _activePromos = activePromos;
        _sortedPromos = sortedPromos;
        _coinStores = coinStorePromos;
        _promoTilesOnly = promoTilesOnly;

		SubscriptionManager.GotPromoData(subscriptionData.ToArray());

        // Each store type found among the store promos is struck off; any left over are logged as
        // an error with a log dump. Example: if only CoinStore and GemStore arrive, checkTypes
        // ends as [VipData].
        List<PromoInfo.PromoType> checkTypes = new List<PromoInfo.PromoType>() {PromoInfo.PromoType.CoinStore, PromoInfo.PromoType.GemStore, PromoInfo.PromoType.VipData };
        foreach (PromoInfo info in _coinStores) {
            if (checkTypes.Contains(info._promoType)) {
                checkTypes.Remove(info._promoType);
            }
        }

        if (checkTypes.Count > 0) {
            FC.Debug.LogError("PromoManager: missing important promo data for types: " + string.Join(", ", checkTypes.Select(ct => ct.ToString()).ToArray()));
            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
        }

        if (UILobby.instance != null) {
            UILobby.instance.SetPromoTiles(_promoTilesOnly);
            UILobby.instance.ResetTags();
        }

        // Only the first delivery after WaitingForData moves to Transition; later deliveries just
        // replace the data and raise the events.
        if (_state == State.WaitingForData) {
            FC.Debug.Log("PromoManager.GotPromosCor: no longer WaitingForData, ready for Init");
            _state = State.Transition;
            if (_loadingScreenHidden) {
                Init();
            }
        }
        if (_onCheckedForActivePromos != null) {
            _onCheckedForActivePromos(_activePromos);
        }
        if (_onPromosUpdated != null) {
            _onPromosUpdated();
        }
        _gotPromosCor = null;
    }

    /// <summary>
    /// Counterpart of the check in GotPromosCor: if data already arrived, Init runs now.
    /// </summary>
    public static void OnHideLoadingScreen() {
        _loadingScreenHidden = true;
        if (_state == State.Transition) {
            Init();
        }
    }

	/// <summary>
	/// Queues the url only if the promo has a bundle, the url is not already queued and
	/// DownloadManager does not report it downloaded.
	/// </summary>
	private static void DownloadInBgIfNeeded(PromoInfo promoInfo) {
        if (promoInfo.HasAssetBundle() && !_bgDownloadQueue.Contains(promoInfo._url) && !DownloadManager.instance.IsPromoDownloaded(promoInfo)) {
            FC.Debug.Log(string.Format("PromoManager: bg download id: {0}, ab: {1}", promoInfo._id, promoInfo._url));
            _bgDownloadQueue.Add(promoInfo._url);
        }
    }

    /// <summary>
    /// The next lobby show or slot machine intro then settles the state, resetting the queue and
    /// show count on the way out of Transition.
    /// </summary>
    public static void SetTransitionState() {
        ChangeState(State.Transition);
    }

    /// <summary>
    /// Ignored while Off or WaitingForData and when the state would not change. Leaving Transition,
    /// for any new state, resets the show count and clears the queue.
    /// </summary>
    private static void ChangeState(State newState) {
        if (_state == State.Off || _state == State.WaitingForData || newState == _state) {
            FC.Debug.Log(string.Format("PromoManager.ChangeState: tried to change state to {1} but not ready. _state({0})", _state, newState));
            return;
        }
        FC.Debug.Log(string.Format("PromoManager.ChangeState: old state: {0}, new state: {1}", _state, newState));
        if (_state == State.Transition) {
            _consecPromoShows = 0;
            _validPromoQueue.Clear();
        }
        _state = newState;
    }

    /// <summary>
    /// Picks Lobby or SlotMachine from where the UI currently is; also used to leave WaitingToShow
    /// after a download error.
    /// </summary>
    private static void SetReadyState() {
        if (UiManager.instance.InSlotMachine) {
            ChangeState(State.SlotMachine);
        } else {
            ChangeState(State.Lobby);
        }
    }

    public static List<PromoInfo> GetActivePromos() {
        return _activePromos;
    }

    /// <summary>
    /// Returns the first promo of the sorted result, the lowest priority value, or null when none
    /// match.
    /// </summary>
    public static PromoInfo GetActivePromoOfType(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None) {
        List<PromoInfo> promos = GetActivePromosOfType(triggerType, promoType);
        return promos.Count > 0 ? promos[0] : null;
    }

    /// <summary>
    /// TriggerType.Active reads _activePromos; other triggers read their bucket and an absent
    /// bucket yields a new empty list. Promos must match the type, be active and be off cooldown
    /// for this trigger. The result is always a new list.
    /// </summary>
    public static List<PromoInfo> GetActivePromosOfType(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None) {
        List<PromoInfo> initialPromos;
        if (triggerType == PromoInfo.TriggerType.Active) {
            initialPromos = _activePromos;
        } else if (!_sortedPromos.ContainsKey(triggerType)) {
            return new List<PromoInfo>();
        } else {
            initialPromos = _sortedPromos[triggerType];
        }

        List<PromoInfo> remainingPromos = new List<PromoInfo>();
        foreach (PromoInfo p in initialPromos) {
            if (p.CheckType(promoType) && p.IsActive() && !p.OnCooldown(triggerType)) {
                remainingPromos.Add(p);
            }
        }

        if (remainingPromos.Count > 1) {
            remainingPromos.Sort(SortPromoInfos);
        }

        return remainingPromos;
    }

    /// <summary>
    /// Returns true when candidates were queued, not when a window actually appeared. With
    /// checkInactive, promos from the trigger's bucket that are in their active time or ready to
    /// activate are added too, skipping urls already collected, wrong types and cooldowns; without
    /// it the 40-spin rule is not applied.
    /// </summary>
    public static bool TriggerPromo(PromoInfo.TriggerType triggerType, PromoInfo.PromoType promoType = PromoInfo.PromoType.None, bool checkInactive = true) {
        FC.Debug.Log(string.Format("PromoManager.TriggerPromo: trigger {0}, promoType {1}, checkInactive {2}", triggerType, promoType, checkInactive));
        if (_state == State.Off || _state == State.WaitingForData) {
            FC.Debug.Log("PromoManager: not initialized yet, ignoring trigger");
            return false;
        }
        List<PromoInfo> remainingPromos = GetActivePromosOfType(triggerType, promoType);
        if (checkInactive) {
            // The first lookup above already ran with Active, so the remap to Auto affects only
            // the spin check and the bucket scan.
            if (triggerType == PromoInfo.TriggerType.Active) {
                // this should only happen on links
                triggerType = PromoInfo.TriggerType.Auto;
            }
            if (triggerType == PromoInfo.TriggerType.Auto && DataPersister.instance._data.numSpins < 40) {
                // never show auto promos if player has not spun at least 40 times
                FC.Debug.Log("PromoManager.TriggerPromo: not showing. less than 40 spins.");
                return false;
            }
            if (_sortedPromos.ContainsKey(triggerType)) {
                foreach (PromoInfo promoInfo in _sortedPromos[triggerType]) {
                    if (remainingPromos.Any(pi => pi._url == promoInfo._url)) {
                        continue;
                    }

                    if (!promoInfo.CheckType(promoType) || promoInfo.OnCooldown(triggerType)) {
						continue;
					}

					if (promoInfo.InActiveTime() || promoInfo.ReadyToActivate()) {
						FC.Debug.Log(string.Format("PromoManager.TriggerPromo: found valid promo {0}", promoInfo._id));
						remainingPromos.Add(promoInfo);
					}
                }
            }
        }
        // Appended without checking for entries already queued; ShowNextPromoInQueue sorts and
        // picks.
        if (remainingPromos.Count > 0) {
            _validPromoQueue.AddRange(remainingPromos);
            ShowNextPromoInQueue();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called from a promo window's hide callback so the shown promo, and any duplicates with its
    /// url, leave the queue before the next is picked.
    /// </summary>
    private static void RemoveFromQueue(PromoInfo promoInfo) {
        if (promoInfo != null && _validPromoQueue != null && _validPromoQueue.Count > 0) {
            for (int i = 0; i < _validPromoQueue.Count; i++) {
                if (_validPromoQueue[i]._url == promoInfo._url) {
                    _validPromoQueue.RemoveAt(i);
                    i--;
                }
            }
        }
    }

    public static void RemoveTypeFromQueue(PromoInfo.PromoType promoType) {
        for (int i = 0; i < _validPromoQueue.Count; i++) {
            if (_validPromoQueue[i]._promoType == promoType) {
                _validPromoQueue.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Example with the limit of 2: after two counted shows and a queue of [A, B with
    /// IgnoreShowLimit], the queue becomes [B] and B still shows; without any such promo the queue
    /// is emptied, the count returns to 0 and nothing shows.
    /// </summary>
    private static void ShowNextPromoInQueue() {
        if (_validPromoQueue != null && _validPromoQueue.Count > 0) {
            if (_consecPromoShows >= MAX_CONSEC_SHOWS) {
                FC.Debug.Log(string.Format("PromoManager: {0} promos shown in a row. {1} more in queue", _consecPromoShows, _validPromoQueue.Count));
                List<PromoInfo> removedEvents = new List<PromoInfo>();
                foreach (PromoInfo info in _validPromoQueue) {
                    if (info.HasActionType(PromoAction.ActionType.IgnoreShowLimit)) {
                        FC.Debug.Log(string.Format("PromoManager: keeping promo id {0} in queue. has IgnoreShowLimit", info._id));
                        removedEvents.Add(info);
                    }
                }
                _validPromoQueue.Clear();
                if (removedEvents.Count > 0) {
                    _validPromoQueue.AddRange(removedEvents);
                } else {
                    _consecPromoShows = 0;
                    return;
                }
            }
            // Lowest priority value first, so the loop below tries the highest-ranked promo first.
            _validPromoQueue.Sort(SortPromoInfos);

            for (int i = 0; i < _validPromoQueue.Count; i++) {
                PromoInfo info = _validPromoQueue[i];

                // Invisible promos are activated, their first combo's actions run without a
                // window, and they leave the queue as the loop continues. The first valid visible
                // promo starts its download and ends the loop, staying queued until its window
                // hides; invalid ones are removed.
                if (info.IsCurrentlyValidPromo()) {
                    if (info.HasActionType(PromoAction.ActionType.Invisible)) {
                        FC.Debug.Log("PromoManager: activating invisible promo " + info._id);
                        info.SetPromoActiveTimes();
                        if (info.IsActive() && !_activePromos.Contains(info)) {
                            AddActivePromo(info);
                        }

                        PromoInfo.ComboInfo combo = info.GetCombo(0);
                        if (combo != null) {
                            combo.TriggerActions(null, info, true);
                        }
                        _validPromoQueue.RemoveAt(i);
                        i--;
                    } else {
                        DownloadAndShowPromo(info);
                        break;
                    }
                } else {
                    FC.Debug.Log(string.Format("PromoManager: {0} no longer valid, removing from queue", info._id));
                    _validPromoQueue.RemoveAt(i);
                    i--;
                }
            }
        } else {
            // An empty queue also clears _lastRequest, so the same promo can later pass the
            // duplicate check in OnPromoDownloaded.
            _consecPromoShows = 0;
            _lastRequest = null;
        }
    }

    /// <summary>
    /// Ascending by _priority, then _priority2, then last-seen time. Example: priorities (1,5) sort
    /// before (2,0); with both equal, the promo seen longer ago comes first.
    /// </summary>
    private static int SortPromoInfos(PromoInfo a, PromoInfo b) {
        int comp = a._priority.CompareTo(b._priority);
        if (comp == 0) {
            comp = a._priority2.CompareTo(b._priority2);   // lowest first
        }
        if (comp == 0) {
            comp = a.GetLastSeenTime().CompareTo(b.GetLastSeenTime());// oldest first
        }
        return comp;
    }

    /// <summary>
    /// True when an active Event promo has a TryEnterMachine action listing the theme.
    /// </summary>
    public static bool IsThemeUnlocked(string themeId) {
        foreach (PromoInfo promo in _activePromos) {
            if (promo._promoType == PromoInfo.PromoType.Event && promo.IsActive()) {
                PromoAction[] actions = promo.GetActionsOfType(PromoAction.ActionType.TryEnterMachine);
                foreach (PromoAction pa in actions) {
                    if (pa.ContainsTheme(themeId)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the persisted activation, seen and show logs and the queue; _activePromos is left as
    /// it is.
    /// </summary>
    public static void ClearPromoActiveTimes() {
        PersistedDataLog log = PersistedDataLog.GetLog();
        log.promoActivateTimes.Clear();
        log.promoDisplayGroupActivateTimes.Clear();
        log.promoSeenTimes.Clear();
        log.shownPromoLog.Clear();
        log.promoShowTimes.Clear();
        _validPromoQueue.Clear();
    }

	public static void ResetSaveTimer() {
		_nextCheckTime = 0;
	}

	/// <summary>
	/// Sets the state directly, bypassing ChangeState, which ends the CheckForActive loop; the next
	/// GotPromos then leads through Transition and Init again.
	/// </summary>
	public static void ResetState() {
		_state = State.WaitingForData;
	}

	public static bool IsWaitingForData {
		get { return _state == State.WaitingForData; }
	}

	/// <summary>
	/// True before any data arrives or once five minutes have passed since the last delivery.
	/// </summary>
	public static bool ShouldGetPromosWithSave() {
		return _state == State.WaitingForData || UnityEngine.Time.time >= _nextCheckTime;
	}

	public static PromoInfo[] GetAllPromos() {
		return _allPromos;
	}

	/// <summary>
	/// Returns a copy, so callers cannot change the stored list.
	/// </summary>
	public static PromoInfo[] GetPromoTiles() {
		return _promoTilesOnly.ToArray();
	}

    public static PromoInfo[] GetCoinStores() {
        return _coinStores.ToArray();
    }

    /// <summary>
    /// Returns the first currently valid store promo of the type in sorted order. When none is
    /// found, an error and log dump are sent only if prices are loaded; otherwise null is returned
    /// quietly.
    /// </summary>
    private static PromoInfo GetStorePromo(PromoInfo.PromoType promoType) {
        foreach (PromoInfo info in _coinStores) {
            if (info._promoType == promoType && info.IsCurrentlyValidPromo()) {
                return info;
            }
        }
        if (IAPManager.instance._skuPrices.Count > 0) {
            FC.Debug.LogError("PromoManager.GetStorePromo: valid store promo not found for type: " + promoType);
            ConsoleLog.instance.SendLogDump(true, RemoteSaves.LogDumpType.GenericError);
        }
        return null;
    }

	public static PromoInfo GetCoinStorePromo() {
        return GetStorePromo(PromoInfo.PromoType.CoinStore);
	}
	
	public static PromoInfo GetGemStorePromo() {
		return GetStorePromo(PromoInfo.PromoType.GemStore);
	}

    public static PromoInfo GetVipDataPromo() {
        return GetStorePromo(PromoInfo.PromoType.VipData);
    }

	/// <summary>
	/// Scans the combos of each active promo for a matching SKU; null combo arrays and entries are
	/// skipped.
	/// </summary>
	public static bool IsActivePromoSku(string sku) {
		for (int i = 0; i < _activePromos.Count; ++i) {
			PromoInfo _activePromo = _activePromos[i];
            if (_activePromo.IsActive()) {
                PromoInfo.ComboInfo[] combos = _activePromo._comboInfo;
                if (combos != null) {
                    for (int j = 0; j < combos.Length; ++j) {
                        if (combos[j] != null && combos[j]._sku == sku)
                            return true;
                    }
                }
            }
		}

		return false;
	}

	/// <summary>
	/// Returns silently while a spin end or a machine tile click is being handled, or when promos
	/// are disabled. The window is queued under the promo id; its created callback initialises it,
	/// chains its hide to the next queued promo, activates it, refreshes lobby tags and counts the
	/// show.
	/// </summary>
	public static void TryShowPromo(PromoV2 promo, PromoInfo info, DownloadRequest request = null, string refer = "") {
		if (SlotMachine.instance._isHandlingEndOfSpin || UITileNew.HandlingMachineClicked() || !IsEnabled()) {
			return;
		}
		FC.Debug.Log("PromoManager.TryShowPromo: showing promo " + info._id);

		WindowManager.instance.TryShowWindow(
            new WindowRequest(
                prefab: promo.gameObject,
                windowQueueKey: info._id,
                priority: 0,
                onCreated: delegate(WindowV2 window) {
                    PromoV2 newPromo = window.GetComponent<PromoV2>();
                    newPromo.Init(info, request, refer);
                    newPromo.AddOnHideCallback(delegate(WindowV2 promoWindow) {
                        RemoveFromQueue((promoWindow as PromoV2)._info);
                        ShowNextPromoInQueue();
                    });
                    if (newPromo._info.IsActive() && !_activePromos.Contains(newPromo._info)) {
                        AddActivePromo(newPromo._info);
                    }
                    if (!UiManager.instance.InSlotMachine && UILobby.instance != null) {
                        UILobby.instance.ResetTags();
                    }
                    if (!info.HasActionType(PromoAction.ActionType.DontAddShowLimit)) {
                        _consecPromoShows++;
                    }
                }
            ),
            BusyBehaviour.Queue
        );
	}

    /// <summary>
    /// Promos with DontActivate never enter the list. Duplicates are not checked here; callers test
    /// Contains first. The list is re-sorted so its first entry stays the highest ranked.
    /// </summary>
    private static void AddActivePromo(PromoInfo promoInfo) {
        if (promoInfo.HasActionType(PromoAction.ActionType.DontActivate)) {
            return;
        }
        _activePromos.Add(promoInfo);
        if (_activePromos.Count > 1) {
            _activePromos.Sort(SortPromoInfos);
        }
        if (_onCheckedForActivePromos != null) {
            _onCheckedForActivePromos(_activePromos);
        }
    }

	/// <summary>
	/// A lobby show settles Transition into Lobby; auto-triggering happens only in Lobby and when
	/// no newer save is being fetched. Other popups are placed before and after the promos in that
	/// order.
	/// </summary>
	private static void OnLobbyShow() {
		if (_blockPromos) {
			return;
		}
		if (_state == State.Transition) {
            ChangeState(State.Lobby);
        }
		if (_state == State.Lobby && !UiManager.instance._getNewestSave) {
			FC.Debug.Log("PromoManager.OnLobbyShow");
			LobbyPopupsBeforePromos();
            TriggerPromo(PromoInfo.TriggerType.Auto, PromoInfo.PromoType.None);
            LobbyPopupsAfterPromos();
			UILobby.instance.ResetTags();
		} else {
			FC.Debug.Log(string.Format("PromoManager.OnLobbyShow: not auto-showing _state({0}), _getNewestSave({1})", _state, UiManager.instance._getNewestSave));
		}
	}

	/// <summary>
	/// Subscription rewards are always offered. With the tuning flag, a ready bonus is claimed and
	/// a ready daily gift is opened, deferred until the hourly pinata window hides when one exists.
	/// </summary>
	private static void LobbyPopupsBeforePromos() {
		SubscriptionManager.ShowAvailableSubscriptionRewards();
		if (TuningDataManager._data != null && TuningDataManager._data.HasFlag(FREE_COINS_AUTO_SHOW)) {
			Bonus bonusButton = Bonus.instance;
            if (bonusButton._IsBonusReady) {
                bonusButton.ButtonClicked_On();
            }

            DailyGiftController dailyBonus = DailyGiftController.instance;
            if (dailyBonus._IsGiftReady) {
                if (HourlyBonusPinataWindow.instance != null) {
                    HourlyBonusPinataWindow.instance.AddOnHideCallback(delegate(WindowV2 window) {
                        dailyBonus.ButtonClicked_On();
                    });
                } else {
                    dailyBonus.ButtonClicked_On();
                }
            }
		}
	}

	/// <summary>
	/// Shows at most one popup: the VIP reward takes precedence, otherwise the gift box when any
	/// free gift is unclaimed.
	/// </summary>
	private static void LobbyPopupsAfterPromos() {
		VipManagerModel vip = Brain.instance._vipManagerModel;
		if (vip._promoActive && vip.PromoCanClaimReward() && PromoManager.GetVipDataPromo() != null) {
			UiManager.instance.ShowVipPromoReward();
            return;
        }
		if (FreeGiftManager.instance._freeGifts.Any(gift => !gift.Value.claimed)) {
			UiManager.instance.ShowGiftBoxWindow();
            return;
        }
	}

	/// <summary>
	/// Only settles Transition; in other states the intro has no effect here.
	/// </summary>
	private static void OnSlotMachineLoad() {
		if (_state == State.Transition) {
            ChangeState(State.SlotMachine);
        }
	}

	/// <summary>
	/// No matching id does nothing; tiles and subscription data are not in _allPromos and cannot be
	/// found.
	/// </summary>
	public static void DownloadAndShowPromo(string id) {
		foreach (PromoInfo info in _allPromos) {
			if (info._id == id) {
				DownloadAndShowPromo(info);
				return;
			}
		}
	}

	public static bool HasPromoId(string id) {
		foreach (PromoInfo info in _allPromos) {
			if (info._id == id) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A promo without a bundle is logged and skipped with the state unchanged. The promo id
	/// travels as the request's user data, which the callbacks use to find the promo again.
	/// </summary>
	public static void DownloadAndShowPromo(PromoInfo info) {
		FC.Debug.Log(string.Format("PromoManager.DownloadAndShowPromo: start. promo id: {0}", info._id));
		if (!info.HasAssetBundle()) {
			FC.Debug.LogError("PromoManager.DownloadAndShowPromo: tried to download promo with no art");
			return;
        }
        ChangeState(State.WaitingToShow);
        DownloadRequestCallbackGroup cb = new DownloadRequestCallbackGroup();
        cb._successCb = OnPromoDownloaded;
        cb._assetBundleLoadedCb = OnPromoBundleLoaded;
        cb._errorCb = OnPromoDownloadError;
		DownloadManager.instance.DownloadPromo(info._url, DownloadRequestSource.PromoShow, cb, 0, info._id);
	}

    /// <summary>
    /// Returns to Lobby or SlotMachine so later bundle callbacks do not show anything; the promo
    /// stays in the queue.
    /// </summary>
    private static void OnPromoDownloadError(DownloadRequest request) {
        FC.Debug.Log(string.Format("PromoManager.OnPromoDownloadError: promo {0}", request._userData));
        SetReadyState();
    }

	/// <summary>
	/// A second success for the request already being loaded is acknowledged without reloading. If
	/// the state left WaitingToShow meanwhile, the bundle is released instead of loaded. Every path
	/// returns true.
	/// </summary>
	public static bool OnPromoDownloaded(DownloadRequest request) {
		if (_lastRequest != null && _lastRequest._userData == request._userData) {
            FC.Debug.Log(string.Format("PromoManager.OnPromoDownloaded: request with data ({0}) already loaded, aborting", request._userData));
            return true;
        }

        FC.Debug.Log(string.Format("PromoManager.OnPromoDownloaded: success! promo {0}, path {1}", request._userData, request._path));
        if (_state == State.WaitingToShow) {
            _lastRequest = request;
            request.LoadAssetBundle(DownloadRequestSource.PromoShow);
        } else {
            request.DoneWithAssetBundle(DownloadRequestSource.PromoShow, true);
        }
        return true;
    }

	private static void OnPromoBundleLoaded(DownloadRequest request) {
		Brain.instance.StartCoroutine(OnPromoBundleLoadedCor(request));
	}

	/// <summary>
	/// If the id is gone from _allPromos, for example after new data dropped it, the promo is also
	/// removed from the active list and listeners are told. The asset is loaded by the promo's url
	/// as its name; a failed load deletes the downloaded file.
	/// </summary>
	private static IEnumerator OnPromoBundleLoadedCor(DownloadRequest request) {
		PromoInfo info = null;
		foreach (PromoInfo promoInfo in _allPromos) {
			if (promoInfo._id == request._userData) {
				info = promoInfo;
				break;
			}
		}
        if (info == null) {
            // remove this promo from active list in case it was active from last time
            _activePromos = _activePromos.Where(pi => pi._id != request._userData).ToList();
            if (_onCheckedForActivePromos != null) {
                _onCheckedForActivePromos(_activePromos);
            }

			FC.Debug.Log("PromoManager.OnPromoBundleLoaded: couldn't find promoInfo for " + request._userData);
			yield break;
		}
		AssetBundleRequest load = request._assetBundle.LoadAssetAsync(info._url);
		yield return load;
		if (load.asset == null) {
			string msg = ("PromoManager.OnPromoBundleLoaded: COULD NOT LOAD PROMO: " + request._userData + ", " + request._path);
			FC.Debug.LogError(msg);
			ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
			DownloadManager.instance.DeleteFile(request._filename);
			yield break;
		}
		GameObject prefab = load.asset as GameObject;
		PromoV2 promo = prefab.GetComponent<PromoV2>();
		// Waits until WindowManager reports it is no longer blocked before the final validity
		// check.
		while (WindowManager.instance.IsBlocked()) {
			yield return null;
		}

		// last check - make sure nothing changed during download
		if (promo != null && _state == State.WaitingToShow && info.IsCurrentlyValidPromo()) {
            TryShowPromo(promo, info, request, "PromoManager");
        } else {
            FC.Debug.Log("PromoManager.OnPromoBundleLoaded: state changed or no longer valid, not showing promo " + info._id);
			request.DoneWithAssetBundle(DownloadRequestSource.PromoShow, true);
		}
	}
}
