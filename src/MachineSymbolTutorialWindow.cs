/*
 * Runs a one-shot tutorial overlay: after a delay the tutorial symbols are grabbed while the fade
 * group fades in, then the overlay holds, restores the symbols, fades out and asks to hide. The
 * sequence starts on whichever comes first, the slot machine's intro completing or the window
 * block being lifted. Hiding is refused until the fade-in has finished. SkipAnimation cuts the
 * hold short and disables the buttons.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class MachineSymbolTutorialWindow : WindowV2
{
    public float _animDelay;
    public float _animTimeIn;
    public float _animHoldTime;
    public float _animTimeOut;
    public bool _noAutoHide;
    public CanvasGroup _fadeGroup;
    public TutorialSymbol[] _tutorialSymbols;
    public Button[] _buttons;

    bool _canHide;
    bool _skipAnim;

    protected override void OnBeforeShow()
    {
        // Starts fully transparent so the first fade in AnimateCor goes from 0 to 1.
        _fadeGroup.alpha = 0f;
        SlotMachine.instance.OnIntroComplete += Animate;
        WindowManager.instance.AddWindowBlockChangedCallback(WindowBlockChanged);
    }

    void WindowBlockChanged(bool activeBlock)
    {
        // Only the lifting of a block starts the animation; a block being added is ignored.
        if (activeBlock == false)
        {
            Animate();
        }
    }

    protected override bool CanHide()
    {
        return _canHide;
    }

    void ClearCallbacks()
    {
        SlotMachine.instance.OnIntroComplete -= Animate;
        WindowManager.instance.RemoveWindowBlockChangedCallback(WindowBlockChanged);
    }

    void Animate()
    {
        // Removing both subscriptions first means the first trigger to fire starts the coroutine,
        // and the other trigger can no longer start a second run.
        ClearCallbacks();
        StartCoroutine(AnimateCor());
    }

    IEnumerator AnimateCor()
    {
        yield return new WaitForSeconds(_animDelay);

        for (int i = 0; i < _tutorialSymbols.Length; ++i)
        {
            _tutorialSymbols[i].GrabSymbol(_animTimeIn);
        }

        yield return _fadeGroup.DOFade(1f, _animTimeIn).WaitForCompletion();
        // From here the window may be hidden, so it can be closed during the hold as well as after
        // the fade-out.
        _canHide = true;

        // For example, with a hold of 2 s reached at time 10, the loop ends at time 12 unless
        // _noAutoHide keeps it going; in that case only SkipAnimation ends it.
        float endTime = Time.time + _animHoldTime;
        while (_noAutoHide ||(Time.time < endTime))
        {
            if (_skipAnim)
            {
                break;
            }
            yield return null;
        }

        for (int i = 0; i < _tutorialSymbols.Length; ++i)
        {
            _tutorialSymbols[i].RestoreSymbol(_animTimeOut);
        }

        yield return _fadeGroup.DOFade(0f, _animTimeOut).WaitForCompletion();
        _canHide = true;

        TryHide(false);
    }

    public void SkipAnimation()
    {
        // The hold loop checks this flag once per frame, so the skip takes effect on the next
        // frame.
        _skipAnim = true;
        for (int i = 0; i < _buttons.Length; ++i)
        {
            _buttons[i].interactable = false;
        }
    }
}
