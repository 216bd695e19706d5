/*
 * Base for per-symbol art lookups; every getter returns null unless a subclass overrides it.
 */
using UnityEngine;

public class SymbolArtProvider : MonoBehaviour
{
	public virtual Sprite GetNormalSprite()
	{
		return null;
	}
	
	public virtual Sprite GetHighlightSprite()
	{
		return null;
	}
	
	public virtual Sprite GetBlurredSprite()
	{
		return null;
	}
}
