// Stand-in for Prime31's EtceteraAndroidManager: the events of the device's dialogs. No dialog
// opens here (EtceteraAndroid), so no one answers and they are never raised.
using System;

public static class EtceteraAndroidManager
{
    public static event Action askForReviewWillOpenMarketEvent;
    public static event Action<string> alertButtonClickedEvent;
    public static event Action alertCancelledEvent;
}
