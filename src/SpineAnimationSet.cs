/*
 * When the object is enabled or disabled, as chosen by the flags, resets each assigned Spine
 * skeleton animation and starts the named animation on track 0.
 */
using Spine.Unity;
using UnityEngine;

public class SpineAnimationSet : MonoBehaviour
{
    public SkeletonAnimation[] _spineAnimations;
    public string _animNameToSet;
    public bool _onEnable;
    public bool _onDisable;
    
    void OnEnable()
    {
        if(_onEnable)
        {
            SetAnims();
        }
    }
    
    void OnDisable()
    {
        if(_onDisable)
        {
            SetAnims();
        }
    }

    void SetAnims()
    {
        foreach(var anim in _spineAnimations)
        {
            if(anim != null)
            {
                anim.Reset();
                // The loop setting comes from each skeleton's own loop field, not from this
                // component.
                anim.state.SetAnimation(0, _animNameToSet, anim.loop);
            }
        }
    }
}
