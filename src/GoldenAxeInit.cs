/*
 * Optionally turns off the add animation on the last-win credit display for this object's lifetime
 * and sets it back on when destroyed.
 */
using UnityEngine;

public class GoldenAxeInit : MonoBehaviour
{
    [SerializeField] private bool _disableCoinAddAnimationForLastWin = false;

    void Start()
    {
        if (_disableCoinAddAnimationForLastWin && CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin._useAddAnimation = false;
        }
    }

    void OnDestroy()
    {
        if (_disableCoinAddAnimationForLastWin && CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin._useAddAnimation = true;
        }
    }
}
