/*
 * Drives one full-screen UI window through its load, show and hide life, animating it with a
 * scale, slide, flip, custom animator, "clash" bounce or no tween, and keeping every open window
 * in two static stacks. Those stacks decide the black overlay, top bar greying and focus through
 * UiManager. Awake registers windows marked _showImmediately, Start computes the final position
 * and size, and DoneLoading starts OnStart, which after a frame marks the window ready and then
 * shows it or deactivates it. Show runs ShowCor and Hide runs HideCor; both wait one frame behind
 * _waitingOneFrame, hold _inStateTransition while animating and report to the static
 * WindowIsShowing, WindowIsHiding and WindowIsHidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using DG.Tweening;

public class FullScreenWindow : MonoBehaviour, iWindow
{
    /// <summary>
    /// Picks the animation in ShowCor and HideCor; HideCor has no branch for none or clash, so
    /// those windows just deactivate on hide, and none in ShowCor snaps straight to final size and
    /// position.
    /// </summary>
    public enum TransitionType
    {
        none,
        scale,
        slide,
        flip,
        custom,
        clash
    }

    /// <summary>
    /// Cached transform, assigned in Awake before anything else uses it.
    /// </summary>
    public Transform _t;

    public TransitionType _transitionIn = TransitionType.clash;
    public TransitionType _transitionOut = TransitionType.clash;

    /// <summary>
    /// Durations in seconds; _showTime and _hideTime also set the black layer fade times in
    /// SetBlackStatus.
    /// </summary>
    public float _showTime = 0.5f;
    public float _hideTime = 0.3f;
    public float _blackAlpha = 0.8f;

    /// <summary>
    /// Multiplies the x and y of _finalSize in Start when Brain._widescreen is false; 0.9 turns
    /// (1,1,1) into (0.9,0.9,1).
    /// </summary>
    public float _tabletSizeAdjustment = 1.0f;

    /// <summary>
    /// Replaced in Awake by every tk2dButton child, inactive ones included; disabled while hiding
    /// or showing and enabled again near the end of ShowCor.
    /// </summary>
    public tk2dButton[] _buttonsToDisableOnClose;

    /// <summary>
    /// Invoked at the end of OnStart, after _ready is set, whether or not the window shows.
    /// </summary>
    public System.Action _onLoaded;

    /// <summary>
    /// _finalPos is an offset added to (512,384) in Start; a _finalSize with zero x and y means
    /// (1,1,1); _hideSize is the scale a hidden window takes.
    /// </summary>
    public Vector3 _finalSize = Vector3.zero, _finalPos = Vector3.zero, _hideSize = new Vector3(0, 0, 1);

    /// <summary>
    /// Becomes true in Show before any animation and false as soon as a hide is accepted.
    /// </summary>
    [NonSerialized]
    public bool _shown;
    /// <summary>
    /// True while an animation runs; Hide refuses during it and HideOrHideImmediately cuts to
    /// HideImmediately instead.
    /// </summary>
    [NonSerialized]
    public bool _inStateTransition;
    /// <summary>
    /// Set by ShowCor and HideCor before their one-frame wait; HideImmediately clears it so a
    /// waiting coroutine stops after the frame.
    /// </summary>
    private bool _waitingOneFrame = false;
    /// <summary>
    /// Set only by OnStart; Show refuses until then.
    /// </summary>
    protected bool _ready;
    /// <summary>
    /// Makes DoneLoading run once.
    /// </summary>
    private bool _loaded;

    /// <summary>
    /// When true Start calls DoneLoading; otherwise a derived class has to call it, because _ready
    /// is only set by the OnStart coroutine DoneLoading starts.
    /// </summary>
    public bool _autoShow;
    /// <summary>
    /// Such windows register in Awake, show after OnStart and are destroyed when hidden; other
    /// windows register on each Show and are only deactivated when hidden.
    /// </summary>
    public bool _showImmediately = true;
    public bool _closeFromBlackClick = true;
    public bool _runPendingActionsOnClose = true;

    /// <summary>
    /// Set to true by Hide once a close is accepted.
    /// </summary>
    protected bool _closing;

    // Optional expand-from position. If not set _sExpandFromPosition is used
    public Transform _expandFromPosition;
    // Shared expand-from position used on scale transitions
    public static Transform _sExpandFromPosition;

    /// <summary>
    /// WindowIsShowing passes its negation to SetTopBarCanGreyOut.
    /// </summary>
    public bool _stillShowTopBar = false;

    /// <summary>
    /// _openSound is played on show when valid, otherwise the global menu slide-open sound; closing
    /// always uses the global slide-closed sound.
    /// </summary>
    public bool _playOpenCloseSounds=true;
    public FCSoundClip _openSound;
    /// <summary>
    /// When false, SetBlackStatus(true) removes the black layer instead of adding it.
    /// </summary>
    public bool _showBlackLayer = true;

    /// <summary>
    /// Recorded in AfterShow.
    /// </summary>
    protected float _windowOpenTime;

#pragma warning disable 0067
    /// <summary>
    /// Opening fires when the first window enters an empty hiding stack, Opened after each show
    /// finishes, Closing when the hiding stack empties, Closed when _windows empties.
    /// </summary>
    public static event Action<iWindow> _onOtherWindowOpened;
    public static event Action<iWindow> _onOtherWindowOpening;
    public static event Action _onOtherWindowClosed;
    public static event Action _onOtherWindowClosing;

    /// <summary>
    /// Per-window hooks; _onClose is cleared after firing, so close callbacks run once, while
    /// _onOpen stays attached.
    /// </summary>
    private event Action _onBeforeClose;
    private event Action _onClose;
    private event Action _onBeforeOpen;
    private event Action _onOpen;
#pragma warning restore 0067

    /// <summary>
    /// Looked up in Awake; custom transitions use it and do nothing without it.
    /// </summary>
    private FullScreenWindowAnimator _customAnimator;

    /// <summary>
    /// Filled by AddPanel and toggled by SetActiveAllExcept.
    /// </summary>
    protected List<BasePanel> _panels = new List<BasePanel>();

    /// <summary>
    /// Callbacks run once when the last window in _windows is hidden, and are then dropped.
    /// </summary>
    public static void AddLastWindowHidingCallback(Action cb)
    {
        _lastWindowHidingCallback += cb;
    }

    public void RemoveLastWindowHidingCallback(Action cb)
    {
        _lastWindowHidingCallback -= cb;
    }

    /// <summary>
    /// Set back to null right after WindowIsHidden invokes it.
    /// </summary>
    [NonSerialized]
    public static Action _lastWindowHidingCallback = null;

    /// <summary>
    /// Enumerates a copy because HideImmediately calls WindowIsHiding, which removes from
    /// _windowsForHiding. The Stack copy constructor reverses order: live stack A (top), B, C gives
    /// a copy enumerating C, B, A, so the oldest window hides first.
    /// </summary>
    public static void HideAllWindows()
    {
        Stack<iWindow> windowsForHidingTemp = new Stack<iWindow>(_windowsForHiding); // for enumeration purpose only
        using (Stack<iWindow>.Enumerator enumerator = windowsForHidingTemp.GetEnumerator())
        {

            while (enumerator.MoveNext())
            {
                iWindow window = enumerator.Current;
                window.HideImmediately();
            }
        }
    }

    /// <summary>
    /// _windows holds a window until it is fully hidden and its top gets focus; _windowsForHiding
    /// loses it when hiding starts and its top decides the black layer.
    /// </summary>
    private static Stack<iWindow> _windows = new Stack<iWindow>();
    private static Stack<iWindow> _windowsForHiding = new Stack<iWindow>();

    /// <summary>
    /// Always skips at least one frame, then polls each frame until UiManager exists before
    /// registering the window.
    /// </summary>
    private static IEnumerator WaitForUiManager(iWindow window, bool setBlack)
    {
        yield return 1;
        while (UiManager.instance == null)
        {
            FC.Debug.Log("window waiting for ui manager: " + window.ToString());
            yield return 1;
        }
        WindowIsShowing(window, setBlack);
    }
    /// <summary>
    /// Called at the end of ShowCor once the window is interactive.
    /// </summary>
    public static void WindowHasShown(iWindow window)
    {
        if (_onOtherWindowOpened != null)
            _onOtherWindowOpened(window);
    }

    /// <summary>
    /// Deprecated!! Call WindowManager. 
    /// </summary>
    [Obsolete]
    public static void WindowIsShowing(iWindow window, bool setBlack = true)
    {
        FC.Debug.LogError("WindowIsShowing: DEPRECATED! use WindowManager");
        if (UiManager.instance == null)
        {
            Brain.instance.StartCoroutine(WaitForUiManager(window, setBlack));
            return;
        }

        if (setBlack && UiManager.instance.IsBlackLayerEnabled() == false)
        {
            window.SetBlackStatus(true);
        }

        if (_windowsForHiding.Count == 0)
        {
            if (_onOtherWindowOpening != null)
                _onOtherWindowOpening(window);
        }

        UiManager.instance.UpdateUIButtonStatusToWindow(window);

        _windows.Push(window);
        _windowsForHiding.Push(window);

        // These HUDs should only be updated based on fullscreen windows
        if (UiManager.instance != null)
        {
            UiManager.instance.SetTopBarCanGreyOut(!window.StillShowTopBar());
            if (UiManager.instance._currentFullScreenWindow != null)
            {
                UiManager.instance._currentFullScreenWindow.LostFocus();
            }
            UiManager.instance._currentFullScreenWindow = window;
        }
    }

    /// <summary>
    /// Removes the window wherever it sits and keeps the others in order: from A (top), B, C
    /// removing B, A goes to a temp stack, B is popped, A returns, giving A, C. If absent the stack
    /// is restored unchanged. The stack must not be empty, since Peek on an empty Stack throws.
    /// </summary>
    private static void RemoveWindowFromStack(Stack<iWindow> stack, iWindow window)
    {
        if (stack.Peek() == window)
        {
            stack.Pop();
            return;
        }

        Stack<iWindow> tempStack = new Stack<iWindow>();

        while (stack.Count > 0 && stack.Peek() != window)
        {
            tempStack.Push(stack.Pop());
        }

        if (stack.Count > 0)
        {
            stack.Pop();
        }

        while (tempStack.Count > 0)
        {
            stack.Push(tempStack.Pop());
        }
    }

    /// <summary>
    /// Deprecated!! Call WindowManager. 
    /// </summary>
    [Obsolete]
    public static void WindowIsHiding(iWindow window)
    {
        FC.Debug.LogError("WindowIsHiding: DEPRECATED! use WindowManager");
        RemoveWindowFromStack(_windowsForHiding, window);

        if (_windowsForHiding.Count == 0)
        {
            if (UiManager.instance.IsBlackLayerEnabled())
            {
                window.SetBlackStatus(false);
            }

            if (_onOtherWindowClosing != null)
                _onOtherWindowClosing();
        }
        else
        {
            window.SetBlackStatus(_windowsForHiding.Peek().IsBlackEnabled());
        }
    }

    /// <summary>
    /// Deprecated!! Call WindowManager. 
    /// </summary>
    [Obsolete]
    public static void WindowIsHidden(iWindow window)
    {
        FC.Debug.LogError("WindowIsHidden: DEPRECATED! use WindowManager");
        RemoveWindowFromStack(_windows, window);

        if (UiManager.instance == null)
            return;

        if (_windows.Count == 0)
        {
            if (!(window is FullScreenWindow))
            {
                UiManager.instance._inStateTransition = false;
            }

            // These HUDs should only be updated based on fullscreen windows
            UiManager.instance._currentFullScreenWindow = null;
            UiManager.instance.SetTopBarCanGreyOut(true);

            if (_onOtherWindowClosed != null)
                _onOtherWindowClosed();
            if (_lastWindowHidingCallback != null)
            {
                _lastWindowHidingCallback();
                _lastWindowHidingCallback = null;
            }
        }
        else
        {
            if (UiManager.instance._currentFullScreenWindow == null || UiManager.instance._currentFullScreenWindow == window)
            {
                iWindow peekWindow = _windows.Peek();
                peekWindow.GainedFocus();
                UiManager.instance._currentFullScreenWindow = peekWindow;
                UiManager.instance.UpdateUIButtonStatusToWindow(peekWindow);
            }
        }
    }

    /// <summary>
    /// Registration happens here, before Start, so immediately-shown windows enter the stacks once
    /// and Show skips registering them.
    /// </summary>
    public virtual void Awake()
    {
        _t = transform;
        _buttonsToDisableOnClose = GetComponentsInChildren<tk2dButton>(true);

        if (_showImmediately)
        {
            WindowIsShowing(this);
        }
        _customAnimator = GetComponent<FullScreenWindowAnimator>();
    }

    /// <summary>
    /// With local z 0 and _finalPos (0,0,-10), the final position is (512,384,-10), and z is kept
    /// at -2000 or above. A size (0,0,5) becomes (1,1,1); (2,3,0) becomes (2,3,1).
    /// </summary>
    public virtual void Start()
    {
        FC.Debug.Log(name + ": FullScreenWindow.Start, frame=" + Time.frameCount + ", showImmediate=" + _showImmediately);

        _finalPos = new Vector3(512f, 384f, _t.localPosition.z) + _finalPos;
        _finalPos.z = Mathf.Max(_finalPos.z, -2000f);
        if (_finalSize.x == 0f && _finalSize.y == 0f)
        {
            _finalSize = new Vector3(1f, 1f, 1f);
        }
        else if (_finalSize.z == 0f)
        {
            _finalSize.z = 1f;
        }

        if (Brain._widescreen == false)
        {
            _finalSize.x *= _tabletSizeAdjustment;
            _finalSize.y *= _tabletSizeAdjustment;
        }

        // Clash windows sit at full size and place at once; others are parked at x -5000 until
        // OnStart.
        if (_transitionIn == TransitionType.clash)
        {
            _t.position = _finalPos;
            _t.localScale = _finalSize;
        }
        else
        {
            _t.position = new Vector3(-5000f, 0f, _t.localPosition.z);
        }

        if (_autoShow) DoneLoading();
    }

    /// <summary>
    /// Later calls are ignored once _loaded is set.
    /// </summary>
    protected void DoneLoading()
    {
        if (_loaded) return;
        _loaded = true;
        StartCoroutine(OnStart());
    }

    /// <summary>
    /// Null panels are ignored.
    /// </summary>
    public void AddPanel(BasePanel panel)
    {
        if (panel == null)
        {
            return;
        }
        _panels.Add(panel);
    }

    /// <summary>
    /// With val false every panel root is deactivated and the except panel's root activated; null
    /// panels and roots are skipped.
    /// </summary>
    public void SetActiveAllExcept(bool val, BasePanel except)
    {
        if (_panels == null)
        {
            return;
        }
        foreach (BasePanel panel in _panels)
        {
            if (panel == null)
            {
                continue;
            }
            if (panel == except)
            {
                if (panel._root != null)
                    panel._root.SetActive(!val);
            }
            else
            {
                if (panel._root != null)
                    panel._root.SetActive(val);
            }
        }
    }
    
    private IEnumerator OnStart()
    {
        // wait for Start() to be called
        // need to skip a frame so that _expandFromPosition can be properly set from the FullScreenWindow that's starting us
        yield return new WaitForEndOfFrame();

        // Stops if the window was destroyed, disabled or deactivated during the frame.
        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;
        }
        // Non-clash windows move on screen but shrink to _hideSize, each axis raised to at least
        // 0.01, so the default (0,0,1) becomes (0.01,0.01,1).
        if (_transitionIn != TransitionType.clash)
        {
            _t.position = _finalPos;
            _hideSize.x = Mathf.Max(0.01f, _hideSize.x);
            _hideSize.y = Mathf.Max(0.01f, _hideSize.y);
            _hideSize.z = Mathf.Max(0.01f, _hideSize.z);
            _t.localScale = _hideSize;
        }

        _ready = true;

        // A window not shown now stays inactive until Show is called.
        if (_showImmediately)
        {
            Show();
        }
        else
        {
            gameObject.SetActive(false);
        }

        if (_onLoaded != null)
            _onLoaded();
    }

    public virtual void CloseButtonOnClick()
    {
        Hide();
    }

    public bool Shown()
    {
        return _shown;
    }

    /// <summary>
    /// Runs on every destroy, including the ones HideCor and HideImmediately trigger.
    /// </summary>
    public virtual void OnDestroy()
    {
        UiManager.instance.UnloadAssets(0, true);
    }

    /// <summary>
    /// Does nothing without UiManager or for flip out-transitions.
    /// </summary>
    public virtual void SetBlackStatus(bool status)
    {
        if (UiManager.instance == null)
            return;

        if (_transitionOut == TransitionType.flip)
        {
            return;
        }

        if (status && _showBlackLayer)
        {
            UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, _showTime, 0f, _blackAlpha);
        }
        else
        {
            UiManager.instance.RemoveBlackLayer(_hideTime, 0f);
        }
    }

    public virtual void PlayShowSound()
    {
        if (_playOpenCloseSounds)
        {
            if (FCSoundClip.IsValid(_openSound))
            {
                AudioPlayer.instance.PlaySoundEffect(_openSound);
            }
            else if (AudioPlayer.instance != null && AudioPlayer.instance._globalAudio != null)
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._menuSlideOpenIn);
            }
        }
    }

    /// <summary>
    /// Close callbacks fire in both HideCor and HideImmediately and are then cleared.
    /// </summary>
    public void AddOnCloseCallback(Action cb)
    {
        _onClose += cb;
    }

    public void RemoveOnCloseCallback(Action cb)
    {
        _onClose -= cb;
    }

    public void AddOnBeforeCloseCallback(Action cb)
    {
        _onBeforeClose += cb;
    }

    public void RemoveOnBeforeCloseCallback(Action cb)
    {
        _onBeforeClose -= cb;
    }

    /// <summary>
    /// Open callbacks fire in AfterShow on every show and stay attached.
    /// </summary>
    public void AddOnOpenCallback(Action cb)
    {
        _onOpen += cb;
    }

    public void RemoveOnOpenCallback(Action cb)
    {
        _onOpen -= cb;
    }

    public void AddOnBeforeOpenCallback(Action cb)
    {
        _onBeforeOpen += cb;
    }

    public void RemoveOnBeforeOpenCallback(Action cb)
    {
        _onBeforeOpen -= cb;
    }

    /// <summary>
    /// Returns _inStateTransition; overrides that return true block hides unless overrideAdvance is
    /// set.
    /// </summary>
    protected virtual bool Advance()
    {
        if (_inStateTransition)
        {
            return true;
        }
        return false;
    }

    public virtual void Hide()
    {
        Hide(false, true);
    }

    /// <summary>
    /// If the window is closing then this function
    /// will immediately hide the window and skip
    /// playing the close animation.
    /// </summary>
    public virtual void HideOrHideImmediately(bool runPendingActions = true)
    {
        // During a running show or hide, Hide would refuse, so the window is cut off at once.
        if (_inStateTransition)
        {
            HideImmediately();
        }
        else
        {
            Hide(true, runPendingActions);
        }
    }

    public virtual void Hide(bool overrideAdvance)
    {
        Hide(overrideAdvance, true);
    }

    /// <summary>
    /// Same checks Hide makes, minus the null and _waitingOneFrame checks.
    /// </summary>
    public bool CanHide(bool overrideAdvance)
    {
        if (_shown == false || _inStateTransition == true)
        {
            return false;
        }

        if (overrideAdvance == false && Advance() == true)
        {
            return false;
        }

        return true;
    }

    public virtual void Hide(bool overrideAdvance, bool runPendingActions)
    {
        if (this == null || gameObject == null)
        {
            FC.Debug.Log(string.Format("Hide() not hiding because this(null={0}) or gameObject is null", this == null));
            return;
        }
        // Also refused while ShowCor or HideCor sits in its one-frame wait.
        if (_shown == false || _inStateTransition == true || _waitingOneFrame == true)
        {
            FC.Debug.Log(string.Format("Hide({0}) not hiding because _shown({1})=false or _inStateTransition({2})=true or _waitingOneFrame({3})=true", gameObject.name, _shown, _inStateTransition, _waitingOneFrame));
            return;
        }

        if (overrideAdvance == false && Advance() == true)
        {
            FC.Debug.Log(string.Format("Hide({0}) not hiding because overrideAdvance is false and Advance() is true. ", gameObject.name));
            return;
        }

        FC.Debug.Log(string.Format("Hide: hiding window @@@@@@@@@@@@@@@@@@@@ window={0}, {1}", gameObject.name, UiManager.instance.GetCurrentStateDebugInfo()));
        // Clearing _shown at once makes repeated Hide calls return early; HideCor does the rest.
        _shown = false;
        _closing = true;
        StartCoroutine(HideCor());
    }

    public bool IsShown()
    {
        return _shown;
    }

    /// <summary>
    /// Clears state, disables buttons, shrinks and deactivates the window, then calls BeforeClose,
    /// WindowIsHiding, _onClose, WindowIsHidden and destroys immediately-shown windows.
    /// _onBeforeClose is not invoked on this path.
    /// </summary>
    public virtual void HideImmediately()
    {
        if (this == null || gameObject == null)
        {
            FC.Debug.Log(string.Format("HideImmediately() not hiding because this(null={0}) or gameObject is null", this == null));
            return;
        }
        if (_shown == false)
        {
            FC.Debug.Log("HideImmediately(" + gameObject.name + ") not hiding because _shown(" + _shown + ").");
            return;
        }

        FC.Debug.Log("HideImmediately @@@@@@@@@@@@@@@@@@@@ " + gameObject.name);
        _waitingOneFrame = false;
        _shown = false;
        _inStateTransition = false;
        SetButtonStatus(false);
        _t.localScale = _hideSize;
        gameObject.SetActive(false);
        StopAllCoroutines();

        if (UiManager.instance != null)
        {
            UiManager.instance._inStateTransition = false;
        }

        BeforeClose();

        WindowIsHiding(this);
        if (_onClose != null)
        {
            _onClose();
            _onClose = null;
        }
        WindowIsHidden(this);

        if (_showImmediately)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// After the one-frame wait it stops if the window was disabled, HideImmediately cleared
    /// _waitingOneFrame, it was shown again, or another transition began.
    /// </summary>
    private IEnumerator HideCor()
    {
        SetButtonStatus(false);
        if (UiManager.instance != null)
        {
            UiManager.instance._inStateTransition = true;
        }

        _waitingOneFrame = true;
        yield return 1;
        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;

        }
        if (_waitingOneFrame == false)
        {
            yield break;
        }

        if (_shown || _inStateTransition == true)
        {
            yield break;
        }

        _inStateTransition = true;
        _waitingOneFrame = false;

        if (_onBeforeClose != null)
        {
            _onBeforeClose();
        }
        BeforeClose();

        // Reported before the animation, so the black layer starts fading with it.
        WindowIsHiding(this);

        if (_playOpenCloseSounds)
        {
            if (AudioPlayer.instance != null && AudioPlayer.instance._globalAudio != null)
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._menuSlideClosedOut);
            }
        }
        if (_transitionOut == TransitionType.scale)
        {
            // Shrinks toward this window's source or the shared one; the shared one is cleared so
            // the next window does not reuse it. The position tween runs alongside; only the scale
            // tween is waited on.
            Transform expandOutPosition = _expandFromPosition != null ? _expandFromPosition : _sExpandFromPosition;
            _sExpandFromPosition = null;

            if (expandOutPosition != null)
            {
                Vector3 expandOutPos = expandOutPosition.position;
                expandOutPos.z = _finalPos.z;
                HOTween.To(_t, _hideTime, new TweenParms().Prop("position", expandOutPos));
            }

            yield return StartCoroutine(HOTween.To(_t, _hideTime, new TweenParms().Prop("localScale", _hideSize)).WaitForCompletion());
        }
        else if (_transitionOut == TransitionType.slide)
        {
            // Moves the window 1000 units up over _hideTime.
            DOTween.To(
                () => {
                    return _t.position;
                },
                (Vector3 pos) => {
                    _t.position = pos;
                },
                _t.position + Vector3.up * 1000f,
                _hideTime
            ).SetEase(Ease.InOutSine);

            yield return new WaitForSeconds(_hideTime);
        }
        else if (_transitionOut == TransitionType.flip)
        {
            // Collapses x scale but waits only 70% of _hideTime, so the window deactivates before
            // the tween ends.
            DOTween.To(() => _t.localScale, (Vector3 scale) => _t.localScale = scale, new Vector3(0f, _t.localScale.y, _t.localScale.z), _hideTime);

            yield return new WaitForSeconds(_hideTime * 0.7f);
        }
        else if (_transitionOut == TransitionType.custom && _customAnimator != null)
        {
            // Custom without an animator falls through and deactivates at once.
            yield return _customAnimator.Hide(this, null);
        }

        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;
        }

        // Order: deactivate, clear both transition flags, run close callbacks, unregister, then
        // destroy immediately-shown windows.
        gameObject.SetActive(false);
        if (UiManager.instance != null)
        {
            UiManager.instance._inStateTransition = false;
        }
        _inStateTransition = false;

        if (_onClose != null)
        {
            _onClose();
            _onClose = null;
        }

        WindowIsHidden(this);

        if (_showImmediately)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// cb is added as a close callback even when the show is refused. Show is refused while shown
    /// or before OnStart sets _ready.
    /// </summary>
    public void Show(Action cb = null)
    {

        FC.Debug.Log(string.Format("Show: showing window @@@@@@@@@@@@@@@@@@@@ window={0}, {1}", gameObject.name, UiManager.instance.GetCurrentStateDebugInfo()));
        if (cb != null)
        {
            AddOnCloseCallback(cb);
        }
        if (_shown || !_ready)
        {
            FC.Debug.Log(name + ": not ready");
            return;
        }
        _shown = true;
        // Immediately-shown windows already registered in Awake.
        if (!_showImmediately)
        {
            WindowIsShowing(this);
        }
        gameObject.SetActive(true);
        StartCoroutine(ShowCor());
    }

    /// <summary>
    /// Flags the transition, then after one frame stops if disabled, if HideImmediately cleared
    /// _waitingOneFrame, if hidden again or if another transition started.
    /// </summary>
    private IEnumerator ShowCor()
    {
        if (UiManager.instance != null)
        {
            UiManager.instance._inStateTransition = true;
        }

        _waitingOneFrame = true;
        yield return 1;
        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;
        }
        if (_waitingOneFrame == false)
        {
            yield break;
        }
        if (_shown == false || _inStateTransition == true)
        {
            yield break;
        }

        _inStateTransition = true;
        _waitingOneFrame = false;

        if (_onBeforeOpen != null)
        {
            _onBeforeOpen();
        }
        BeforeShow();

        PlayShowSound();
        if (_transitionIn == TransitionType.scale)
        {
            // The shared source is read but not cleared here; HideCor clears it.
            Transform expandOutPosition = _expandFromPosition != null ? _expandFromPosition : _sExpandFromPosition;

            if (expandOutPosition != null)
            {
                Vector3 expandOutPos = expandOutPosition.position;
                expandOutPos.z = _finalPos.z;

                _t.position = expandOutPos;


                HOTween.To(_t, _showTime, new TweenParms().Prop("position", _finalPos));
            }
            else
            {
                _t.position = _finalPos;
            }
            // Scales from the current scale, which is _hideSize after OnStart or a hide, up to
            // _finalSize.
            HOTween.To(_t, _showTime, new TweenParms().Prop("localScale", _finalSize));

        }
        else if (_transitionIn == TransitionType.slide)
        {
            _t.localScale = _finalSize;
            // Starts 1000 units above and eases down.
            _t.position = _finalPos + Vector3.up * 1000f;

            DOTween.To(
                () => { return _t.position; },
                (Vector3 pos) => { _t.position = pos; },
                _finalPos,
                _showTime
            ).SetEase(Ease.InOutSine);
        }
        else if (_transitionIn == TransitionType.flip)
        {
            // Opens from zero width.
            _t.localScale = new Vector3(0, _finalSize.y, _finalSize.z);
            _t.position = _finalPos;

            DOTween.To(
                () => { return _t.localScale; },
                (Vector3 scale) => { _t.localScale = scale; },
                _finalSize,
                _showTime
            );
        }
        else if (_transitionIn == TransitionType.custom)
        {
            if (_customAnimator != null)
            {
                yield return _customAnimator.Show(this, null);
            }
        }
        else if (_transitionIn == TransitionType.clash)
        {
            // For _finalSize (1,1,1): 0.06667 s up to (1.02,1.02,1), 0.1 s down to (0.99,0.99,1),
            // 0.0833 s back to (1,1,1); about 0.25 s, which the wait matches.
            var upSize = _finalSize * 1.02f;
            upSize.z = _finalSize.z;
            var downSize = _finalSize * 0.99f;
            downSize.z = _finalSize.z;

            _t.DOScale(upSize, 0.06667f).SetEase(Ease.Linear).OnComplete(
                delegate
                {
                    _t.DOScale(downSize, 0.1f).SetEase(Ease.Linear).OnComplete(
                        delegate
                        {
                            _t.DOScale(_finalSize, 0.0833f).SetEase(Ease.Linear);
                        }
                    );
                }
            );
            yield return new WaitForSeconds(0.25f);
        }
        else
        {
            _t.localScale = _finalSize;
            _t.position = _finalPos;
        }

        // For tweened transitions, buttons enable after 80% of _showTime and AfterShow follows
        // after 21% more: 0.4 s and 0.505 s for 0.5. Custom and clash wait one frame each.
        if (_transitionIn != TransitionType.custom && _transitionIn != TransitionType.clash)
        {
            yield return new WaitForSeconds(_showTime * 0.8f);
        }
        else
        {
            yield return 0;
        }

        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;
        }

        SetButtonStatus(true);

        if (_transitionIn != TransitionType.custom && _transitionIn != TransitionType.clash)
        {
            yield return new WaitForSeconds(_showTime * 0.21f);
        }
        else
        {
            yield return 0;
        }

        if (this == null || gameObject == null || !enabled || !gameObject.activeInHierarchy)
        {
            yield break;
        }
        // AfterShow runs before the flags clear and Opened fires.
        AfterShow();

        if (UiManager.instance != null)
        {
            UiManager.instance._inStateTransition = false;
        }

        WindowHasShown(this);
        _inStateTransition = false;
    }

    /// <summary>
    /// Points every collected button at the given camera.
    /// </summary>
    private void SetButtonsToCamera(Camera cam)
    {
        foreach (tk2dButton button in _buttonsToDisableOnClose)
        {
            button.viewCamera = cam;
        }
    }

    protected virtual void AfterShow()
    {
        _windowOpenTime = Time.time;
        if (_onOpen != null)
        {
            _onOpen();
        }
    }
    protected virtual void BeforeShow()
    {

    }

    protected virtual void BeforeClose()
    {

    }

    protected virtual void SetButtonStatus(bool status)
    {
        foreach (tk2dButton button in _buttonsToDisableOnClose)
        {
            button.enabled = status;
        }
    }

    public bool StillShowTopBar()
    {
        return _stillShowTopBar;
    }

    public bool CanCloseFromBlackClick()
    {
        return _closeFromBlackClick;
    }

    /// <summary>
    /// Always true here; WindowIsHiding reads it from the window that becomes top.
    /// </summary>
    public bool IsBlackEnabled()
    {
        return true;
    }

    /// <summary>
    /// Empty here; WindowIsShowing calls LostFocus on the previous window and WindowIsHidden calls
    /// GainedFocus on the new top.
    /// </summary>
    public void LostFocus()
    {

    }
    public void GainedFocus()
    {

    }

    /// <summary>
    /// Its _root is toggled by SetActiveAllExcept.
    /// </summary>
    [Serializable]
    public class BasePanel
    {
        public GameObject _root;
    }

    /// <summary>
    /// Returns false here; derived windows may override it.
    /// </summary>
    public virtual bool HasCustomPendingSkuMessage()
    {
        return false;
    }
}
