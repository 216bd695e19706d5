using UnityEngine;

/// <summary>
/// Scales an object made for one screen shape to the device's: an object built for widescreen
/// shrinks on narrower screens, one built for tablets grows on wider ones.
/// </summary>
public class AspectRatioScaler : MonoBehaviour
{
	public bool _builtForWidescreen = true;

	public void Awake()
	{
		float scale = _builtForWidescreen ? Brain._aspectRatioMultiplierToWidescreen : Mathf.Max(1f, Brain._aspectRatio / Brain.ASPECT_RATIO_FOR_IPAD);
		transform.localScale *= scale;
	}

	/// <summary>
	/// Where the screen lies between widescreen (0) and tablet (1); the slot machine counts as
	/// widescreen from a wider ratio than the lobby.
	/// </summary>
	public static float GetLerpRatio(bool slotMachine)
	{
		float widescreen = slotMachine ? Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE : Brain.ASPECT_RATIO_FOR_WIDESCREEN;
		return Mathf.Clamp01((Brain._aspectRatio - widescreen) / (Brain.ASPECT_RATIO_FOR_IPAD - widescreen));
	}
}
