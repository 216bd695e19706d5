/*
 * A 2D trigger whose inspector flags decide what happens to UITileNew objects crossing it.
 * Depending on the flags, it sets visibility, wraps end tiles for infinite scroll, and loads or
 * queues tile art on entry. Non-promo tiles are cleared on exit unless the trigger only loads.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class TileLoadingTrigger : MonoBehaviour
{
	public bool _active = true;
	public bool _addToQueue = false;
	public bool _onlyLoadTiles = false;
	public bool _setTileVisibility = false;
	public bool _triggerInfiniteScroll = false;

	public void SetWidth(float width)
	{
		BoxCollider2D c = GetComponent<BoxCollider2D>();
		c.size = new Vector2(width, c.size.y);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if(!_active)
		{
			return;
		}
		UITileNew tile = other.gameObject.GetComponent<UITileNew>();
		if (tile != null)
		{
			if (_setTileVisibility)
			{
				tile.SetVisibleStatus(true);
			}

			if(_triggerInfiniteScroll)
			{
				// A tile at the last index moves an end sibling with true and one at index 0 with
				// false; in a one-tile lobby only the first branch runs.
				if (tile._siblingIndex == UILobby.instance._tiles.Count - 1)
				{
					UILobby.instance.MoveFirstOrLastSiblingToOtherEnd(true);
				}
				else if (tile._siblingIndex == 0)
				{
					UILobby.instance.MoveFirstOrLastSiblingToOtherEnd(false);
				}
			}
			
			if (!tile._isPromo)
			{
				if (_addToQueue)
				{
					tile._addToQueue = true;
				}
				else
				{
					tile.SetThemeTileArt();
					// Counts tiles whose art loaded directly, as opposed to being queued.
					UILobby.instance._initialTilesInLoadingTrigger++;
				}
			}
		}
	}

	private void OnTriggerExit2D(Collider2D other)
	{
		if (!_active)
		{
			return;
		}

		UITileNew component = other.gameObject.GetComponent<UITileNew>();
		if (component != null)
		{
			if (_setTileVisibility)
			{
				component.SetVisibleStatus(false);
			}
			if (!component._isPromo && !_onlyLoadTiles)
			{
				component.ClearTile(false);
			}
		}
	}
}
