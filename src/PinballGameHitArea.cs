/*
 * Tags a collider as a named area of the table through _areaName.
 */
using UnityEngine;

public class PinballGameHitArea : MonoBehaviour
{
    public string _areaName;
}
