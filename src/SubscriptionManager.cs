/*
 * Tracks which subscription skus the tuning data lists, maps VIP level names to their skus, and
 * pays each sku's rewards. Tuning data arrives through the callback set in Init, which stores the
 * skus, registers them with IAPManager, builds the VIP map once the VIP model has loaded and
 * checks for due rewards; promo data fills the per-sku combo info separately. Coins are due once
 * per calendar day and VIP points once per month, with last-collect times kept in the persisted
 * date store. Store purchases are sent to the server by a coroutine, at most once per update
 * interval.
 */
using Prime31;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Handles setup and tracking for IAP subscription skus
/// </summary>
public static class SubscriptionManager
{
	/// <summary>
	/// Skus from tuning data; null until GotTuningData runs. HasSubscriptionForSku treats
	/// membership in this list as owning the subscription.
	/// </summary>
	private static string[]									_subs;
	/// <summary>
	/// Combo info keyed by sku and filled from promo data; reward amounts come from here, so a sku
	/// without an entry pays nothing.
	/// </summary>
	private static Dictionary<string, PromoInfo.ComboInfo>	_subData = new Dictionary<string,PromoInfo.ComboInfo>();
	/// <summary>
	/// Lower-cased VIP level name mapped to its lower-cased subscription sku.
	/// </summary>
	private static Dictionary<string, string>				_vipLevelSkus = new Dictionary<string,string>();
	/// <summary>
	/// Set once GotTuningData has finished; the update coroutine waits on it.
	/// </summary>
	public static bool										_isSetup { get; private set; }

	/// <summary>
	/// UTC time of the last finished server update; MinValue lets the first call through.
	/// </summary>
	private static DateTime									_lastSubscriptionUpdate = DateTime.MinValue;
	/// <summary>
	/// Minutes between server updates: 240 is four hours.
	/// </summary>
	private static int 										_updateIntervalMinutes = 240;
	/// <summary>
	/// Non-null while an update coroutine runs, so only one runs at a time.
	/// </summary>
	static Coroutine										_subUpdateCor = null;

