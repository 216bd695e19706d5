/*
 * WindowManager is required in the Slot Machine scene.
 * It controls showing requested windows through queues etc.
 * It is usually a window created from a prefab.
 */

using ZENLANIX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Single scene-wide manager. A window is shown only when the block count is zero and the state is
/// Ready; otherwise requests follow their BusyBehaviour.
/// </summary>
public class WindowManager : MonoBehaviour
{
    public Button _backClickButton;
    public Graphic _backClickBlock;

    enum State
    {
        Setup,
        Ready,
        Loading,
        WindowShowing
    }

    /// <summary>
    /// Always false, so routine messages go to the normal log rather than the error log.
    /// </summary>
    public bool _debugLogs { get { return false; } }

    public static WindowManager instance;
    public event Action<WindowV2> _onWindowOpen;
    public event Action<WindowV2> _onWindowClose;
    public event Action _onWindowCloseAndQueueEmpty;
    event Action<bool> _onWindowBlockChanged;

    public List<WindowV2> _currentWindows { get; private set; }

    State _state;
    List<WindowRequest> _windowQueue;
    List<WindowRequest> _windowQueueBackup;
    /// <summary>
    /// Counter rather than flag: each AddWindowBlock must be matched by one RemoveWindowBlock, and
    /// windows stay blocked while it is above zero.
    /// </summary>
    int _windowBlock;

    void Awake()
    {
        if (instance != null)
            ZENLANIX.Debug.LogError("WindowManager: more than one instance");

        instance = this;
        _state = State.Setup;
        _windowQueue = new List<WindowRequest>();
        _windowQueueBackup = new List<WindowRequest>();
        _currentWindows = new List<WindowV2>();
    }

    void Start()
    {
        // Holds every request in the queue until Brain reports fully loaded; WaitForLoaded
        // releases this block.
        AddWindowBlock("Waiting for FullyLoaded");
        StartCoroutine(WaitForLoaded());
    }

    IEnumerator WaitForLoaded()
    {
        // Polls once per frame.
        while (!Brain.FullyLoaded)
            yield return 1;

        RemoveWindowBlock("Load Complete");

        // Ready triggers ShowNextInQueue, so requests made during loading start showing here.
        SetState(State.Ready);
    }

    public void AddWindowBlockChangedCallback(Action<bool> cb)
    {
        _onWindowBlockChanged += cb;

        // inform the new listener of the current block state
        if (_windowBlock > 0)
            cb(true);
        else if (_windowBlock == 0)
            cb(false);
    }

    public void RemoveWindowBlockChangedCallback(Action<bool> cb)
    {
        _onWindowBlockChanged -= cb;
    }

    // resource names should have no slashes, or use forward slashes only
    public void TryShowWindow(string resourceName, Action<WindowV2> onCreated = null, BusyBehaviour onBusy = BusyBehaviour.Queue, int priority = 0)
    {
        TryShowWindow(new WindowRequest(resourceName, priority, onCreated), onBusy);
    }

    public void TryShowWindow(WindowRequest request, BusyBehaviour onBusy = BusyBehaviour.Queue)
    {
        // can't show now due to being blocked or busy loading?
        if (IsBlocked() || _state != State.Ready)
        {
            switch (onBusy)
            {
                case BusyBehaviour.Queue:
                    // Duplicates are matched by resource name only; a second request with a higher
                    // priority is still discarded.
                    if (_currentWindows.Any(wq => wq._request._resourceName == request._resourceName) ||
                        _windowQueue.Any(wq => wq._resourceName == request._resourceName))
                    {
                        LogMessage("Throwing away request, already in queue: " + request);
                    }
                    else
                    {
                        LogMessage("Adding request to queue: " + request);
                        _windowQueue.Add(request);
                    }
                    break;
                // Bypasses both the block count and the busy state, so this window can stack on
                // top of one already showing.
                case BusyBehaviour.ForceShow:
                    if (_currentWindows.Any(wq => wq._request._resourceName == request._resourceName))
                    {
                        LogMessage("Throwing away request, already showing window: " + request);
                    }
                    else
                    {
                        LogMessage("Force show window: " + request);
                        ShowWindow(request);
                    }
                    break;
                case BusyBehaviour.ThrowAway:
                    LogMessage("Throwing away request: " + request);
                    break;
            }
        }
        // can show now
        else
        {
            ShowWindow(request);
        }
    }

