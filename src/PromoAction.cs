/*
 * Parses a dash-separated promo action string into a typed action, checks whether its promo may
 * show, and triggers its effect. The show checks cover show limits read from a persisted log,
 * Facebook state, VIP state and themes. Timed buffs and unlock-cost changes are copied into one of
 * two passive lists. A static in-memory list holds actions that end with the promo, and the
 * persisted data list holds actions timed in minutes. VerifyPassives prunes expired entries before
 * buffs are summed or added, and OnPassiveActionsUpdated fires after each change to either list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZENLANIX;

public class PromoAction
{
    public enum ActionType
    {
        None,
        Buff,
        TryEnterMachine,
        NewUnlockCost,
        WheelSpin,
        OpenAppPage,
        ShowLimit,
        DontActivate,
        EventTimer,
        FacebookConnect,
        NotificationEnable,
        DailyVip,
        Unlock,
        OpenCoinStore,
        OpenTimedQuest,
        DontAddShowLimit,
        IgnoreShowLimit,
        Invisible,
        DailyShowLimit,
        WeeklyShowLimit,
        OpenVipWindow,
        OpenTrophyRoom,
        OpenTournamentSlider,
        OpenPromoId,
        LobbyTileIndex
    }

    public enum GiftType
    {
        None,
        Coins,
        Exp,
        Keys,
        Gems,
        QuestExp
    }

    public static event Action OnPassiveActionsUpdated;

    /// <summary>
    /// _type and _gift hold ActionType and GiftType values as ints, and the switches below cast
    /// them back.
    /// </summary>
    public int _type;
    public int _gift;
    public double _amount;
    public double _minutes;
    public DateTime _endTime;
    public double _buffModifier;
    public List<string> _themeIds;
    public string _data;
    public int _intData;
    private string _promoId;

    /// <summary>
    /// In invisible mode only Buff may trigger; TriggerAction returns early for any other type.
    /// </summary>
    private readonly ActionType[] _invisibleSupportedActions = { ActionType.Buff };
    /// <summary>
    /// Static and not persisted; it holds actions whose end time is the promo's end date.
    /// </summary>
    public static List<PromoAction> _eventPassiveActions = new List<PromoAction>();

    public PromoAction()
    {
    }

    /// <summary>
    /// The copy shares the same theme list instance with the source, since a List field copies only
    /// its reference.
    /// </summary>
    public PromoAction(PromoAction original)
    {
        _type = original._type;
        _gift = original._gift;
        _amount = original._amount;
        _minutes = original._minutes;
        _buffModifier = original._buffModifier;
        _themeIds = original._themeIds;
        _endTime = original._endTime;
        _data = original._data;
        _promoId = original._promoId;
    }

    /// <summary>
    /// The first token names the ActionType and the rest are type-specific fields. For example,
    /// "Buff-Coins-50-30-all" gives gift Coins, modifier 50, 30 minutes and themes ["all"]. A null
    /// or empty string, or an unknown type name, returns early and leaves _type at 0 (None).
    /// </summary>
    public PromoAction(string promoId, string action)
    {
        if (string.IsNullOrEmpty(action))
        {
            return;
        }

        _promoId = promoId;
        _gift = 0;

        int index = 0;
        string[] args = action.Split('-');

        ActionType actionType;
        if (!HelperMethods.TryParseEnum(args[index++], out actionType))
        {
            return;
        }

        _type = (int)actionType;
        switch (actionType)
        {
            case ActionType.Buff:
            {
                _gift = (int)HelperMethods.ParseEnum<GiftType>(args[index++]);
                // InvariantCulture makes "1.5" parse with a dot whatever the device locale.
                _buffModifier = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                _minutes = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                ParseThemes(index, args);
                break;
            }
            case ActionType.TryEnterMachine:
            {
                ParseThemes(index, args);
                break;
            }
            case ActionType.NewUnlockCost:
            {
                _amount = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                _minutes = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                ParseThemes(index, args);
                break;
            }
            case ActionType.WheelSpin:
            {
                break;
            }
            case ActionType.ShowLimit:
            case ActionType.DailyShowLimit:
            case ActionType.WeeklyShowLimit:
            {
                _amount = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                break;
            }
            case ActionType.Unlock:
            {
                _amount = double.Parse(args[index++], System.Globalization.CultureInfo.InvariantCulture);
                break;
            }
            case ActionType.OpenTimedQuest:
            case ActionType.OpenPromoId:
            {
                _data = args[index++];
                break;
            }
            case ActionType.LobbyTileIndex:
            {
                _intData = int.Parse(args[index++]);
                break;
            }
        }
    }

    /// <summary>
    /// Becomes negative once _endTime has passed; VerifyPassives removes entries on that sign.
    /// </summary>
    public TimeSpan GetTimeLeft()
    {
        return _endTime - ServerTimeManager.instance.GetServerTimeUtcNow(false);
    }

    public string ToStringSpecial()
    {
        return String.Format("ActionType({0}), GiftType({1}), Amount({2}), Duration({3}), BuffMod({4}%), ThemeIds({5}), EndTime({6})",
            (ActionType)_type, (GiftType)_gift, _amount, _minutes, _buffModifier, String.Join(",", _themeIds.ToArray()), _endTime);
    }

    /// <summary>
    /// Every token from startIndex on becomes a theme id. If nothing follows the fixed fields, the
    /// list is empty.
    /// </summary>
    private void ParseThemes(int startIndex, string[] data)
    {
        List<string> themeIds = new List<string>();
        for (int i = startIndex; i < data.Length; ++i)
        {
            themeIds.Add(data[i]);
        }

        _themeIds = themeIds;
    }

    public bool ContainsTheme(string themeId)
    {
        if (_themeIds == null || _themeIds.Count == 0)
        {
            return false;
        }

        // Matches the literal wildcard "all" or "All", or the exact theme id. An empty list never
        // matches here, although IsValid treats an empty list as valid.
        return _themeIds.Contains("all") || _themeIds.Contains("All") || _themeIds.Contains(themeId);
    }

    /// <summary>
    /// Counts logged shows newer than the current time minus the given number of days. As a side
    /// effect, it drops entries older than the start of the day seven days back and writes the
    /// trimmed array back to the log.
    /// </summary>
    private int GetNumShowsForPastDays(int days)
    {
        var log = PersistedDataLog.GetLog();
        if (!log.promoShowTimes.ContainsKey(_promoId))
        {
            return 0;
        }
        var count = 0;

        var serverTime = ServerTimeManager.instance.GetServerTimeUtcNow(false);
        // The cutoff is a calendar date, while lastDate is an exact time. With days=1 at 10:00,
        // only shows after 10:00 yesterday count, so the window is rolling rather than a calendar
        // day.
        var cutoffDate = serverTime.AddDays(-7).Date;
        var lastDate = serverTime.AddDays(-days);

        var showTimes = log.promoShowTimes[_promoId].ToList();

        // Walking backwards keeps RemoveAt from shifting entries that have not been visited yet.
        for (var i = showTimes.Count - 1; i >= 0; i--)
        {
            var showTime = showTimes[i];
            if (showTime < cutoffDate)
            {
                showTimes.RemoveAt(i);
            }
            else if (showTime > lastDate)
            {
                count++;
            }
        }

        log.promoShowTimes[_promoId] = showTimes.ToArray();

        return count;
    }

    /// <summary>
    /// Type-specific checks run first and can return false early. Every type that passes them then
    /// needs at least one usable theme.
    /// </summary>
    public bool IsValid()
    {
        switch ((ActionType)_type)
        {
            case ActionType.ShowLimit:
            {
                var log = PersistedDataLog.GetLog();
                // The lifetime show count from the log is compared against the limit parsed into
                // _amount.
                if (log.shownPromoLog.ContainsKey(_promoId) && log.shownPromoLog[_promoId] >= _amount)
                {
                    Debug.Log("PromoAction: ShowLimit reached for promo " + _promoId);
                    return false;
                }

                break;
            }
            case ActionType.DailyShowLimit:
            {
                var log = PersistedDataLog.GetLog();
                if (GetNumShowsForPastDays(1) >= _amount)
                {
                    Debug.Log("PromoAction: DailyShowLimit reached for promo " + _promoId);
                    return false;
                }

                break;
            }
            case ActionType.WeeklyShowLimit:
            {
                var log = PersistedDataLog.GetLog();

                if (GetNumShowsForPastDays(7) >= _amount)
                {
                    Debug.Log("PromoAction: WeeklyShowLimit reached for promo " + _promoId);
                    return false;
                }

                break;
            }
            case ActionType.FacebookConnect:
            {
                var connectCompleted = Tracking.IsObjectiveComplete(TrackingObjective.FacebookConnected);
                // The promo is invalid when the user is already logged in, is underage, or has
                // completed the connect objective. If the user is connected without the objective
                // done and is not underage, the connect reward is granted here.
                if (SocialNetworkFacebook._loggedIn || Facebook.Unity.FB.IsLoggedIn || DataPersister.instance._data.IsUnderAge() || connectCompleted)
                {
                    if (!connectCompleted && !DataPersister.instance._data.IsUnderAge())
                    {
                        SocialNetworkFacebook.GiveConnectReward();
                    }

                    Debug.Log("PromoAction: facebook connect already logged in or underage");
                    return false;
                }

                break;
            }
            case ActionType.NotificationEnable:
            {
                // Enabling notifications never counts as a valid promo action.
                return false;
            }
            case ActionType.DailyVip:
            {
                if (Brain.instance._vipManagerModel._promoActive)
                {
                    Debug.Log("PromoAction: daily vip already active");
                    return false;
                }

                break;
            }
        }

        bool validThemeId = false;

        // No theme list means no theme restriction. Otherwise one entry equal to "all" in any
        // case, or one theme the game accepts, is enough.
        if (_themeIds == null || _themeIds.Count == 0)
        {
            validThemeId = true;
        }
        else
        {
            for (int i = 0 ; i < _themeIds.Count ; ++i )
            {
                string themeId = _themeIds[i];
                if (themeId.ToLower() == "all" || UiManager.instance.IsThemeValidForGame(themeId))
                {
                    validThemeId = true;
                    break;
                }
            }   
        }

        if (!validThemeId)
        {
            Debug.Log("PromoAction: no valid theme ids for action " + (ActionType)_type + " for promo " + _promoId);
        }

        return validThemeId;
    }

    /// <summary>
    /// Unsubscribes itself first so it runs only once per subscription, then opens the first parsed
    /// theme.
    /// </summary>
    private void TryEnterMachineAction()
    {
        WindowManager.instance._onWindowCloseAndQueueEmpty -= TryEnterMachineAction;
        UILobby.instance.SelectTheme(_themeIds[0], true);
    }

    public void TriggerAction(PromoV2 promo, PromoInfo info, bool invisible = false)
    {
        if (invisible && !_invisibleSupportedActions.Contains((ActionType)_type))
        {
            return;
        }

        switch ((ActionType)_type)
        {
            case ActionType.Buff:
            case ActionType.NewUnlockCost:
            {
                // Zero minutes means the action lasts for the event: it ends at the promo's end
                // date and goes in the static list. Otherwise it runs for _minutes from now and
                // goes in the persisted list. SaveData then writes the change.
                if (Math.Abs(_minutes) < double.Epsilon)
                {
                    _endTime = info._endDateUTC;
                    AddPassivePromoAction(this, true);
                }
                else
                {
                    _endTime = ServerTimeManager.instance.GetServerTimeUtcNow(false).AddMinutes(_minutes);
                    AddPassivePromoAction(this, false);
                }

                DataPersister.instance.SaveData();
                break;
            }
            case ActionType.TryEnterMachine:
            {
                if (UILobbyMap.instance != null)
                {
                    UILobbyMap.instance.ShowSlotMachineSelection(-1, false, _themeIds[0]);
                }
                else
                {
                    // Without a lobby map, the machine selection waits until windows close and the
                    // window queue is empty.
                    WindowManager.instance._onWindowCloseAndQueueEmpty += TryEnterMachineAction;
                }

                break;
            }
            case ActionType.WheelSpin:
            {
                Debug.LogError("PromoAction: WheelSpin not supported yet");
                break;
            }
            case ActionType.OpenAppPage:
            {
                NewVersionAvailableDialog.GoToAppStore();
                break;
            }
            case ActionType.FacebookConnect:
            {
                SocialNetworkFacebook.FacebookLogin((firstName, id) =>
                {
                    Debug.Log("Promo: FB connect success! firstName=" + firstName + ", id=" + id);
                    if (promo != null)
                    {
                        // A successful login hides the promo that offered it.
                        promo.TryHide();
                    }
                },
                s =>
                {
                    Debug.LogError("Promo: FB connect error! " + s);
                });
                break;
            }
            case ActionType.NotificationEnable:
            {
                var log = PersistedDataLog.GetLog();
                // Records in the log that the user accepted incentivized push, along with when it
                // was seen and how many times.
                log.incPuStatus = IncentivizedPush.IncentivizedPushStatus.Yes;
                log.incPuSeenTime = ServerTimeManager.instance.GetServerTimeUtcNow(true);
                log.incPuSeenCount++;

                DeviceNotifs.RegisterForPushNotifications();
                break;
            }
            case ActionType.OpenCoinStore:
            {
                UiManager.instance.ShowIAPScreen();
                break;
            }
            case ActionType.OpenTimedQuest:
            {
                UILobby.instance.SendClickToPromoTile(_data);
                break;
            }
            case ActionType.OpenVipWindow:
            {
                UiManager.instance.ShowVipSubscriptionWindow();
                break;
            }
            case ActionType.OpenTrophyRoom:
            {
                UiManager.instance.ShowCollectableCardWindow(BusyBehaviour.Queue);
                break;
            }
        }
    }

    /// <summary>
    /// Returns a fraction, so a _buffModifier of 50 gives 0.5. This applies only to a Buff of the
    /// requested gift whose themes include the current machine's theme; everything else gives 0.
    /// </summary>
    double GetBuffMod(GiftType buffType)
    {
        if (_type == (int)ActionType.Buff && _gift == (int)buffType)
        {
            if (ContainsTheme(SlotMachine.instance._themeId)) return _buffModifier / 100;
        }

        return 0;
    }

    /// <summary>
    /// Entries merge on _gift alone. In the event list a match takes the new end time, while in the
    /// persisted list a match has its end extended by the new minutes. For example, a coin buff
    /// ending at 12:00 plus a 30-minute coin buff ends at 12:30. A copy is added only when nothing
    /// matched.
    /// </summary>
    public void AddPassivePromoAction(PromoAction action, bool isEvent)
    {
        VerifyPassives();
        var passives = isEvent ? _eventPassiveActions : DataPersister.instance._data.passivePromoActions;
        bool replacedExisting = false;
        foreach (var promoAction in passives)
        {
            if (promoAction._gift == action._gift)
            {
                replacedExisting = true;
                promoAction._endTime = isEvent ? action._endTime : promoAction._endTime.AddMinutes(action._minutes);
            }
        }

        if (!replacedExisting)
        {
            passives.Add(new PromoAction(action));
        }

        if (OnPassiveActionsUpdated != null)
        {
            OnPassiveActionsUpdated();
        }
    }

    public static void VerifyPassives()
    {
        VerifyPassives(DataPersister.instance._data.passivePromoActions);
        VerifyPassives(_eventPassiveActions);
    }

    private static void VerifyPassives(List<PromoAction> promoActions)
    {
        bool removedActions = false;
        // Iterates backwards so removals do not skip entries.
        for (int i=promoActions.Count - 1 ; i >= 0 ; --i )
        {
            if (promoActions[i].GetTimeLeft().TotalSeconds < 0)
            {
                promoActions.RemoveAt(i);
                removedActions = true;
            }
        }

        if (removedActions && OnPassiveActionsUpdated != null)
        {
            OnPassiveActionsUpdated();
        }
    }

    /// <summary>
    /// Starts at 1.0 and adds each matching buff's fraction, so two active 50% coin buffs give 2.0.
    /// The stacking is additive, not multiplicative.
    /// </summary>
    public static double GetPassiveBuffMod(GiftType buffType)
    {
        double buffMod = 1.0;
        VerifyPassives();
        foreach( PromoAction promoAct in _eventPassiveActions )
            buffMod += promoAct.GetBuffMod(buffType);

        foreach( PromoAction promoAct in DataPersister.instance._data.passivePromoActions )
            buffMod += promoAct.GetBuffMod(buffType);

        return buffMod;
    }

    /// <summary>
    /// Returns the first Buff for the gift, checking the event list before the persisted one. It
    /// reads both lists as they stand, without calling VerifyPassives.
    /// </summary>
    public static PromoAction GetPassiveBuff(GiftType buffType)
    {
        foreach (var action in _eventPassiveActions)
        {
            if (action._type == (int) ActionType.Buff && action._gift == (int) buffType)
            {
                return action;
            }
        }

        foreach (var action in DataPersister.instance._data.passivePromoActions)
        {
            if (action._type == (int)ActionType.Buff && action._gift == (int)buffType)
            {
                return action;
            }
        }

        return null;
    }
}
