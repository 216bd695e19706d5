/*
 * Holds the player's saved game state and the server message types that travel with it.
 * PersistedData gets its defaults from SetupNewData. Its GetHashMessage flattens a fixed subset of
 * fields, in a fixed order, into one comma-separated string built in a shared static
 * StringBuilder, and the smaller message classes build their hash strings the same way from their
 * short-named fields. ServerTimeManager registers itself as the static instance when constructed
 * and must receive SetServerTime before GetServerTimeUtcNow is called without safe; several
 * PersistedData date methods depend on that. Tournament messages run base validation first and
 * then rewrite their theme keys through GameGenieHelper.
 */
using UnityEngine;
using FC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class PersistedData : PersistedDataSaveFile
{
	//guid used for server game lookup and device identification
	public string guid;
	public int versionNumber = -1;
	public DateTime updateDate;
	public DateTime bcctd = DateTime.MinValue;//backup client clock time delta
	public int platform;
	public string fbUserId;
	public string pushNotifToken;//used to keep track of a pushNotificationToken linked to this guid.  The value may (but most likely will not) change periodically
	public DateTime startedDate;
	/// <summary>
	/// Picks a start date in order of preference: startedDate, then the obsolete createdDate, then
	/// an estimate from server time. Only the estimate branch writes back to startedDate. The
	/// estimate needs server time and throws if SetServerTime has not run yet. Example: with
	/// neither date set and numSessions = 5, the result is server UTC now minus 5 days; with
	/// numSessions = 2 it is simply now.
	/// </summary>
	public DateTime GetStartedPlayingDate()
	{
		DateTime dt = DateTime.MinValue;
		//prefer the date they started playing
		if (startedDate.IsSet())
		{
			dt = startedDate;
		}
		//originally we used the created date
		else if (createdDate.IsSet())
		{
			dt = createdDate;
		}
		//worst case, use today's date if we don't know
		else
		{
			if (numSessions >= 3)
			{
				//if we have lots of sessions, the install date is at least the number of sessions ago
				dt = ServerTimeManager.instance.GetServerTimeUtcNow().AddDays(-1 * numSessions);
			}
			else
			{
				dt = ServerTimeManager.instance.GetServerTimeUtcNow();
			}
			startedDate = dt;
		}
		// Converts to UTC because createdDate or a stored startedDate may carry a local or
		// unspecified Kind.
		return dt.ToUniversalTime();
	}
	/// <summary>
	/// Always writes the resolved date back, so a start date that was only known through
	/// createdDate is copied into startedDate as well.
	/// </summary>
	public void FixStartedPlayingDate()
	{
		startedDate = GetStartedPlayingDate();
	}

	/// <summary>
	/// Reads startedDate directly without resolving it first; call FixStartedPlayingDate
	/// beforehand, otherwise an unset startedDate yields a span measured from DateTime.MinValue.
	/// </summary>
	public TimeSpan GetTimeSinceStartedPlaying()
	{
		return ServerTimeManager.instance.GetServerTimeUtcNow().Subtract(startedDate);
	}

	public double GetDaysSinceStartedPlaying()
	{
		return GetTimeSinceStartedPlaying().TotalDays;
	}

	[Obsolete]
	public DateTime createdDate;
	public int numSessions;
	public int numActions;//doesn't include when they switch between backup devices, that's in numChanges
	public int numSpins;
	public ulong numChanges;//based off the changes in server save version
	public ObscuredDouble xpAmount;
	public ObscuredDouble xpPercent;//used only for leaderboard xp
	public ObscuredInt xpLevel;
	public ObscuredDouble numCoins;
	public double numCoinsEver;//for liveops statistics
	public ObscuredDouble numGems;
	public double numGemsEver;
	public HashSet<int> completedObjectives;
	public Dictionary<string, int> purchasedSkus;
	public int numPurchases;
	public int numPurchasesVerified;
	public double lifetimeUsdSpendVerified;
	public int numFriends;
	public int bonusWheelSpinResult;
	public bool music;
	public bool sounds;
	public string gender;
	public int age;
	public int bonusGamesPlayed;
	public int bonusCounters;
	public int scatterMatches;
	public int bigWins;
	public int wins;
	public double totalCoinsBet;
	public double maxCoinsYesterday;
	public double maxCoinsToday;
	public double maxCoinsEver;
	public List<string> claimedGifts;
	public int clientGameVersion;
	public string gameVersion;
	public string lastGameVersion;
	public int lastReviewAppVersion;//app version the last time we displayed the review window
	public DateTime lastDayPlayed;
	public int daysPlayedInARow;
	public int prizeWheelSpins;
	public DateTime dtfLtb;//last time a dynamic tuning feature was detected on boot
	public int lpds;//last played day of week + 1
	public DateTime lpd;//last played date, used to set lpds
	public Dictionary<string, DynamicTuningFeature> dtfs;
	public Dictionary<string, DateTime> lastDynamicTuningActivationTime = new Dictionary<string, DateTime>();
	public Dictionary<string, int> dynamicTuningActivations = new Dictionary<string, int>();
	public string deviceId;//unique identifier for this phone used to submit backups
	public bool shady;
	public List<string> iapReceipts;//receipts from previous iaps, used to detect client iap purchase issues
	public int iapRIdx;//receipt index
	public List<int> timedActivityCounts;
	public HashSet<string> owedSkus;
	public List<string> sentGiftKeys;
	public List<DateTime> sentGiftDates;
	public List<string> claimedGiftKeys;
	public List<DateTime> claimedGiftDates;
	public int snFriendInvites;
	public GenericKeyValueCollection genericKeyValueCollection = new GenericKeyValueCollection();
	public string pendingClientGifts;//deserialize when you gotta give out these gifts
	public string lastAdId;
	public ObscuredFloat keyCount;
	public HashSet<string> unlockedMachines;
	[Obsolete]
	public string uaTheme;//old, use unlockedMachines now
	public List<string> startThemes;//for machines that can be unlocked that you start with
	public ObscuredFloat vipPoints;
	public DateTime lastPurchaseDate;
	public int lastPurchaseSpinCnt;//for timed activities
	public double lastPurchaseCoinAmt;
	public string lastSku;
	public DateTime lastVipDecayAppliedDate;
	public DateTime vipAllThemesUnlockStart;
	public int vipAllThemesUnlockHours;//how long vip all themes is unlocked for
	public List<PromoAction> passivePromoActions;
	public ConsecPromoInfo[] consecPromoInfo;
	public DateTime _vipPromoPurchaseDate = DateTime.MinValue;
	public DateTime _vipPromoClaimRewardDate = DateTime.MinValue;
	public DateTime _dailyChallengeDate = DateTime.MinValue;
	public Dictionary<string, double> _dailyChallengeProgress = new Dictionary<string, double>();
	public HashSet<string> _dailyChallengeCollected = new HashSet<string>();
	public Dictionary<string, DateTime> _dateStore = new Dictionary<string, DateTime>();

	public string gameId;
	public DateTime oocDate;//out of coins date

	public int lastReviewScore;//score from the last time the user started the review process

	///////////////
	//NEW JACKOT MACHINE DATA
	public int utcTimeOffset;//time diff to utc unity
	public int piggyBankBreaks;
	public ObscuredDouble piggyBankTotal;
	public ObscuredInt winnerBonusSpins;
	public ObscuredInt winnerBonusLevel;
	public ObscuredDouble winnerBonusCoinsWon;
	public ObscuredInt winnerBonusStartLevel;
	public bool masteryStarsShown;
	public bool vipWindowShown;
	public Dictionary<string, double> highestWinForTheme;
	//SERIALIZATION-- key as string, save the value as what to modify to get to the new value
	public Dictionary<string, string> persistentJackpot;
	//SERIALIZATION-- key as string, save the value as what to modify to get to the new value
	public Dictionary<string, string> customThemeSaves;
	public Dictionary<string, ObscuredDouble> questProgress;
	public ObscuredDouble currentQuestPercent;
	public string lastPlayedQuestTheme;
	public ObscuredInt lastPlayedQuestStarIndex;
	public List<int[]> cardData;
	public ObscuredLong cardCollectStartTime;
	public ObscuredLong chestCollectStartTime;
	public int[] chestActiveIds;
	public int chestCollectId;
	public int chestLastUsedId;

	public ObscuredInt upgradePoints;
	public ObscuredInt currentUpgradeLevel;
	public ObscuredInt pointsInUpgradeLevel;

	public List<PinataData> unlockedPinatas;

	public ObscuredInt loyaltyStars;

	//END NEW DATA
	public int questSelectLastShownLevel;

	public Dictionary<string, int[]> themeSpins;
	/// <summary>
	/// Creates the list lazily on first use; the same id can be added more than once.
	/// </summary>
	public void AddStartTheme(string id)
	{
		if (startThemes == null)
		{
			startThemes = new List<string>();
		}
		startThemes.Add(id);
	}
	public bool _goldPass;//if they have the gold pass
	public bool HasGoldPass()
	{
		return _goldPass;
	}
	/// <summary>
	/// The global all-themes flag overrides the per-player set, and a null set counts as nothing
	/// unlocked.
	/// </summary>
	public bool IsMachineUnlocked(string id)
	{
		if (GameSettings.instance._allThemesUnlocked)
		{
			return true;
		}
		if (unlockedMachines == null)
		{
			return false;
		}
		return unlockedMachines.Contains(id);
	}

	public int _dailyCardQuestIndex;

	public override string GetGuid()
	{
		return guid;
	}
	/// <summary>
	/// Produces a short human-readable summary of the save for logs; nothing here is part of the
	/// hash.
	/// </summary>
	public override string GetSaveInfo()
	{
		return string.Format("level({0}) xp({1}) numActions({2}) numChanges({3}) guid({4})",
							 xpLevel,
							 xpAmount,
							 numActions,
							 numChanges,
							 guid);
	}

	public static StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Returns the sku with the highest purchase price after rounding each USD price up to a whole
	/// dollar. Example: skus priced 4.99 and 9.99 compare as 5 and 10, so the second wins. On equal
	/// rounded prices the first one met in dictionary order is kept. A sku whose price rounds to 0
	/// or less never beats the starting value of 0, so it can yield string.Empty.
	/// </summary>
	public string GetHighestSkuPurchased()
	{
		if (purchasedSkus != null && purchasedSkus.Count > 0)
		{
			int usd = 0;
			string result = string.Empty;
			foreach (KeyValuePair<string, int> kvp in purchasedSkus)
			{
				string sku = kvp.Key;
				float usdprice = IAPManager.instance.GetUsdPriceForSku(sku);
				int ceilusdprice = Convert.ToInt32(Math.Ceiling((double)usdprice));
				if (ceilusdprice > usd)
				{
					usd = ceilusdprice;
					result = sku;
				}
			}
			return result;
		}
		return string.Empty;
	}

	/// <summary>
	/// An age of 0 is treated as unknown and counts as not under age; any other value below 13
	/// counts as under age (for example 12 is under age, 13 is not).
	/// </summary>
	public bool IsNotUnderAge()
	{
		return age == 0 || age >= 13;
	}
	public bool IsUnderAge()
	{
		return IsNotUnderAge() == false;
	}

	public DateTime _w2eLast;//last served date in server time utc
	public int _w2eDayCnt;//#times today they've seen a w2e promo

	/// <summary>
	/// Always stamps _w2eLast with the current local server time, and zeroes _w2eDayCnt only when
	/// the previous stamp fell on a different calendar day. Both day-of-year and year are compared,
	/// so day 365 of one year and day 365 of the next still count as different days. On the very
	/// first call there is no previous stamp, so the counter is left as it is. This method never
	/// increments the counter.
	/// </summary>
	public void ResetWatchToEarnDayCounterIfNewDay()
	{
		DateTime lastServedDate = _w2eLast;
		_w2eLast = ServerTimeManager.instance.GetServerTimeLocal();
		if (lastServedDate.IsSet())
		{
			if (lastServedDate.DayOfYear != _w2eLast.DayOfYear || lastServedDate.Year != _w2eLast.Year)
			{
				FC.Debug.Log("ResetWatchToEarnDayCounterIfNewDay: new day detected, resetting per day watch counter");
				_w2eDayCnt = 0;
			}
		}
	}

	public Dictionary<string, int> _collectedCards;
	public HashSet<int> _collectedTrophies;
	public int _recycleStarCount;
	public int _starChestsOpened;
	public HashSet<int> _completedSeasons;

	public Dictionary<string, int> timedEventQuestLevel;
	public Dictionary<string, ObscuredDouble> timedEventQuestProgress;
	public int _questHardMode;
	public int _spinsThisLevel;
	public DateTime _ltpt;

	/// <summary>
	/// The order, separators and number formats below define the hash input, so any edit to them
	/// changes the resulting string for every existing save.
	/// </summary>
	public override string GetHashMessage()
	{
		// The builder is a static instance shared by every PersistedData, so it is cleared first
		// to drop the text from any earlier call.
		sb.Length = 0;
		sb.Append(guid);
		bool newStyleHandling = false;
		// This flag is always true by the time it is read. As a result, startedDate and numActions
		// are included, false is passed to every AppendSpecial flag below, and the three
		// dictionary blocks near the end are skipped.
		newStyleHandling = true;
		sb.Append(",");
		sb.Append(versionNumber);
		// "F0" writes doubles as fixed-point with no decimals. The round-trip "r" format is used
		// instead only while the DataPersister has not finished loading and its log version is
		// below 63.
		string d = "F0";
		if (DataPersister.instance._loadedData == false && DataPersister.instance._log.version < 63)
		{
			d = "r";
		}
		sb.Append(",");
		sb.AppendSpecial(updateDate);
		sb.Append(",");
		sb.Append(platform);
		sb.Append(",");
		sb.Append(fbUserId);
		if (newStyleHandling)
		{
			sb.Append(",");
			sb.AppendSpecial(startedDate);
		}
		sb.Append(",");
		sb.AppendSpecial(createdDate);
		sb.Append(",");
		sb.Append(numSessions);
		if (newStyleHandling)
		{
			sb.Append(",");
			sb.Append(numActions);
		}
		sb.Append(",");
		sb.Append(numSpins);
		sb.Append(",");
		// Obscured values are formatted through the same format string d, and xpLevel is cast to a
		// plain int, so the hash depends on the numeric value rather than on the wrapper.
		sb.Append(xpAmount.ToString(d));
		sb.Append(",");
		sb.Append((int)xpLevel);
		sb.Append(",");
		sb.Append(numCoins.ToString(d));
		sb.Append(",");
		sb.Append(numCoinsEver.ToString(d));
		sb.Append(",");
		sb.AppendSpecial(completedObjectives, !newStyleHandling);
		sb.Append(",");
		sb.AppendSpecial(purchasedSkus);
		sb.Append(",");
		sb.Append(numPurchases);
		sb.Append(",");
		sb.Append(numFriends);
		sb.Append(",");
		sb.Append(music);
		sb.Append(",");
		sb.Append(sounds);
		sb.Append(",");
		sb.Append(bonusGamesPlayed);
		sb.Append(",");
		sb.Append(scatterMatches);
		sb.Append(",");
		sb.Append(bigWins);
		sb.Append(",");
		sb.AppendSpecial(claimedGifts);
		sb.Append(",");
		sb.Append(gameVersion);
		sb.Append(",");
		sb.Append(deviceId);
		// From here through lastReviewAppVersion the values are appended with no comma between
		// them. Optional values are added only when set or non-zero, so a default value
		// contributes nothing to the string.
		if (lastDayPlayed.IsSet())
		{
			sb.AppendSpecial(lastDayPlayed);
			sb.Append(daysPlayedInARow);
		}
		if (shady)
		{
			sb.Append(shady);
		}
		if (iapReceipts != null)
		{
			sb.AppendSpecial(iapReceipts);
		}
		if (timedActivityCounts != null)
		{
			sb.AppendSpecial(timedActivityCounts);
		}
		sb.AppendSpecial(owedSkus, !newStyleHandling);
		sb.Append(totalCoinsBet.ToString(d));
		sb.Append(maxCoinsToday.ToString(d));
		sb.Append(maxCoinsYesterday.ToString(d));
		if (bonusWheelSpinResult != 0)
		{
			sb.Append(bonusWheelSpinResult.ToString());
		}
		if (prizeWheelSpins > 0)
		{
			sb.Append(prizeWheelSpins);
		}
		if (iapRIdx > 0)
		{
			sb.Append(iapRIdx);
		}
		if (maxCoinsEver > 0d)
		{
			sb.Append(maxCoinsEver.ToString(d));
		}
		if (lastReviewAppVersion > 0)
		{
			sb.Append(lastReviewAppVersion);
		}

		//these may be null
		if (sentGiftDates != null)
		{
			sb.Append(",");
			sb.AppendSpecial(sentGiftDates);
		}
		if (sentGiftKeys != null)
		{
			sb.Append(",");
			sb.AppendSpecial(sentGiftKeys);
		}
		if (claimedGiftDates != null)
		{
			sb.Append(",");
			sb.AppendSpecial(claimedGiftDates);
		}
		if (claimedGiftKeys != null)
		{
			sb.Append(",");
			sb.AppendSpecial(claimedGiftKeys);
		}
		if (snFriendInvites > 0)
		{
			sb.Append(",");
			sb.Append(snFriendInvites);
		}
		if (string.IsNullOrEmpty(pendingClientGifts) == false)
		{
			sb.Append(",");
			sb.Append(pendingClientGifts);
		}
		if (string.IsNullOrEmpty(lastAdId) == false)
		{
			sb.Append(",");
			sb.Append(lastAdId);
		}
		if (vipPoints > 0f)
		{
			sb.Append(",");
			sb.Append((float)vipPoints);
		}
		if (lastPurchaseDate.IsSet())
		{
			sb.Append(",");
			sb.AppendSpecial(lastPurchaseDate);
		}
		if (lastVipDecayAppliedDate.IsSet())
		{
			sb.Append(",");
			sb.AppendSpecial(lastVipDecayAppliedDate);
		}
		if (vipAllThemesUnlockStart.IsSet())
		{
			sb.Append(",");
			sb.AppendSpecial(vipAllThemesUnlockStart);
		}
		if (vipAllThemesUnlockHours > 0)
		{
			sb.Append(",");
			sb.Append(vipAllThemesUnlockHours);
		}
		// keyCount is a float but is hashed as a rounded int; for example 2.6 contributes 3.
		if (keyCount > 0f)
		{
			sb.Append(",");
			sb.Append(Mathf.RoundToInt(keyCount));
		}
		if (unlockedMachines != null && unlockedMachines.Count > 0)
		{
			sb.Append(",");
			sb.AppendSpecial(unlockedMachines, !newStyleHandling);
		}
		if (newStyleHandling == false && lastDynamicTuningActivationTime != null && lastDynamicTuningActivationTime.Count > 0)
		{
			sb.AppendSpecial(lastDynamicTuningActivationTime);
		}
		if (newStyleHandling == false && dynamicTuningActivations != null && dynamicTuningActivations.Count > 0)
		{
			sb.AppendSpecial(dynamicTuningActivations);
		}
		if (newStyleHandling == false && genericKeyValueCollection != null && genericKeyValueCollection.Count > 0)
		{
			sb.AppendSpecial(genericKeyValueCollection);
		}
		if (StringExtensions.IsNotEmpty(gameId))
		{
			sb.Append(",");
			sb.Append(gameId);
		}
		return sb.ToString();
	}
	/// <summary>
	/// Builds a fresh save with starting currencies taken from GameSettings and starting keys and
	/// themes taken from GameConsts. The guid is left empty for the server to fill in.
	/// </summary>
	public static PersistedData SetupNewData()
	{
		GameConsts gameConsts = Brain.instance._gameConsts;
		PersistedData data = new PersistedData();
		data.guid = string.Empty;//will be set upon first poll
		data.deviceId = HelperMethods.DeviceId;
		data.platform = DataPersister.GetPlatform();
		data.gameId = "sga";
		data.numSessions = 0;
		data.numChanges = 1;//0 is invalid so it can trigger a poll to the server
		data.numCoins = GameSettings.instance.startCoins;
		data.numCoinsEver = data.numCoins;
		data.numGems = GameSettings.instance.startGems;
		data.numGemsEver = data.numGems;
		// The tracking event is built from numCoins and numGems, so it has to come after those two
		// are assigned.
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.game_start)
		{
			coin_source = (ulong)data.numCoins,
			key_source = (ulong)gameConsts.START_KEYS,
			gem_source = (ulong)data.numGems
		}, true);
		data.lastReviewAppVersion = 0;
		data.keyCount = gameConsts.START_KEYS;
		data.numFriends = 0;
		data.maxCoinsEver = 0;
		data.maxCoinsToday = 0;
		data.maxCoinsYesterday = 0;
		data.xpLevel = 1;
		data.sounds = true;
		data.music = true;
		data.unlockedMachines = new HashSet<string>();
		// Map is used only for its side effect; each initial theme is added to unlockedMachines,
		// and the lambda just returns the result of Add.
		gameConsts.INITIAL_THEMES.Map(a =>
		{
			return data.unlockedMachines.Add(a);
		});
		data.lastPlayedQuestTheme = "Sonic";
		data.questProgress = new Dictionary<string, ObscuredDouble>();
		data.cardData = new List<int[]>();
		// -1 is the default value for cardCollectStartTime in a new save.
		data.cardCollectStartTime = -1;
		//set last played for their day one date
		data.lastDayPlayed = DateTime.MinValue;
		return data;
	}

	/// <summary>
	/// Returns false only when the theme has a spin array whose first element is above 0. A missing
	/// key, a null array or an empty array all count as a first play. themeSpins itself must
	/// already exist, because ContainsKey is called on it directly.
	/// </summary>
	public bool ThemePlayedFirstTime(string theme)
	{
		if (themeSpins.ContainsKey(theme))
		{
			int[] spins = themeSpins[theme];
			if (spins != null && spins.Length > 0 && spins[0] > 0)
			{
				return false;
			}
		}
		return true;
	}
}

