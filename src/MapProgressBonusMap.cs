/*
 * Shows the bonus map as a row of steps and animates progress to the newly reached step. Init
 * marks the current step and every later step as not reached, and can reveal the current step
 * after a delay. It also scales the whole map in and plays a sound. Hide shrinks the map and
 * destroys it. Init is meant to be called once on a fresh instance, and Hide is called later by
 * the owner.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapProgressBonusMap : MonoBehaviour
{
    [Serializable]
    public class MapStep
    {
        public Image _stepArt;
        public SkeletonAnimation _anim;
        public string _showAnim;
        public string _activeStatic;
        public string _inactiveStatic;
        public Transform _t;
    }

    // Config vars
    public MapStep[] _steps;
    public Transform _smallStepAnimPrefab;
    public GameObject _overlayButton;
    public Color _greyColor;
    public float _animDelay;
    public FCSoundClip _smallStepSound;
    public FCSoundClip _bigStepSound;
    public FCSoundClip _showHideSound;

    // Public
    public void Init(int currentStep, bool doRevealAnim)
    {
        // -1 means the last index. With 5 steps this gives 4, so only step 4 shows as not reached,
        // and any reveal plays on step 4.
        if (currentStep == -1) { currentStep = _steps.Length - 1; }

        // Set all steps to show correctly
        for (int i = 0, length = _steps.Length; i < length; i++)
        {
            // Steps before currentStep keep their prefab look. Steps at or after it use the
            // looping inactive animation, or grey-tinted art when they have no animation.
            if (i >= currentStep)
            {
                if (_steps[i]._anim != null)
                {
                    _steps[i]._anim.state.SetAnimation(0, _steps[i]._inactiveStatic, true);
                }
                else
                    _steps[i]._stepArt.color = _greyColor;
            }
        }

        // If we need to play a reveal anim then set it to grey and play the animation
        if (doRevealAnim)
        {
            // The overlay button stays off while the reveal runs. Without a reveal it is shown at
            // once.
            _overlayButton.SetActive(false);

            // The closure reads currentStep after the -1 adjustment, so it must be a valid index
            // into _steps.
            HelperMethods.CallAfterDelay(() => 
            {
                if (_steps[currentStep]._anim != null)
                {
                    _steps[currentStep]._anim.state.SetAnimation(0, _steps[currentStep]._showAnim, false);
                    AudioPlayer.instance.PlaySoundEffect(_bigStepSound);
                }
                else
                { 
                    // The art is made transparent because the spawned small-step effect under _t
                    // takes its place.
                    _steps[currentStep]._stepArt.color = Color.clear;

                    FCUtils.InstantiateAsChild(_smallStepAnimPrefab, _steps[currentStep]._t);

                    AudioPlayer.instance.PlaySoundEffect(_smallStepSound);
                }
            }, _animDelay);
        }
        else
        {
            _overlayButton.SetActive(true);
        }

        // Play show anim
        transform.DOScale(0.5f, 0.3f).From();
        AudioPlayer.instance.PlaySoundEffect(_showHideSound);
    }

    public void Hide()
    {
        // The object is destroyed when the tween completes, so callers must not use the map
        // afterwards.
        transform.DOScale(0.2f, 0.1f).OnComplete(() =>
        {
            Destroy(gameObject);
        }); 
    }
}
