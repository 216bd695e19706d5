/*
 * Keeps a static points count toward a bonus trigger and decides, at the end of each spin, whether
 * the bonus mini-game fires. Init picks the starting count, either a value saved by
 * StorePointBeforeReload or a random 0 to 4, then hooks the end-of-spin event, the debug-button
 * page and two callbacks on the bonus points mechanic. Unload unhooks the same four. OnEndOfSpin
 * adds the spin's points from the result summary. When the count reaches the threshold on a spin
 * with no special spins, it either requests one mini-game play or, with no credits, empties the
 * bar and raises the skip flag that the view reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class SurvivorsBonusTrigger : CustomMechanics
{
    public static SurvivorsBonusTrigger instance { get; private set; }

    public CustomBonusPoints _cbp;

    public static int _currentPoints { get; private set; }

    public int _pointsForTrigger;

    int _lastPointsFromYou;

    /// <summary>
    /// A value of -1 means nothing is stored. The field is static so it outlives this instance, and
    /// Init sets it back to -1 after reading it, so a saved count is used once.
    /// </summary>
    static int _storedPoints = -1;

    public static bool _skipBonus { get; private set; }

    protected override void Init()
    {
        instance = this;

        if (_storedPoints != -1)
        {
            _currentPoints = _storedPoints;
            _storedPoints = -1;
        }
        else
        {
            // The integer overload of Random.Range excludes its upper bound, so a fresh start gets
            // 0 to 4 points.
            _currentPoints = Random.Range(0, 5);
        }

        if (!SlotMachine.instance._simulatorSkipLogs)
            ZENLANIX.Debug.Log("BonusTrigger: starting points=" + _currentPoints);

        _model.OnEndOfSpin += OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        _cbp._MaxPointsToGive += MaxPointsToGive;
        _cbp._checkIfBonusIsReady += CheckIfBonusIsReady;
    }

    public override void Unload()
    {
        if (CheckIfBonusIsReady())
        {
            ZENLANIX.Debug.LogError("SurvivorsBonusTrigger.Unload: for some reason, leaving the theme when a bonus is ready. probably a bug!");
            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
        }

        _model.OnEndOfSpin -= OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        _cbp._MaxPointsToGive -= MaxPointsToGive;
        _cbp._checkIfBonusIsReady -= CheckIfBonusIsReady;
    }

    public void StorePointBeforeReload()
    {
        _storedPoints = _currentPoints;
    }

    public float GetProgressPercent()
    {
        // A spin whose summary reports a won bonus returns full progress whatever the count is.
        // This matters because OnEndOfSpin may already have reset the count to 0.
        if (_model._currentSpinResultSummary.WonBonusGame())
            return 1f;
        // This is the fraction of the threshold, e.g. 3 points with a threshold of 10 gives 0.3.
        return _currentPoints / (float)_pointsForTrigger;
    }

    public void ResetCurrentPoints()
    {
        _currentPoints = 0;
    }

    public void OnTriggeredBonusGame()
    {
        if (!SlotMachine.instance._simulatorSkipLogs)
            ZENLANIX.Debug.Log("BonusTrigger: resetting points to 0");
        _currentPoints = 0;
    }

    void OnEndOfSpin()
    {
        _lastPointsFromYou = 0;
        _skipBonus = false;
        var s = _model._currentSpinResultSummary;

        if (s.TryGetMechanicData("SMB_BONUS_POINTS", out _lastPointsFromYou))
        {
            _currentPoints += _lastPointsFromYou;

            if (!SlotMachine.instance._simulatorSkipLogs)
                ZENLANIX.Debug.Log("BonusTrigger: adding points=" + _lastPointsFromYou + ", currentPoints=" + _currentPoints);
        }

        // The threshold is only checked on spins without special spins. E.g. with a threshold of
        // 10, a count of 8 plus 3 from this spin gives 11 and triggers, and the reset drops the
        // extra point.
        if (_currentPoints >= _pointsForTrigger && s._specialSpins == 0)
        {
            // With no bonus credits the bar is emptied without a mini-game, and _skipBonus tells
            // the view to revert its full progress bar.
            if (_cbp._credits <= 0)
            {
                if (!SlotMachine.instance._simulatorSkipLogs)
                    ZENLANIX.Debug.Log("BonusTrigger: no score, so resetting bar");
                ResetCurrentPoints();
                _skipBonus = true;
            }
            else
            {
                // Setting the summary's mini-game plays to 1 requests the bonus game. The view
                // reads the same value when projectiles land.
                s._minigamePlays = 1;
                ResetCurrentPoints();
                if (!SlotMachine.instance._simulatorSkipLogs)
                    ZENLANIX.Debug.Log("BonusTrigger: triggered! resetting points to 0");
            }
        }
    }

    int MaxPointsToGive()
    {
        // This is the room left before the threshold, e.g. 10 - 7 = 3. It can go negative, because
        // the count stays above the threshold on spins that have special spins.
        return _pointsForTrigger - _currentPoints;
    }

    bool CheckIfBonusIsReady()
    {
        return _currentPoints >= _pointsForTrigger;
    }

    public void CheckForPointDesync()
    {
        // Compares the model count with the number of activated objects on the view's progress
        // bar, and only logs on a mismatch.
        if (_currentPoints != SurvivorsBonusTriggerView.instance._bonusProgressBar._activatedObjects)
            ZENLANIX.Debug.LogError("SurvivorsBonusTrigger.CheckIfBonusIsReady: ERROR, view/model desync. view="
                + SurvivorsBonusTriggerView.instance._bonusProgressBar.ToString() + " model="
                + ToString());
    }

    public override string ToString()
    {
        return _currentPoints.ToString("N0") + "/" + _pointsForTrigger.ToString("N0");
    }

    void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Bonus Points", delegate()
        {
            h.ForceCustom(() => _cbp._lastPoints > 0, false);
            DebugButtonsHandler.Hide();
        }));
        buttons.Add(debug.AddButton("Set currentPoints to max", delegate()
        {
            // Fills the count directly. The trigger itself still waits for the next OnEndOfSpin
            // check.
            _currentPoints = _pointsForTrigger;
        }));
    }
}
