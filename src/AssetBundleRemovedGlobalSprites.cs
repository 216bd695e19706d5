/*
 * Finds sprites and sprite assets by name in two serialized arrays. Each hit is cached in a
 * dictionary that is created lazily, so later lookups for that name skip the linear scan. A miss
 * is never cached, so it logs an error and returns null on every call. The TryAdd methods append
 * an item only when the same object is not already in its array.
 */
using FC;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[CreateAssetMenu]
public class AssetBundleRemovedGlobalSprites : ScriptableObject
{
	public Sprite[] _sprites;

	public SpriteAsset[] _spriteAssets;

	private Dictionary<string, Sprite> _spriteMap;

	private Dictionary<string, SpriteAsset> _spriteAssetMap;

	public Sprite GetSprite(string spriteName)
	{
		// The cache holds only names that were found before, so a name missing from it still needs
		// the array scan below.
		if (_spriteMap != null && _spriteMap.TryGetValue(spriteName, out Sprite value))
		{
			return value;
		}
		for (int i = 0; i < _sprites.Length; i++)
		{
			// The first element whose name matches wins, so a later duplicate name is never
			// returned.
			if (_sprites[i].name == spriteName)
			{
				if (_spriteMap == null)
				{
					_spriteMap = new Dictionary<string, Sprite>();
				}
				// Add cannot hit an existing key here, because this point is reached only after
				// the cache lookup failed for this name.
				_spriteMap.Add(spriteName, _sprites[i]);
				return _sprites[i];
			}
		}
		global::FC.Debug.LogError("AssetBundleRemovedGlobalSprites.GetSprite: Sprite not found! Name: " + spriteName);
		return null;
	}

	public SpriteAsset GetSpriteAsset(string spriteAssetName)
	{
		if (_spriteAssetMap != null && _spriteAssetMap.TryGetValue(spriteAssetName, out SpriteAsset value))
		{
			return value;
		}
		for (int i = 0; i < _spriteAssets.Length; i++)
		{
			if (_spriteAssets[i].name == spriteAssetName)
			{
				if (_spriteAssetMap == null)
				{
					_spriteAssetMap = new Dictionary<string, SpriteAsset>();
				}
				_spriteAssetMap.Add(spriteAssetName, _spriteAssets[i]);
				return _spriteAssets[i];
			}
		}
		global::FC.Debug.LogError("AssetBundleRemovedGlobalSprites.GetSpriteAsset: SpriteAsset not found! Name: " + spriteAssetName);
		return null;
	}

	public void TryAddSprite(Sprite sprite)
	{
		// Duplicates are matched by object, not by name, so a different sprite with an equal name
		// is still appended.
		for (int i = 0; i < _sprites.Length; i++)
		{
			if (_sprites[i] == sprite)
			{
				return;
			}
		}
		// The array grows by exactly one slot per new item. The name cache is left untouched, and
		// the next GetSprite finds the new item by scanning.
		Array.Resize(ref _sprites, _sprites.Length + 1);
		_sprites[_sprites.Length - 1] = sprite;
		global::FC.Debug.Log("AssetBundleRemovedGlobalSprites.TryAddSprite: " + sprite.name + " is new, adding to array.");
	}

	public void TryAddSpriteAsset(SpriteAsset asset)
	{
		for (int i = 0; i < _spriteAssets.Length; i++)
		{
			if (_spriteAssets[i] == asset)
			{
				return;
			}
		}
		Array.Resize(ref _spriteAssets, _spriteAssets.Length + 1);
		_spriteAssets[_spriteAssets.Length - 1] = asset;
		global::FC.Debug.Log("AssetBundleRemovedGlobalSprites.TryAddSpriteAsset: " + asset.name + " is new, adding to array.");
	}
}
