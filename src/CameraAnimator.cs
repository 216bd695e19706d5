/*
 * Fires an Animator trigger and keeps one completion callback, which runs when
 * CameraTransitionComplete is called.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class CameraAnimator : MonoBehaviour
{
    private Animator _anim;
    private System.Action OnCameraTransistionComplete;

    private void Awake()
    {
        _anim = GetComponent<Animator>();
    }

    public void CameraTransitionComplete()
    {
        // The callback runs once and is then cleared, so repeated calls do nothing until Animate
        // sets a new one.
        if (OnCameraTransistionComplete != null)
        {
            OnCameraTransistionComplete.Invoke();
            OnCameraTransistionComplete = null;
        }
    }

	public void Animate(string animTrigger, System.Action onComplete = null)
    {
        // A callback that is still pending is replaced and will never run.
        OnCameraTransistionComplete = onComplete;
        _anim.SetTrigger(animTrigger);
    }
    
    public void SetAnimatorActive(bool active)
    {
        _anim.enabled = active;
    }
}
