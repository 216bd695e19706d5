/*
 * Tracks two sets of daily goals: slot-machine challenges held in _questDict, and an ordered chain
 * of trophy-card quests in _cardQuests. Both are built from tuning strings in GotTuningData, and
 * their progress and collection state live in the persisted data. Spin and pinata events add
 * progress. CheckForComplete then grants cards for a finished card quest and raises a popup for
 * one finished challenge at a time. Every progress read or write first calls UpdateChallengeTime,
 * which pays out leftover coins and wipes all progress once the local date moves past the stored
 * challenge date.
 */
using System;
using System.Collections.Generic;
using ZENLANIX;

public static class DailyChallengeManager {
    public static event Action OnChallengesReset;
    public static event Action OnChallengesUpdated;
    public static event Action<Quest> OnDailyCardQuestUpdated;
    /// <summary>
    /// Ordered card quests; the persisted _dailyCardQuestIndex selects the current one, and
    /// advancing past the end means none remain for the day.
    /// </summary>
    public static Quest[] _cardQuests;
    /// <summary>
    /// Replaced whole by GotTuningData and null before it first runs; the spin, completion and
    /// count methods iterate it without a null check.
    /// </summary>
    public static Dictionary<Quest.Type, Quest> _questDict { get; private set; } // dictionary of Quest Type and Quest associated with it.
    /// <summary>
    /// Holds the frame time of the last UpdateChallengeTime pass, so the date check runs at most
    /// once per frame.
    /// </summary>
    static float _lastTimeUpdate;
    /// <summary>
    /// Start and end of the card event, parsed from the first two lines of the _dcq tuning string;
    /// both bounds are exclusive in GetCurrentCardQuest.
    /// </summary>
    static DateTime _dailyCardEventStart;
    static DateTime _dailyCardEventEnd;

    /// <summary>
    /// Read through the persister on each access rather than cached.
    /// </summary>
    static PersistedData _pd { get { return DataPersister.instance._data; } }

    static DailyChallengeManager() {
    }


    /// <summary>
    /// Third line of _dcq, trimmed.
    /// </summary>
    public static string _dailyCardEventRewardText { get; private set; }

    // Init runs on every tuning load (Brain.GotTuningData): the handlers are removed before they
    // are added, so that each is added once.
    public static void Init() {
        RemoveHandlers();
        SlotMachine.instance.OnSpinStart += OnSpinStart;
        SlotMachine.instance.OnEndOfSpinSequenceDone += CheckForComplete;
        SlotMachine.instance.OnLoadUi += OnLoadSlotMachineUi;

        HourlyBonusPinataWindow.OnPinataPlay += OnPinataPlay;
        HourlyBonusPinataWindow.OnPinataComplete += CheckForComplete;

        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
        PromoManager._onCheckedForActivePromos += GotActivePromos;
    }

    static void RemoveHandlers() {
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        SlotMachine.instance.OnEndOfSpinSequenceDone -= CheckForComplete;
        SlotMachine.instance.OnLoadUi -= OnLoadSlotMachineUi;

        HourlyBonusPinataWindow.OnPinataPlay -= OnPinataPlay;
        HourlyBonusPinataWindow.OnPinataComplete -= CheckForComplete;
        PromoManager._onCheckedForActivePromos -= GotActivePromos;
    }

