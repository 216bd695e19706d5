/*
 * Drives a single Spine skeleton through a loop, a cheer and an outro. Awake records the
 * skeleton's starting animation name. OnEnable queues the looping animation on track 0. PlayCheer
 * interrupts with a one-shot cheer and then queues the loop again. PlayOutro does not switch at
 * once: it waits for the next completion event. OnDisable restores the recorded animation so the
 * next enable starts from the same state.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class DancingMonkeySpineController : MonoBehaviour
{
    public SkeletonAnimation _animation;
    public string _loopAnimationName;
    public string _outroAnimationName;
    public string _cheerAnimationName;

    private string _firstAnimation;

    private void Awake()
    {
        // Captured before any track changes so OnDisable can put the skeleton back to its authored
        // starting animation.
        _firstAnimation = _animation.AnimationName;
    }

    private void OnEnable()
    {
        if (_loopAnimationName.IsNotEmpty())
        {
            _animation.state.AddAnimation(0, _loopAnimationName, true, 0);
        }
    }

    public void PlayCheer()
    {
        if (_cheerAnimationName.IsNotEmpty())
        {
            try
            {
                // Errors thrown by Spine here, such as an unknown animation name, are logged
                // rather than propagated to the caller.
                _animation.state.SetAnimation(0, _cheerAnimationName, false);
                _animation.state.AddAnimation(0, _loopAnimationName, true, 0);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }
    }

    public void PlayOutro()
    {
        try
        {
            if (_outroAnimationName.IsNotEmpty())
            {
                // Adds a handler on each call; the outro replaces the current animation only when
                // a track entry next raises Complete.
                _animation.state.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount)
                {
                    _animation.AnimationName = _outroAnimationName;
                };
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }

    private void OnDisable()
    {
        _animation.AnimationName = _firstAnimation;
        // Reset rebuilds the skeleton from the restored AnimationName, dropping the cheer, loop or
        // outro entries left on the state.
        _animation.Reset();
    }
}
