/*
 * Base obstacle; a taxi hit sets the animator's "StartRotate" trigger, and subclasses call this
 * first.
 */
using UnityEngine;

public class StreetObstacle : MonoBehaviour
{
    public Transform _t;
    public Animator _animator;
    [HideInInspector] public Transform _collisionPoint;

    public virtual void OnCollideWithTaxi()
    {
        _animator.SetTrigger("StartRotate");
    }
}
