/*
 * Tracking event categories; values follow declaration order, so adding members at the end keeps
 * every existing number unchanged.
 */
using UnityEngine;


public enum TrackingEventCategory
{
	ftue,
	session,
	play,
	channel,
	purchase,
	spend,
	collect,
	debug,
	settings,
	dialog,
	audio,
	voiceover,
	tournament,
	facebook,
	dynamic_tuning,
	ads,
	free,
	send,
	vip,
	attribution,
	feature,
	iap,
	update,
	tile
}