    static PromoInfo _dailyCardPromo;
    /// <summary>
    /// Cleared first, so a promo list with no active DailyTrophyCard entry turns the promo path
    /// off; only the first active match is kept. A non-null promo lets GetCurrentCardQuest ignore
    /// the event date window.
    /// </summary>
    static void GotActivePromos(List<PromoInfo> promoInfos) {
        _dailyCardPromo = null;
        foreach (PromoInfo promo in promoInfos) {
            if (promo._promoType == PromoInfo.PromoType.DailyTrophyCard) {
                if (promo.IsActive()) {
                    _dailyCardPromo = promo; 
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Counts one per pinata play until the quest is complete; it does nothing when tuning defined
    /// no PinataX quest.
    /// </summary>
    static void OnPinataPlay() {
        if (!_questDict.ContainsKey(Quest.Type.PinataX)) return;

        Quest quest = _questDict[Quest.Type.PinataX];
        if (!quest.IsComplete()) {
            quest.AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
        }
    }

    /// <summary>
    /// Also stops counting while a DebugGameplayTracker exists with _showQuestFlow off.
    /// </summary>
    static void OnSpinStart() {
        if (GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.DailyChallenges) || 
              (DebugGameplayTracker.instance != null && !DebugGameplayTracker.instance._showQuestFlow)) {
            return; // Daily Challenge disabled for features.
        }

        foreach (var kvp in _questDict) {
            Quest quest = kvp.Value;
            if (quest.IsComplete()) continue;

            // Each incomplete quest gains at most one per spin start; BigWinX and
            // FreeSpinXTriggers read the model's big-win flag and free-spin count as they stand
            // when the spin starts.
            switch (quest._type) {
                case Quest.Type.SpinX:
                    quest.AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
                    break;
                case Quest.Type.BigWinX:
                    if (SlotMachine.instance._model._gotBigWin) {
                        quest.AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
                    }
                    break;
                case Quest.Type.FreeSpinXTriggers:
                    if (SlotMachine.instance._model._currentSpinResultSummary._freeSpins > 0) {
                        quest.AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
                    }
                    break;
            }
        }

        // Card progress is skipped during tournaments; the event still fires with a null quest so
        // listeners can react to there being none.
        if (!TournamentDataManager.instance.TournamentActive()) {
            Quest cardQuest = GetCurrentCardQuest();
            if (cardQuest != null) {
                cardQuest.CheckSpinStartProgress();
            }
            if (OnDailyCardQuestUpdated != null) {
                OnDailyCardQuestUpdated.Invoke(cardQuest);
            }
        }
    }

    /// <summary>
    /// Returns null when card quests are unset, a tournament runs, the time is outside the window
    /// with no promo, or the index has run past the chain. Example: three quests with index 3 gives
    /// null.
    /// </summary>
    public static Quest GetCurrentCardQuest() {
        if (_cardQuests != null && !TournamentDataManager.instance.TournamentActive()) {
            DateTime now = ServerTimeManager.instance.GetServerTimeLocal(false);
            if ((now > _dailyCardEventStart && now < _dailyCardEventEnd) || _dailyCardPromo != null) {
                if (_pd._dailyCardQuestIndex < _cardQuests.Length) {
                    return _cardQuests[_pd._dailyCardQuestIndex];
                }
            }
        }
        return null;
    }

    public static void CheckForComplete() {
        Quest cardQuest = GetCurrentCardQuest();
        if (cardQuest != null && cardQuest.IsComplete()) {
            // _extraData holds "count-seriesId" pieces split by '|'. Example: "2-a|1-b" calls
            // GetRandomCards(2, "a", true) and then GetRandomCards(1, "b", false); only the first
            // call gets true.
            string[] cardsToAward = cardQuest._extraData.Split(new [] {'|'}, StringSplitOptions.RemoveEmptyEntries);
            bool firstCard = true;
            foreach (var cardData in cardsToAward) {
                string[] cardSplit = cardData.Split('-');
                int count = int.Parse(cardSplit[0]);
                string seriesId = cardSplit[1];
                CardManagerModel.GetRandomCards(count, seriesId, firstCard);
                firstCard = false;
            }
            // Advanced before the window opens, so GetCurrentCardQuest in onClose already returns
            // the next quest in the chain, which is reset there.
            _pd._dailyCardQuestIndex++;

            UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.DailyCardQuest, onClose: window => {
                Quest newQuest = GetCurrentCardQuest();
                if (newQuest != null) {
                    newQuest.Reset();
                }
                if (OnDailyCardQuestUpdated != null) {
                    OnDailyCardQuestUpdated.Invoke(newQuest);
                }
            });
        }

        // Only the challenge popups wait; the card grant above has already happened.
        if (DailyChallengePopupWindow._isBlocked || 
               (UiManager.instance.InSlotMachine && SlotMachine.instance._isFreeSpinningOrWonFreeSpins)) {
            return; // wait for popups to complete or for free spins to end
        }

        UpdateChallengeTime();
        // CompleteOthers is skipped here because its progress comes from collections. SetCollected
        // only shows the popup, and the collected set is filled later in GiveRewardForQuest, so a
        // quest keeps matching until its reward is given.
        foreach (var kvp in _questDict) {
            Quest quest = kvp.Value;
            if (quest._type == Quest.Type.CompleteOthers) continue;
            if (!IsCollected(quest) && quest.IsComplete()) {
                SetCollected(quest);

                if (OnChallengesUpdated != null) {
                    OnChallengesUpdated.Invoke();
                }

                // Further completed quests are picked up by later calls.
                break; // only do one at a time to show a message for each. 
            }
        }
    }

    static TimeSpan _timeLeft;
    static void UpdateChallengeTime() {
        if (_lastTimeUpdate == UnityEngine.Time.time) return;
        _lastTimeUpdate = UnityEngine.Time.time;

        DateTime utcNow = ServerTimeManager.instance.GetServerTimeUtcNow();
        DateTime localNow = ServerTimeManager.instance.GetServerTimeLocal(false);
        // Local time is capped at one day ahead of UTC.
        if (localNow > utcNow.AddDays(1)) {
            localNow = utcNow.AddDays(1);
        }

        // Runs only when time has moved forward past the stored date; an earlier clock leaves the
        // date and _timeLeft as they were.
        if (localNow > _pd._dailyChallengeDate) {
            if (localNow.Date > _pd._dailyChallengeDate.Date) {
                // Leftover coins are counted before the resets below clear the progress and
                // collected set they depend on.
                CheckForUncollectedCoins(_pd._dailyChallengeDate);
                ResetChallengeProgress();
                ResetDailyCardQuests();
            }
            _pd._dailyChallengeDate = localNow;
            // Time until the next local midnight. Example: localNow 22:30 gives 1:30.
            _timeLeft = localNow.AddDays(1).Date.Subtract(localNow);
        }
    }

    public static void ResetChallengeProgress() {
        // Fresh containers replace the persisted ones rather than being cleared.
        _pd._dailyChallengeProgress = new Dictionary<string, double>();
        _pd._dailyChallengeCollected = new HashSet<string>();
        if (_questDict != null) {
            foreach (var kvp in _questDict) {
                Quest quest = kvp.Value;
                quest.Reset();
            }

            // The event fires only when quests are loaded.
            if (OnChallengesReset != null) {
                OnChallengesReset.Invoke();
            }
        }
    }

    /// <summary>
    /// Card quests restart from the first one each day; listeners receive whatever
    /// GetCurrentCardQuest now returns, possibly null.
    /// </summary>
    public static void ResetDailyCardQuests() {
        if (_cardQuests != null) {
            foreach (Quest quest in _cardQuests) {
                quest.Reset();
            }
        }
        _pd._dailyCardQuestIndex = 0;

        if (OnDailyCardQuestUpdated != null) {
            OnDailyCardQuestUpdated.Invoke(GetCurrentCardQuest());
        }
    }

    // Coins completing the Daily Challenges before is being uncollected. 
    static void CheckForUncollectedCoins(DateTime lastChallengeDate) {
        // Sums rewards of completed, uncollected quests, counting each toward CompleteOthers. The
        // CompleteOthers reward is then added if those counts finished it. The total goes out as
        // one client-only gift whose guid embeds the old date.
        double coinsWon = 0;
        Quest.Type typeCompleteOthers = Quest.Type.CompleteOthers;
        if (_questDict != null) {
            foreach (var kvp in _questDict) {
                if (kvp.Value._type != typeCompleteOthers && kvp.Value.IsComplete() && !IsCollected(kvp.Value)) {
                    coinsWon += kvp.Value.GetCoinWinnings();
                    if (_questDict.ContainsKey(typeCompleteOthers) && !_questDict[typeCompleteOthers].IsComplete()) {
                        _questDict[typeCompleteOthers].AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
                    }
                }
            }
            if (_questDict.ContainsKey(typeCompleteOthers) && _questDict[typeCompleteOthers].IsComplete()) {
                coinsWon += _questDict[typeCompleteOthers].GetCoinWinnings();
            }

            if (coinsWon > 0) {
                FreeGiftManager.instance.GiftsReceived(new FreeGiftResponse() {
                    freeGifts = new List<FreeGifts> {
                new FreeGifts() {
                    claimed = false,
                    createdDate = DateTime.UtcNow,
                    giftDescription = "Coins From Last Daily Challenge",
                    giftGuid = $"dailychallenge-{lastChallengeDate}",
                    giftSource = "DailyChallengeManager",
                    trackingCat = TrackingEventCategory.collect,
                    trackingEvt = TrackingEventType.daily_challenge,
                    trackingSub5 = "gift",
                    isAdmin = false,
                    isProgressive = false,
                    isTournament = false,
                    isClientOnly = true,
                    prizeId = 1001,                 // 1001 is the id for coins
                    quantity = (ulong)coinsWon
                }
            }
                });
            }
        }
    }

    /// <summary>
    /// Finishes only the first incomplete non-CompleteOthers quest in dictionary enumeration order,
    /// by setting its progress to its quantity, then runs the normal completion path.
    /// </summary>
    public static void CompleteChallenge() {
        foreach (var kvp in _questDict) {
            if (kvp.Value.IsComplete() || kvp.Value._type == Quest.Type.CompleteOthers) continue;
            ZENLANIX.Debug.Log("Completing: " + kvp.Value._type);
            SetChallengeProgress(kvp.Value._type, kvp.Value._quantity);
            kvp.Value.DebugComplete();
            CheckForComplete();
            break;
        }
    }

    /// <summary>
    /// Completes the current card quest, if any, and lets CheckForComplete grant its cards.
    /// </summary>
    public static void CompleteCardQuest() {
        Quest quest = GetCurrentCardQuest();
        if (quest != null) {
            quest.DebugComplete();
            CheckForComplete();
        }
    }

    public static double GetChallengeProgress(Quest.Type questType) {
        // Progress is keyed by the quest type's enum name; a missing key reads as 0.
        UpdateChallengeTime();

        string type = questType.ToString();
        if (!_pd._dailyChallengeProgress.ContainsKey(type)) {
            return 0;
        }

        return _pd._dailyChallengeProgress[type];
    }

    /// <summary>
    /// Example: four quests including CompleteOthers, two others complete, gives total 3 and
    /// completed 2.
    /// </summary>
    public static void GetCompleteOthersProgress(out int total, out int completed) {
        total = 0;
        completed = 0;
        foreach (var kvp in _questDict) {
            if (kvp.Value._type != Quest.Type.CompleteOthers) {
                ++total;
                if (kvp.Value.IsComplete()) {
                    ++completed;
                }
            }
        }
    }

    /// <summary>
    /// Overwrites the stored value rather than adding to it.
    /// </summary>
    public static void SetChallengeProgress(Quest.Type questType, double progress) {
        UpdateChallengeTime();

        string type = questType.ToString();
        if (!_pd._dailyChallengeProgress.ContainsKey(type)) {
            _pd._dailyChallengeProgress.Add(type, 0);
        }

        _pd._dailyChallengeProgress[type] = progress;
    }

    public static bool IsCollected(Quest quest) {
        UpdateChallengeTime();
        return _pd._dailyChallengeCollected.Contains(quest._type.ToString());
    }

    static void SetCollected(Quest quest) {
        ZENLANIX.Debug.Log("DailyChallengeManager.SetCollected: " + quest._type);
        DailyChallengePopupWindow.ShowPopup(quest);
    }

    /// <summary>
    /// Returns false once a type is collected, so each type pays once per day. On success it
    /// credits coins, marks the type collected, advances an unfinished CompleteOthers by one and
    /// uploads a tracking event.
    /// </summary>
    public static bool GiveRewardForQuest(Quest quest) {
        if (_pd._dailyChallengeCollected.Contains(quest._type.ToString())) {
            ZENLANIX.Debug.Log("DailyChallengeManager.GiveRewardForQuest: quest type already complete, aborting " + quest._type);
            return false;
        }

        ZENLANIX.Debug.Log("DailyChallengeManager.GiveRewardForQuest: " + quest._type);
        Brain.instance._credits.AddCredits(quest.GetCoinWinnings(), false, CreditBalanceModel.Giver.SlotMachineWin);
        _pd._dailyChallengeCollected.Add(quest._type.ToString());

        Quest.Type typeCompleteOthers = Quest.Type.CompleteOthers;
        if (quest._type != typeCompleteOthers && _questDict.ContainsKey(typeCompleteOthers) && !_questDict[typeCompleteOthers].IsComplete()) {
            _questDict[typeCompleteOthers].AddProgress(1, double.MaxValue, includeBonus: false); // tracked as part of complete daily challenge (currently)
        }

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.daily_challenge) {
            interaction = "collect",
            coin_source = (ulong)quest.GetCoinWinnings(),
            sub4 = quest._type.ToString(),
            sub5 = quest._displayName
        });
        return true;
    }

