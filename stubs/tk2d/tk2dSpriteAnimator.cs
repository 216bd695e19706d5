// Stand-in for 2D Toolkit (tk2d): plays a sprite's frame clip. No clip data is loaded and nothing
// is drawn, so playing, stopping and advancing the clip change nothing.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public void Play()
	{
	}

	public void StopAndResetFrame()
	{
	}

	public virtual void LateUpdate()
	{
	}

	public void UpdateAnimation(float deltaTime)
	{
	}
}
