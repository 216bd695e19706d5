/*
 * Target platforms, with Test at 0 and the rest numbered 1 to 5 in order.
 */
using UnityEngine;

public enum PlatformType
{
	Test,

	iOS,
	Android,
	Web,
	AndroidWeb,
	AndroidAmazon
}
