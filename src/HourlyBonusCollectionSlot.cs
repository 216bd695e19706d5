/*
 * Drives one chest slot of the hourly bonus window through the states Pickable, Disabled, Timer
 * and Collect. For each state it shows the matching GameObject and hides the previous one. Init
 * must run first: it caches persisted data, the window and the slot id, and builds the state
 * lookup. Taps either collect the chest or open the shared popup, passing callbacks that start the
 * timer or spend gems. The countdown coroutine refreshes the timer text, progress bar and gem
 * cost, then moves the slot to Collect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HourlyBonusCollectionSlot : MonoBehaviour
{
    /// <summary>
    /// Pairs a State with the GameObject shown while the slot is in that state. A null root is
    /// skipped when toggling.
    /// </summary>
    [Serializable]
    public class StateObjects
    {
        public State _state;
        public GameObject _root;

        public void SetActive(bool active)
        {
            if (_root != null)
            {
                _root.SetActive(active);
            }
        }
    }

    public enum State
    {
        None,
        Collect,
        Timer,
        Disabled,
        Pickable
    }

    public StateObjects[] _stateObjects;
    public TextBoxProxy _timerText;
    public TextBoxProxy _totalTimeText;
    public ProgressBarSimple _progressBar;
    public GameObject _tapText;
    public Image _chest;
    public TextBoxProxy _gemText;

    /// <summary>
    /// Built in Init from _stateObjects. SetState indexes it directly, so every state the slot
    /// enters needs an entry, and two entries for the same state make Init throw on Add.
    /// </summary>
    Dictionary<State, StateObjects> _stateDict;
    HourlyBonusWindow _window;
    PersistedData _pd;

    public int _slotId { get; private set; }
    public State _currentState { get; private set; }
    int _gemCost;
    /// <summary>
    /// Handle of the running UpdateTimer coroutine. It is null when no countdown is running.
    /// </summary>
    Coroutine _timerCor;

    public void Init(HourlyBonusWindow winodw, int slotId)
    {
        _pd = DataPersister.instance._data;
        _window = winodw;
        _slotId = slotId;

        // Reads _window and _slotId, so it must come after the two assignments above.
        UpdateChestView();

        _stateDict = new Dictionary<State, StateObjects>();
        for (int i = 0; i < _stateObjects.Length; i++)
        {
            StateObjects item = _stateObjects[i];
            item.SetActive(false);
            _stateDict.Add(item._state, item);
        }

       // Starting from None tells SetState there is no previous state object to hide.
       _currentState =  State.None;
        SetState(State.Pickable);
    }

    public void UpdateChestView()
    {
        _totalTimeText.text = _window.GetCollectTimeForSlot(_slotId) + "H";
    }

    public void SetDisabled()
    {
        SetState(State.Disabled);
        _tapText.SetActive(false);
    }

    public void SetPickable()
    {
        SetState(State.Pickable);
        _tapText.SetActive(true);
    }

    /// <summary>
    /// Charges the window's active gem cost rather than the _gemCost shown on this slot. If the
    /// balance is short, the window is hidden and the IAP screen opens with _showGems set.
    /// </summary>
    public void CompleteTimerForGems()
    {
        int cost = _window.GetActiveGemsCost();
        var newGemsAmount = CreditBalance.instanceGems._actualCredits;
        if (cost <= newGemsAmount)
        {
            Brain.instance._gems.AddCredits(-cost);
            CompleteTimer();
        }
        else
        {
            _window.TryHide(false);
            UiManager.instance.ShowIAPScreen(false);
            IAPScreenV2._showGems = true;
        }
    }

    public void CompleteTimer()
    {
        DataPersister.instance._data.chestCollectStartTime = 1;

        // Stops a countdown still in progress so it cannot call CompleteTimer a second time.
        if (_timerCor != null)
        {
            StopCoroutine(_timerCor);
            _timerCor = null;
        }

         SetState(State.Collect);
    }

    public void ResetState()
    {
        // A card active in the window locks this slot; otherwise the slot is pickable again. The
        // tap hint shows only in the pickable case.
        SetState(_window.HasActiveCard() ? State.Disabled : State.Pickable);
        _tapText.SetActive(_currentState == State.Pickable);
    }

    public void Collect()
    {
        _window.ShowChestPrizes();

        // Zeroes the persisted collect id and start time and passes 0 to SetActiveChest before the
        // slot falls back through ResetState.
        _pd.chestCollectId = 0;
        _pd.chestCollectStartTime = 0;

        _window.SetActiveChest(0);

        ResetState();
    }

    public void OnClick()
    {
        if (_currentState == State.Collect)
        {
            Collect();
            return;
        }
        // While the window's active state is Collect, a tap on a slot that is not itself
        // collectable opens nothing.
        if (_window.GetActiveState() == State.Collect)
        {
            return;
        }
        ShowPopup();
    }

    void ShowPopup()
    {
        var popup = _window._popup;
        popup.gameObject.SetActive(true);
        int chestId = _window.GetChestIdForSlot(_slotId);
        var chestInfo = QuestManager.instance.GetChestInfo(chestId);

        HourlyBonusPopup.CommonViewParams common = new HourlyBonusPopup.CommonViewParams()
        {
            _chestInfo = chestInfo,
            _slotId = _slotId,
        };

        switch (_currentState)
        {
            case State.Pickable:
                popup.Fill(HourlyBonusPopup.View.Start, new HourlyBonusPopup.StartViewParams() { _time = chestInfo._collectTime.ToString("N0"), _clickCb = StartOnClick }, common);
                break;
            case State.Timer:
                var p = new HourlyBonusPopup.RunningViewParams
                {
                    _gems = _gemCost,
                    _clickCb = RunningOnClick,
                    _startTime = _window.GetActiveStartTime(),
                    _endTime = _window.GetActiveEndTime()
                };
                popup.Fill(HourlyBonusPopup.View.Running, p, common);
                break;
            case State.Disabled:
                popup.Fill(HourlyBonusPopup.View.Locked, new HourlyBonusPopup.LockedViewParams { _gems = _window.GetActiveGemsCost(), _clickCb = LockedOnClick }, common);
                break;
        }
    }

    /// <summary>
    /// Each popup callback rechecks the state at click time, because the timer can finish or the
    /// slot can change while the popup is open.
    /// </summary>
    void StartOnClick()
    {
        if (_currentState != State.Pickable)
        {
            return;
        }
        StartTimer();
    }

    void LockedOnClick()
    {
        if (_currentState != State.Disabled)
        {
            return;
        }
        _window.CompleteActiveSlotForGems();
    }

    void RunningOnClick()
    {
        if (_currentState != State.Timer)
        {
            return;
        }
        CompleteTimerForGems();
    }

    public void StartTimer()
    {
        _window.SetActiveChest(_slotId);
        var start = _window.GetActiveStartTime();
        var end = _window.GetActiveEndTime();
        _timerCor = StartCoroutine(UpdateTimer(start, end));
    }

    /// <summary>
    /// If the end time has already passed, the slot goes straight to Collect without entering
    /// Timer. The loop also stops as soon as something moves the slot out of Timer.
    /// </summary>
    IEnumerator UpdateTimer(DateTime startTime, DateTime endTime)
    {
        TimeSpan timeLeft = endTime - System.DateTime.UtcNow;
        double startTotalSeconds = (endTime - startTime).TotalSeconds;

        if (timeLeft.TotalSeconds > 0)
        {
            SetState(State.Timer);
            while (_currentState == State.Timer && timeLeft.TotalSeconds > 0)
            {
                _timerText.text = StringExtensions.ToStringMinutesSeconds(timeLeft);
                // For a one-hour chest with 900 s left, progress is 900/3600 = 0.25 and the bar
                // shows 0.75. A chest gem cost of 40 then gives Ceil(0.25 × 40) = 10. Ceil keeps
                // the cost at least 1 while any time remains and the chest cost is positive.
                var progress = (float)(timeLeft.TotalSeconds / startTotalSeconds);
                _progressBar.SetProgress(1- progress);

                _gemCost = (int)Mathf.Ceil(progress * QuestManager.instance.GetChestInfo(_window.GetChestIdForSlot(_slotId))._gemCost);
                _gemText.text = string.Format("<sprite=0> {0}", _gemCost);
                // Unity resumes the coroutine on the next frame for a plain yielded value, so the
                // texts refresh every frame.
                yield return 1f;
                timeLeft = endTime - System.DateTime.UtcNow;
            }
        }
        // Cleared first so that CompleteTimer does not try to stop the coroutine that is calling
        // it.
        _timerCor = null;
        CompleteTimer();
    }

    void SetState(State newState)
    {
        // Skipped only on the first call from Init, when there is no previous state object to
        // hide.
        if (_currentState != State.None)
        {
            _stateDict[_currentState].SetActive(false);
        }
        _currentState = newState;
        _stateDict[_currentState].SetActive(true);
    }
}