	/// <summary>
	/// Entry point for subscriptions module
	/// </summary>
	public static void Init()
	{
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	/// <summary>
	/// When we get the tuning data we get the subscription skus and call verification
	/// </summary>
	public static void GotTuningData(TuningData tuningData)
	{
		// A missing list becomes empty, so later loops and Contains calls don't hit null.
		_subs = tuningData._subs ?? new string[0];

		foreach (var sub in _subs)
			IAPManager.instance.GotSubscriptionSku(sub);

		// VIP levels may not be loaded yet, so the map is built only once the VIP model reports
		// all data loaded.
		HelperMethods.CallAfterCondition(SetupVipData, () => Brain.instance._vipManagerModel._allDataLoaded);

		// Runs before _isSetup is set, so a waiting update coroutine resumes only after the reward
		// popups are requested.
		ShowAvailableSubscriptionRewards();

		_isSetup = true;
	}

	/// <summary>
	/// Called from PromoManager as it has way more data for this
	/// </summary>
	public static void GotPromoData(PromoInfo[] subscriptionData)
	{
		if(_subData == null || subscriptionData == null)
			return;

		// Each call replaces the whole map. Add throws on a repeated key, so combo skus must be
		// unique across all promos.
		_subData.Clear();
		foreach(var p in subscriptionData)
		{
			foreach(var c in p._comboInfo)
			{
				_subData.Add(c._sku, c);
			}
		}
	}

	static void SetupVipData()
	{
		if(_vipLevelSkus == null || Brain.instance._vipManagerModel == null || Brain.instance._vipManagerModel._vipLevels == null)
			return;
        
		// Names and skus are lower-cased so lookups by level name ignore case; levels with an
		// empty sku are left out, and two levels whose lower-cased names match would make Add
		// throw.
		_vipLevelSkus.Clear();
		foreach(var vipLvl in Brain.instance._vipManagerModel._vipLevels)
		{
			if(vipLvl._subscriptionSku.IsNotEmpty())
				_vipLevelSkus.Add( vipLvl._name.ToLower(), vipLvl._subscriptionSku.ToLower() );
		}
	}

	public static PromoInfo.ComboInfo GetDataForSku(string sku)
	{
		if(_subData.ContainsKey(sku))
			return _subData[sku];
		return null;
	}

	/// <summary>
	/// Check if there is a subscription for a specific sku
	/// </summary>
	public static bool HasSubscriptionForSku(string sku)
	{
		return _subs.Contains(sku);
	}

	/// <summary>
	/// Check if there is a subscription for a vip theme tag
	/// </summary>
	public static bool HasSubscriptionForTag(ThemeSelectorTags.TagType tagType)
	{
		if(ThemeSelectorTags.IsVipTag(tagType))
			return HasSubscriptionForVipLevel(tagType.ToString().Replace("VIP", string.Empty));
		return false;
	}

	public static bool HasSubscriptionForVipLevel(string vipLevel)
	{
		if(vipLevel.IsEmpty()) return false;

		vipLevel = vipLevel.ToLower();
		// Contains on _subs is case-sensitive, so the lower-cased sku only matches lower-case
		// entries there.
		return  _vipLevelSkus.ContainsKey(vipLevel) &&
				HasSubscriptionForSku( _vipLevelSkus[vipLevel] );
	}

	/// <summary>
	/// You get freebies once per day per subscription sku, does that here
	/// </summary>
	public static void ShowAvailableSubscriptionRewards()
	{
		if(_subs == null)
			return;
		
		foreach(var s in _subs)
		{
			TryShowRewards(s);
		}
	}

	public static VipLevelInfo GetVipLevelForSku(string sku)
	{
		int ind = -1;
		// Only skus ending in sub1 or sub2 map to a level: sub1 to index 0, sub2 to index 1.
		if(sku.EndsWith("sub1"))
			ind = 0;
		else if(sku.EndsWith("sub2"))
			ind = 1;
		return Brain.instance._vipManagerModel._vipLevels[ind];
	}

	public static double GetTotalDailyCoins()
	{
		if(_subs == null)
			return 0;
		
		double ret = 0;
		foreach(var s in _subs)
		{
			// Skus without combo data add nothing; the total is the sum of each owned sku's final
			// coin amount.
			if(HasSubscriptionForSku(s) && GetDataForSku(s) != null)
				ret += GetDataForSku(s).GetIAPPackageData().FinalCoinAmount();
		}
		return ret;
	}

	public static double GetTotalMonthlyVip()
	{
		if(_subs == null)
			return 0;
		
		double ret = 0;
		foreach(var s in _subs)
		{
			if(HasSubscriptionForSku(s) && GetDataForSku(s) != null)
				ret += GetDataForSku(s).GetIAPPackageData().GetFinalVIPPointsAmount();
		}
		return ret;
	}

	/// <summary>
	/// Will check if we haven't given out this sub's reward yet for today and if so, will show the popup
	/// </summary>
	public static void TryShowRewards(string sub)
	{
		if(!HasSubscriptionForSku(sub))
			return;

		if(_subData.ContainsKey(sub))
		{
			var data = DataPersister.instance._data._dateStore;
			var coinKey = sub+"-"+"coinCollect";
			var vipKey 	= sub+"-"+"vipCollect";

			// VIP points are due a calendar month after the last collect; collected on the 31st of
			// a month followed by a 30-day month, AddMonths gives the 30th, so the popup shows
			// from that day on.
			if(!data.ContainsKey(vipKey) || data[vipKey].AddMonths(1).Date <= ServerTimeManager.instance.GetServerTimeLocal().Date)
				UiManager.instance.ShowVipSubscriptionReward(sub, false);
			// Coins compare dates with strict less-than, so a collect at any time today blocks the
			// popup until the next server date.
			if(!data.ContainsKey(coinKey) || data[coinKey].Date < ServerTimeManager.instance.GetServerTimeLocal().Date)
				UiManager.instance.ShowVipSubscriptionReward(sub, true);
		}
	}

	/// <summary>
	/// Credit a user for his daily subscribed coins
	/// </summary>
	public static double CollectSubCoins(string sub)
	{
		double ret = 0;
		if(_subData.ContainsKey(sub))
		{
			var data = DataPersister.instance._data._dateStore;
			var coinKey = sub+"-"+"coinCollect";
			
			if(!data.ContainsKey(coinKey) || data[coinKey].Date < ServerTimeManager.instance.GetServerTimeLocal().Date)
			{
				// The time is stored before crediting, so a second call on the same day finds it
				// and returns 0.
				data[coinKey] = ServerTimeManager.instance.GetServerTimeLocal();

				var iapData = GetDataForSku(sub).GetIAPPackageData();
				ret = iapData.FinalCoinAmount();
				Brain.instance._credits.AddCredits(ret, giver: CreditBalanceModel.Giver.Other);
				// The cast to ulong drops any fraction of the coin amount.
				TrackingEngine.UploadEvent(GetTrackingEvent(coinKey, iapData.sku, (ulong)ret, 0ul));
			}
		}
		return ret;
	}

	/// <summary>
	/// Same as <see cref="CollectSubCoins(string)"/> but for vip points
	/// </summary>
	public static double CollectSubVipPoints(string sub)
	{
		double ret = 0;
		if(_subData.ContainsKey(sub))
		{
			var data = DataPersister.instance._data._dateStore;
			var vipKey 	= sub+"-"+"vipCollect";
			
			if(!data.ContainsKey(vipKey) || data[vipKey].AddMonths(1).Date <= ServerTimeManager.instance.GetServerTimeLocal().Date)
			{
				// Same monthly rule as TryShowRewards; the stored time starts the next month's
				// wait.
				data[vipKey] = ServerTimeManager.instance.GetServerTimeLocal();
				
				var iapData = GetDataForSku(sub).GetIAPPackageData();
				ret = iapData.GetFinalVIPPointsAmount();
				// Points skip the VIP multiplier and are stamped with server UTC time.
				Brain.instance._vipManagerModel.AddPointsNoMult((float)ret, TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);
				TrackingEngine.UploadEvent(GetTrackingEvent(vipKey, iapData.sku, 0ul, (ulong)ret));
			}
		}
		return ret;
	}

	public static TrackingEvent GetTrackingEvent(string key, string sku, ulong coins, ulong vip)
	{
		// Callers pass either coins or VIP points with the other as zero; the date-store key goes
		// into the promo field to tell the two collect kinds apart.
		var ret = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.subscription) { promo = key, store = "SubscriptionReward", segment = "SubscriptionReward", refer = "SubscriptionReward", sku = sku, interaction = "collect", coin_source = coins, vip_exp_source = vip };
		return ret;
	}

