/*
 * Shared popup for the hourly bonus slots, with one panel each for start, locked and running. A
 * slot calls Fill with a view type, a typed parameter object and the chest info with its slot id.
 * Fill activates one panel, fills the chest view and moves the dialog and arrow to that slot's
 * stored position. The buttons wired in Awake look up the callback in the stored parameters, run
 * it if the type matches, and hide the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HourlyBonusPopup : MonoBehaviour
{
    public enum View
    {
        Start,
        Locked,
        Running
    }

    /// <summary>
    /// Marker base type. Fill stores the object, and the button handlers cast it back to find which
    /// callback to run.
    /// </summary>
    public class ViewParamsBase {}

    public class CommonViewParams
    {
        public QuestChestInfo _chestInfo;
        public int _slotId;
    }

    public class StartViewParams : ViewParamsBase
    {
        public string _time;
        public Action _clickCb;
    }

    public class LockedViewParams : ViewParamsBase
    {
        public int _gems;
        public Action _clickCb;
    }

    public class RunningViewParams : ViewParamsBase
    {
        public DateTime _startTime;
        public DateTime _endTime;
        public int _gems;
        public Action _clickCb;
    }

    [Serializable]
    public class StartPanel
    {
        public GameObject _root;
        public TextBoxProxy _hours;
        public Button _startButton;
    }

    [Serializable]
    public class LockedPanel
    {
        public GameObject _root;
        public TextBoxProxy _gems;
        public Button _button;
    }

    [Serializable]
    public class RunningPanel
    {
        public GameObject _root;
        public TextBoxProxy _gems;
        public TimerView _timerView;
        public Button _button;
    }

    /// <summary>
    /// Placement of the arrow and dialog for one slot. Fill uses the first entry whose _slotId
    /// matches.
    /// </summary>
    [Serializable]
    public class PositionState
    {
        public int _slotId;

        public Vector2 _arrowPosition;
        public Vector3 _dialogPosition;
    }

    [SerializeField]
    RectTransform _mainPanel;
    [SerializeField]
    Button _hideButton;
    [SerializeField]
    RectTransform _arrow;

    [SerializeField]
    QuestChestInfo.View _chestView;

    [SerializeField]
    StartPanel _startPanel;

    [SerializeField]
    LockedPanel _lockedPanel;

    [SerializeField]
    RunningPanel _runningPanel;

    ViewParamsBase _params;

    [SerializeField]
    List<PositionState> _positions = new List<PositionState>();


    /// <summary>
    /// Listeners are added once here. Each one routes to a handler that reads whatever _params the
    /// last Fill stored.
    /// </summary>
    void Awake()
    {
        _startPanel._startButton.onClick.AddListener(StartOnClick);
        _lockedPanel._button.onClick.AddListener(LockedOnClick);
        _runningPanel._button.onClick.AddListener(RunningOnClick);
        _hideButton.onClick.AddListener(HideOnClick);
    }

    /// <summary>
    /// p must be the subtype that matches viewType. The as cast yields null on a mismatch, and the
    /// Show method then dereferences it.
    /// </summary>
    public void Fill(View viewType, ViewParamsBase p, CommonViewParams common)
    {
        _params = p;

        switch (viewType)
        {
            case View.Start:
                ShowStart(p as StartViewParams);
                break;
            case View.Locked:
                ShowLocked(p as LockedViewParams);
                break;
            case View.Running:
                ShowRunning(p as RunningViewParams);
                break;
        }

        _chestView.Fill(common._chestInfo);
        // If no entry matches the slot, the arrow and dialog keep their previous positions.
        var posState = _positions.Find(a => a._slotId == common._slotId);
        if (posState != null)
        {
            _arrow.anchoredPosition = posState._arrowPosition;
            _mainPanel.anchoredPosition3D = posState._dialogPosition;
        }
    }

    void ShowStart(StartViewParams p)
    {
        _startPanel._root.SetActive(true);
        _lockedPanel._root.SetActive(false);
        _runningPanel._root.SetActive(false);

        _startPanel._hours.text = string.Format("{0}H", p._time);
    }

    void ShowLocked(LockedViewParams p)
    {
        _startPanel._root.SetActive(false);
        _lockedPanel._root.SetActive(true);
        _runningPanel._root.SetActive(false);
        _lockedPanel._gems.text = p._gems.ToString();
    }

    void ShowRunning(RunningViewParams p)
    {
        _startPanel._root.SetActive(false);
        _lockedPanel._root.SetActive(false);
        _runningPanel._root.SetActive(true);

        _runningPanel._gems.text = p._gems.ToString();
        _runningPanel._timerView.Fill(p._startTime, p._endTime);
    }

    /// <summary>
    /// The callback runs only when the stored params are StartViewParams with a callback set. The
    /// popup hides either way.
    /// </summary>
    void StartOnClick()
    {
        if (_params != null)
        {
            var p = _params as StartViewParams;
            if (p != null && p._clickCb != null)
            {
                p._clickCb();
            }
        }
        Hide();
    }

    /// <summary>
    /// Same pattern as StartOnClick, keyed to LockedViewParams.
    /// </summary>
    void LockedOnClick()
    {
        if (_params != null)
        {
            var p = _params as LockedViewParams;
            if (p != null && p._clickCb != null)
            {
                p._clickCb();
            }
        }
        Hide();
    }

    /// <summary>
    /// Same pattern as StartOnClick, keyed to RunningViewParams.
    /// </summary>
    void RunningOnClick()
    {
        if (_params != null)
        {
            var p = _params as RunningViewParams;
            if (p != null && p._clickCb != null)
            {
                p._clickCb();
            }
        }
        Hide();
    }

    void HideOnClick()
    {
        Hide();
    }

    /// <summary>
    /// Hiding only deactivates the object, so _params stays set until the next Fill.
    /// </summary>
    void Hide()
    {
        gameObject.SetActive(false);
    }

}
