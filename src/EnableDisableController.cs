using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each time the object is enabled, sets the listed objects to _initialValue at once and then to
/// _finalValue after one frame or after _delay seconds. With the defaults, an initial value of
/// false hides the objects on enable and shows them on the next frame.
/// </summary>
public class EnableDisableController : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> _objects;
    [SerializeField]
    private bool _initialValue;
    [SerializeField]
    private float _delay;
    [SerializeField]
    private bool _finalValue = true;
    [SerializeField]
    private bool _waitForOneFrame = true;

    private void OnEnable()
    {
        // With useDelay false the coroutine has no yield, so this status is applied inside the
        // call, before the delayed call starts.
        Activate(_initialValue, false);
        Activate(_finalValue, true);
    }

    private void Activate(bool status, bool useDelay)
    {
        StartCoroutine(ActivateCor(status, useDelay));
    }

    private IEnumerator ActivateCor(bool status, bool useDelay)
    {

        if (useDelay)
        {
            if (_waitForOneFrame)
            {
                // A plain yielded value waits one frame, so _delay is used only when
                // _waitForOneFrame is false.
                yield return 1;
            }
            else
            {
                yield return new WaitForSeconds(_delay);
            }
        }

        for (int i = 0, n = _objects.Count; i < n; i++)
        {
            _objects[i].SafeSetStatus(status);
        }
    }
}
