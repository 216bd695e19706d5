/*
 * Handles push registration, its tracking events and local notifications. Nothing that touches
 * notifications runs before Init. Registration starts a 60-second timeout, and a success or
 * failure callback, or the timeout, ends the wait. The static flags make each tracking event
 * upload at most once per process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class DeviceNotifs
{
	static bool _registeredForPushResponse;
	static bool _sentSuccessTrackingEvent;
	static bool _sentFailTrackingEvent;
	public static string _pushToken;

	static bool _init = false;

	public static void Init()
	{
		_init = true;
		OnResumeFromPause();
	}

	public static void RegisterForPushNotifications()
	{
		// Underage users are never registered and get no timeout coroutine.
		if (DataPersister.instance._data.IsUnderAge())
		{
			FC.Debug.Log("RegisterForPush: no. underage");
			return;
		}

		// The coroutine runs on UiManager because this class is static and cannot start one
		// itself.
		UiManager.instance.StartCoroutine(RegisteredForPushTimeout());
		GCM.Register(RegisteredForPushSuccess, "YOUR_GCM_SENDER_ID");
	}

	static void RegisteredForPushSuccess(string token)
	{
		_pushToken = token;
		_registeredForPushResponse = true;

		// The stored token is read first, so the event below fires only when the new token differs
		// from it.
		string prevPushToken = DataPersister.instance._data.pushNotifToken;

		RemoteSaves.instance.RegisterPushToken(token);

		// The token is still stored and sent to RemoteSaves on every success, but the log and
		// tracking run only the first time.
		if(_sentSuccessTrackingEvent) return;
		_sentSuccessTrackingEvent = true;

		FC.Debug.LogFormat("DeviceNotifs: RegisteredForPushSuccess! token({0})", token);

		// WGT-287 Do not log redundant events
		if(prevPushToken != token)
		{
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
				{
					sub1 = TrackingEventSub1.notification_register,
					sub5 = prevPushToken,
					sub6 = TrackingEventSub6.success.ToString(),
					txt_val = token
				});
		}
		
		RemoteSaves.instance.UploadUserTrackingData();
	}
	
	public static void RegisteredForPushFail(string error)
	{
		FC.Debug.Log("RegisterForPushFail: " + error);
		// A timeout also reaches here and sets this flag. A success arriving later still runs in
		// full.
		_registeredForPushResponse = true;

		if(_sentFailTrackingEvent) return;
		_sentFailTrackingEvent = true;

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
			{
				sub1 = TrackingEventSub1.notification_register,
				sub6 = TrackingEventSub6.fail.ToString()
			});
	}

	public static void ClearNotificationsAndBadge()
	{
		if(!_init) return;

		GCM.ClearAllNotifications();
	}

	public static void ScheduleLocalNotification(string msg, int secondsUntilNotif, int notifId = -1)
	{
		if(!_init) return;

		// "Title~Body" gives the title "Title" and the message "Body". "~Body" has one part after
		// empty entries are removed, so the whole raw string becomes the message. Parts after the
		// second are dropped.
		string[] msgParts = msg.Split(new char[] { '~' }, StringSplitOptions.RemoveEmptyEntries);

		try
		{
			NotifInfo info = new NotifInfo()
			{
				notifId = notifId,
			};
			if(msgParts.Length > 1)
			{
				info.title = msgParts[0];
				info.message = msgParts[1];
			}
			else
			{
				info.message = msg;
			}

			GCM.ScheduleLocalNotif(info, secondsUntilNotif);
		}
		catch(Exception ex)
		{
			FC.Debug.LogError("ScheduleLocalNotification: " + ex);
		}
	}

	static IEnumerator RegisteredForPushTimeout()
	{
		yield return new WaitForSeconds(60);
		// This reports "timeout" only if neither callback has arrived within 60 seconds.
		if(!_registeredForPushResponse)
		{
			RegisteredForPushFail("timeout");
		}
	}

	internal static void OnResumeFromPause()
	{
		if(!_init) return;

		ClearNotificationsAndBadge();
	}

	public class NotifInfo
	{
		public int notifId;
		public string title;
		public string message;
		/// <summary>
		/// This is never set in this class.
		/// </summary>
		public double coinReward;
	}
}