public class SaveResponse : EncryptedMessage
{
	public int saveVersion;
	public string deviceId;
	public GuidResponse gr;
	public DynamicTuning[] dt;
	public TuningData t;
	public PromoInfo[] p;
	public PiggyBankInfo b;
	public Tournament[] tl;
	public FreeGiftResponse gi;
	/// <summary>
	/// Builds no hash string for this response type.
	/// </summary>
	public override string GetHashMessage()
	{
		return null;
	}
	public Dictionary<string, string> s;
	public string ql;
}

/// <summary>
/// This class is our best way of getting a server time 
/// We can request it from the server, and then track it here so it continues after reboots and correct
/// This assumes that player clockl is sane, and most servers will have rounding errors anyways, so we assume this is good enough.
/// </summary>
public class ServerTimeManager
{
	/// <summary>
	/// _serverTime is the UTC server time captured at the moment given by _setTime, measured in
	/// seconds of Time.realtimeSinceStartup; the current time is extrapolated from these two
	/// values.
	/// </summary>
	private DateTime _serverTime = new DateTime();
	public static ServerTimeManager instance;
	public bool _hasServerTime;//will be false if we haven't gotten the servertime from the server

	/// <summary>
	/// Each new instance replaces the static instance, so the most recently constructed manager is
	/// the one every caller uses.
	/// </summary>
	public ServerTimeManager()
	{
		instance = this;
	}


