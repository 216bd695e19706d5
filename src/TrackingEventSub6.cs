using UnityEngine;


public enum TrackingEventSub6
{
	none,

	NewUser,
	click,
	send,
	/// <summary>
	/// ToString returns names with their exact case, so USD, DAU and NewUser come out verbatim.
	/// </summary>
	USD,
	on,
	off,
	yes,
	no,
	later,
	claim,
	view,
	win,
	open,
	close,
	voice,
	novoice,
	reset,
	DAU,
	coin,
	gem,
	expand,
	collapse,
	rank,	// for ranking up or down in the lobby
	exp,	// for exp earn, sub5 is exp amount
	skip,
	spin,	// set the freeSpin count
	show_begin,
	show_end,
	fail,
	success,
	review,
	feedback_click,	// for submitting Feedback so we can track conversions rate
	alternate_download,
	prize_display,
	hide,
	complete
}
