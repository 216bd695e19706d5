/*
 * Social network choices, where None is 0 and Facebook is 1.
 */
using UnityEngine;

public enum SocialNetworkType
{
	None,
	Facebook
}
