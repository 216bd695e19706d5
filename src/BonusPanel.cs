/*
 * Exposes one inspector-assigned CreditBalance reference for other components to use.
 */
using UnityEngine;

public class BonusPanel : MonoBehaviour
{
    public CreditBalance _amount;
}
