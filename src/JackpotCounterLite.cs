/*
 * Hooks a jackpot counter to the shared manager when the progressive mechanic has a tourney key;
 * otherwise seeds the counter with a fixed amount.
 */
using UnityEngine;


public class JackpotCounterLite : MonoBehaviour
{

    public JackpotCounter _counter;
    
    private ProgressiveLite _progLite;

    private void Start()
    {
        _progLite = SlotMachine.instance._model.GetCustomMechanics<ProgressiveLite>();

        if (_progLite._tourneyKey.IsNotEmpty())
        {
            JackpotCounterManager.instance.SetCounter(_progLite._tourneyKey, _counter);
        }
        else
        {
            _counter.AddToCounter(1000000d, 0f);
        }
    }
}