    /// <summary>
    /// Refreshes the date first, so the result can trigger a daily reset.
    /// </summary>
    public static TimeSpan GetResetTimeLeft() {
        UpdateChallengeTime();
        return _timeLeft;
    }

    public static void GotTuningData(TuningData tuningData) {
        // Without a _dc string the gameplay hooks are removed and any earlier quests stay as they
        // were.
        if (string.IsNullOrEmpty(tuningData._dc)) {
            RemoveHandlers();
            return;
        }

        Dictionary<Quest.Type, Quest> questDict = new Dictionary<Quest.Type, Quest>();
        var questData = tuningData._dc;
        var challengeSplit = questData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < challengeSplit.Length; ++i) {
            string challengeString = challengeSplit[i];
            // Blank lines and lines starting with '#' are skipped, as are lines ParseQuest returns
            // null for. Two lines of the same type make Dictionary.Add throw.
            if (string.IsNullOrEmpty(challengeString.Trim()) || challengeString.StartsWith("#")) {
                continue;
            }

            Quest quest = Quest.ParseQuest(challengeString, true);
            if (quest != null) {
                questDict.Add(quest._type, quest);
            }
        }
        // Swapped in only after all lines parse, then announced through OnChallengesUpdated.
        _questDict = questDict;

        if (OnChallengesUpdated != null) {
            OnChallengesUpdated.Invoke();
        }

