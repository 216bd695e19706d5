/*
 * Detaches and later reattaches sprites by name on a UI Image, an InlineGraphicManager or a
 * SpriteRenderer. Both methods check these components in the same order and act only on the first
 * one found. UnlinkSprite stores the current sprite or sprite asset name and clears the reference.
 * Awake looks that name up in UiManager.instance._removedSprites and assigns the result back.
 */
using FC;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = FC.Debug;

public class GlobalSpriteRelinker : MonoBehaviour
{
	public string _spriteName;

	private void Awake()
	{
		// Returns early unless _spriteName passes IsNotEmpty, so the components are left
		// untouched.
		if (!_spriteName.IsNotEmpty()) return;

		var image = GetComponent<Image>();
		if (image != null)
		{
			Sprite sprite = UiManager.instance._removedSprites.GetSprite(_spriteName);
			image.sprite = sprite;
			return;
		}

		var inlineGfxMngr = GetComponent<InlineGraphicManager>();
		if (inlineGfxMngr != null)
		{
			var spriteAsset = UiManager.instance._removedSprites.GetSpriteAsset(_spriteName);
			inlineGfxMngr.spriteAsset = spriteAsset;
			// Reads spriteSheet from the asset assigned just above, so these two lines must stay
			// in this order.
			inlineGfxMngr.inlineGraphic.texture = inlineGfxMngr.spriteAsset.spriteSheet;
			return;
		}

		var spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			Sprite sprite = UiManager.instance._removedSprites.GetSprite(_spriteName);
			spriteRenderer.sprite = sprite;
		}
	}

	public void UnlinkSprite()
	{
		try
		{
			var image = GetComponent<Image>();
			if (image != null)
			{
				// The name is stored before the sprite is cleared, because Awake needs it for the
				// lookup.
				_spriteName = image.sprite.name;
				image.sprite = null;
				Debug.Log($"GlobalSpriteRelinker:UnlinkSprite: Removed {_spriteName} from {transform.GetFullHierarchyPath()}");
				return;
			}

			var inlineGfxMngr = GetComponent<InlineGraphicManager>();
			if (inlineGfxMngr != null)
			{
				_spriteName = inlineGfxMngr.spriteAsset.name;
				// Clears the texture as well as the asset, so the graphic no longer refers to the
				// old sheet.
				inlineGfxMngr.inlineGraphic.texture = null;
				inlineGfxMngr.ClearSpriteAsset();
				Debug.Log($"GlobalSpriteRelinker:UnlinkSprite: Removed {_spriteName} from {transform.GetFullHierarchyPath()}");
				return;
			}

			var spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer != null)
			{
				_spriteName = spriteRenderer.sprite.name;
				spriteRenderer.sprite = null;
				Debug.Log($"GlobalSpriteRelinker:UnlinkSprite: Removed {_spriteName} from {transform.GetFullHierarchyPath()}");
			}
		}
		catch
		{
			// Logs the object's hierarchy path so the failing object can be found, then rethrows
			// so the caller still sees the exception.
			Debug.Log($"GlobalSpriteRelinker:UnlinkSprite: failed. this={transform.GetFullHierarchyPath()}");
			throw;
		}
	}
}
