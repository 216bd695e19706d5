/*
 * Connects the Survivors bonus view to the slot machine flow. Init caches the game settings, the
 * slot machine and the view singleton, and logs an error when the view is missing. After the reels
 * stop, it fades the respin outline and holds the flow until the view's projectile sequence
 * finishes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
// ReSharper disable Unity.PerformanceCriticalCodeInvocation

public class SurvivorsBonusTriggerViewFlow : FlowMechanics, IRequireSlotMachine
{
    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }

    SurvivorsBonusTriggerView _mechanics;

    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _mechanics = SurvivorsBonusTriggerView.instance;
        if (_mechanics == null)
        {
            ZENLANIX.Debug.LogError("SurvivorsBonusTriggerView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped()
    {
        _mechanics.OnReelsStopped();
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
