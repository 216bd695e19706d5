using UnityEngine;

/// <summary>
/// The stencil mask of a symbol's animation: the animation is drawn where the stencil holds its
/// unique id, read through its mask bits. Each reel gets its own id when masks overlap.
/// </summary>
public class FCSymbolMask : MonoBehaviour
{
	public int _uniqueId { get; private set; }
	public int _maskBits { get; private set; } = 255;

	public void SetUniqueId(int uniqueId, int maskBits)
	{
		_uniqueId = uniqueId;
		_maskBits = maskBits;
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
