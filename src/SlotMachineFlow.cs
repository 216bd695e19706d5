/*
 * Drives the end-of-spin sequence. Awake registers the component with Core and switches the theme
 * to this flow. One frame into Start, every FlowMechanics under this object is gathered, sorted by
 * executionOrder and initialised. ReelsHaveStopped then updates the slot machine state and
 * summaries, and walks the mechanics in order: each one whose ShouldRun is true is awaited in
 * normal play, or only started under the gameplay simulator if it runs during bankroll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SlotMachineFlow : MonoBehaviour, IRequireSlotMachine
{
  #region Dependencies

  public SlotMachine _slotMachine { get; set; }

  #endregion

  #region State

  private List<FlowMechanics> _mechanics;
  public float _flowStartTime { get; private set; }
  public float _paylinesStartTime { get; set; }
  public FlowMechanics _activeMechanics { get; private set; }

  #endregion

  void Awake()
  {
    FC.Debug.Log("SlotMachineFlow: registered");

    Core.Register(this);
    _slotMachine = SlotMachine.instance;
    // Marks the theme as using this flow as soon as the component wakes.
    _slotMachine._themeConfig._useNewFlow = true;
  }

  IEnumerator Start()
  {
    yield return null;
    InitMechanics();
  }

  private void InitMechanics()
  {
    _mechanics = new List<FlowMechanics>();
    _mechanics.AddRange(GetComponentsInChildren<FlowMechanics>());
    // Sorts ascending by executionOrder; List.Sort is not stable, so mechanics with equal order
    // may not keep hierarchy order.
    _mechanics.Sort((m1, m2) =>
    {
      if (m1.executionOrder > m2.executionOrder)
      {
        return 1;
      }
      if (m1.executionOrder < m2.executionOrder)
      {
        return -1;
      }
      return 0;
    });

    for (int i = 0; i < _mechanics.Count; ++i)
    {
      FlowMechanics m = _mechanics[i];
      m.Init(this);
    }
  }

  void OnDestroy()
  {
    if (_mechanics != null)
    {
      for (int i = 0; i < _mechanics.Count; ++i)
      {
        FlowMechanics m = _mechanics[i];
        if (m != null)
        {
          m.Unload();
        }
      }
    }

    Core.Unregister<SlotMachineFlow>(this);

    if (UiManager.instance != null)
    {
      // Defers hiding the back-to-lobby loading screen, and checks the UiManager again when the
      // callback fires.
      HelperMethods.CallAfterDelay(() =>
      {
        if (UiManager.instance != null)
        {
          UiManager.instance.HideBackToLobbyLoading("UIManager: Normal Lobby Load");
        }
      }, 0f, false);
    }
  }

  public T GetMechanics<T>() where T : FlowMechanics
  {
    // Returns the first mechanic of type T or a subclass, in execution order; when none matches it
    // logs and returns null.
    T mechanics = _mechanics.Find(m => m is T) as T;

    if (mechanics == null)
    {
      FC.Debug.Log("Mechanics not found " + typeof(T).ToString());
    }
    return mechanics;
  }

  public FlowMechanics GetCustomMechanics(string name)
  {
    // Matches the exact runtime type name, without namespace.
    FlowMechanics customMechanics = _mechanics.Find(m => m.GetType().Name == name);

    if (customMechanics == null)
    {
      FC.Debug.Log("Mechanics not found " + name);
    }
    return customMechanics;
  }

  public void ResetFlowStartTime()
  {
    _flowStartTime = Time.unscaledTime;
  }

  public IEnumerator ReelsHaveStopped()
  {
    _flowStartTime = Time.unscaledTime;
    _slotMachine._triedToSpin = false;
    _slotMachine._isHandlingEndOfSpin = true;
    _slotMachine.ChangeState(SlotMachine.State.HandlingResults);

    _slotMachine.EmitOnBeforeReelsStopped();
    _slotMachine.EmitOnReelsStopped();

    _slotMachine.SetLastSummaryAndLastWinSummary();
    _slotMachine.EmitOnAfterSpinResultCalculation();

    // Example: while free spinning with 0 free spins and 0 special spins left, the sum is 0, so
    // free spinning is marked done before any mechanic runs.
    if (_slotMachine._model._isFreeSpinningOrWonFreeSpins && _slotMachine._model._numFreeSpins + _slotMachine._model._numSpecialSpins <= 0)
    {
      _slotMachine._doneFreeSpinning = true;
    }

    foreach (var mechanics in _mechanics)
    {
      // _activeMechanics holds the mechanic being checked or run, and is null between and after
      // them.
      _activeMechanics = mechanics;
      if (mechanics.ShouldRun())
      {
        // Under the simulator, mechanics are started without being awaited, and only those that
        // run during bankroll.
        if (!_slotMachine._gameplaySimulator)
        {
          yield return StartCoroutine(mechanics.ReelsHaveStopped());
        }
        else if (mechanics._runDuringBankroll)
        {
          StartCoroutine(mechanics.ReelsHaveStopped());
        }
      }
      _activeMechanics = null;
    }

    if (!_slotMachine._gameplaySimulator)
    {
      // Yields one extra frame in normal play before the flow ends.
      yield return 1;
    }
  }
}
