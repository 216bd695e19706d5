/*
 * Gives static access to an Android device identifier through Unity's Java bridge and the current
 * activity. It prefers the advertising ID and falls back to the secure-settings android_id. Both
 * lookups turn any exception into null. It also defines numbered event tokens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public static class AdjustExtension
{

	/// <summary>
	/// Values are grouped by hundreds: 0 for revenue, 100s for spins, 200s for levels, 300s for bet
	/// levels. Because level8 is 207, the 200s don't follow level order.
	/// </summary>
	public enum EventTokenIndex{
		revenue = 0,
		spin1 = 100,
		spin10 = 101,
		spin20 = 102,
		spin50 = 103,
		spin100 = 104,
		level2 = 200,
		level3 = 201,
		level5 = 202,
		level7 = 203,
		level10 = 204,
		level15 = 205,
		level20 = 206,
		level8 = 207,
		betlevel1 = 300,
		betlevel2 = 301,
		betlevel3 = 302,
		betlevel4 = 303,
		betlevel5 = 304
	}

	public static string deviceUniqueIdentifier
	{
		get
		{
			var advertisingId = AdvertisingId;
			// When IsEmpty reports the advertising ID empty, android_id is returned instead, which
			// is itself null if its lookup threw.
			if (advertisingId.IsEmpty())
			{
				return AndroidId;
			}
			else
			{
				return advertisingId;
			}
		}
	}

	public static string AdvertisingId
	{
		get
		{
		try
		{
	        // Get Current Activity
	        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
	        AndroidJavaClass androidIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
	        AndroidJavaObject advertisingIdInfo = androidIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
			return advertisingIdInfo.Call<string>("getId").ToString();
		}
		catch
		{
			return null;
		}
		}
	}
	
	public static string AndroidId
	{
		get
		{
		try
		{
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaObject secureSettings = new AndroidJavaObject("android.provider.Settings$Secure");
			return secureSettings.CallStatic<string>("getString", contentResolver, "android_id");
		}
		catch
		{
			return null;
		}
		}
	}
}
