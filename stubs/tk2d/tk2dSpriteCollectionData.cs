// Stand-in for 2D Toolkit (tk2d): a sprite collection, its sprites looked up by index or name.
// No atlas is loaded: a collection holds the definitions it is given.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public bool premultipliedAlpha;
	public Material material;

	/// <summary>
	/// A name no sprite has gives 0, the first sprite.
	/// </summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		return 0;
	}

	public bool IsValidSpriteId(int id)
	{
		return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
	}
}