	/// <summary>
	/// -1 means no server time has been set yet; GetServerTimeUtcNow checks for this value.
	/// </summary>
	private float _setTime = -1;

	private event System.Action _onSetServerTime;
	/// <summary>
	/// If server time is already known the callback runs immediately; otherwise it is queued.
	/// Removing it before adding means registering the same delegate twice still queues it only
	/// once.
	/// </summary>
	public void AddOnSetServerTimeCb(System.Action cb)
	{
		if (_hasServerTime)
		{
			cb();
		}
		else
		{
			_onSetServerTime -= cb;
			_onSetServerTime += cb;
		}
	}
	/// <summary>
	/// Retrieve the current servertime in UTC, time zone 0, world time
	/// </summary>
	/// <returns></returns>
	public DateTime GetServerTimeUtcNow(bool safe = false)
	{
		if (_setTime <= -1)
		{
			if (safe)
			{
				return DateTime.UtcNow;
			}
			var message = "ServerTimeManager: trying to GetServerTimeUtcNow but we don't have it. tuning data downloaded = " + TuningDataManager.instance._tuningDataDownloaded;
			throw new Exception(message);
		}
		DateTime adjTime = _serverTime.AddSeconds((double)(Time.realtimeSinceStartup - _setTime));
		return adjTime;
	}
	/// <summary>
	/// Returns the server time converted from UTC to the device's local time zone
	/// </summary>
	/// <returns></returns>
	public DateTime GetServerTimeLocal(bool safe = false)
	{
		DateTime utcTime = GetServerTimeUtcNow(safe);
		TimeSpan ts = DateTime.Now.Subtract(DateTime.UtcNow);
		DateTime adjLocalTime = utcTime.Add(ts);
		return adjLocalTime;
	}