	/// <summary>
	/// Check if the data on the server for active subscriptions is up to date
	/// </summary>
	public static void GotSubscriptions(List<GooglePurchase> purchases)
	{
        // Skipped while an update runs or until the interval has passed since the last finished
        // one.
        if(_subUpdateCor != null || DateTime.UtcNow < _lastSubscriptionUpdate.AddMinutes(_updateIntervalMinutes))
        {
            FC.Debug.Log("SubscriptionManager.GotSubscriptionsCor: not updating");
            return;
        }
        _subUpdateCor = Brain.instance.StartCoroutine(GotSubscriptionsCor(purchases));
	}

	static IEnumerator GotSubscriptionsCor(List<GooglePurchase> purchases)
	{
		// Polls once per frame until tuning data has been handled, since _subs is read next.
		while(!_isSetup)
			yield return null;

        // This early exit leaves _lastSubscriptionUpdate unchanged, so the next call can try again
        // at once.
        if(_subs.Length == 0 && purchases.Count == 0)
        {
            _subUpdateCor = null;
            yield break;
        }

		var pd = new PostData(true);
        if(purchases.Count > 0)
        {
            // Ids and tokens are joined in the same order, e.g. two purchases give "a|b" and
            // "t1|t2", so the server can pair them by position.
            pd.json = string.Join("|", purchases.MapArr(p => p.productId));
            pd.snId = string.Join("|", purchases.MapArr(p => p.purchaseToken));
        }

        WWW post = new WWW(RemoteSaves.IAP_SUBSCRIPTION_URL, pd.HashMessageAndGetForm());
        yield return post;

        FC.Debug.Log("SubscriptionManager.GotSubscriptionsCor: updated subscription skus ("+pd.json+")");

        // Set whatever the request's outcome, so the next update waits a full interval.
        _lastSubscriptionUpdate = DateTime.UtcNow;
        _subUpdateCor = null;
	}
}
