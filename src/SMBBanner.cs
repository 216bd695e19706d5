/*
 * Tracks a text banner through four states around the base show and hide animations. Show moves to
 * Showing and Hide moves to Hiding, each playing an optional sound. Each animation's completion
 * callback runs the caller's callback and then settles the state to Visible or Hidden. While the
 * banner is Visible, Update accumulates time and hides the banner automatically once _showTime is
 * reached. The callback set through SetHideCb runs on every hide completion, whether the hide was
 * requested or automatic.
 */
using System;
using UnityEngine;

public sealed class SMBBanner : AnimatedBehaviour
{
    public enum State
    {
        Hidden,
        Showing,
        Visible,
        Hiding
    }

    public State _state { get; private set; }

    [SerializeField] private TextBoxProxy _text;
    [SerializeField] private float _showTime = 5;
    [SerializeField] private FCSoundClip _showSound;
    [SerializeField] private FCSoundClip _hideSound;

    private float _showTimer;
    private Action _onHide;

    protected override void Awake()
    {
        base.Awake();
        _state = State.Hidden;
    }

    public float GetShowTime()
    {
        return _showTime;
    }

    public void SetHideCb(Action v)
    {
        _onHide = v;
    }

    public void Fill(string msg)
    {
        _text.text = msg;
    }

    public override void Show(Action cb, params object[] args)
    {
        if (_showSound != null && _showSound._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(_showSound);
        }
        _state = State.Showing;
        // Reset here so a re-shown banner gets its full display time.
        _showTimer = 0;

        var showCb = new Action(delegate
        {
            if (cb != null)
            {
                cb();
            }
            // Set after the caller's callback, so code inside that callback still sees Showing.
            _state = State.Visible;
        });

        base.Show(showCb, args);
    }

    public override void Hide(Action cb, params object[] args)
    {
        if (_hideSound != null && _hideSound._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(_hideSound);
        }
        _state = State.Hiding;

        var hideCb = new Action(delegate
        {
            if (cb != null)
            {
                cb();
            }

            if (_onHide != null)
            {
                _onHide();
            }
            // Set last, so the caller callback and the hide callback both run while the state is
            // still Hiding.
            _state = State.Hidden;
        });

        base.Hide(hideCb, args);
    }

    private void Update()
    {
        if (_state == State.Visible)
        {
            // The timer only advances while Visible, so with _showTime 5 the banner stays fully
            // shown for 5 seconds, excluding the show animation.
            _showTimer += Time.deltaTime;
            if (_showTimer >= _showTime)
            {
                Hide(null, _onHide);
            }
        }
    }

    public static bool IsBannerShown(SMBBanner banner)
    {
        // True for the Showing, Visible and Hiding states, so a banner that is animating counts as
        // shown.
        return banner != null && banner._state != State.Hidden;
    }
}
