/*
 * Holds game-wide configuration: identifiers and keys as compile-time constants, plus tunable
 * bonus, VIP and theme values as instance fields. The constructor publishes the newest instance
 * through a static field, so the instance fields can only be read through GameConsts.instance
 * after an object has been created.
 */
using UnityEngine;
using System.Collections.Generic;
 
public class GameConsts {
	
	public const string GCM_PROJECT_NUMBER =  		"YOUR_GCM_PROJECT_NUMBER";
	public const string BUNDLE_ID =  				"com.dorbetor.mobius";
	public const string FB_FAN_PAGE =  				"https://www.facebook.com/DORBETORSlots/";
	public const string FB_APP_ID =  				"YOUR_FACEBOOK_APP_ID";
	public const string PRODUCT_NAME = 				"DORBETOR Slots";
	public const string APPLE_APP_ID =  			"YOUR_APPLE_APP_ID";
	public const string GAME_ID =  					"sga";
	public const string ADJUST_APP_TOKEN = 			"";
	public const string ADJUST_REVENUE_TRACKING_TOKEN = "";
	public const string PUSHWOOSH_APP_CODE = 	 	"YOUR_PUSHWOOSH_APP_CODE";
	public const int INCLUDED_THEMES_IN_BUILD = 	2;
	public const string GOOGLE_IAB_KEY = 			"YOUR_GOOGLE_IAB_PUBLIC_KEY";
	
	public static GameConsts instance;


	/// <summary>
	/// Each construction overwrites the static instance, so the most recently created object is the
	/// one every GameConsts.instance reader sees.
	/// </summary>
	public GameConsts() {
		instance = this;
	}
	
	public int START_KEYS = 1;
	/// <summary>
	/// The field is an unsigned 64-bit type, so this bonus can never be negative.
	/// </summary>
	public System.UInt64 ON_CONNECTED_COIN_BONUS = 5000;
	public string ON_CONNECTED_GIFT_GUID = "fb-connect";
	public int VIP_POINT_GRANT_LEVEL = 8;
	public int VIP_POINT_GRANT_AMOUNT = 100;
	public float FIRST_BONUS_TIME = 900;
	/// <summary>
	/// Starts empty. Themes have to be added at runtime before anything reads them.
	/// </summary>
	public List<string> INITIAL_THEMES = new List<string>();
	public const int INITIAL_THEME_CNT = 1;

	/// <summary>
	/// Starts with no entries, so any lookup by event index fails until entries are added.
	/// </summary>
	public Dictionary<AdjustExtension.EventTokenIndex,string> ADJUST_EVENTS = new Dictionary<AdjustExtension.EventTokenIndex,string>() {
	};
}
