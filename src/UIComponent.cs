/*
 * On Awake, caches the transform, the GameObject, the starting local position, and a width and
 * height taken from an assigned tk2d sprite. The plain sprite's bounds win over the sliced
 * sprite's dimensions, and with neither sprite assigned, width and height stay 0.
 */
using UnityEngine;
using DG.Tweening;

public class UIComponent : MonoBehaviour
{

    public tk2dSprite _spriteForSize;
    public tk2dSlicedSprite _slicedSpriteForSize;

    [HideInInspector]
    public float _height;
    [HideInInspector]
    public float _width;
    [HideInInspector]
    public Vector3 _startPosition;
    [HideInInspector]
    public Transform _t;
    [HideInInspector]
    public GameObject _go;

    /// <summary>
    /// A subclass that overrides Awake must call base.Awake() or these cached values stay unset.
    /// </summary>
    public virtual void Awake()
    {
        _t = transform;
        _go = gameObject;
        if (_spriteForSize != null)
        {
            Bounds bounds = _spriteForSize.GetBounds();
            _width = bounds.size.x;
            _height = bounds.size.y;
        }
        else if(_slicedSpriteForSize != null)
        {
            _width = _slicedSpriteForSize.dimensions.x;
            _height = _slicedSpriteForSize.dimensions.y;
        }

        _startPosition = _t.localPosition;

    }
}
