/*
 * Plays a looping idle animation each time the object is enabled. Hide plays the hide animation
 * once and deactivates the object when a track completes.
 */
using Spine.Unity;
using UnityEngine;

public class SpineShowHideAnimHelper : MonoBehaviour
{
    public SkeletonAnimation _anim;
    public string _idleAnimName;
    public string _hideAnimName;

    void OnEnable()
    {
        // Reset comes before queuing so the idle animation starts on a freshly reset skeleton.
        _anim.Reset();
        Spine.AnimationState animState = _anim.state;
        if(animState != null)
        {
            animState.AddAnimation(0, _idleAnimName, true, 0);
        }
    }
    
    public void Hide()
    {
        _anim.state.SetAnimation(0, _hideAnimName, false);
        // The handler runs on any completion event of this animation state and deactivates the
        // object.
        _anim.state.Complete += delegate(Spine.AnimationState state, int index, int count) { this.gameObject.SetActive(false); };
    }
}
