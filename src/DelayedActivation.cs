/*
 * Hides a list of objects in Awake and shows them again later, either one frame after Activate or
 * after _delay seconds. Activate runs from Start when _activateOnStart is set, and can also be
 * called by other code. AutoFillArrayWithMasksAndParticles can rebuild the list from an object's
 * children.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DelayedActivation : MonoBehaviour
{
    public List<GameObject> _objects;
    public float _delay;
    public bool _waitForOneFrame = true;
    public bool _activateOnStart = true;

    /// <summary>
    /// Running in Awake hides the objects before any Start, so they are not visible during the
    /// wait.
    /// </summary>
    private void Awake()
    {
        DeactivateObjects();
    }
    
    private void Start()
    {
        if(_activateOnStart)
        {
            Activate();
        }
    }

    public void Activate()
    {
        StartCoroutine(ActivateCor());
    }
    
    private IEnumerator ActivateCor()
    {
        if(_waitForOneFrame)
        {
            // Yielding a plain value resumes on the next frame, so _delay is ignored on this path.
            yield return 1;
        }
        else
        {
            yield return new WaitForSeconds(_delay);
        }
        for(int i=0, n=_objects.Count; i<n; i++)
        {
            GameObject obj = _objects[i];
            
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }
    }

    public void AutoFillArrayWithMasksAndParticles(GameObject obj)
    {
        _objects = new List<GameObject>();
        // includeInactive is false, so children that are inactive at fill time are skipped. A
        // GameObject holding both a ParticleSystem and a SpriteMask is added twice.
        ParticleSystem[] psystems = obj.GetComponentsInChildren<ParticleSystem>(false);
        foreach (ParticleSystem psystem in psystems)
        {
            _objects.Add(psystem.gameObject);
        }
        SpriteMask[] spMasks = obj.GetComponentsInChildren<SpriteMask>(false);
        foreach (SpriteMask spMask in spMasks)
        {
            _objects.Add(spMask.gameObject);
        }
    }

    public void DeactivateObjects()
    {
        for (int i=0, n=_objects.Count; i<n; i++)
        {
            GameObject obj = _objects[i];
            
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }
    }
}
