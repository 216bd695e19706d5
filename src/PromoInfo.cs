/*
 * Holds one promotion's server-supplied settings and decides, from server UTC time and the
 * persisted log, whether it may be shown. InitAndValidate turns the _trigger and _type strings
 * into enums and then validates every combo. Each combo parses its card drop table and its
 * pipe-separated action string into PromoAction objects. SetPromoActiveTimes writes a showing into
 * PersistedDataLog, keyed both by the view id and by _segmentName as a display group.
 * InActiveTime, InRetriggerTime, IsDisplayGroupBlocked and OnCooldown read those records back, and
 * HandlePurchased clears the view record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using FC;
using UnityEngine;
using Debug = FC.Debug;

[Serializable]
public class PromoInfo
{
  /// <summary>
  /// Set from the exact lowercase _trigger string by InitAndValidate; OnCooldown applies a cooldown
  /// only for Auto.
  /// </summary>
  public enum TriggerType
  {
    Auto,
    Welcome,
    ConsecutiveDays,
    OocNoTourney,
    OocTourney,
    Bigwin,
    Active,
    VipCollect,
    Manual,
  };

  /// <summary>
  /// InitAndValidate maps _type onto every member except None, which CheckType treats as "match any
  /// type".
  /// </summary>
  public enum PromoType
  {
    Sale,
    CoinStore,
    Event,
    Gift,
    ConsecutiveDays,
    GemStore,
    TournamentPack,
    None,
    VipData,
    DailyTrophyCard,
    PromoTileOnly,
    SubscriptionData,
    DockedTile,
  };

  public enum SaleType
  {
    Default = 0,
    ValueAddSale = 1,
    DiscountSale = 2
  }

  public enum Tag
  {
    None = 0,
    Hot,
    BestValue,
  }

  [HideInInspector] public string _coinStoreName;
  public string _id;
  public string _segmentName;
  public string _url;
  public string _tileUrl;
  /// <summary>
  /// Minutes: the length of a display-group window opened by SetPromoActiveTimes, also stored as
  /// that group's block time.
  /// </summary>
  [Tooltip("display_duration")] public double _triggerTime;
  /// <summary>
  /// Minutes after this view's activation during which ReadyToActivate is false.
  /// </summary>
  [Tooltip("retrigger_interval")] public double _retriggerTime;
  /// <summary>
  /// Minutes after the last-seen time during which an Auto trigger is on cooldown.
  /// </summary>
  public double _timeBetweenShows;
  public string _type;
  public string _trigger;
  [HideInInspector] public TriggerType _triggerType;
  [HideInInspector] public PromoType _promoType;
  /// <summary>
  /// Minutes after this view's activation during which InActiveTime can be true.
  /// </summary>
  [Tooltip("short show_time")] public double _showTime;
  public int _priority;
  public int _priority2;
  public int _eventVersion;
  public string _vipLevel;
  public DateTime _startDateUTC;
  public DateTime _endDateUTC;
  [HideInInspector] public double _promoTime;
  public ComboInfo[] _comboInfo;
  /// <summary>
  /// Index into _comboInfo read by GetPurchasingCombo; an index at or past the end yields null from
  /// GetCombo.
  /// </summary>
  [HideInInspector] public int _purchasingCombo;

  [HideInInspector] public SaleType _saleType;
  [HideInInspector] public double _salePercent;

  /// <summary>
  /// Filled by InitAndValidate only for store-type promos, with one entry per combo in combo order.
  /// </summary>
  public IAPPackageData[] _iapPackageData { get; set; }

  public string _tokenName;
  public string _tokenState;
  public string _tokenName2;
  public string _tokenState2;

  /// <summary>
  /// Forces IsCurrentlyValidPromo to false whatever the dates are; it is not serialized with the
  /// other fields.
  /// </summary>
  [NonSerialized] public bool _forceSkip = false;

  /// <summary>
  /// Indexes _comboInfo directly, so callers must pass an id below NumCombos on a non-null array.
  /// </summary>
  public string GetSku(int comboId = 0)
  {
    return _comboInfo[comboId].GetFullSku();
  }

  public ComboInfo GetCombo(int comboId)
  {
    if (_comboInfo == null)
    {
      Debug.LogError("PromoInfo.GetCombo: _comboInfo is null");
      // NOTE:  This should not happen.  Log and return null to gracefully fail.
      return null;
    }

    // Ids at or past the end are logged and answered with null, so callers of GetCombo and
    // GetPurchasingCombo must handle null.
    if (comboId >= _comboInfo.Length)
    {
      Debug.LogError("PromoInfo.GetCombo: Invalid Combo Id: " + comboId);
      return null;
    }

    return _comboInfo[comboId];
  }

  public ComboInfo GetPurchasingCombo()
  {
    return GetCombo(_purchasingCombo);
  }

  public int NumCombos
  {
    // Requires _comboInfo to be non-null.
    get { return _comboInfo.Length; }
  }

  /// <summary>
  /// True when any combo's sku contains "sub"; a null combo array gives false.
  /// </summary>
  public bool HasSubscriptionSku()
  {
    if (_comboInfo != null)
    {
      foreach (ComboInfo combo in _comboInfo)
      {
        if (combo.IsSubscription())
        {
          return true;
        }
      }
    }

    return false;
  }

  public bool HasAssetBundle()
  {
    // Needs a non-empty _url that lacks the "_noart_" marker.
    return !string.IsNullOrEmpty(_url) && !_url.Contains("_noart_");
  }

  public void SetPromoActiveTimes()
  {
    PersistedDataLog data = PersistedDataLog.GetLog();
    DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow(true);

    // The per-view activation is always overwritten with now, which restarts the _showTime and
    // _retriggerTime windows computed from it.
    data.promoActivateTimes[GetViewId()] = now;

    // A promo activating within the segment's current window joins that window without extending
    // it. Example: group started 10:00 with _triggerTime 30; an activation at 10:20 leaves the
    // start and block time unchanged, while one at 10:45 resets both to 10:45 and this promo's
    // _triggerTime.
    bool sameDisplayGroup = false;
    if (data.promoDisplayGroupActivateTimes.ContainsKey(_segmentName))
    {
      DateTime displayGroupActivateTime = data.promoDisplayGroupActivateTimes[_segmentName];
      sameDisplayGroup = now >= displayGroupActivateTime && now <= displayGroupActivateTime.AddMinutes(_triggerTime);
    }

    if (!sameDisplayGroup)
    {
      data.promoDisplayGroupBlockTimes[_segmentName] = _triggerTime;
      data.promoDisplayGroupActivateTimes[_segmentName] = now;
    }

    // Counts showings per _id; the entry starts at zero, so the first showing records 1.
    if (!data.shownPromoLog.ContainsKey(_id))
    {
      data.shownPromoLog.Add(_id, 0);
    }

    data.shownPromoLog[_id]++;

    if (!data.promoShowTimes.ContainsKey(_id))
    {
      data.promoShowTimes.Add(_id, new DateTime[] {now});
    }
    else
    {
      data.promoShowTimes[_id] = data.promoShowTimes[_id].Add(now);
    }
  }

  /// <summary>
  /// displayGroup selects the segment-keyed map instead of the per-view map; a missing key gives
  /// DateTime.MinValue, so every window computed from it has already ended.
  /// </summary>
  public DateTime GetActivedTime(string key, bool displayGroup)
  {
    PersistedDataLog data = PersistedDataLog.GetLog();
    DateTime activeDateTime;
    Dictionary<string, DateTime> list = displayGroup ? data.promoDisplayGroupActivateTimes : data.promoActivateTimes;
    if (list.TryGetValue(key, out activeDateTime))
    {
      return activeDateTime;
    }

    return DateTime.MinValue;
  }

  public DateTime GetLastSeenTime()
  {
    PersistedDataLog data = PersistedDataLog.GetLog();

    if (data.promoSeenTimes.ContainsKey(GetViewId()))
    {
      return data.promoSeenTimes[GetViewId()];
    }

    // With no recorded sighting the result is MinValue, so OnCooldown is false.
    return DateTime.MinValue;
  }

  /// <summary>
  /// Example: activated at 12:00 with minutes 15 gives 12:15. The display-group lookup uses
  /// _segmentName, the other lookup uses GetViewId.
  /// </summary>
  public DateTime GetActiveEndTime(bool displayGroup, double minutes)
  {
    string key = displayGroup ? _segmentName : GetViewId();
    return GetActivedTime(key, displayGroup).AddMinutes(minutes);
  }

  public DateTime GetShowEndTime()
  {
    return GetActiveEndTime(false, _showTime);
  }

  public bool InActiveTime()
  {
    DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow(true);
    // Requires both the campaign end and the _showTime window after this view's activation to lie
    // in the future.
    return now < _endDateUTC && now < GetActiveEndTime(false, _showTime);
  }

  public bool InRetriggerTime()
  {
    return ServerTimeManager.instance.GetServerTimeUtcNow(true) < GetActiveEndTime(false, _retriggerTime);
  }

  public bool IsActive()
  {
    // Showing now requires the show window to be open, while ReadyToActivate below requires the
    // retrigger window to be closed.
    return InActiveTime() && IsCurrentlyValidPromo();
  }

  public bool ReadyToActivate()
  {
    return !InRetriggerTime() && IsCurrentlyValidPromo();
  }

  public bool IsDisplayGroupBlocked()
  {
    // While this promo is inside its own show window, the block it set on its group does not hide
    // it.
    if (InActiveTime())
    {
      return false;
    }

    Dictionary<string, double> displayGroupBlockTimes = PersistedDataLog.GetLog().promoDisplayGroupBlockTimes;
    if (!displayGroupBlockTimes.ContainsKey(_segmentName))
    {
      // A missing block time is inserted into the persisted map as 0, which blocks only at the
      // exact instant the group started.
      displayGroupBlockTimes.Add(_segmentName, 0.0);
    }

    // Blocked from the group's start up to start plus block minutes. Example: start 10:00, block
    // 30, now 10:10 and this promo not in its own show window gives true.
    return ServerTimeManager.instance.GetServerTimeUtcNow(true) >= GetActiveEndTime(true, 0) &&
           ServerTimeManager.instance.GetServerTimeUtcNow(true) <= GetActiveEndTime(true, displayGroupBlockTimes[_segmentName]);
  }

  public bool OnCooldown(TriggerType triggerType)
  {
    switch (triggerType)
    {
      // Only Auto triggers observe _timeBetweenShows; every other trigger type is never on
      // cooldown.
      case TriggerType.Auto:
        return GetLastSeenTime().AddMinutes(_timeBetweenShows) > ServerTimeManager.instance.GetServerTimeUtcNow(true);
    }

    return false;
  }

  public bool CheckType(PromoType filterType)
  {
    return filterType == PromoType.None || filterType == _promoType;
  }

  public bool HasActionType(PromoAction.ActionType actionType)
  {
    foreach (ComboInfo combo in _comboInfo)
    {
      if (combo.HasActionType(actionType))
      {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Links the package back to this promo through _promoInfo before returning it.
  /// </summary>
  public IAPPackageData GetIAPPackageData(int comboId)
  {
    IAPPackageData iapPackageData = _comboInfo[comboId].GetIAPPackageData();
    iapPackageData._promoInfo = this;

    return iapPackageData;
  }

  public PromoAction[] GetActionsOfType(PromoAction.ActionType action)
  {
    // Flattens the actions of all combos and compares each action's integer _type with the enum
    // value.
    return _comboInfo.SelectMany(ci => ci._promoActions).Where(pa => pa._type == (int) action).ToArray();
  }

  //Call from the promo when it has been successfully purchased.
  public bool HandlePurchased()
  {
    // Store promos keep their activation time. For others, resetting to MinValue closes both the
    // show and retrigger windows, so the promo can activate again once it is valid.
    if (!IsCoinStorePromo())
    {
      PersistedDataLog log = PersistedDataLog.GetLog();
      log.promoActivateTimes[GetViewId()] = DateTime.MinValue;
    }

    WindowManager.instance.RemovePromosFromQueue();
    PromoManager.RemoveTypeFromQueue(PromoType.Sale);
    // Always returns true after clearing queued promos and queued Sale promos.
    return true;
  }

  public bool InitAndValidate()
  {
    // Matching is exact and case-sensitive; an unknown trigger or type is logged and returns false
    // before combos are checked.
    switch (_trigger)
    {
      case "auto":
        _triggerType = TriggerType.Auto;
        break;

      case "welcome":
        _triggerType = TriggerType.Welcome;
        break;

      case "consecutive_days":
        _triggerType = TriggerType.ConsecutiveDays;
        break;

      case "ooc_no_tourney":
        _triggerType = TriggerType.OocNoTourney;
        break;

      case "ooc_tourney":
        _triggerType = TriggerType.OocTourney;
        break;

      case "bigwin":
        _triggerType = TriggerType.Bigwin;
        break;

      case "vip_collect":
        _triggerType = TriggerType.VipCollect;
        break;

      case "manual":
        _triggerType = TriggerType.Manual;
        break;

      default:
        Debug.LogError("PromoInfo: trigger not supported: " + _trigger);
        return false;
    }

    switch (_type)
    {
      case "sale":
        _promoType = PromoType.Sale;
        break;
      case "event":
        _promoType = PromoType.Event;
        break;
      case "coin_store":
        _promoType = PromoType.CoinStore;
        break;
      case "gem_store":
        _promoType = PromoType.GemStore;
        break;
      case "vip_data":
        _promoType = PromoType.VipData;
        break;
      case "subscription_data":
        _promoType = PromoType.SubscriptionData;
        break;
      case "daily_trophy_card":
        _promoType = PromoType.DailyTrophyCard;
        break;
      case "tournament_pack":
        _promoType = PromoType.TournamentPack;
        break;
      case "gift":
        _promoType = PromoType.Gift;
        break;
      case "consecutive_days":
        _promoType = PromoType.ConsecutiveDays;
        break;
      case "promo_tile_only":
        _promoType = PromoType.PromoTileOnly;
        break;
      case "docked_tile":
        _promoType = PromoType.DockedTile;
        break;
      default:
        Debug.LogError("PromoInfo: type not supported: " + _type);
        return false;
    }

    if (!ValidateComboData())
    {
      return false;
    }
    // A store's packages are its combos.
    if (IsCoinStorePromo())
    {
      // Builds one package per combo index through GetIAPPackageData(int), so each package refers
      // back to this promo.
      _iapPackageData = Enumerable.Range(0, _comboInfo.Length).Select(GetIAPPackageData).ToArray();
    }
    return true;
  }

  /// <summary>
  /// Subset of 'InitAndValidate' that just makes sure ComboInfo has correctly setup actions.
  /// </summary>
  public bool ValidateComboData()
  {
    // Stops at the first combo that fails. This also runs on every IsCurrentlyValidPromo call, so
    // the gift and consecutive-days checks are repeated each time.
    for (int i = 0; i < _comboInfo.Length; ++i)
    {
      ComboInfo comboInfo = _comboInfo[i];
      if (!comboInfo.Validate(this))
      {
        return false;
      }

      if (_promoType == PromoType.Gift)
      {
        // Creates and caches the combo's gift on first use; a gift that is no longer claimable
        // drops the promo.
        FreeGifts gift = comboInfo.GetOrCreateGift(_id);
        if (!FreeGiftManager.instance.IsGiftClaimable(gift, false))
        {
          Debug.Log("PromoInfo: Ignoring gift promo " + _id + ". Gift already claimed.");
          return false;
        }
      }
      else if (_promoType == PromoType.ConsecutiveDays)
      {
        ConsecPromoInfo[] infos = DataPersister.instance._data.consecPromoInfo;
        // Drops the promo when persisted consecutive-days data already holds an entry with this
        // _id.
        if (infos != null && infos.Any(info => info._promoId == _id))
        {
          Debug.Log("PromoInfo: Ignoring consec_days promo " + _id + ". Already collecting daily prizes from this promo.");
          return false;        
        }
      }
    }

    return true;
  }

  public bool IsSalePromo()
  {
    return _promoType == PromoType.Sale;
  }

  public bool IsSubscriptionData()
  {
    return _promoType == PromoType.SubscriptionData;
  }

  public bool IsCoinStorePromo()
  {
    // These three store types skip the display-group check in IsCurrentlyValidPromo and keep their
    // activation in HandlePurchased.
    return _promoType == PromoType.CoinStore || _promoType == PromoType.GemStore || _promoType == PromoType.VipData;
  }

  public bool IsPromoTileOnly()
  {
    return _promoType == PromoType.PromoTileOnly || _promoType == PromoType.DockedTile;
  }

  private string _viewId;

  public string GetUniqueId()
  {
    // Example: segment "segA" and id "p1" give "segA-p1".
    return string.Format("{0}-{1}", _segmentName, _id);
  }

  public string GetViewId()
  {
    // Built once from the id and both token name/state pairs. Because the result always contains
    // pipes it is never empty, so token changes after the first call are not reflected.
    if (string.IsNullOrEmpty(_viewId))
    {
      _viewId = string.Format("{0}|{1}|{2}|{3}|{4}", _id, _tokenName, _tokenState, _tokenName2, _tokenState2);
    }
    return _viewId;
  }

  public bool IsCurrentlyValidPromo()
  {
    // Dates are inclusive at both ends; the display-group block is checked only for non-store
    // promos.
    if (_forceSkip || ServerTimeManager.instance.GetServerTimeUtcNow(true) < _startDateUTC || ServerTimeManager.instance.GetServerTimeUtcNow(true) > _endDateUTC ||
        (!IsCoinStorePromo() && IsDisplayGroupBlocked()))
    {
      return false;
    }

    // An empty _vipLevel or "All" matches any player; otherwise the names are compared
    // case-insensitively.
    if (!string.IsNullOrEmpty(_vipLevel) && _vipLevel != "All" && _vipLevel.ToLower() != Brain.instance._vipManagerModel.GetCurrentVipLevelName().ToLower())
    {
      return false;
    }

    return ValidateComboData();
  }

  public override string ToString()
  {
    return string.Format("{0} {1}", _id, _coinStoreName);
  }

  public void PrintDebugInfo()
  {
    // Store promos print only id and type, because the timing checks are not used for them.
    if (IsCoinStorePromo())
    {
      Debug.Log(string.Format("PromoInfo: id({0}), type({1})",
        _id, _type));
    }
    else
    {
      Debug.Log(string.Format("PromoInfo: id({0}), viewId({1}), trigger({2}), type({3})\n" +
                              "activeTime({4}), displayGroupTime({5}), lastSeenTime({6}), eventEndTime({11})\n" +
                              "InActiveTime({7}), InRetriggerTime({8}), BlockedByDisplayGroup({8}), BlockedByTimeBetweenShows({9}), ReadyToActivate({10}), IsCurrentlyValid({12})", _id,
        GetViewId(), _triggerType, _promoType,
        GetActivedTime(GetViewId(), false), GetActivedTime(_segmentName, true), GetLastSeenTime(),
        InActiveTime(), IsDisplayGroupBlocked(), OnCooldown(TriggerType.Auto), ReadyToActivate(),
        _endDateUTC, IsCurrentlyValidPromo()));
    }
  }

  /// <summary>
  /// One purchasable option within a promo, holding its sku, amounts, card drops and actions.
  /// </summary>
  [Serializable]
  public class ComboInfo
  {
    public string promoId { get; private set; }
    public double _coinAmount;
    [HideInInspector] public double _expAmount;
    [HideInInspector] public Int32 _keyAmount;
    public Int32 _vipPoints;
    public Int32 _stamps;
    public string _sku;
    public string _strikeThrough;
    public int _bonusPercent;
    public string _actions;
    [HideInInspector] public Tag _tag;
    public string _gemStrikeThrough;
    public int _gemBonusPercent;
    public double _gemAmount;

    public string _cardDropTable;
    public int _numCards;
    public KeyValuePair<int, string>[] _cardData;

    public PromoAction[] _promoActions;

    private FreeGifts _gift;

    public bool Validate(PromoInfo info)
    {
      // Stores the owner's id before any check, so it is set even when validation fails.
      promoId = info._id;
      if (_sku.IsNotEmpty())
      {
        if (!IAPManager.instance.IsValidSku(GetFullSku()))
        {
          Debug.LogError("PROMO WITH INVALID SKU THROWN OUT! " + info._id + " Sku: " + _sku);
          return false;
        }

        // A non-subscription promo is rejected when the player already holds a subscription for
        // this sku.
        if (info._promoType != PromoType.SubscriptionData && SubscriptionManager.HasSubscriptionForSku(_sku))
        {
          return false;
        }
      }

      // With two or more '|' pieces, each piece is "count-table" and the counts are summed into
      // _numCards. Example: "2-common|1-rare" gives _numCards 3 and two entries. A single piece is
      // taken whole as a table name with the existing _numCards; when _numCards is 0, _cardData is
      // empty and nothing is checked.
      if (!string.IsNullOrEmpty(_cardDropTable))
      {
        List<KeyValuePair<int, string>> list = new List<KeyValuePair<int, string>>();
        var splits = _cardDropTable.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
        if (splits.Length > 1)
        {
          _numCards = 0;
          foreach (string s in splits)
          {
            var inner = s.Split('-');
            var pair = new KeyValuePair<int, string>(int.Parse(inner[0]), inner[1]);
            _numCards += pair.Key;
            list.Add(pair);
          }
        }
        else if (_numCards > 0)
        {
          list.Add(new KeyValuePair<int, string>(_numCards, _cardDropTable));
        }
        _cardData = list.ToArray();

        foreach (var kvp in _cardData)
        {
          if (!CardManagerModel.HasDropTable(kvp.Value))
          {
            Debug.Log("ComboInfo: drop table not found. promoId: " + info._id +
                         ", dropTable " + _cardDropTable + ", numCards " + _numCards
                        );
            return false;
          }
        }
      }

      string[] splitActions = _actions.Split('|');

      // Actions are rebuilt only when there are none or their count differs from the split string,
      // so repeated validation reuses existing PromoAction objects.
      if (_promoActions == null || _promoActions.Length != splitActions.Length)
      {
        _promoActions = new PromoAction[splitActions.Length];

        for (int i = 0; i < splitActions.Length; i++)
        {
          _promoActions[i] = new PromoAction(info._id, splitActions[i]);
        }
      }

      for (int i = 0; i < _promoActions.Length; i++)
      {
        if (!_promoActions[i].IsValid())
        {
          return false;
        }
      }

      return true;
    }

    public void TriggerActions(PromoV2 promo, PromoInfo info, bool invisible = false)
    {
      // Fires every action in array order with the same promo, info and invisible flag.
      for (int i = 0; i < _promoActions.Length; i++)
      {
        _promoActions[i].TriggerAction(promo, info, invisible);
      }
    }

    /// <summary>
    /// Returns the minutes of the first Buff action whose gift matches; the result is 0 when there
    /// is none or no actions exist.
    /// </summary>
    public double GetBuffMinutes(PromoAction.GiftType buffType)
    {
      if (_promoActions != null)
      {
        foreach (PromoAction action in _promoActions)
        {
          if (action._type == (int)PromoAction.ActionType.Buff && action._gift == (int)buffType)
          {
            return action._minutes;
          }
        }
      }

      return 0;
    }

    public bool HasActionType(PromoAction.ActionType actionType)
    {
      if (_promoActions != null)
      {
        foreach (PromoAction action in _promoActions)
        {
          if (action._type == (int)actionType)
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Created once and cached, so later calls ignore giftGuid. The quantity is _coinAmount
    /// converted to ulong.
    /// </summary>
    public FreeGifts GetOrCreateGift(string giftGuid)
    {
      if (_gift == null)
      {
        _gift = new FreeGifts
        {
          giftGuid = giftGuid,
          giftSource = "promo",
          prizeId = 1001,
          quantity = (ulong)_coinAmount,
          isPermanent = true
        };
      }

      return _gift;
    }

    public bool ClaimGift()
    {
      // Needs GetOrCreateGift to have run first, as ValidateComboData does for Gift promos.
      if (_gift == null)
      {
        Debug.LogError("null gift in promo");
        return false;
      }

      _gift.ClaimPromoGift();
      return true;
    }

    public string GetFullSku()
    {
      // Concatenating with an empty string turns a null _sku into "".
      return string.Empty + _sku;
    }

    public string GetFullStrikeThrough()
    {
      return string.Empty + _strikeThrough;
    }

    public bool IsSubscription()
    {
      // A case-sensitive substring test for "sub" anywhere in the sku.
      return _sku.Contains("sub");
    }

    public override string ToString()
    {
      return String.Format(
          "Coin Amount: {0:N0}, Exp Amount: {1:N0}, Keys: {2}, Vip Points: {3}, Stamps: {8}, Sku: {4}, Strikethrough: {5}, Bonus Percent: {6}%, Actions: {7}, Card DropTable: {9}, NumCards: {10}",
          _coinAmount, _expAmount, _keyAmount, _vipPoints, _sku, _strikeThrough, _bonusPercent, _actions, _stamps, _cardDropTable, _numCards);
    }

    public IAPPackageData GetIAPPackageData()
    {
      return new IAPPackageData(this);
    }
  }
}