    /// <summary>
    /// Callers must have checked blocking; ShowWindow itself shows unconditionally and moves the
    /// state to Loading.
    /// </summary>
    void ShowWindow(WindowRequest request)
    {
        LogMessage("Showing window from request: " + request);
        SetState(State.Loading);

        // add request to fake window queue so that this doesn't get confused if checking if Window X is showing while we're still loading it,
        // since the window won't be in the window list until it's loaded
        // this will also make sure this won't get asked to show twice if multiple requests are made
        _windowQueue.Add(request);

        Action<GameObject> onLoaded = (go) =>
            {
                // null? just queue up the next thing
                if (go == null)
                {
                    _windowQueue.Remove(request);
                    SetState(State.Ready);
                }
                // actual window? show it
                else
                {
                    WindowV2 window = go.GetComponent<WindowV2>();

                    // missing window component might just mean this prefab is a custom one embedded in another system
                    if (window != null)
                    {
                        AddCurrentWindow(request, window);
                    }
                    else
                    {
                        _windowQueue.Remove(request);
                        SetState(State.Ready);
                    }
                }
            };

        // prefab is provided in this request? instantiate it
        if (request._prefab != null)
        {
            GameObject window = GameObject.Instantiate(request._prefab);
            onLoaded(window);
        }
        // instance of a window provided? show it immediately, move on to the next request
        else if (request._instantiatedWindow != null)
        {
            request._instantiatedWindow.gameObject.SetActive(true);
            AddCurrentWindow(request, request._instantiatedWindow);
        }
        // request an async load
        else
        {
            AsynchronousLoadingManager._instance.RequestGameObjectLoad(request._resourceName, true, onLoaded);
        }
    }

