/*
 * Resolution choices; FourX is pinned to 4, so OneX, TwoX and FourX have the values 1, 2 and 4.
 */
using UnityEngine;

public enum PlatformResolutionPlatform
{
	AutoDetect,
	OneX,
	TwoX,
	FourX = 4
}
