using System;
using System.Collections.Generic;
using UnityEngine;


#region Storage
public static class PurchaseTrackingEventStorageManager
{
	/// <summary>
	/// Gets or creates the entry for orderId. A non-null te replaces the stored tracking; a null te
	/// keeps it. A missing date is stamped with server time, and dev is overwritten with isSandbox.
	/// </summary>
	private static PurchaseTrackingEventStorage PurchaseTracking_Insert(string orderId, TrackingEvent te, bool isSandbox)
	{
		PersistedDataLog log = DataPersister.instance._log;
		if (log._pendingIapEvents == null)
		{
			log._pendingIapEvents = new Dictionary<string, PurchaseTrackingEventStorage>();
		}

		PurchaseTrackingEventStorage pt = null;
		if (!log._pendingIapEvents.TryGetValue(orderId, out pt))
		{
			pt = new PurchaseTrackingEventStorage();
			log._pendingIapEvents.Add(orderId, pt);
		}

		// set the tracking data if passed
		if (te != null)
		{
			if (!te.date.IsSet())
			{
				te.date = ServerTimeManager.instance.GetServerTimeUtcNow(true);
			}
			te.dev = isSandbox;
			pt._tracking = te;
		}

		return pt;
	}

	internal static void PurchaseTracking_NewOrder(string orderId, TrackingEvent te)
	{
		FC.Debug.Log("PurchaseTracking_NewOrder: " + (orderId == null ? String.Empty : orderId) + ", teNull=" + (te == null));
		// Passing te's own dev flag leaves that flag unchanged.
		PurchaseTrackingEventStorage pt = PurchaseTracking_Insert(orderId, te, te?.dev == true);
		pt._tracking = te;
	}

	internal static void PurchaseTracking_OrderProcessed(string orderId, TrackingEvent te)
	{
		FC.Debug.Log("PurchaseTracking_OrderProcessed: " + (orderId == null ? String.Empty : orderId) + ", teNull=" + (te == null));

		// When credits are purchased, Unity calls UnityInAppPurchase.StartCredits with a null order id.
		// So just sent the iap_succes event.
		if (orderId.IsEmpty())
		{
			// first send the event
			PurchaseTrackingEventStorage ptCredits = new PurchaseTrackingEventStorage();
			ptCredits._tracking = te;
			ptCredits._verified = false;
			ptCredits._processed = true;
			// A credit purchase is never stored. It is sent at once as unverified, so its usd is
			// zeroed.
			PurchaseTracking_SendEvent(null, ptCredits, false, false);
			return;
		}

		// set order as processed
		// only iap_fail events will have the orderIdProcessed set
		PurchaseTrackingEventStorage pt = PurchaseTracking_Insert(orderId, te, te?.dev == true);
		pt._processed = true;

		// Processing and verification can arrive in either order. Whichever arrives second sends
		// the event and removes the entry.
		PurchaseTracking_SendEvent(orderId, pt, true, true);
	}

	internal static void PurchaseTracking_ReceiptVerified(string orderId, bool isSandbox)
	{
		// This happens on IAP fails. We don't need to do anything.
		// Marking as verified does not matter since iap_fail events don't
		// use the verified flag and have the orderIdProcessed flag.
		if (orderId.IsEmpty())
		{
			return;
		}

		FC.Debug.Log("PurchaseTracking_ReceiptVerified: " + orderId);
		// A null te keeps the tracking data stored earlier for this order.
		PurchaseTrackingEventStorage pt = PurchaseTracking_Insert(orderId, null, isSandbox);
		pt._verified = true;

		PurchaseTracking_SendEvent(orderId, pt, true, true);
	}

	internal static void PurchaseTracking_ClearOld()
	{
		FC.Debug.Log("PurchaseTracking_ClearOld");

		PersistedDataLog log = DataPersister.instance._log;
		// Ages are measured against server time, so nothing is cleared until server time is known.
		if (log._pendingIapEvents == null || ServerTimeManager.instance == null || !ServerTimeManager.instance._hasServerTime)
		{
			return;
		}

		List<string> removeList = null;
		// Keys are collected and removed after the loop because the dictionary can't change while
		// it is being enumerated. SendEvent is called with remove=false for the same reason.
		foreach (KeyValuePair<string, PurchaseTrackingEventStorage> kvps in log._pendingIapEvents)
		{
			PurchaseTrackingEventStorage pt = kvps.Value;
			string orderId = kvps.Key;

			// if no tracking data at all then remove it
			DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow(false);
			if (pt._tracking == null)
			{
				if (removeList == null) removeList = new List<string>();
				removeList.Add(kvps.Key);
			}
			else
			{
				// In case someone was messing with their device time, set the date appropriately if it's not set properly
				if (!pt._tracking.date.IsSet())
				{
					pt._tracking.date = ServerTimeManager.instance.GetServerTimeUtcNow(true);
				}

				// Uploaded events older than 5 minutes (this is just an arbitrary amount - maybe we'll need to change it)
				if (now.Subtract(pt._tracking.date.ToUniversalTime()).TotalMinutes > 5)
				{
					if (removeList == null) removeList = new List<string>();
					removeList.Add(kvps.Key);

					// send the event if it's completed
					PurchaseTracking_SendEvent(orderId, pt, false, false);
				}
			}
		}

		// clear old pending events
		if (removeList != null)
		{
			for (int i = 0, NumRecords = removeList.Count; i < NumRecords; ++i)
			{
				FC.Debug.Log("PurchaseTracking_ClearOld: " + removeList[i]);
				log._pendingIapEvents.Remove(removeList[i]);
			}
		}
	}

	private static void PurchaseTracking_SendEvent(string orderId, PurchaseTrackingEventStorage t, bool ifCompleted, bool remove)
	{
		PersistedDataLog log = DataPersister.instance._log;

		// if ifCompleted then it must be processed AND verified before we send
		if (ifCompleted)
		{
			// Early calls return silently and leave the entry in storage for the second flag or
			// for ClearOld.
			if (!t._processed || !t._verified) return;
		}

		// send the event if it's completed
		TrackingEvent te = t._tracking;
		if (te == null)
		{
			return;
		}

		// if it was not verified then set usd to 0
		if (!t._verified)
		{
			// The event object is changed in place, so the stored entry keeps these sanitized
			// values.
			te.usd = 0;
		}

		// if the tracking is marked as dev then sanitize the analytics
		// so we don't count this transaction
		if (te.dev)
		{
			te.usd = 0;
			te.txt_val = "sandbox" + (te.txt_val.IsNotEmpty()? ": " + te.txt_val: string.Empty);
		}

		// if it's not processed then reset all the sources since we didn't actually get them
		if (!t._processed)
		{
			// Resources granted by the purchase are only counted once processing has confirmed
			// them.
			te.key_source = 0;
			te.coin_source = 0;
			te.gem_source = 0;
			te.exp_source = 0;
			te.tournament_gems_source = 0;
			te.vip_exp_source = 0;
		}

		FC.Debug.Log($"PurchaseTracking_SendEvent: {orderId} => {t}");

		TrackingEngine.UploadEvent(te, true);

		// remove it always after the event is sent
		if (remove && orderId.IsNotEmpty())
		{
			log._pendingIapEvents.Remove(orderId);
		}
	}
}
#endregion