	/// <summary>
	/// An unset date clears _hasServerTime but leaves the previous _serverTime and _setTime in
	/// place.
	/// </summary>
	public void SetServerTime(DateTime dt)
	{
		if (dt.IsSet())
		{
			_serverTime = dt.ToUniversalTime();
			_setTime = Time.realtimeSinceStartup;
			_hasServerTime = true;
			if (DataPersister.instance._log.serverTimeHoursMod != 0)
			{
				CudlrMelroNor.ChangeServerTime(new string[] { DataPersister.instance._log.serverTimeHoursMod.ToString() });
			}
			// The queued callbacks fire once and the event is then cleared, so callbacks added
			// later go through the immediate path in AddOnSetServerTimeCb.
			FC.Debug.Log("ServerTimeManager.SetServerTime: set. UTC=" + GetServerTimeUtcNow() + " local=" + GetServerTimeLocal());
			if (_onSetServerTime != null)
			{
				_onSetServerTime();
				_onSetServerTime = null;
			}
		}
		else
		{
			_hasServerTime = false;
		}
	}
}

public class LeaderboardScore : ValidatingMessage
{
	public LeaderboardScore()
	{
	}

	public string g { set; get; }
	public double s { set; get; }
	public string k { set; get; }
	public string t { set; get; }//leaderboard key
	public double b { set; get; }
	public string d { set; get; }
	public int v { set; get; }
	public string m { set; get; }
	public int j { set; get; }

