/*
 * Serializable per-level badge and banner sprites, set in the inspector.
 */
using UnityEngine;

public class VipLevelSprites : MonoBehaviour
{
	[System.Serializable]
	public class LevelSprites
	{
		public Sprite _badge;
		public Sprite _smallBanner;
		public Sprite _largeBanner;
	}

	public LevelSprites[] _levelSprites;
}
