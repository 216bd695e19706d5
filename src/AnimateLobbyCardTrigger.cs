/*
 * Turns animation on for any UITileNew found under a 2D collider while it overlaps this trigger,
 * and turns it off again when the collider leaves.
 */
using UnityEngine;

public class AnimateLobbyCardTrigger : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		UITileNew component = other.gameObject.GetComponentInChildren<UITileNew>();
		if (component != null)
		{
			component.ToggleAnimationAllowed(true);
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		UITileNew component = other.gameObject.GetComponentInChildren<UITileNew>();
		if (component != null)
		{
			component.ToggleAnimationAllowed(false);
		}
	}
}
