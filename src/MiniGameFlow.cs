/*
 * Starts the bonus minigame after the reels stop when the spin earned minigame plays, the theme
 * has a bonus game and slot machine listeners agree. In the gameplay simulator, ShouldRun instead
 * computes and credits a win directly and returns false. In normal play, ReelsHaveStopped disables
 * UI buttons, shows minigame paylines and plays the bonus accent. It then either waits a skippable
 * delay or shows a start screen, instantiates the bonus game and waits until its object is
 * destroyed. Buttons and the HandlingResults state are restored at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MiniGameFlow : FlowMechanics, IRequireSlotMachine, IRequireUiManager
{
  [Serializable]
  public class Settings
  {
    public bool _showPaylines = true;
    public float _startDelay = 1.5f;
    public float _startScreenDelay = 1.0f;
  }

  [SerializeField]
  private Settings _settings = new Settings();

  #region Dependencies

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }
  public UiManager _uiManager { get; set; }
  public SlotMachineModel _model { get; set; }
  public AudioPlayer _audio { get; set; }
  public PaylineController _paylines { get; set; }

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _model = _slotMachine._model;
    _uiManager = UiManager.instance;
    _audio = AudioPlayer.instance;
    _paylines = PaylineController.instance;
  }

  #endregion

  /// <summary>
  /// Returning true lets SlotMachineFlow start this mechanic while the gameplay simulator runs.
  /// </summary>
  public override bool _runDuringBankroll
  {
    get
    {
      return true;
    }
  }

  // -----------------------------------------------

  public override bool ShouldRun()
  {
    SpinResultSummary srs = _model._currentSpinResultSummary;

    // Zero minigame plays means nothing to start.
    if (srs._minigamePlays == 0)
    {
      return false;
    }
    
    if (!_model._themeConfig.HasBonusGame())
    {
      return false;
    }

    if (!_slotMachine.EmitShouldStartMinigame())
    {
      return false;
    }

    // simulate plays
    if (SlotMachine.instance._gameplaySimulator)
    {
      // The simulator path reports its bonus index as 0 for the first calculation and resets it to
      // -1 once finished.
      DebugGameplayTracker.instance._bonusIndex = 0;
      // Default estimate is the theme's expected bonus win times the last bet, e.g. 2.5 × 100 =
      // 250.
      double minigameWin = _slotMachine._themeConfig._expectedWinFromBonus * _model._lastBetAmount;

      Func<int, double> calculator = MiniGameBase.GetCalculator(_model._themeConfig.GetBonusGamePrefab());

      if (calculator != null)
      {
        // A calculator from the bonus prefab replaces the default estimate with a value computed
        // from the number of plays.
        minigameWin = calculator(srs._minigamePlays);

        if (DebugGameplayTracker.instance._bonus100)
        {
          // Averages 100 runs: one call at index 0 above, plus 99 more at indices 1 to 99, with
          // the sum divided by 100.
          for (int i = 1; i < 100; i++) {
            DebugGameplayTracker.instance._bonusIndex = i;
            minigameWin += calculator(srs._minigamePlays);
          }
          minigameWin /= 100;
        }
      }

      // Credits the same amount both to the brain's credits and to the total-credits balance, then
      // records it in the tracker.
      Brain.instance._credits.AddCredits(minigameWin, false, CreditBalanceModel.Giver.Other);
      CreditBalance.instanceTotalCredits.AddCredits(minigameWin, true, false, CreditBalanceModel.Giver.SlotMachineWin);
      DebugGameplayTracker.instance.AddBonusGameWin(minigameWin);

      TreasurePrize prize = transform.GetOrAddComponent<TreasurePrize>();
      prize._quantity = minigameWin;
      prize._type = TreasurePrizeType.CoinVariableAmount;
      // Ends the minigame at once with a variable coin prize; returning false afterwards means
      // ReelsHaveStopped never runs under the simulator.
      SlotMachine.instance.RunOnEndMinigame(null, prize, false);
      DebugGameplayTracker.instance._bonusIndex = -1;
      return false;
    }

    return true;
  }

  public override IEnumerator ReelsHaveStopped()
  {
    // Stops FPS tracking and switches to the minigame state before any UI change.
    BrainForPausing.instance.EndFpsTracking();
    _slotMachine.ChangeState(SlotMachine.State.MinigGame);

    _uiManager.SetUiButtonStatus(false);
    _uiManager.SetSlotMachineButtonStatus(false);

    if (_settings._showPaylines)
    {
      _paylines.ShowPaylineResults(_model._currentSpinResultSummary._minigamePaylines, false, false, false);
    }

    // --------------------------------------------

    if (_slotMachine.EmitShouldPlayBonusGameWinAccent())
    {
      FCSoundClip toBonusSound = _audio._globalAudio._defaultToBonusSound;

      if (FCSoundClip.IsValid(toBonusSound))
      {
        _audio.PlaySoundEffect(toBonusSound);
      }
    }

    // --------------------------------------------

    if (_model._themeConfig._bonusStartScreenPrefab == null)
    {
      // regular start delay
      float waitStart = Time.unscaledTime;
      // Uses unscaled time, so the delay ignores Time.timeScale; a touch can cut it short only
      // after 0.3 s have passed.
      while (Time.unscaledTime - waitStart < _settings._startDelay)
      {
        yield return null;

        // hacky early out, check if the user touched the screen.
        // Prevent it from ending after the first frame, don't want to be able to spam it.
        if (Time.unscaledTime - waitStart >= 0.3f && UserClicked())
        {
          break;
        }
      }
    }

    // --------------------------------------------

    if (_model._themeConfig._bonusStartScreenPrefab != null)
    {
      FC.Debug.Log("MiniGameFlow: show start screen");

      // Plays the bonus entrance music, then waits _startScreenDelay seconds before the start
      // screen appears.
      _audio.PlaySoundEffect(_audio._globalAudio._bonusEntranceBgm);

      yield return new WaitForSeconds(_settings._startScreenDelay);

      bool blockBonusGame = true;
      // Two gates: the local flag lets the flow continue once the description page shows, while
      // the static flag holds the minigame itself until the start page shows.
      MiniGameBase._blockMinigame = true;

      StaticFeatureStartScreenLights staticScreen = Instantiate(_model._themeConfig._bonusStartScreenPrefab);
      staticScreen.OnShowDescriptionPage += () =>
      {
        blockBonusGame = false;
      };

      staticScreen.OnShowStartPage += () =>
      {
        MiniGameBase._blockMinigame = false;
      };

      staticScreen.Show(true);

      // Waits until the start screen raises OnShowDescriptionPage.
      while (blockBonusGame)
      {
        yield return null;
      }
    }

    // --------------------------------------------

    FC.Debug.LogFormat("MiniGameFlow: trying to start {0}", _model._themeConfig._bonusGameType);

    GameObject gameGO = _model._themeConfig.InstantiateBonusGame();
    if (gameGO != null)
    {
      MiniGameBase miniGame = gameGO.GetComponent<MiniGameBase>();
      if (miniGame != null)
      {
        FC.Debug.Log("MiniGameFlow: starting ");
        // Unity's null check turns true once the game object is destroyed, so this waits for the
        // minigame to remove itself.
        while (gameGO != null)
        {
          yield return null;
        }
      }
      else
      {
        FC.Debug.LogError("MiniGameFlow: MiniGameBase component not found");
      }
    }
    else
    {
      FC.Debug.LogError("MiniGameFlow: not instantiated");
    }

    // ----------------------------------

    _uiManager.SetUiButtonStatus(true);
    _uiManager.SetSlotMachineButtonStatus(true);

    _slotMachine.ChangeState(SlotMachine.State.HandlingResults);

    FC.Debug.Log("MiniGameFlow: showing done");
  }

  #region Private

  /// <summary>
  /// Counts any active touch as a click; mouse input is not checked.
  /// </summary>
  bool UserClicked()
  {
    if (Input.touchCount > 0)
    {
      return true;
    }

    return false;
  }

  #endregion
}
