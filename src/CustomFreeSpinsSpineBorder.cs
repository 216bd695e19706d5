/*
 * Shows a Spine border animation over the reels while free spins run. Starting free spins makes a
 * copy of the `_animation` prefab under the reels holder, plays the show clip and then loops the
 * idle clip. After the free spins summary, the hide clip plays and the copy is destroyed when that
 * clip completes. The copied object and its `SkeletonAnimation` are kept in fields, so the start
 * handler and the removal logic work on the same instance.
 */
using FC;
using Spine;
using Spine.Unity;
using UnityEngine;

public class CustomFreeSpinsSpineBorder : MonoBehaviour
{
    /// <summary>
    /// Prefab copied as a child of the slot machine's reels holder each time free spins start; its
    /// `SkeletonAnimation` may sit on any child.
    /// </summary>
    public Transform _animation;
    public string _showAnim;
    public string _idleAnim;
    public string _hideAnim;

    private SkeletonAnimation _instantiatedAnimation;
    private Transform _instantiatedObject;
    private SlotMachine _slotMachine;

    /// <summary>
    /// Subscribes to the slot machine singleton; `OnDestroy` must remove the same handlers so the
    /// singleton stops calling a destroyed component.
    /// </summary>
    private void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _slotMachine.OnAfterFreeSpinsSummary += OnAfterFreeSpinSummary;
    }

    private void OnDestroy()
    {
        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnAfterFreeSpinsSummary -= OnAfterFreeSpinSummary;
    }

    private void OnStartFreeSpins(int numSpins)
    {
        _instantiatedObject = FCUtils.InstantiateAsChild(_animation, _slotMachine._reelsHolder, true);
        _instantiatedAnimation = _instantiatedObject.GetComponentInChildren<SkeletonAnimation>();

        if (_instantiatedAnimation != null)
        {
            // Show plays once on track 0 and idle is queued behind it, looping with zero delay, so
            // the border stays up after the intro.
            _instantiatedAnimation.state.SetAnimation(0, _showAnim, false);
            _instantiatedAnimation.state.AddAnimation(0, _idleAnim, true, 0);
        }
    }

    private void OnAfterFreeSpinSummary(double freeSpinPayout)
    {
        DestroyAnimation();
    }

    /// <summary>
    /// There are three cases: with an animation state, the hide clip plays and destruction waits
    /// for it; with no state, the object is destroyed at once; with no `SkeletonAnimation` found,
    /// the plain copied object is destroyed.
    /// </summary>
    private void DestroyAnimation()
    {
        if (_instantiatedAnimation != null)
        {
            if (_instantiatedAnimation.state != null)
            {
                _instantiatedAnimation.state.SetAnimation(0, _hideAnim, false);
                // `Complete` is raised when a track entry finishes, so the removal runs after the
                // non-looping hide clip ends.
                _instantiatedAnimation.state.Complete +=
                    delegate(Spine.AnimationState state, int index, int count)
                    {
                        Destroy(_instantiatedAnimation.gameObject);
                        _instantiatedAnimation = null;
                    };
            }
            else
            {
                Destroy(_instantiatedAnimation.gameObject);
                _instantiatedAnimation = null;
            }
        }
        else if (_instantiatedObject != null)
        {
            Destroy(_instantiatedObject.gameObject);
            _instantiatedObject = null;
        }
    }
}
