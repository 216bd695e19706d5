/*
 * Instantiates a copy of each non-null prefab in _objects on Awake and destroys those copies when
 * this component is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreateAndDestroyObjects : MonoBehaviour
{
    public GameObject[] _objects;

    List<GameObject> _spawned = new List<GameObject>();

    void Awake()
    {
        for (int i = 0; i < _objects.Length; i++)
        {
            if (_objects[i] != null)
                _spawned.Add(Instantiate(_objects[i]));
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < _spawned.Count; i++)
        {
            var go = _spawned[i];
            // Skips copies already destroyed elsewhere, which Unity's overloaded null check
            // reports as null.
            if (go != null)
                Destroy(go);
        }
    }
}
