// Stand-in for 2D Toolkit (tk2d): plays a sprite's frame clip. No clip data is loaded, so it only
// keeps whether it plays and the clip time, which the host loop advances.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public bool playAutomatically;

	public bool Playing { get; private set; }
	public float ClipTimeSeconds { get; private set; }

	void Start()
	{
		if (playAutomatically) Play();
	}

	public void Play()
	{
		Playing = true;
		ClipTimeSeconds = 0;
	}

	public void StopAndResetFrame()
	{
		Playing = false;
		ClipTimeSeconds = 0;
	}

	public virtual void LateUpdate()
	{
		UpdateAnimation(Time.deltaTime);
	}

	public void UpdateAnimation(float deltaTime)
	{
		if (Playing) ClipTimeSeconds += deltaTime;
	}
}
