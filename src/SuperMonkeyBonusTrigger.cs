/*
 * Keeps a static point count toward _pointsForTrigger and decides when the bonus minigame fires.
 * Points come from each spin's mechanic data in OnEndOfSpin and from idle social points routed
 * through CustomBonusPoints. Init subscribes to the model's end-of-spin event, the debug-button
 * page and three CustomBonusPoints hooks, and Unload removes the same set. Because the count is
 * static it outlives instances; StorePointBeforeReload parks it in _storedPoints for the next Init
 * to restore. Reaching the threshold with no credits resets the bar instead of starting the bonus.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SuperMonkeyBonusTrigger : CustomMechanics
{
    public CustomBonusPoints _cbp;
    public int _pointsForTrigger;
    int _lastPointsFromYou;
    /// <summary>
    /// -1 means nothing is stored, so Init falls back to a random start.
    /// </summary>
    static int _storedPoints = -1;

    public event Action<int, int, bool, bool> _onGiveIdleSocialPoints;

    public static int _currentPoints { get; private set; }
    public static bool _skipBonus { get; private set; }

    protected override void Init()
    {
        // A stored value is restored once and then cleared; otherwise the start is 0 to 4, since
        // the int overload of Random.Range excludes its maximum.
        if (_storedPoints != -1)
        {
            _currentPoints = _storedPoints;
            _storedPoints = -1;
        }
        else
        {
            _currentPoints = UnityEngine.Random.Range(0, 5);
        }
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            ZENLANIX.Debug.Log("BonusTrigger: starting points=" + _currentPoints);
        }
        _model.OnEndOfSpin += OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        _cbp._onGiveIdleSocialPoints += OnGiveIdleSocialPoints;
        _cbp._MaxPointsToGive += MaxPointsToGive;
        _cbp._checkIfBonusIsReady += CheckIfBonusIsReady;
    }

    public override void Unload()
    {
        // Leaving while the threshold is reached is logged as an error with a log dump before the
        // hooks are removed.
        if (CheckIfBonusIsReady())
        {
            ZENLANIX.Debug.LogError("SuperMonkeyBonusTrigger.Unload: for some reason, leaving the theme when a bonus is ready. " +
                "probably a bug!");
            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
        }

        _model.OnEndOfSpin -= OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;

        _cbp._onGiveIdleSocialPoints -= OnGiveIdleSocialPoints;
        _cbp._MaxPointsToGive -= MaxPointsToGive;
        _cbp._checkIfBonusIsReady -= CheckIfBonusIsReady;
    }

    public void StorePointBeforeReload()
    {
        _storedPoints = _currentPoints;
    }

    void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        // Gives points one short of the trigger, for example 6 when the trigger is 10 and the
        // count is 3, and then passes h.ForceCustom a check that CustomBonusPoints last awarded
        // points.
        UnityEngine.Events.UnityAction<bool> forceBonus = (bool giveCredits) =>
        {
            HelperMethods.CallAfterDelay(() =>
            {
                if (giveCredits && _cbp._credits == 0)
                {
                    _cbp.GiveDebugCredits(1000);
                }
                OnGiveIdleSocialPoints(0, _pointsForTrigger - _currentPoints - 1);
            }, 0.2f);

            h.ForceCustom(() =>
            {
                return _cbp._lastPoints > 0;
            }, noHide: true);
        };

        buttons.Add(debug.AddButton("Bonus Game", () =>
        {
            forceBonus(true);
        }, hideWindow: false));
        buttons.Add(debug.AddButton("Bonus Game - no credits", () =>
        {
            forceBonus(false);
        }, hideWindow: false));

        // Sets the static force flags on SuperMonkeyBonus3d before running the same steps as the
        // plain bonus button.
        buttons.Add(debug.AddButton("Bonus Game\nForce Goal", () =>
        {
            SuperMonkeyBonus3d._forceWin = true;
            forceBonus(true);
        }, hideWindow: false));

        buttons.Add(debug.AddButton("Bonus Game\nForce Goal All", () =>
        {
            SuperMonkeyBonus3d._forceWinAll = true;
            forceBonus(true);
        }, hideWindow: false));

        buttons.Add(debug.AddButton("Bonus Points", () =>
        {
            h.ForceCustom(() =>
            {
                return _cbp._lastPoints > 0;
            }, noHide: true);
            DebugButtonsHandler.Hide();
        }, hideWindow: false));

        buttons.Add(debug.AddButton("Bonus Game - Idle", () =>
        {
            HelperMethods.CallAfterDelay(() =>
            {
                if (_cbp._credits == 0)
                {
                    _cbp.GiveDebugCredits(1000);
                }
                // Unlike forceBonus, this gives exactly the remaining points, so the threshold is
                // reached inside OnGiveIdleSocialPoints itself.
                OnGiveIdleSocialPoints(0, _pointsForTrigger - _currentPoints);
            }, 0.2f);
        }, hideWindow: false));

        buttons.Add(debug.AddButton("Bonus Game - Idle - no credits", () =>
        {
            HelperMethods.CallAfterDelay(() =>
            {
                OnGiveIdleSocialPoints(0, _pointsForTrigger - _currentPoints);
            }, 0.2f);
        }, hideWindow: false));
    }

    /// <summary>
    /// Returns 1 when the spin won the bonus, because OnEndOfSpin has already reset the count to 0
    /// by then; otherwise 3 of 10 gives 0.3.
    /// </summary>
    public float GetProgressPercent()
    {
        if (_model._currentSpinResultSummary.WonBonusGame())
        {
            return 1;
        }
        return _currentPoints / (float)_pointsForTrigger;
    }

    public void ResetCurrentPoints()
    {
        _currentPoints = 0;
    }

    public void OnTriggeredBonusGame()
    {
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            ZENLANIX.Debug.Log("BonusTrigger: resetting points to 0");
        }
        _currentPoints = 0;
    }

    /// <summary>
    /// Per-spin values are cleared first so a spin without SMB_BONUS_POINTS leaves
    /// _lastPointsFromYou at 0 and _skipBonus false.
    /// </summary>
    void OnEndOfSpin()
    {
        _lastPointsFromYou = 0;
        _skipBonus = false;

        SpinResultSummary rs = _model._currentSpinResultSummary;
        if (rs.TryGetMechanicData("SMB_BONUS_POINTS", out _lastPointsFromYou))
        {
            _currentPoints += _lastPointsFromYou;
            if (!SlotMachine.instance._simulatorSkipLogs)
            {
                ZENLANIX.Debug.Log("BonusTrigger: adding points=" + _lastPointsFromYou + ", currentPoints=" + _currentPoints);
            }
        }

        // Nothing triggers while special spins remain, so points can pile up past the threshold
        // and fire on a later spin.
        if (_currentPoints >= _pointsForTrigger && rs._specialSpins == 0)
        {
            if (_cbp._credits <= 0)
            {
                if (!SlotMachine.instance._simulatorSkipLogs)
                {
                    ZENLANIX.Debug.Log("BonusTrigger: no score, so resetting bar");
                }
                ResetCurrentPoints();
                _skipBonus = true;
            }
            else
            {
                // With credits, the spin summary is given one minigame play and the bar restarts
                // from 0.
                rs._minigamePlays = 1;
                ResetCurrentPoints();
                if (!SlotMachine.instance._simulatorSkipLogs)
                {
                    ZENLANIX.Debug.Log("BonusTrigger: triggered! resetting points to 0");
                }
            }
        }
    }

    void OnGiveIdleSocialPoints(int playerId, int points)
    {
        // Clamped to the remaining gap: trigger 10, count 7 and a request of 5 gives 3. If the
        // count is already past the trigger, the clamp is negative and brings the count back to
        // exactly the trigger.
        points = Mathf.Min(MaxPointsToGive(), points);

        _currentPoints += points;
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
            ZENLANIX.Debug.Log("BonusTrigger: adding idle social points=" + points + ", currentPoints=" + _currentPoints);
        }

        bool popupNow = false;
        bool resetPoints = false;
        // Subscribers get popupNow when credits exist and resetPoints when the bar was emptied for
        // lack of credits.
        if (_currentPoints >= _pointsForTrigger)
        {
            if (_cbp._credits <= 0)
            {
                ResetCurrentPoints();
                resetPoints = true;
            }
            else
            {
                popupNow = true;
            }
        }

        _onGiveIdleSocialPoints(playerId, points, popupNow, resetPoints);
    }

    int MaxPointsToGive()
    {
        return _pointsForTrigger - _currentPoints;
    }

    bool CheckIfBonusIsReady()
    {
        return _currentPoints >= _pointsForTrigger;
    }

    public void CheckForPointDesync()
    {
        // Compares the model count with the number of objects lit on the view's progress bar and
        // logs both sides when they differ.
        if (_currentPoints != SuperMonkeyBonusTriggerView.instance._bonusProgressBar._activatedObjects)
        {
            ZENLANIX.Debug.LogError("SuperMonkeyBonusTrigger.CheckIfBonusIsReady: ERROR, view/model desync. view=" +
               SuperMonkeyBonusTriggerView.instance._bonusProgressBar.ToString() + " model=" + ToString());
        }
    }

    public override string ToString()
    {
        // Formats both numbers with "N0", giving whole numbers with group separators, such as
        // 3/10.
        return _currentPoints.ToString("N0") + "/" + _pointsForTrigger.ToString("N0");
    }
}
