/*
 * Runs one big-win presentation through the In, Idle and Out phases of a BigWinAnimator. In sets
 * up the win amount and the scale. It then either pops the popup in with a scale tween, when the
 * title's Spine object is inactive, or queues up to three title animations and starts the
 * particles. OnSkip jumps the title to its last stage. Out either squashes the popup or hides the
 * title and stops emission. Idle only records the click flag that Out passes on.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class SonicBigWinAnimator : BigWinAnimator
{
    [SerializeField]
    private BigWinTextTitle _title;

    [SerializeField]
    private float _tabletSizeAdjustment = 1f;

    [SerializeField]
    private SpineAnimation _animation;

    [SerializeField]
    private string _inAnimation;

    [SerializeField]
    private string _in2Animation;

    [SerializeField]
    private string _in3Animation;

    [SerializeField]
    private string _outAnimation;

    [SerializeField]
    private float _anim2StartTime=3f;

    [SerializeField]
    private float _anim3StartTime= 6;

    [SerializeField]
    private GameObject _winAmount;

    [SerializeField]
    private ParticleSystem[] _fx;

    [SerializeField]
    private float _anim1StartTime;

    private bool _clicked;

    private SlotMachine _slotMachine;

    private WinAreaAnimator _winAreaAnimator;

    private Vector3 _startPos;

    private float _betAreaAlpha;

    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
    {
        _slotMachine = SlotMachine.instance;

        if (!msg._fiveInARow)
        {
            FCUtils.SafeSetStatus(_winAmount, true);
            // On wins other than five-in-a-row, any WinAreaAnimator under the slot UI is stopped
            // at once.
            WinAreaAnimator anim = _slotMachine._uiManagerSlotMachine.GetComponentInChildren<WinAreaAnimator>();
            if (anim != null)
            {
                anim.StopInstant();
            }
        }
        else
        {
            FCUtils.SafeSetStatus(_winAmount, false);
        }

        if (!Brain._widescreen)
        {
            // Multiplies the current scale, so a 0.9 adjustment on scale 1 gives 0.9.
            bigWinT.localScale = bigWinT.localScale * _tabletSizeAdjustment;
        }

        if (_title._spineAnimation != null && !_title._spineAnimation.gameObject.activeSelf)
        {
            // The adjusted scale becomes the target; the popup grows from 0.1 after a 0.1 s delay,
            // and OutBack overshoots briefly before it settles.
            var targetScale = bigWinT.localScale;
            bigWinT.localScale = new Vector3(0.1f, 0.1f, 1);
            yield return bigWinT.DOScale(targetScale, 0.15f).SetEase(Ease.OutBack).SetDelay(0.1f).WaitForCompletion(); ;
            yield break;
        }

        if (_title._spineAnimation != null)
        {
            if (_title._spineAnimation.state != null)
            {
                // Stages queue on track 0 in order after clearing; an empty name just drops that
                // stage while the others keep their own inspector delays.
                _title._spineAnimation.state.ClearTracks();
                if (!string.IsNullOrEmpty(_inAnimation))
                {
                    _title._spineAnimation.state.AddAnimation(0, _inAnimation, false, _anim1StartTime);
                }
                if (!string.IsNullOrEmpty(_in2Animation))
                {
                    _title._spineAnimation.state.AddAnimation(0, _in2Animation, false, _anim2StartTime);
                }
                if (!string.IsNullOrEmpty(_in3Animation))
                {
                    _title._spineAnimation.state.AddAnimation(0, _in3Animation, false, _anim3StartTime);
                }
            }
            else
            {
                // Without an animation state, only the starting animation name is set.
                _title._spineAnimation.AnimationName = _inAnimation;
            }
        }
        
        ShowFX();

        // The phase lasts the title's configured in-time, whatever the length of the queued
        // animations.
        yield return new WaitForSeconds(_title._animationInTime);
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
    {
        _clicked = clicked;
        yield break;
    }

    public override void OnSkip()
    {
        if (_title._spineAnimation != null)
        {
            // set loop animation to complete immediately
            string completeAnim = _inAnimation;

            // The final stage is the last non-empty name of in3, in2 and in; for example, with in2
            // set and in3 empty, in2 is chosen.
            if (_in3Animation.IsNotEmpty())
            {
                completeAnim = _in3Animation;
            } else if (_in2Animation.IsNotEmpty())
            {
                completeAnim = _in2Animation;
            }

            // The switch happens only when track 0 is playing something other than the final
            // stage, so skipping during it doesn't restart it.
            if (_title._spineAnimation.state != null &&
                _title._spineAnimation.state.GetCurrent(0) != null &&
                _title._spineAnimation.state.GetCurrent(0).animation.name != completeAnim)
            {
                _title._spineAnimation.state.ClearTracks();
                _title._spineAnimation.state.SetAnimation(0, completeAnim, false);
            }
        }
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        if (_title._spineAnimation != null && !_title._spineAnimation.gameObject.activeSelf)
        {
            var targetScale = bigWinT.localScale;
            // Keeps x and z and collapses y to zero, eased with InBack.
            targetScale.y = 0;
            yield return bigWinT.DOScale(targetScale, animTime).SetEase(Ease.InBack).WaitForCompletion();
            yield break;
        }

        _title.Hide(_clicked ? 0 : -1);
        HideFX();
        yield return new WaitForSeconds(_title._animationOutTime);
    }

    /// <summary>
    /// Returns the WinAreaAnimator on the first WinAreaUIPlugin among the CustomUIPlugins
    /// instances, or null if there is no view or no such plugin.
    /// </summary>
    private WinAreaAnimator GetWinAreaAnimator()
    {
        CustomUIPlugins customUIPlugins = _slotMachine.GetMechanicsView<CustomUIPlugins>();
        if (customUIPlugins != null)
        {
            foreach (UIPlugin instance in customUIPlugins._instances)
            {
                if (instance is WinAreaUIPlugin)
                {
                    WinAreaUIPlugin winAreaPlugin = instance as WinAreaUIPlugin;
                    return winAreaPlugin.GetComponent<WinAreaAnimator>();
                }
            }
        }
        return null;
    }

    private void ShowFX()
    {
        if (_fx == null)
        {
            return;
        }
        // Each root is activated, and emission is turned on for it and every child system; HideFX
        // only turns emission off, leaving live particles to finish.
        foreach (ParticleSystem ps in _fx)
        {
            ps.gameObject.SetActive(true);
            ParticleSystem[] fxs = ps.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem fx in fxs)
            {
                fx.enableEmission = true;
            }
        }
    }

    private void HideFX()
    {
        if (_fx == null)
        {
            return;
        }
        foreach (ParticleSystem ps in _fx)
        {
            ParticleSystem[] fxs = ps.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem fx in fxs)
            {
                fx.enableEmission = false;
            }
        }
    }
}
