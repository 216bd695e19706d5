/*
 * Plays an in, idle, out sequence on a list of Spine skeletons, each with its own animation names.
 * Start waits one frame, then runs the phases in turn. Each phase clears every skeleton's tracks,
 * sets that phase's animation on track 0 and waits its serialized time, so phase length comes from
 * these times and not from the animations. Only idle loops. With autoDestruct set, the object
 * destroys itself after out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class InIdleOutSpineAnimation : MonoBehaviour
{
    /// <summary>
    /// With a time of 0, a phase still lasts one frame before the next phase clears its animation.
    /// </summary>
    [SerializeField]
    private float _inTime = 0.0f;
    [SerializeField]
    private float _idleTime = 0.0f;
    [SerializeField]
    private float _outTime = 0.0f;
    [SerializeField]
    private bool _autoDestruct = false;

    [System.Serializable]
    public class SpineAnimationSetup
    {
        public SkeletonAnimation _animation;
        public string _in;
        public string _idle;
        public string _out;
    }

    /// <summary>
    /// Entries whose SkeletonAnimation is null are skipped in every phase.
    /// </summary>
    [SerializeField] private List<SpineAnimationSetup> _animations = new List<SpineAnimationSetup>();

	#region MonoBehaviour implementation
	
    private IEnumerator Start()
    {
        yield return null;

        // run the animation
        yield return StartCoroutine(In(_inTime));
        yield return StartCoroutine(Idle(_idleTime));
        yield return StartCoroutine(Out(_outTime));

        if(_autoDestruct)
        {
            Destroy(gameObject);
        }
    }

    #endregion

    private IEnumerator In(float animTime)
    {
        int i = 0, n = _animations.Count;
        while (i < n)
        {
            SpineAnimationSetup anim = _animations[i];
            if (anim._animation != null)
            {
                // Clearing first makes AddAnimation start the new animation at once instead of
                // queuing it behind the previous phase's animation.
                anim._animation.state.ClearTracks();
                anim._animation.state.AddAnimation(0, anim._in, false, 0f);
            }
            i++;
        }

        yield return new WaitForSeconds(animTime);
    }

    private IEnumerator Idle(float animTime)
    {
        int i = 0, n = _animations.Count;
        while (i < n)
        {
            SpineAnimationSetup anim = _animations[i];
            if (anim._animation != null)
            {
                anim._animation.state.ClearTracks();
                // Idle loops so it fills the whole idle time; in and out play once.
                anim._animation.state.AddAnimation(0, anim._idle, true, 0f);
            }
            i++;
        }

        yield return new WaitForSeconds(animTime);
    }

    private IEnumerator Out(float animTime)
    {
        int i = 0, n = _animations.Count;
        while (i < n)
        {
            SpineAnimationSetup anim = _animations[i];
            if (anim._animation != null)
            {
                anim._animation.state.ClearTracks();
                anim._animation.state.AddAnimation(0, anim._out, false, 0f);
            }
            i++;
        }

        yield return new WaitForSeconds(animTime);
    }
}
