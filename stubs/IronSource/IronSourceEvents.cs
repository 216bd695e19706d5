// Stand-in for the ironSource ads SDK's IronSourceEvents: the rewarded video events. With no video
// ever available (IronSource), only the show failure is raised.
using System;

public static class IronSourceEvents
{
    public static event Action onRewardedVideoAdOpenedEvent;
    public static event Action onRewardedVideoAdClosedEvent;
    public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static event Action onRewardedVideoAdStartedEvent;
    public static event Action onRewardedVideoAdEndedEvent;
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

    internal static void RewardedVideoAdShowFailed(IronSourceError error)
    {
        if (onRewardedVideoAdShowFailedEvent != null)
        {
            onRewardedVideoAdShowFailedEvent(error);
        }
    }
}
