// Stand-in for the AppsFlyer SDK (install attribution and event tracking), a service that can't
// be had here: each call is recorded in `calls` and logged, and nothing is sent. No conversion
// data ever comes back.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
    public static readonly List<string> calls = new List<string>();

    static void Record(string call)
    {
        calls.Add(call);
        Debug.Log("AppsFlyer stand-in (not sent): " + call);
    }

    public static void init(string devKey)
    {
        Record("init");
    }

    public static void setAppID(string appID)
    {
        Record("setAppID " + appID);
    }

    public static void trackAppLaunch()
    {
        Record("trackAppLaunch");
    }

    public static void setGCMProjectNumber(string projectNumber)
    {
        Record("setGCMProjectNumber " + projectNumber);
    }

    public static void setCustomerUserID(string id)
    {
        Record("setCustomerUserID " + id);
    }

    public static void loadConversionData(string callbackObject)
    {
        Record("loadConversionData " + callbackObject);
    }

    public static void setCurrencyCode(string currencyCode)
    {
        Record("setCurrencyCode " + currencyCode);
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        var values = new List<string>();
        foreach (var pair in eventValues)
        {
            values.Add(pair.Key + "=" + pair.Value);
        }
        Record("trackRichEvent " + eventName + " " + string.Join(",", values));
    }
}
