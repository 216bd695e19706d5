/*
 * Logs an error whenever this component is enabled or disabled.
 */
using UnityEngine;

public class ActiveAlert : MonoBehaviour
{
    void OnEnable()
    {
        FC.Debug.LogError("I'm enabled!");
    }

    void OnDisable()
    {
        FC.Debug.LogError("I'm disabled!!");
    }
}
