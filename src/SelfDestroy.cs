/*
 * Destroys its GameObject _delay seconds after Start, using Unity's timed Destroy when there is no
 * Brain instance and HelperMethods.CallAfterDelay otherwise.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class SelfDestroy : MonoBehaviour
{
    public float _delay = 1f;


    void Start()
    {
        if (Brain.instance == null)
        {
            Destroy(gameObject, _delay);
        }
        else
        {
            HelperMethods.CallAfterDelay(() =>
            {
                // The object may already be gone when the delayed call runs.
                if (this != null)
                {
                    Destroy(gameObject);
                }
            }, _delay);
        }
    }
}
