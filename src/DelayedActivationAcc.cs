using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Starts a coroutine in Start that shows the listed objects one at a time, waiting _delay seconds
/// after each. With three objects and 0.2 seconds, they appear at 0, 0.2 and 0.4 seconds, and the
/// coroutine ends at 0.6 seconds.
/// </summary>
public class DelayedActivationAcc : MonoBehaviour
{
	//Activates the objects one after another, waiting _delay seconds after each one
    [SerializeField]
    private List<GameObject> _objects;
    [SerializeField]
    private float _delay = 0.2f;
	
    private void Start()
    {
        StartCoroutine(Activate());
    }
    
	private IEnumerator Activate()
    {
        for(int i=0, n=_objects.Count; i<n; i++)
        {
            GameObject obj = _objects[i];
            
            if (obj != null)
            {
                obj.SetActive(true);
            }
            
			yield return new WaitForSeconds(_delay);
        }
    }
}
