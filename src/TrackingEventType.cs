using UnityEngine;


public enum TrackingEventType
{
	None,

	spin,
	feature_win,
	win_freq,
	change_machine,
	change_bet,
	level_up,
	coin_store,
	promo,
	bonus_chest,
	daily_bonus,
	options,
	pay_table,
	scroll,
	connect,
	gift,
	unlock_machine,
	vip_level_up,
	/// <summary>
	/// Still declared, because removing it would renumber tournament (19) and every member after
	/// it.
	/// </summary>
	vip_decay,	// not used since we no longer track downgrade events
	tournament,
	attribution_changed,
	free_spins,
	pachinko,
	excalibur_game,
	grail_pick,
	hourly_bonus,
	out_of_coin,
	ad,
	review,
	piggy_bank,
	mystery_gift,
	game_start,
	winner_bonus,
	mastery_stars,
	purchase_failed,
	special_spins,
	client_perf,	// to report performace over the course of a multiple minutes (but a single session)
	level_up_reward, //Reward you get for leveling up

	/// <summary>
	/// Blank lines only group members. Numbering continues, so received is 38.
	/// </summary>
	received,
	show,
	hide,
	load_theme,
	lobby,
	out_of_coin_v2,
	error,
	info,
	daily_challenge,
	trophy_cards,
	experiment,

	warning,
	verbose,

	timed_quest,

	get_help,

	subscription,
	
	click,

	success,
	fail,

	/// <summary>
	/// A single-round pick game (ProgressivePickGame); excalibur_game is the multi-round one.
	/// </summary>
	boring_game
}
