using UnityEngine;

/// <summary>
/// Math for UI motion.
/// </summary>
public static class UIMath
{
	/// <summary>
	/// The fraction of the remaining distance a spring covers in deltaTime seconds: the same
	/// distance whatever the frame rate. Each millisecond moves strength/1000 of what is left, so
	/// strength 8 over 1/30 s covers about 23%. Frames longer than a second count as one second.
	/// </summary>
	public static float SpringLerp(float strength, float deltaTime)
	{
		if (deltaTime > 1f)
		{
			deltaTime = 1f;
		}
		int ms = Mathf.RoundToInt(deltaTime * 1000f);
		float step = Mathf.Clamp01(0.001f * strength);
		return 1f - Mathf.Pow(1f - step, ms);
	}
}
