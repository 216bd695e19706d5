// Stand-in for the GCM push plugin (Google Cloud Messaging: push registration and local
// notifications), a service that can't be had here: each call is recorded in `calls` and logged,
// nothing is sent, no push token comes back and no notification is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
    public static readonly List<string> calls = new List<string>();

    static void Record(string call)
    {
        calls.Add(call);
        Debug.Log("GCM stand-in (not sent): " + call);
    }

    public static void Register(Action<string> onRegistered, params string[] senderIds)
    {
        Record("Register " + string.Join(",", senderIds));
    }

    public static void ClearAllNotifications()
    {
        Record("ClearAllNotifications");
    }

    public static void ScheduleLocalNotif(object info, long secondsFromNow)
    {
        string fields = System.Text.Json.JsonSerializer.Serialize(info, info.GetType(), new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
        Record("ScheduleLocalNotif " + fields + " in " + secondsFromNow + " s");
    }
}
