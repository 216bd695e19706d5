/*
 * Queues a list of Spine animations on track 0 each time the object is enabled, and can jump
 * straight to the last one.
 */
using UnityEngine;

public class ConsecutiveSpineAnimations : MonoBehaviour
{
	public SkeletonAnimation _anim;
	public bool _loopFinal;
	public string[] _animationNames;
	
	void OnEnable()
	{
		_anim.Reset();
		Spine.AnimationState state = _anim.state;
		if (state != null)
		{
			for (int i = 0, len = _animationNames.Length; i < len; i++)
			{
				// Only the last queued animation can loop; all earlier ones play once so the queue
				// can advance.
				bool loop = _loopFinal && i == len - 1;
				state.AddAnimation(0, _animationNames[i], loop, 0);
			}
		}
	}
	
	public void SkipToFinal()
	{
		Spine.AnimationState state = _anim.state;
		if (state != null)
		{
			string animationName = _animationNames[_animationNames.Length-1];
			// Track 0 is cleared and restarted only when something other than the final animation
			// is playing, so a final animation already running is not restarted.
			if (state.GetCurrent(0).Animation.Name != animationName)
			{
				state.ClearTracks();
				state.SetAnimation(0, animationName, _loopFinal);
			}
		}
	}
}
