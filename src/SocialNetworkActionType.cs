/*
 * Four social actions, Send through FreeGift, numbered 0 to 3.
 */
using UnityEngine;

public enum SocialNetworkActionType
{
	Send,
	Askfor,
	Invite,
	FreeGift,
}
