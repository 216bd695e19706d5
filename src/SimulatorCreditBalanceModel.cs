/*
 * Tallies credit changes without touching any view: positive amounts add to a won total, others to
 * a lost total, and every amount also moves the running balance.
 */
using System;
using UnityEngine;
using Application = UnityEngine.Application;
using Random = UnityEngine.Random;

public class SimulatorCreditBalanceModel : CreditBalanceModel
{
    public double _creditsWon;
    public double _creditsLost;
    public double _balance;


    public SimulatorCreditBalanceModel() : base(CreditType.Coins, true)
    {
    }

    public override void AddCredits(double amt, bool addToView = false, Giver giver = Giver.SlotMachineWin,  double betOverride = 0,
        bool playSounds = false)
    {
        if (amt > 0)
        {
            _creditsWon += amt;
        }
        else
        {
            // Zero and negative amounts land here, so this total grows negative; for example, -5
            // then -3 gives -8.
            _creditsLost += amt;
        }
        
        _balance += amt;
    }
}
