/*
 * Static holder for one nested status enum, whose values run from 0 to 3.
 */
using UnityEngine;

public static class IncentivizedPush
{

	public enum IncentivizedPushStatus
	{
		HaventSeen,			// 0
		Yes,				// 1
		No,					// 2
		Connected,			// 3
	};
}
