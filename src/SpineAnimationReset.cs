/*
 * Resets the listed Spine skeleton animations, then the listed skeleton utility bones, when the
 * object is disabled or enabled, as chosen by the two flags.
 */
using Spine.Unity;
using UnityEngine;

public class SpineAnimationReset : MonoBehaviour
{
    public SkeletonAnimation[] _spineAnimations;
    public SkeletonUtilityBone[] _bones;
    public bool _onDisable;
    public bool _onEnable;

    void OnDisable()
    { 
        if(_onDisable)
        {
            Reset();
        }
    }

    void OnEnable()
    {
        if(_onEnable)
        {
            Reset();
        }
    }

    void Reset()
    {
        // The animation array has no null check, unlike the bone array below, so it must be
        // assigned.
        for(int animIndex=0, animLen = _spineAnimations.Length; (animIndex<animLen); animIndex++)
        {
            _spineAnimations[animIndex].Reset();
        }

        // Bones are optional; a null or empty array skips this step.
        if(_bones != null && _bones.Length > 0)
        {
            for(int boneIndex=0, boneLen=_bones.Length; (boneIndex<boneLen); boneIndex++)
            {
                _bones[boneIndex].Reset();
            }
        }
    }
}
