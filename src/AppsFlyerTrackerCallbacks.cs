/*
 * Keeps one persistent component alive to start AppsFlyer tracking and receive its attribution
 * callbacks. Start configures the SDK and launches a coroutine that requests conversion data every
 * 30 seconds. The first successful conversion callback stops that polling and passes the data to
 * UaTrackerWrapper. GetUaThemeFromConversionData pulls an "ma:" theme token out of that data and
 * checks it against the lobby config. It uploads exactly one attribution event for each call,
 * whether the token is found or not.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Debug = FC.Debug;

public class AppsFlyerTrackerCallbacks : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. UaTrackerWrapper.TuningDataLoaded checks it for null so it never creates a
	/// second copy.
	/// </summary>
	public static AppsFlyerTrackerCallbacks _instance = null;

	void Awake()
	{
		_instance = this;
		GameObject.DontDestroyOnLoad(this);
	}

	void Start()
	{
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
		AppsFlyer.setAppID("YOUR_APP_ID");
		AppsFlyer.trackAppLaunch();
		AppsFlyer.setGCMProjectNumber("YOUR_GCM_PROJECT_NUMBER");
		AppsFlyer.setCustomerUserID(DataPersister.instance._data.guid);
		// The "install" event is sent only when the persisted version number is 1 or less.
		if (DataPersister.instance._data.versionNumber <= 1) {
			AppsFlyerExtension.AppsFlyerTrackingEvent installEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("install");
			installEvent.Send();
		}

		// UaTrackerWrapper._instance must already be set here, or this call throws.
		UaTrackerWrapper._instance.Init();
		StartCoroutine(FetchConversionData());
	}

	private IEnumerator FetchConversionData()
	{
		while (true)
		{
		// The argument matches the name TuningDataLoaded gives the instantiated object, so the
		// SDK's replies reach these callback methods.
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
			yield return new WaitForSeconds(30);
		}
	} 
	
	public void didReceiveConversionData(string conversionData)
	{
		// Ends the 30-second polling loop. It also stops any other coroutine on this component.
		// The error callback below does not stop polling.
		StopAllCoroutines();
		Debug.Log("UaTracker.UaData: " + conversionData);
		UaTrackerWrapper._instance.DidReceiveConversionData(conversionData);
	}

	/// <summary>
	/// Get Ua unlocked theme from conversionData. If theme not found, return null
	/// </summary>
	public static string GetUaThemeFromConversionData(string conversionData)
	{
		string theme = null;
		string foundTheme = null;
		if (conversionData != null) {
			// try to find the theme. Expected theme format it [space]ma:[theme_name]
			// ma:House means unlock house
			var match = Regex.Match(conversionData, @"(^| )ma:(\w+)");
			// if found, check that it is a valid theme
			if (match.Success && match.Groups.Count == 3) {
				theme = match.Groups[2].Value;
				var lobbyConfig = GameSettings.instance.GetThemeLobbyConfig(theme);
				if (lobbyConfig == null) {
					Debug.Log("AppsFlyer.UaTheme: fail! not a valid theme! theme=" + theme);
					// A rejected name is kept so the failure event can report it in sub4.
					foundTheme = theme;
					theme = null;
				}
				else {
					Debug.Log("AppsFlyer.UaTheme: success! theme=" + theme);
					TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.attribution, TrackingEventType.unlock_machine) { success = true, sub3 = theme, val = Time.time, txt_val = conversionData }, true);

				}
			}
		}

		// Reached for null input, no match or an unknown theme. A matched theme is never empty,
		// because the pattern needs at least one word character.
		if (StringExtensions.IsEmpty(theme)) {
			theme = null;
			Debug.Log("AppsFlyer.UaTheme: fail!");
			TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.attribution, TrackingEventType.unlock_machine);
			trackingEvent.success = false;
			trackingEvent.sub3 = theme;
			trackingEvent.sub4 = foundTheme;
			trackingEvent.val = Time.time;
			trackingEvent.txt_val = conversionData;
			TrackingEngine.UploadEvent(trackingEvent, true);
		}
		return theme;
	}
	
	public void didReceiveConversionDataWithError(string error)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got conversion data error = " + error);
	}
	
	public void onAppOpenAttribution(string validateResult)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttribution  = " + validateResult);
	}
	
	public void onAppOpenAttributionFailure(string error)
	{
		Debug.Log("AppsFlyerTrackerCallbacks:: got onAppOpenAttributionFailure error = " + error);
	}
}
