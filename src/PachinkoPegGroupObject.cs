/*
 * Base for pegs. The virtual Awake caches the transform in _t.
 */
using UnityEngine;

public class PachinkoPegGroupObject : MonoBehaviour {

    public Transform _t;

    public virtual void Awake()
    {
        _t = transform;
    }
}
