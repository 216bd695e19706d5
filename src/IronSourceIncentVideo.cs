/*
 * Runs a watch-to-earn rewarded video through the IronSource SDK. Init subscribes static handlers
 * to the SDK's rewarded video events, and most of those handlers only log. IsVideoAllowed decides
 * whether a video may be offered, using the persisted player data and the _w2e tuning list, read
 * as [0] coin reward, [1] cooldown minutes and [2] daily cap. ShowIncentVideo asks the SDK to
 * play. When the SDK reports a reward, the rewarded handler builds a tracking event and starts
 * GiveReward, which credits coins, bumps the day counter, saves, uploads the event and shows a
 * reward dialog.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;

public static class IronSourceIncentVideo
{
    /// <summary>
    /// Each call adds the handlers again, so a second Init makes every reward event start
    /// GiveReward twice; call it once, before ShowIncentVideo.
    /// </summary>
    public static void Init()
    {
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
    }

    public static float GetRewardAmount()
    {
        // Index 0 of _w2e is the coin amount per watched video, the same value GiveReward pays
        // out.
        return TuningDataManager._data._w2e[0];
    }

    /// <summary>
    /// The checks run in order and the first one that fails logs and returns false: under-age
    /// player, missing or non-positive reward tuning, cooldown, then daily cap.
    /// </summary>
    public static bool IsVideoAllowed()
    {
        PersistedData pd = DataPersister.instance._data;
        
        List<ObscuredFloat> tuning = TuningDataManager._data._w2e;
        if (pd.IsUnderAge())
        {
            ZENLANIX.Debug.Log ("IronSourceIncentVideo.Watch2Earn disabled, under age");
            return false;
        }
        if (tuning == null || tuning.Count == 0 || tuning[0] <= 0)
        {
            ZENLANIX.Debug.Log ("IronSourceIncentVideo.Watch2Earn disabled, no tuning");
            return false;
        }

        DateTime lastUse = pd._w2eLast;
        // The cooldown check is skipped when tuning[1] is zero or negative, or when
        // HelperMethods.IsSet rejects the stored last-use time.
        if (tuning[1] > 0 && HelperMethods.IsSet(lastUse))
        {
            DateTime current = ServerTimeManager.instance.GetServerTimeUtcNow(false);
            TimeSpan elapsed = current.Subtract(lastUse);

            // Example: with a cooldown of 30 and 12 minutes elapsed, 18.00 minutes are left and
            // the video is blocked; once 30 or more minutes have elapsed this check passes.
            double minutesLeftToWait = tuning[1] - elapsed.TotalMinutes;
            if (elapsed.TotalMinutes < tuning[1])
            {
                ZENLANIX.Debug.Log("IronSourceIncentVideo.Watch2Earn disabled, cooldown. last=" + lastUse + ", minutesToWait=" + minutesLeftToWait.ToString("N2"));
                return false;
            }
        }
        
        // GiveReward makes the same call before it increments, so the gate and the increment both
        // act on the counter after the same day check.
        pd.ResetWatchToEarnDayCounterIfNewDay();
        // With tuning[2] = 5, counts 0 to 4 allow another video and a count of 5 blocks it.
        if (pd._w2eDayCnt >= tuning[2])
        {
            ZENLANIX.Debug.Log ("IronSourceIncentVideo.Watch2Earn disabled, hit max per day. cnt=" + pd._w2eDayCnt);
            return false;
        }
        
        ZENLANIX.Debug.Log ("IronSourceIncentVideo.Watch2Earn enabled");
        return true;
    }
    
    public static void ShowIncentVideo()
    {
        ZENLANIX.Debug.Log ("IronSourceIncentVideo.ShowIncentVideo");
        // This only starts playback; coins are credited later, and only if the rewarded event
        // fires.
        IronSource.Agent.showRewardedVideo();
    }

    #region IronSource calls
    private static void RewardedVideoAdShowFailedEvent(IronSourceError obj)
    {
        ZENLANIX.Debug.Log("IronSourceAds.RewardedVideoAdShowFailedEvent: code=" + obj.getCode() + " errorCode=" + obj.getErrorCode() + " desc=" + obj.getDescription());
    }

    private static void RewardedVideoAdRewardedEvent(IronSourcePlacement obj)
    {
        ZENLANIX.Debug.Log("IronSourceAds.RewardedVideoAdRewardedEvent: placement=" + obj.getPlacementName() + 
                     " adReward=" + obj.getRewardName() + 
                     " adAmount=" + obj.getRewardAmount() + 
                     " ourCoinReward=" + TuningDataManager._data._w2e[0]);
        // The SDK's reward name and amount are used only for logging and tracking; the coins
        // actually paid come from _w2e[0].
        TrackingEvent te = new TrackingEvent(TrackingEventCategory.ads, TrackingEventType.ad)
        {
            sub1 = TrackingEventSub1.incent_video,
            sub3 = obj.getPlacementName(),
            sub4 = obj.getRewardName(),
            sub5 = obj.getRewardAmount().ToString(),
            cnt = 1,
            success = true
        };
        
        // GiveReward yields, so it has to run as a coroutine; Brain.instance supplies the
        // StartCoroutine host.
        Brain.instance.StartCoroutine(GiveReward(te));
    }
    
    static IEnumerator GiveReward(TrackingEvent te)
    {
        // need a little time to let Ironsource fine-tune and hear about close
        yield return new WaitForSeconds(0.15f);
        
        ObscuredFloat coins = TuningDataManager._data._w2e[0];
        // The amount is read from tuning at reward time, so a tuning change between the video
        // starting and the reward arriving changes the payout.
        Brain.instance._credits.AddCredits(coins, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);

        PersistedData pd = DataPersister.instance._data;
        pd.ResetWatchToEarnDayCounterIfNewDay();
        // This is the counter that the daily cap in IsVideoAllowed compares against, and it is
        // incremented only after the credit.
        pd._w2eDayCnt++;

        if (WatchToEarnPanel.instance != null)
            WatchToEarnPanel.instance.SetWatchToEarnStatus();

        // The save comes after the increment so that the new day count is persisted along with the
        // credit.
        DataPersister.instance.SaveData(true, false, true);
        
        ZENLANIX.Debug.Log ("IronSourceAds.GiveReward: coins=" + coins.ToString("N0") + " dayCnt=" + pd._w2eDayCnt);
        
        if (te != null)
        {
            // Adding 0.5 before the cast rounds to the nearest whole coin: 99.6 becomes 100 and
            // 99.4 becomes 99.
            te.coin_source = (ulong)((float)TuningDataManager._data._w2e[0] + 0.5f);
            TrackingEngine.UploadEvent(te, true);
        }
        
        yield return UiManager.instance.ShowRewardDialog("Thanks For Watching!", coins, true);
    }
    
    private static void RewardedVideoAdEndedEvent()
    {
        ZENLANIX.Debug.Log("IronSourceAds.RewardedVideoAdEndedEvent");
    }

    private static void RewardedVideoAdStartedEvent()
    {
        ZENLANIX.Debug.Log("IronSourceAds.RewardedVideoAdStartedEvent");
    }

    private static void RewardedVideoAvailabilityChangedEvent(bool status)
    {
        ZENLANIX.Debug.Log ("IronSourceAds.RewardedVideoAvailabilityChangedEvent: " + status);
    }

    //Invoked when the video ad closes    
    private static void RewardedVideoAdClosedEvent()
    {
        ZENLANIX.Debug.Log("IronSourceAds.RewardedVideoAdClosedEvent");
    }

    private static void RewardedVideoAdOpenedEvent()
    {
        ZENLANIX.Debug.Log ("IronSourceAds.RewardedVideoAdOpenedEvent");
    }
    #endregion
}
