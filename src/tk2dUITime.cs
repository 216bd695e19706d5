using UnityEngine;

public static class tk2dUITime
{
	static double lastRealTime;
	private static float _deltaTime = 0.0166666675f;

	public static float deltaTime {
		get {
			return _deltaTime;
		}
	}

	/// <summary>
	/// Seeds the first frame with the largest step Unity allows, before any real-time gap has been
	/// measured.
	/// </summary>
	public static void Init() 
	{
		lastRealTime = Time.realtimeSinceStartup;
		_deltaTime = Time.maximumDeltaTime;
	}
	
	public static void Update()
	{
		double realtime = Time.realtimeSinceStartup;
		if (Time.timeScale < 0.001f) {
			// In case delta time is still required while time scale is set to 0
			_deltaTime = Mathf.Min(0.06666667f, (float)(realtime - lastRealTime));
		} else {
			// Undoes time scaling: at timeScale 0.5 a 0.008 s frame becomes 0.016 s.
			_deltaTime = Time.deltaTime / Time.timeScale;
		}
		// Advance the reference on both paths, so the next paused frame measures only its own gap.
		lastRealTime = realtime;
	}
}