    void AddCurrentWindow(WindowRequest request, WindowV2 window)
    {
        _windowQueue.Remove(request);
        _currentWindows.Add(window);

        // window setup
        window.Init(request, OnWindowHide);

        // inform window requester that its window is ready
        request.DoCreatedCallback(window);

        // enable the back click block
        _backClickBlock.gameObject.SetActive(true);
        // Settings of the newest window overwrite those of any window beneath it; OnWindowHide
        // recomputes them from all open windows.
        _backClickButton.enabled = window._tryCloseFromBackClick;
        _backClickBlock.raycastTarget = window._blockBackClicks;

        // if window wants a black layer underneath, add one
        if (window._blackLayerStyle != UiManager.BlackLayer.Style.None)
        {
            UiManager.instance.AddBlackLayer(window._blackLayerStyle, 0.2f, 0f, window._blackAlpha);
        }

        // if ready, lock the window manager
        SetState(State.WindowShowing);

        // tracking
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.show) { success = true, sub3 = window.name, val = Time.time } );

        // callbacks
        if (_onWindowOpen != null)
            _onWindowOpen(window);

        UiManager.instance.OnOtherUiOpen();
    }

    /// <summary>
    /// Picks the highest priority request; OrderByDescending is stable, so equal priorities keep
    /// their arrival order.
    /// </summary>
    void ShowNextInQueue()
    {
        // don't show next if blocked
        if (IsBlocked())
            return;

        // Nothing to show leaves the state unchanged.
        if (_windowQueue.Count > 0)
        {
            LogMessage("Showing window from queue!");

            // highest priority first
            if (_windowQueue.Count > 1)
                _windowQueue = _windowQueue.OrderByDescending(wq => wq._priority).ToList();

            WindowRequest next = _windowQueue[0];
            _windowQueue.RemoveAt(0);

            LogMessage("Removed request from queue: " + next);

            ShowWindow(next);
        }
    }

    public void RemoveFromQueue(string key)
    {
        for (int i = _windowQueue.Count - 1; i >= 0; i--)
        {
            WindowRequest wr = _windowQueue[i];

            if (wr._resourceName == key)
                _windowQueue.RemoveAt(i);
        }
    }

    public void RemovePromosFromQueue()
    {
        for (int i = _windowQueue.Count - 1; i >= 0; i--)
        {
            WindowRequest wr = _windowQueue[i];

            // Only the queue is filtered; promo windows already open stay open.
            if (wr._resourceName.StartsWith("promo_"))
                _windowQueue.RemoveAt(i);
        }
    }

    public void BlackLayerClicked()
    {
        TryHideCurrentWindow();
    }

    // hide all current windows
    public bool TryHideAllWindows()
    {
        bool t = true;

        // iterate backwards since the list will reorder as windows close
        for (int i = _currentWindows.Count - 1; i >= 0; i--)
        {
            if (!_currentWindows[i].TryHide())
                t = false;
        }

        // False if any window refused to hide.
        return t;
    }

    public bool TryHideCurrentWindow()
    {
        WindowV2 window = GetCurrentWindow();

        if (window != null)
            return window.TryHide();

        return false;
    }

    public bool IsShowingWindow()
    {
        return _currentWindows.Count > 0;
    }

    public bool IsBlocked()
    {
        // Also true while loading or showing a window, so a single open window blocks further
        // queued requests.
        return (_windowBlock > 0 || _state != State.Ready);
    }

    public WindowV2 GetCurrentWindow()
    {
        int c = _currentWindows.Count;

        // The last added window is treated as the topmost.
        if (c > 0)
            return _currentWindows[c - 1];
        
        return null;
    }

    public bool IsLoadingState()
    {
        return _state == State.Loading;
    }

    public void AddWindowBlock(string reason)
    {
        _windowBlock++;

        if (SlotMachine.instance == null || !SlotMachine.instance._gameplaySimulator)
            LogMessage(string.Format("Added window block - reason: {0}, new total: {1}", reason, _windowBlock));

        // Listeners hear only the 0 to 1 transition, not every increment.
        if (_windowBlock == 1 && _onWindowBlockChanged != null)
            _onWindowBlockChanged(true);
    }

    public void RemoveWindowBlock(string reason)
    {
        _windowBlock--;

        if (SlotMachine.instance == null || !SlotMachine.instance._gameplaySimulator)
            LogMessage(string.Format("Removed window block - reason: {0}, new total: {1}", reason, _windowBlock));

        // Reported but not clamped; a negative count stays negative and IsBlocked then reads only
        // the state.
        if (_windowBlock < 0)
            LogMessage("Window add/remove block mismatch", true);

        // Tried before listeners are told of the unblock; ShowNextInQueue returns early if still
        // blocked.
        ShowNextInQueue();

        if (_windowBlock == 0 && _onWindowBlockChanged != null)
            _onWindowBlockChanged(false);
    }

    void OnWindowHide(WindowV2 window)
    {
        // Removing the request here too covers windows whose request was still in the queue.
        _windowQueue.Remove(window._request);
        _currentWindows.Remove(window);

        // callbacks
        if (_onWindowClose != null)
            _onWindowClose(window);

        UiManager.instance.OnOtherUiClosed();
        bool queueEmpty = _windowQueue.Count == 0;

        // determine back click behaviour for blocking, and whether close is allowed
        bool blockClick = false;
        bool allowCloseByClick = false;

        // Back-click behaviour is the union across all still-open windows: any one blocking or
        // allowing closing sets it.
        for (int i = 0; i < _currentWindows.Count; i++)
        {
            WindowV2 w = _currentWindows[i];

            if (w._blockBackClicks)
                blockClick = true;

            if (w._tryCloseFromBackClick)
                allowCloseByClick = true;
        }

        _backClickBlock.raycastTarget = blockClick;
        _backClickButton.enabled = allowCloseByClick;

        // disable block
        if (_currentWindows.Count == 0)
            _backClickBlock.gameObject.SetActive(false);

        // if window has a black layer, detach it from this window and fade it away, it will remove itself when alpha = 0
        if (window._blackLayerStyle != UiManager.BlackLayer.Style.None)
        {
            UiManager.instance.RemoveBlackLayer(0.2f, 0f);
        }

        // tracking
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.hide) { success = true, sub3 = window.name, val = Time.time, val2 = Time.time - window._windowOpenTime } );

        // Ignored while other windows remain open, because SetState keeps WindowShowing while the
        // list is non-empty.
        SetState(State.Ready);

        // Told once the manager is ready, so a listener may show the lobby's windows at once.
        if (queueEmpty && _onWindowCloseAndQueueEmpty != null)
            _onWindowCloseAndQueueEmpty();
    }

    void SetState(State state)
    {
        // setprogresssceneRequest clears sceneData, and calls WindowManager.ShowWindow, which calls setstate -> showwindow -> setstate, forcing a huge recusion in showWindow if we're already showing a window
        // this is undesirable since windowmanager is also used for transition screens, however should look into _sceneData to possibly cache the requested scene request
        // outwith this condition and avoid requesting to clear the current scene data when the load request doesn't come from a deeper md check
        if (_state == State.WindowShowing && _currentWindows.Count > 0)
            return;

        State lastState = _state;
        _state = state;

        LogMessage(string.Format("Set State: {0}, prevState: {1}", _state, lastState));

        if (_state == State.Ready)
            ShowNextInQueue();
    }

    /// <summary>
    /// Moves pending requests to a backup; a second call before RestoreQueue appends rather than
    /// replacing.
    /// </summary>
    public void SaveAndClearQueue()
    {
        int c = _windowQueue.Count;

        if (c > 0)
        {
            for (int i = 0; i < c; i++)
            {
                _windowQueueBackup.Add(_windowQueue[i]);
            }

            ZENLANIX.Debug.Log("WindowManager.SaveAndClearQueue: saved " + c + " items");
            _windowQueue.Clear();
        }
    }

    /// <summary>
    /// Restored requests are appended after anything queued in between, with no duplicate check,
    /// then showing is attempted.
    /// </summary>
    public void RestoreQueue()
    {
        int c = _windowQueueBackup.Count;

        if (c > 0)
        {
            for (int i = 0; i < c; i++)
            {
                _windowQueue.Add(_windowQueueBackup[i]);
            }

            ZENLANIX.Debug.Log("WindowManager.RestoreQueue: restored " + c + " items. blocked=" + IsBlocked());
            _windowQueueBackup.Clear();
            ShowNextInQueue();
        }
    }

    void LogMessage(string message, bool error = false)
    {
        message = "WindowManager: " + message;

        if (error || _debugLogs)
            ZENLANIX.Debug.LogError(message);
        else
            ZENLANIX.Debug.Log(message);

    }
}