	private static StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Hashes g, s, k, t, b, v, d and m in that order. j is not part of the hash, and v comes
	/// before d. s uses the round-trip format, while b uses default double formatting.
	/// </summary>
	public override string GetHashMessage()
	{
		sb.Length = 0;
		sb.Append(g);
		sb.Append(",");
		sb.Append(s.ToString("r"));
		sb.Append(",");
		sb.Append(k);
		sb.Append(",");
		sb.Append(t);
		sb.Append(",");
		sb.Append(b);
		sb.Append(",");
		sb.Append(v);
		sb.Append(",");
		sb.Append(d);
		sb.Append(",");
		sb.Append(m);
		return sb.ToString();
	}
	public override string ToString()
	{
		// The guid is shown only when the score belongs to a player other than the one in the
		// loaded save.
		return "key=" + k + " score=" + s.ToString("N0") + " bet=" + b.ToString("N0") + (g == DataPersister.instance._data.guid ? string.Empty : " guid=" + g);
	}
}

public class LeaderboardRank
{
	public LeaderboardRank()
	{
	}
	public string g { set; get; }
	public string n { set; get; }
	public string f { set; get; }//facebook id
	public double s { set; get; }
	public long r { set; get; }
	public ulong p { set; get; }
	public ulong x { set; get; }
	public ulong t { set; get; }//trophies awarded
	public string guestPicture { set; get; }//for guests
	public override string ToString()
	{
		return string.Format("{0:N0}: score({1:N0}) guid({2}) coinPrize({3:N0}) xpPrize({4:N0}), trophies{5:N0}",
		r,
		s,
		g,
		p,
		x,
		t);
	}

