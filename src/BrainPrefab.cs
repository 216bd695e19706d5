/*
 * Holds a PlatformResolutionPlatform reference that is set in the Unity inspector.
 */
using UnityEngine;

public class BrainPrefab : MonoBehaviour {
	public PlatformResolutionPlatform _platformResolution;
}
