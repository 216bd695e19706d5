/*
 * Marks a UITileNew that enters this trigger as the lobby's centered theme, using its sibling
 * index.
 */
using UnityEngine;

public class MiddleTileTrigger : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D other)
	{
		UITileNew component = other.gameObject.GetComponent<UITileNew>();
		if (component != null)
		{
			UILobby.instance._currentCenteredTheme = component._siblingIndex;
		}
	}
}
