/*
 * Persistent singleton for user-acquisition side effects. Once tuning data loads, it creates the
 * AppsFlyer callbacks object. On each tuning-data arrival it records day-7, day-14 or day-30
 * retention. When conversion data arrives, it logs a received event and then grants a new player's
 * starting machines. Machines are granted only while none are unlocked. The attributed theme goes
 * first, then entries from the tuning list, until the unlocked count reaches the list's length.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = FC.Debug;
using Sirenix.OdinInspector;

public class UaTrackerWrapper : MonoBehaviour
{
	public static UaTrackerWrapper _instance = null;

	public static void TuningDataLoaded()
	{
		if (AppsFlyerTrackerCallbacks._instance == null) {
			UnityEngine.Object prefab = Resources.Load("AppsFlyerTrackerCallbacks");
			UnityEngine.Object callbacks = Instantiate(prefab);
			// Instantiate adds "(Clone)" to the name, so the name is reset to the one passed to
			// loadConversionData.
			callbacks.name = "AppsFlyerTrackerCallbacks";
		}
	}

	void Awake()
	{
		GameObject.DontDestroyOnLoad(this);

		_instance = this;
	}

	void Start() 
	{
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData); 
	}

	/// <summary>
	/// We also send d7 d14 and d30 flags to track the retention of users
	/// </summary>
	private void GotTuningData(TuningData tuningData)
	{
		DateTime startedDate = DataPersister.instance._data.startedDate;
		DateTime now = ServerTimeManager.instance.GetServerTimeUtcNow(false);
		// The cast truncates, so 7.9 days counts as 7. Only exactly 7, 14 or 30 match, so the
		// objective is recorded only if tuning data arrives on that day. Bet1 serves as "no
		// objective".
		int daysDuration = (int)now.Subtract(startedDate).TotalDays;
		TrackingObjective obj = TrackingObjective.Bet1;

		if (daysDuration == 7) {
			obj = TrackingObjective.Dau7; 
		} else if (daysDuration == 14) {
			obj = TrackingObjective.Dau14; 
		} else if (daysDuration == 30) {
			obj = TrackingObjective.Dau30;
		}

		// The completion check keeps each retention event to once, even if tuning data arrives
		// several times that day.
		if (obj != TrackingObjective.Bet1 && !Tracking.IsObjectiveComplete(obj)) {
			Debug.Log("DAU: sending tracking event for d" + daysDuration);
			Tracking.CompleteObjective(obj, 0d);
			Tracking.TryUploadAppsFlyerEvent("d" + daysDuration);
		}
	}

	public void Init()
	{
	}

	public void DidReceiveConversionData(string conversionData)
	{
		// The received event is uploaded before processing, so it is logged even when processing
		// returns early.
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.attribution, TrackingEventType.received) { success = true, val = Time.time, txt_val = conversionData }, true);
		ProcessConversionData(conversionData);
	}

	[Conditional("UNITY_EDITOR")]
	public static void EditorInit()
	{
	}

	public void ProcessConversionData(string conversionData)
	{
		if (DataPersister.instance == null || DataPersister.instance._data == null) {
			return;
		}

		HashSet<string> unlockedMachines = DataPersister.instance._data.unlockedMachines;

		// Once any machine is unlocked, later conversion callbacks grant nothing.
		if (unlockedMachines.Count>=1) {
			return;
		}

		string uaTheme = AppsFlyerTrackerCallbacks.GetUaThemeFromConversionData(conversionData);
		bool anyDirty = false;
		if (StringExtensions.IsNotEmpty(uaTheme)) {
			Debug.Log("UaTracker: unlocking " + uaTheme);
			UserTrackingData.UaTheme = uaTheme;

			anyDirty = true;
			unlockedMachines.Add(uaTheme);
			DataPersister.instance._data.AddStartTheme(uaTheme);
		}

		// If the tuning list is null, a one-slot array stands in, and its empty slot gets the
		// first default name below.
		string[] unlockableThemesForUAUser = TuningDataManager._data._it ?? new string[1];
		int count = unlockableThemesForUAUser.Length;
		if (count>=1 && StringExtensions.IsEmpty(unlockableThemesForUAUser[0])) {
			unlockableThemesForUAUser[0] = "Sonic";
		}
		if (count>=2 && StringExtensions.IsEmpty(unlockableThemesForUAUser[1])) {
			unlockableThemesForUAUser[1] = "GoldenAxe";
		}
			
		// Example with a list of two: the attributed theme makes the count 1, the loop adds the
		// first listed theme not yet unlocked, the count reaches 2 and the loop stops. With no
		// attributed theme, both list entries are added.
		if (count>unlockedMachines.Count) {
			for (int i = 0, l=count; i<l; i++) {
				string machine = unlockableThemesForUAUser[i];
				if (!unlockedMachines.Contains(machine)) {
					Debug.Log("UaTracker: unlocking " + machine);
					anyDirty = true;
					unlockedMachines.Add(machine);
					DataPersister.instance._data.AddStartTheme(machine);
					if (unlockedMachines.Count>=count) {
						break;
					}
				}
			}
		}

		// The lobby tags are refreshed only when something was unlocked and the lobby exists.
		if (anyDirty && UILobby.instance != null) {
			UILobby.instance.ResetTags(true);
		}
	}
}
