using System;

/// <summary>
/// Members are single bits combined with OR, so AssetBundle | CacheToMemory is 33. Test them with
/// &amp; or HasFlag, and give each new member its own unused bit, starting at 1&lt;&lt;13.
/// </summary>
[Flags]
public enum DownloadFlags
{
	None				= 0,		// Default mode is not to do anything.
	AssetBundle			= 1<<0,		// Downloaded content is to be used as an AssetBundle.
	Texture				= 1<<1,		// Downloaded content is to be used as a texture.
	SpritePacking		= 1<<2,		// Texture is a spritepacking.
	External			= 1<<3,		// Downloaded content is to be used as a non asset bundle, non texture resource.
	CacheToDisk			= 1<<4,		// Downloaded content is to be cached to disk. Please be very judicious in the usage of this flag. Misuse can blow up memory.
	CacheToMemory		= 1<<5,		// Downloaded content is to be cached to memory.
	DownloadOneAtATime	= 1<<6,		// Please NEVER use this flag unless you really have to.
	Promo				= 1<<7,		// These are assets that are to be loaded for the Promotions.
	Theme				= 1<<8,		// These are themed assets that will be cached/removed based on theme selection.
	Background			= 1<<9,		// These are background asset that are to be cached to memory only.
	LobbyCard			= 1<<10,	// These are lobby card assets that are to be cached to memory only and are themed.
	RawBytes			= 1<<11,	// This would mean that the Downloaded content is a raw byte buffer and any assetBundle/texture/resource particulars aren't to be applied.
	DeleteOldContent	= 1<<12,	// This would imply that any older versions downloaded should be deleted when a new download comes through.
}
