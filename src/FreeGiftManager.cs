/*
 * Tracks the gifts a player can claim, kept in two maps keyed by guid: regular gifts and
 * tournament gifts. Each persisted-data load resets all state, replays client-only gifts stored as
 * JSON, re-sends server claims for guids recorded as claimed, sets Ready, and then processes any
 * response that arrived before Ready. GiftsReceived filters each gift through IsGiftClaimable,
 * files it into one map, raises the list-updated event, attaches tournament gifts to their
 * tournament scores and passes them to a registered callback. Init must run once Brain.instance
 * exists, because claim checks and the pending-gift helpers read its persisted data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

//Handles displaying free gifts to the player.
public sealed class FreeGiftManager : MonoBehaviour
{
    public static FreeGiftManager instance;

    // ---- callbacks
    public event Action _onFreeGiftsListUpdated;
    /// <summary>
    /// Raised by ClaimFreeGift with the guid, whether or not that guid was in _freeGifts.
    /// </summary>
    public event Action<string> _onFreeGiftRemoved;

    // ----- data
    public const string errorGiftIsAlreadyClaimed = "You already claimed this gift!";
    public const string errorGiftIsNotReady = "Error: We're not ready to claim gifts yet!";
    public const string errorInvalidChannelType = "Error: Invalid gift channel type.";
    public const string errorInvalidGiftType = "Error: Invalid gift type.";
    public const string errorMaxReached = "Daily limit reached for this gift.";
    public enum GiftChannelType { Feed, Request, FeedBack, FBPurchase };
    public enum GiftSubType { Coins, FreeSpins };

    /// <summary>
    /// Non-tournament gifts that passed IsGiftClaimable; entries leave only through ClaimFreeGift
    /// or a persisted-data reload.
    /// </summary>
    public Dictionary<string, FreeGifts> _freeGifts = new Dictionary<string, FreeGifts>();
    public Dictionary<string, FreeGifts> _tourneyGifts = new Dictionary<string, FreeGifts>();
    /// <summary>
    /// Replaced as a whole whenever a response carries json; GiftsReceived appends matching
    /// tournament gifts to each score's giftList.
    /// </summary>
    Dictionary<string, TournamentUserScore> _keyToTournamentUserScore = new Dictionary<string, TournamentUserScore>();
    /// <summary>
    /// Keeps every guid accepted since the last load, including ones later removed from the maps.
    /// </summary>
    HashSet<string> _giftsSeen = new HashSet<string>();
    /// <summary>
    /// Guids already passed to RemoteSaves, so each is sent at most once per load.
    /// </summary>
    public HashSet<string> _claimedGiftsOnServer = new HashSet<string>();
    public bool _shown = false;
    Brain _brain;
    /// <summary>
    /// Becomes true at the end of GotPersistedData and is never set back to false in this class.
    /// </summary>
    static bool _init;

    Action<Dictionary<string, TournamentUserScore>> _gotTournamentGiftsCallback;
    /// <summary>
    /// Holds one parked response; a later call made before Ready overwrites it.
    /// </summary>
    static FreeGiftResponse _waitingFreeGiftResponse;

    void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Cached because IsGiftClaimable and the pending-client-gift helpers read _brain._pd.
        _brain = Brain.instance;
        DataPersister.instance.AddOnDataLoadedCallback(GotPersistedData);
        WindowManager.instance._onWindowCloseAndQueueEmpty += OnLastWindowClosed;
    }

    void OnLastWindowClosed()
    {
        if (_freeGifts.Any(gift => gift.Value.claimed == false))
        {
            UiManager.instance.ShowGiftBoxWindow();
        }
    }

    void GotPersistedData(PersistedData data)
    {
        data.claimedGiftDates = null;
        data.claimedGiftKeys = null;
        data.sentGiftDates = null;
        data.sentGiftKeys = null;

        if (data.claimedGifts == null)
        {
            data.claimedGifts = new List<string>();
        }

        //force remote check for pending gifts.
        if (RemoteSaves.instance != null)
        {
            RemoteSaves.instance._nextGiftCheckTime = 0;
        }

        // Starting empty matters: IsGiftClaimable rejects guids already held in either map, so
        // stale entries would block replayed gifts.
        _freeGifts.Clear();
        _tourneyGifts.Clear();
        _keyToTournamentUserScore.Clear();
        _giftsSeen.Clear();
        _claimedGiftsOnServer.Clear();

        List<FreeGifts> pendingClientGifts = ParsePendingClientGifts();
        // Cleared before the replay because each client-only gift is appended to this JSON again
        // by AddPendingClientGiftInternal; leaving it in place would duplicate every entry on each
        // load.
        data.pendingClientGifts = null;
        if (pendingClientGifts != null && pendingClientGifts.Count > 0)
        {
            // On the first load Ready is still false, so this call only parks the response, and it
            // is processed at the end of this method.
            GiftsReceived(new FreeGiftResponse() { freeGifts = pendingClientGifts });
        }

        // Set before handling the parked response; otherwise GiftsReceived would just park it
        // again.
        _init = true;

        //let the server know that we claimed this.
        foreach (string s in data.claimedGifts)
        {
            // Repeats are suppressed by _claimedGiftsOnServer, which was emptied above.
            ClaimFreeGiftOnServer(s);
        }

        //timing issue: We might have recevied the gift before init.
        if (_waitingFreeGiftResponse != null)
        {
            GiftsReceived(_waitingFreeGiftResponse);
            _waitingFreeGiftResponse = null;
        }
    }

    public void AddGotTournamentGiftsCallback(Action<Dictionary<string, TournamentUserScore>> cb)
    {
        // Only one callback is kept, so registering replaces the previous one; the immediate check
        // delivers gifts that are already held.
        _gotTournamentGiftsCallback = cb;
        CheckForTournamentGifts();
    }

    void CheckForTournamentGifts()
    {
        if (_gotTournamentGiftsCallback == null || _tourneyGifts.Count == 0)
        {
            return;
        }

        var outMap = new Dictionary<string, TournamentUserScore>();
        foreach (var kvp in _tourneyGifts)
        {
            // Several gifts can share a tournament key, but each key is added once, and keys
            // without a parsed score are skipped.
            string key = Tournament.GetTournamentKeyFromGift(kvp.Value);
            if (!outMap.ContainsKey(key) && _keyToTournamentUserScore.ContainsKey(key))
            {
                outMap.Add(key, _keyToTournamentUserScore[key]);
            }
        }
        if (outMap.Count > 0)
        {
            _gotTournamentGiftsCallback(outMap);
        }
    }

    public void GiftsReceived(FreeGiftResponse resp)
    {
        if (!Ready)
        {
            _waitingFreeGiftResponse = resp;
            return;
        }

        int numGifts = resp.freeGifts.Count;
        FC.Debug.Log("GiftsReceived: we have " + numGifts + " gifts from the server!");

        for (int i = 0, icount = numGifts; i < icount; i++)
        {
            FreeGifts gift = resp.freeGifts[i];

            // A null guid cannot be used as a dictionary key, so such entries are skipped.
            if (gift == null || gift.giftGuid == null)
            {
                FC.Debug.LogError("GiftsReceived: GIFT IS NULL!");
                continue;
            }
            else if (IsGiftClaimable(gift) == false)
            {
                continue;
            }
            else if (_giftsSeen.Contains(gift.giftGuid) == true)
            {
                RemoteSaves.instance.UploadUserError("FreeGift", "we thought gift was claimable but we've already seen it! " + gift, false);
                continue;
            }
            FC.Debug.Log("GiftsReceived: added gift! " + gift);

            _giftsSeen.Add(gift.giftGuid);
            if (gift.isTournament)
            {
                _tourneyGifts.Add(gift.giftGuid, gift);
            }
            else
            {
                _freeGifts.Add(gift.giftGuid, gift);
                // Client-only gifts are also written to persisted JSON so the next load replays
                // them; tournament gifts never are.
                if (gift.isClientOnly)
                {
                    AddPendingClientGiftInternal(gift);
                }
            }
        }

        if (_onFreeGiftsListUpdated != null)
        {
            _onFreeGiftsListUpdated();
        }

        if (resp.json != null)
        {
            // With no json, the earlier scores are kept.
            _keyToTournamentUserScore = resp.ParseTournamentUserScore() ?? new Dictionary<string, TournamentUserScore>();
        }

        // Each score gets every held tournament gift whose key equals its own; for example, two
        // gifts keyed to one tournament both land in that score's giftList.
        foreach (TournamentUserScore userScore in _keyToTournamentUserScore.Values)
        {
            if (userScore.giftList == null)
            {
                userScore.giftList = new List<FreeGifts>();
            }
            foreach (var gift in _tourneyGifts)
            {
                if (Tournament.GetTournamentKeyFromGift(gift.Value) == userScore.key)
                {
                    userScore.giftList.Add(gift.Value);
                }
            }
        }

        if (_tourneyGifts.Count > 0)
        {
            CheckForTournamentGifts();
        }
        // Reused so that newly accepted, unclaimed gifts open the gift box.
        OnLastWindowClosed();
    }

    /// <summary>
    /// True only if every gift passes, so an empty list gives true; the full duplicate checks
    /// always apply here.
    /// </summary>
    public bool IsGiftClaimable(FreeGiftResponse resp)
    {
        for (int i = 0; i < resp.freeGifts.Count; i++)
        {
            FreeGifts gift = resp.freeGifts[i];
            if (IsGiftClaimable(gift) == false)
            {
                return false;
            }
        }
        return true;
    }
    //all FreeGift (global, personal, fb, etc) checks should go here.
    public bool IsGiftClaimable(FreeGifts gift, bool skipAlreadyExistsCheck = false)
    {
        // Before the first load, claimedGifts may not exist yet, so everything is refused.
        if (Ready == false)
        {
            return false;
        }
        TreasurePrizeType prizeType = TreasurePrizeType.None;
        if (gift.claimed == true)
        {
            return false;
        }
        // A prizeId that is not a defined enum value leaves prizeType as None, which is logged and
        // rejected.
        if (Enum.IsDefined(typeof(TreasurePrizeType), gift.prizeId))
        {
            prizeType = (TreasurePrizeType)gift.prizeId;
        }
        if (prizeType == TreasurePrizeType.None || prizeType == TreasurePrizeType.Error)
        {
            FC.Debug.LogError("FreeGifts: invalid prize id. guid(" + gift.giftGuid + ") prizeId(" + gift.prizeId + ")");
            return false;
        }

        // Non-tournament duplicates are always rejected; skipAlreadyExistsCheck only affects
        // tournament gifts.
        if (gift.isTournament == false && _freeGifts.ContainsKey(gift.giftGuid) == true)
        {
            return false;
        }

        if (skipAlreadyExistsCheck == false && gift.isTournament == true && _tourneyGifts.ContainsKey(gift.giftGuid) == true)
        {
            return false;
        }

        // The gift was claimed locally but sent again, so the server claim is re-sent, with the
        // quantity only for progressive gifts and 0 otherwise.
        if (_brain._pd.claimedGifts.Contains(gift.giftGuid))
        {
            ClaimFreeGiftOnServer(gift.giftGuid, gift.isProgressive ? gift.quantity : 0);
            return false;
        }
        return true;
    }

    public void ClaimFreeGiftOnServer(string giftGuid, double quantity = 0, string extraData = null)
    {
        //make sure we don't double claim. sometimes live server is bugged and sends claimed gifts.
        if (_claimedGiftsOnServer.Contains(giftGuid) == false)
        {
            // The guid is recorded before the remote call, so a failed call is not retried through
            // this method during the same load.
            _claimedGiftsOnServer.Add(giftGuid);
            RemoteSaves.instance.ClaimFreeGift(giftGuid, quantity, extraData);
        }
    }

    /// <summary>
    /// Only drops the gift from the tournament map; it raises no event and does not contact the
    /// server.
    /// </summary>
    public void ClaimTournamentGift(FreeGifts gift)
    {
        if (_tourneyGifts != null && _tourneyGifts.ContainsKey(gift.giftGuid))
        {
            _tourneyGifts.Remove(gift.giftGuid);
        }
    }

    /// <summary>
    /// Removes the gift and raises the removal event, but it does not write claimedGifts or contact
    /// the server itself.
    /// </summary>
    public void ClaimFreeGift(FreeGifts gift)
    {
        if (gift != null)
        {
            if (_freeGifts != null && _freeGifts.ContainsKey(gift.giftGuid))
            {
                _freeGifts.Remove(gift.giftGuid);
            }
            if (_onFreeGiftRemoved != null)
            {
                _onFreeGiftRemoved(gift.giftGuid);
            }
        }
    }

    public FreeGifts GetFirstFreeGift()
    {
        if (_freeGifts == null)
        {
            return null;
        }
        // Returns whichever entry the dictionary enumerator yields first, or null when the map is
        // empty.
        foreach (var kvp in _freeGifts)
        {
            return kvp.Value;
        }
        return null;
    }

    public int GiftCount { get { return _freeGifts == null ? 0 : _freeGifts.Count; } }

    public bool CanSendGift(string toSnId, GiftSubType giftSubType, bool doSend, DateTime sendTime)
    {
        return true;
    }

    /// <summary>
    /// Builds a new list on each call; it is empty, never null, when the field is empty or the JSON
    /// cannot be parsed.
    /// </summary>
    public List<FreeGifts> ParsePendingClientGifts()
    {
        var outList = new List<FreeGifts>();
        PersistedData data = _brain._pd;
        if (string.IsNullOrEmpty(data.pendingClientGifts) == false)
        {
            FreeGifts[] existingGiftArray = HelperMethods.ParseJson<FreeGifts[]>(data.pendingClientGifts);
            if (existingGiftArray == null)
            {
                FC.Debug.LogError("FreeGiftManager: could not parse existing pending client gift json! " + data.pendingClientGifts);
            }
            else
            {
                for (int i = 0, icount = existingGiftArray.Length; i < icount; i++)
                {
                    outList.Add(existingGiftArray[i]);
                }
            }
        }

        return outList;
    }

    /// <summary>
    /// Read-modify-write of the whole JSON field: it parses, appends one gift, then serializes the
    /// list back.
    /// </summary>
    void AddPendingClientGiftInternal(FreeGifts gift)
    {
        FC.Debug.Log("FreeGiftManager: adding client gift: " + gift.ToString());
        List<FreeGifts> existingGiftList = ParsePendingClientGifts();
        existingGiftList.Add(gift);
        _brain._pd.pendingClientGifts = JsonWriter.Serialize(existingGiftList);
    }

    /// <summary>
    /// Routed through GiftsReceived, so it returns true even when the gift is parked or rejected
    /// there.
    /// </summary>
    public bool AddPendingClientGift(FreeGifts gift)
    {
        var resp = new FreeGiftResponse();
        resp.freeGifts = new List<FreeGifts>()
        {
            gift
        };
        GiftsReceived(resp);
        return true;
    }

    public void RemovePendingClientGift(FreeGifts gift)
    {
        FC.Debug.Log("FreeGiftManager: removing client gift: " + gift.ToString());
        List<FreeGifts> existingGiftList = ParsePendingClientGifts();
        // Iterates backwards so RemoveAt does not skip items; every entry with the matching guid
        // is removed.
        for (int i = existingGiftList.Count - 1; i >= 0; i--)
        {
            if (existingGiftList[i].giftGuid == gift.giftGuid)
            {
                existingGiftList.RemoveAt(i);
                FC.Debug.Log("FreeGiftManager: removed client gift: " + gift.giftGuid);
            }
        }
        // An empty list is stored as an empty string, which ParsePendingClientGifts reads back as
        // no gifts.
        _brain._pd.pendingClientGifts = existingGiftList.Count > 0 ? JsonWriter.Serialize(existingGiftList) : string.Empty;
    }

    public static bool Ready { get { return _init; } }
}
