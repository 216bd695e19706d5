/*
 * Plays a Spine "in" animation each time the object is enabled and fades a text CanvasGroup in or
 * out when Spine events with the configured names fire. After _holdTime, Hide plays the "out"
 * animation and deactivates the object once _outTime has passed. The event handler is attached as
 * soon as the Spine state exists, either by the Awake coroutine or by OnEnable and Hide.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine;

public class NewBetUnlockedSlider : MonoBehaviour
{
    public SkeletonAnimation _spineAnim;
    public CanvasGroup _text;

    public string _inAnimationName;
    public string _outAnimationName;
    public string _fadeInEvent;
    public string _fadeOutEvent;
    public float _holdTime;
    public float _outTime;
    public float _fadeTime;

    private void Awake()
    {
        // The text starts hidden and only becomes visible through the fade-in Spine event.
        _text.alpha = 0;
        StartCoroutine(WaitForSpine());
    }

    private IEnumerator WaitForSpine()
    {
        // The Spine state may not exist yet during Awake, so this checks it once per frame until
        // it does.
        while (_spineAnim.state == null)
        {
            yield return null;
        }

        // OnEnable and Hide remove this handler before adding it, so only one stays subscribed.
        _spineAnim.state.Event += new Spine.AnimationState.EventDelegate(FadeOnEvent);
    }

    private void OnEnable()
    {
        if (_spineAnim.state != null)
        {
            _spineAnim.state.SetAnimation(0, _inAnimationName, false);
            _spineAnim.state.Event -= new Spine.AnimationState.EventDelegate(FadeOnEvent);
            _spineAnim.state.Event += new Spine.AnimationState.EventDelegate(FadeOnEvent);
        }

        // Hide is scheduled on every enable, whether or not the in animation could be started.
        HelperMethods.CallAfterDelay(Hide, _holdTime);
    }

    private void FadeOnEvent(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        // The two checks are independent, so an event whose name matches both strings starts both
        // fades.
        if (e.Data.Name == _fadeInEvent)
        {
            _text.DOFade(1, _fadeTime);
        }

        if (e.Data.Name == _fadeOutEvent)
        {
            _text.DOFade(0, _fadeTime);
        }
    }

    private void Hide()
    {
        _spineAnim.state.SetAnimation(0, _outAnimationName, false);
        _spineAnim.state.Event -= new Spine.AnimationState.EventDelegate(FadeOnEvent);
        _spineAnim.state.Event += new Spine.AnimationState.EventDelegate(FadeOnEvent);

        // Deactivation waits _outTime so the out animation can play; enabling the object again
        // restarts the whole sequence through OnEnable.
        HelperMethods.CallAfterDelay(() =>
        {
            gameObject.SetActive(false);
        }, _outTime);
    }
}