	public bool fakeRank
	{
		get;
		set;
	}

	/// <summary>
	/// Compares this rank's g with the guid of the save currently loaded by DataPersister.
	/// </summary>
	public bool IsCurrentPlayer()
	{
		return g == DataPersister.instance._data.guid;
	}
}
public class LeaderboardResponse
{
	public LeaderboardResponse()
	{

	}

	public List<LeaderboardRank> r;
	public ulong p;
	public ulong c;
	public double e;
	public string k;
	public ulong w;

	/// <summary>
	/// Rewrites k through GameGenieHelper in place, so a second call would pass an already
	/// rewritten key back into it.
	/// </summary>
	public void Setup()
	{
		k = GameGenieHelper.ReplaceTournamentTheme(k);
	}
	/// <summary>
	/// Starts with the pool header, which is replaced with "No ranks! " when the rank list is null
	/// or empty; otherwise one entry per rank is appended and the current player's entry is
	/// prefixed with a marker.
	/// </summary>
	public override string ToString()
	{
		string m = string.Empty;
		m += string.Format("Pool: {0:N0} Players: {1} Seconds: {2} ", p, c, e);
		if (r == null || r.Count == 0)
		{
			m = "No ranks! ";
		}
		else
		{
			for (var i = 0; i < r.Count; i++)
			{
				if ((r[i].IsCurrentPlayer()))
				{
					m += ("PLAYER RANK: ");
				}
				m += string.Format("r({0}): rank: {1} score: {2:N0} ", i, r[i].r, r[i].s);
			}
		}
		return m;
	}

}