// private details, public for access clarity
public class WindowRequest
{
    Action<WindowV2> _onCreated;

    // loading by resource
    public WindowRequest(string resourceName, int priority = 0, Action<WindowV2> onCreated = null)
    {
        _prefab = null;
        _resourceName = resourceName;
        _priority = priority;
        _onCreated = onCreated;
    }

    // request to spawn the supplied window prefab
    public WindowRequest(GameObject prefab, string windowQueueKey, int priority = 0, Action<WindowV2> onCreated = null)
    {
        _prefab = prefab;
        _resourceName = windowQueueKey;
        _priority = priority;
        _onCreated = onCreated;
    }

    // request to show the supplied window
    public WindowRequest(WindowV2 instantiatedWindow, string windowQueueKey, int priority = 0, Action<WindowV2> onCreated = null)
    {
        _instantiatedWindow = instantiatedWindow;
        _resourceName = windowQueueKey;
        _priority = priority;
        _onCreated = onCreated;
    }

    public GameObject _prefab { get; private set; }
    public WindowV2 _instantiatedWindow { get; private set; }
    public string _resourceName { get; private set; }
    public int _priority { get; private set; }

    public void DoCreatedCallback(WindowV2 window)
    {
        if (_onCreated != null)
            _onCreated(window);
    }

    public override string ToString()
    {
        return string.Format("_resourceName: {0}, _priority: {1}", _resourceName, _priority);
    }
}