        var _questList = new List<Quest>();

        string dcq = tuningData._dcq;
        if (!string.IsNullOrEmpty(dcq)) {
            var dcqSplit = tuningData._dcq.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
            _dailyCardEventStart = DateTime.Parse(dcqSplit[0]);
            _dailyCardEventEnd = DateTime.Parse(dcqSplit[1]);
            _dailyCardEventRewardText = dcqSplit[2].Trim();
            for (int i = 3; i < dcqSplit.Length; ++i) {
                string challengeString = dcqSplit[i];
                if (string.IsNullOrEmpty(challengeString.Trim()) || challengeString.StartsWith("#")) {
                    continue;
                }

                Quest quest = Quest.ParseQuest(challengeString, true);
                if (quest != null) {
                    _questList.Add(quest);
                }
            }
            _cardQuests = _questList.ToArray();
        }
    }

    static void OnLoadSlotMachineUi(UiManagerSlotMachine ui) {
        ShowTrophyCardBar();
    }

	/// <summary>
	/// Does nothing during tournaments, while cards are locked, or when no card quest is current.
	/// </summary>
	public static void ShowTrophyCardBar () {
		if (TournamentDataManager.instance.TournamentActive ()||CardManagerModel.IsLocked) {
			return;
		}
		Quest quest = GetCurrentCardQuest();
        if (quest != null) {
            string barPath = GameSettings.instance._footprint.dailyCardEventBar;
            // Tablet slot machines whose theme asks for it get the horizontal bar.
            if (GameLoadingManager._tabletSlotMachine && SlotMachine.instance._themeConfig._useHorizontalTrophyCardBarInTablet) {
                barPath = GameSettings.instance._footprint.dailyCardEventBarHorizontal;
            }

            // The check instantiates the bar only when no DailyCardEventBar instance exists yet.
            AsynchronousLoadingManager._instance.RequestGameObjectLoad(barPath, true, instantiateCheck: (obj) => { return DailyCardEventBar.instance == null; } );
            OnDailyCardQuestUpdated.Invoke(quest);
            DailyCardEventBar.instance.Show();
        }
	}

    /// <summary>
    /// Late subscribers are called at once when quests are already loaded, so they do not wait for
    /// the next update.
    /// </summary>
    public static void AddOnChallengesUpdatedCb(Action cb) {
        OnChallengesUpdated += cb;
        if (_questDict != null) {
            cb();
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException when the type has no quest.
    /// </summary>
    public static void DebugAddProgress(Quest.Type type, double progress) {
        _questDict[type].AddProgress(progress, double.MaxValue, includeBonus: false);
    }
}
