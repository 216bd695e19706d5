/*
 * Passes when the total-credit balance is at least _targetBalance. A target of zero or below sets
 * no requirement, so the condition always passes.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BankrollSaveCondition : MonoBehaviour
{
    public int _targetBalance;

    public bool ConditionMet()
    {
        SlotMachine machine = SlotMachine.instance;
        bool conditionMet = true;

        if (_targetBalance > 0)
        {
            conditionMet = conditionMet && CreditBalance.instanceTotalCredits._actualCredits >= _targetBalance;
        }

        return conditionMet;
    }
}
