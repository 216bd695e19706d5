/*
 * Plays a prefab instance as a child instead of the tween. Stop destroys only that child, leaving
 * this object for its owner to destroy.
 */
using UnityEngine;

public class SymbolLandAnimatorWithPrefab : SymbolLandAnimator
{
    public Transform _animPrefab;
    private Transform _animInstance;

    protected override void DoAnimate()
    {
        if (_animPrefab != null)
        {
            _animInstance = _animPrefab.InstantiateAsChild(transform, true);
        }
    }

    public override void Stop()
    {
        if (_animInstance != null)
        {
            Destroy(_animInstance.gameObject);
        }
    }
}
