using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class MatFromAtlasTexture
{
	public Material _material;			// Material to apply the atlas texture to
	public Sprite _sprite;				// Sprite/texture to use for the coordinates to apply
	public string _propertyName;		// Shader property name of the texture
	[ReadOnly]
	public Vector2 _scale;				// The atlas's calculated UV scale values: for caching in the SO, otherwise readonly.
	[ReadOnly]
	public Vector2 _offset;				// The atlas's calculated UV offset values. for caching in the SO, otherwise readonly.

	/// <summary>
	/// The sprite must be packed with a rectangular rect. A sprite at x=256 with width 128 in a
	/// 1024 wide atlas gives an offset of 0.25 and a scale of 0.125.
	/// </summary>
	public void SetSpriteTexture()
	{
		if( _sprite == null || _material == null)
			return;

		Rect rect = _sprite.rect;
		
		float spriteX = rect.x / _sprite.texture.width;
		float spriteY = rect.y / _sprite.texture.height;
		
		float spriteW = rect.width / _sprite.texture.width;
		float spriteH = rect.height / _sprite.texture.height;

		_offset = new Vector2(spriteX, spriteY);
		_scale = new Vector2(spriteW, spriteH);
		
		// The property name must exist on the material's shader.
		_material.SetTexture( _propertyName, _sprite.texture );
		_material.SetTextureOffset( _propertyName, new Vector2(spriteX, spriteY) );
		_material.SetTextureScale( _propertyName, new Vector2(spriteW, spriteH) );
	}
}

[CreateAssetMenu]
public class MatFromAtlasTextureContainer : ScriptableObject
{
	[CustomContextMenu("Update Material Textures", "UpdateMaterialTextures")]
	public MatFromAtlasTexture[] entries;
}
