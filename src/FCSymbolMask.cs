using UnityEngine;

/// <summary>
/// The stencil mask of a symbol's animation: the renderers under it draw where the stencil holds
/// their unique id, read through the mask bits. Each reel gets its own id when masks overlap.
/// </summary>
public class FCSymbolMask : MonoBehaviour
{
	private static int _stencilRefId;
	private static int _stencilReadMaskId;

	/// <summary>
	/// Looks up the stencil properties of the mask shaders once, at start-up.
	/// </summary>
	public static void CacheShaderProperties()
	{
		_stencilRefId = Shader.PropertyToID("_Stencil");
		_stencilReadMaskId = Shader.PropertyToID("_StencilReadMask");
	}

	public void SetUniqueId(int uniqueId, int maskBits)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material material in r.sharedMaterials)
			{
				if (material != null)
				{
					material.SetInt(_stencilRefId, uniqueId);
					material.SetInt(_stencilReadMaskId, maskBits);
				}
			}
		}
	}

	/// <summary>
	/// 1 for every reel when masks don't overlap (one shared mask); otherwise reel + 1.
	/// </summary>
	public static int GetMaskIdForReel(int reelId, bool overlappingMasks, GameObject go = null, bool useReelIdAsMaskMod = false)
	{
		if (reelId < 0)
		{
			FC.Debug.LogError("FCSymbolMask: no reel for " + (go != null ? go.name : "mask"));
			return 1;
		}
		return overlappingMasks || useReelIdAsMaskMod ? reelId + 1 : 1;
	}
}
