/*
 * Tracking sub-labels numbered by position, with none as the zero default; inserting a member
 * anywhere but the end shifts every later value, for example moving loyalty_stamps off 58.
 */
using UnityEngine;


public enum TrackingEventSub1
{
	none,

	session_complete,
	email,
	fb_request,
	sms,
	coins,
	frame_rate,
	download_time,
	notification,
	fb_feed,
	error,
	rate,
	/// <summary>
	/// adminFix (12) and admin_fix (13) are distinct values, so code that matches on one does not
	/// catch the other.
	/// </summary>
	adminFix,
	admin_fix,
	loading_message,
	download_update,
	pachinko,
	bundle,
	fb_feed_sender,
	fb_feed_clicker,
	fb_request_sender,
	fb_request_clicker,
	promo,
	fb_connect,
	fully_loaded_time,
	startup_time,
	chartboost,
	survey,	
	daily,
	blackjack,
	voiceover,
	info,
	memory_warning,
	dialog,
	start,
	result,
	memory_warning_startup,
	startup_time_native,
	coin_store,
	notification_register,
	age_gate,
	force_odds,
	download,
	changed_guid,
	error_dialog,
	fb_friend_invite,
	faq_update,
	full_screen_window,
	incent_video,		// for Unity Ads
	interstitial,
	offer_wall,
	cloud_sync,
	send,
	fb_canvas_startup_time,
	vip_points,
	attributionchanged,
	migration,
	app_crash,
	loyalty_stamps
}