public class ProgressiveTournamentResponse : ValidatingMessage
{
	public ulong p;
	public FreeGifts g;
	public int s;
	public string f;
	public string n;
	public ulong w;
	public bool e;
	public DateTime t;
	public string k;

	/// <summary>
	/// Builds a fresh builder on every call instead of a shared one. g is appended through its
	/// ToString, and t and k are not part of the hash.
	/// </summary>
	public override string GetHashMessage()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(p);
		sb.Append(",");
		sb.Append(g);
		sb.Append(",");
		sb.Append(s);
		sb.Append(",");
		sb.Append(f);
		sb.Append(",");
		sb.Append(n);
		sb.Append(",");
		sb.Append(w);
		sb.Append(",");
		sb.Append(e);
		return sb.ToString();
	}
	public override string ToString()
	{
		if (e)
		{
			return string.Format("PROGRESSIVE TOURNAMENT HAS ENDED! GTFO!");
		}
		return string.Format("Prizepool: {0:N0} Got gift? {1} Last winner: name: {2} FBID: {3} amount: {4} Gift expire seconds: {5}",
								p,
								g != null,
								n,
								f,
								w,
								s);
	}

	public void SetupThemes()
	{
		k = GameGenieHelper.ReplaceTournamentTheme(k);
	}
	/// <summary>
	/// Base validation runs first, the theme rewrite of k happens whatever it returned, and then
	/// the base result is passed back unchanged.
	/// </summary>
	public override bool ValidateMessage(int expectedRandomId = 0)
	{
		var baseReturnValue = base.ValidateMessage(expectedRandomId);
		SetupThemes();
		return baseReturnValue;
	}
}

