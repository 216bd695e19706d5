using UnityEngine;

/// <summary>
/// The wheel mini game's component on a theme's bonus game prefab. The gameplay simulator asks it,
/// through MiniGameBase.GetCalculator, what a bonus round wins: each play spins the wheel once and
/// lands on one of _prizes (multiples of the last bet), every slice as likely as the others.
/// </summary>
public class BonusWheelGame : MonoBehaviour
{
    public double[] _prizes;

    public double GetWinnings(int minigamePlays)
    {
        double total = 0;
        for (int i = 0; i < minigamePlays; i++)
        {
            total += _prizes[Random.Range(0, _prizes.Length)];
        }
        return total * SlotMachine.instance._model._lastBetAmount;
    }
}
