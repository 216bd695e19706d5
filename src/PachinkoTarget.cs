/*
 * Pairs a target with a PachinkoBucket and flags whether it gives coins.
 */
using UnityEngine;

public class PachinkoTarget : MonoBehaviour
{
    public bool _giveCoins = false;
    public PachinkoBucket _bucket;
}
