/*
 * Tracking sub-labels numbered by position from none at 0; dropping error (26) would move screen
 * from 27 to 26, along with every member after it.
 */
using UnityEngine;


public enum TrackingEventSub2
{
	none,

	level_up,
	invite,
	enter_game,
	spin,
	wins,
	sound,
	music,
	unlock,
	gift,
	prize_wheel,
	hand,
	doubledown,
	options,
	notification,
	upgrade_chest,
	lobby,
	left_bar,
	top_bar,
	history,
	result,
	identity,
	ranking,
	bet,
	tournament,
	not_tournament,
	error,	//no longer used, only needed to maintain enum order
	screen,
	connected,
	login,
	required,
	optional,
	availability,
	finished,
	got_coins,
	interstitial,
	button,
	collect_bonus,
	connect_gift,
	friends,
	return_gift,
	collect_daily,
	decay,
	purchase,
	ooc,
	bet_reduction,
	quit,
	vippromo
}
