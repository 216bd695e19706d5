/*
 * On enable, reads the last spin's multiplier under _mechanicKey and chooses a Spine skin and
 * animation set. A multiplier above 1 selects skin "x" plus the multiplier, for example 2 gives
 * "x2", with the multiplier animation names. Otherwise it uses "default" with the normal names.
 * When skin objects are assigned, only the object whose _animationNamesMult entry equals the skin
 * name is activated. Otherwise each SkeletonAnimation is reset to the skin and loops its animation
 * on track 0. Nothing happens before any spin result exists.
 */
using UnityEngine;

public class WildMultiplierSpineAnimationSkin : MonoBehaviour
{
    public SkeletonAnimation[] _animations;
    public GameObject[] _skinObjects;
    public string[] _animationNamesMult;
    public string[] _animationNamesNormal;
    public string _mechanicKey;

    void OnEnable()
    {
        if (SlotMachine.instance._lastSpinResultSummary != null)
        {
            float multiplier;
            SlotMachine.instance._lastSpinResultSummary.TryGetMechanicData(_mechanicKey, out multiplier);
            string skin = "default";
            string[] animationNames = _animationNamesNormal;

            if (multiplier > 1)
            {
                skin = "x" + multiplier;
                animationNames = _animationNamesMult;
            }

            if (_skinObjects.Length > 0)
            {
                // The loop runs over _animationNamesMult and indexes _skinObjects in parallel, so
                // in this mode each entry must be a skin name such as "x2", and _skinObjects needs
                // at least as many entries.
                for (int i = 0; i < _animationNamesMult.Length; i++)
                {
                    _skinObjects[i].SetActive((_animationNamesMult[i] == skin));
                }
            }
            else
            {
                for (int i = 0; i < _animations.Length; i++)
                {
                    _animations[i].initialSkinName = skin;
                    // Reset applies initialSkinName, so the skin takes effect before the animation
                    // is set.
                    _animations[i].Reset();

                    // Animation names are optional per index; a SkeletonAnimation without a name
                    // keeps only the skin change.
                    if (animationNames != null && i < animationNames.Length)
                    {
                        _animations[i].state.SetAnimation(0, animationNames[i], true);
                    }
                }
            }
        }
    }
}
