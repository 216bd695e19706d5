/*
 * Holds per-player client state kept between sessions: action and crash counters, promo and
 * notification timing, review prompts, bet memory, jackpot and win-notification data, tooltips and
 * assorted flags. Fields are public with defaults set where declared, and GetLog hands back the
 * copy owned by the DataPersister singleton.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using JsonFx.Json;

public class PersistedDataLog {
	public int debugPageIndex;
	public int numActions;
	public int fileId;
	public int version;
	public DateTime updateDate;

	public bool playedTournament;
    public bool seenTournamentUnlockedDialog;

    /// <summary>
    /// Starts true, so a fresh log counts the age gate as already seen until something sets it
    /// false.
    /// </summary>
    public bool seenAgeGateScreen = true;
    public DateTime canSelectAgeAgainTime;
    public DateTime fbConxNextTime;
    public int fbTries;
	
	/// <summary>
	/// The promo dictionaries are keyed by string and created empty, so lookups need no null check;
	/// promoDisplayGroupBlockTimes stores a number rather than a time, and promoShowTimes keeps an
	/// array of times per key.
	/// </summary>
	public Dictionary<string, DateTime> promoActivateTimes = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> promoSeenTimes = new Dictionary<string, DateTime>();
	public Dictionary<string, DateTime> promoDisplayGroupActivateTimes = new Dictionary<string, DateTime>();
    public Dictionary<string, double> promoDisplayGroupBlockTimes = new Dictionary<string, double>();
    public Dictionary<string, int> shownPromoLog = new Dictionary<string, int>();
    public Dictionary<string, DateTime[]> promoShowTimes = new Dictionary<string, DateTime[]>();
	public int nextOptionalVersionForDialog = 0;
	public string firstName = null;

	/// <summary>
	/// Unlike the promo dictionaries, betAmounts starts null and needs a null check before use;
	/// winNotifs, jackpotAmounts and jackpotThemeToKey likewise start null.
	/// </summary>
	public Dictionary<string, int> betAmounts = null;
	public double lastBetAmount = 0;
	public string lastSlotMachine;

    public DateTime nextDauDate;

    public int memoryWarnings;
    public int crashes;
    /// <summary>
    /// new DateTime() is the default value, equal to DateTime.MinValue, the same start
    /// incPuSeenTime sets explicitly.
    /// </summary>
    public DateTime lastReviewAppTime = new DateTime();
    public int currentReviewAppInterval;
    public int stopPopUpReviewThisVersion;

    public int serverTypeOverride = 3;

    public IncentivizedPush.IncentivizedPushStatus incPuStatus = IncentivizedPush.IncentivizedPushStatus.HaventSeen;
    public int incPuSeenCount;
    public DateTime incPuSeenTime = DateTime.MinValue;

    public bool notifications = true;
    public List<DeviceNotifs.NotifInfo> _scheduledNotifs = new List<DeviceNotifs.NotifInfo>();

    public DateTime lastTimeShownTornamentIdentity = new DateTime();

    public DateTime newestWinNotifTimestamp = new DateTime();
    public DateTime lastVipSyncShown;
    public int numVipSyncShown = 0;
    public DateTime lastVipDecayShown;

    public bool allThemesUnlocked;

    public List<WinNotif> winNotifs;

    public Dictionary<string, double> jackpotAmounts;
    public Dictionary<string, string> jackpotThemeToKey;

    public int winNotifTier;

    public DateTime lastTierReset = new DateTime();

    public int piggyBankBreaksSincePopup;
    public DateTime piggyBankLastPopupTime = new DateTime();

    public Dictionary<string, PurchaseTrackingEventStorage> _pendingIapEvents = new Dictionary<string, PurchaseTrackingEventStorage>();

    public Dictionary<string, ToolTipShowData> _availableTips = new Dictionary<string, ToolTipShowData>();

    public Dictionary<string, DateTime> _symbolTutorialShownTimes = new Dictionary<string, DateTime>();

    public float llt;
    public float lltsmr;
    public float lltsmab;

    public MemoryTier mt;

    public bool showAdminUi;

    public bool toggleSimpleQuests;
    public int startPinata;
    public int pinataBonusesCollected;

    public double serverTimeHoursMod;

    public short sdNotice;

    public bool levelUp142;

    public int defaultTournamentLevel = 7;

    /// <summary>
    /// Returns null when the persister singleton or its log is not yet available, so callers must
    /// check the result.
    /// </summary>
    public static PersistedDataLog GetLog() {
		if (DataPersister.instance != null && DataPersister.instance._log != null)
			return DataPersister.instance._log;
		else
			return null;
	}
}
