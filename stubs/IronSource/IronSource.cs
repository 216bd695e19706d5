// Stand-in for the ironSource ads SDK's IronSource agent: an ad service that can't be had here.
// No rewarded video is ever available, so showing one fails through IronSourceEvents.
using UnityEngine;

public class IronSource
{
    public const int ERROR_CODE_NO_ADS_TO_SHOW = 509;

    static readonly IronSource _agent = new IronSource();

    public static IronSource Agent
    {
        get { return _agent; }
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource stand-in: no ad network is integrated; no video is ever available");
    }

    public void showRewardedVideo()
    {
        Debug.Log("IronSource stand-in: no rewarded video available");
        IronSourceEvents.RewardedVideoAdShowFailed(new IronSourceError(ERROR_CODE_NO_ADS_TO_SHOW, "No ads to show"));
    }
}
