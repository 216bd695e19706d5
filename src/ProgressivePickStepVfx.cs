/*
 * Switches every object in _stepVfx off on Awake, so they all start hidden.
 */
using UnityEngine;

public class ProgressivePickStepVfx : MonoBehaviour
{
    public GameObject[] _stepVfx;
    public Transform _t;

    void Awake()
    {
        for (int i = 0, n = _stepVfx.Length; i < n; i++)
        {
            _stepVfx[i].SetActive(false);
        }
    }
}