public class TournamentUserScore : ValidatingMessage
{
	public TournamentUserScore()
	{
	}

	private static StringBuilder sb = new StringBuilder();
	public string guid { get; set; }
	//tournament key:
	public string key { get; set; }
	public double score { get; set; }
	public long rank { get; set; }
	public bool final { get; set; }
	public DateTime endDate { get; set; }
	public ulong coinPrize { get; set; }
	public ulong xpPrize { get; set; }
	public ulong trophies { get; set; }
	public string machine { get; set; }
	public string displayName { get; set; }
	public double nextPayoutLevel { get; set; }
	public double nextPayoutCoins { get; set; }
	public string gifts { get; set; }
	public List<FreeGifts> giftList { get; set; }
	/// <summary>
	/// Hashes the fields in a fixed order and ends with rid from the base class. Integer values use
	/// the "d" format and score uses round-trip "r". trophies, the payout fields and giftList are
	/// not part of the hash.
	/// </summary>
	override public string GetHashMessage()
	{
		sb.Length = 0;
		sb.Append(guid);
		sb.Append(",");
		sb.Append(key);
		sb.Append(",");
		sb.Append(score.ToString("r"));
		sb.Append(",");
		sb.Append(rank.ToString("d"));
		sb.Append(",");
		sb.Append(final);
		sb.Append(",");
		sb.AppendSpecial(endDate);
		sb.Append(",");
		sb.Append(coinPrize.ToString("d"));
		sb.Append(",");
		sb.Append(xpPrize.ToString("d"));
		sb.Append(",");
		sb.Append(gifts);
		sb.Append(",");
		sb.Append(machine);
		sb.Append(",");
		sb.Append(displayName);
		sb.Append(",");
		sb.Append(rid.ToString("d"));
		return sb.ToString();
	}

	/// <summary>
	/// The rewrite runs after base validation and whatever result it gives. Because key, machine
	/// and displayName all feed GetHashMessage, moving the rewrite before validation would change
	/// the hash input.
	/// </summary>
	public override bool ValidateMessage(int expectedRandomId = 0)
	{
		var baseReturnValue = base.ValidateMessage(expectedRandomId);
		SetupThemes();
		return baseReturnValue;
	}
	public void SetupThemes()
	{
		key = GameGenieHelper.ReplaceTournamentTheme(key);
		machine = GameGenieHelper.ReplaceTournamentTheme(machine);
		displayName = GameGenieHelper.ReplaceTournamentTheme(displayName);
	}
	public override string ToString()
	{
		return string.Format("TournamentUserScore: tourneyKey({1}) score({2:N0}) rank({3:N0}) coinPrize({4:N0}) xpPrize({5:N0}) final:{6} doesNotHaveGifts:{7} gifts:{8} trophies: {9}",
										null, key, score, rank, coinPrize, xpPrize, final, string.IsNullOrEmpty(gifts), gifts, trophies);
	}

	/// <summary>
	/// Parses the gifts JSON text on every call and returns null when the text is null or empty.
	/// </summary>
	public FreeGiftResponse ParseGifts()
	{
		if (string.IsNullOrEmpty(gifts) == false)
		{
			return HelperMethods.ParseJson<FreeGiftResponse>(gifts);
		}
		return null;
	}
}
