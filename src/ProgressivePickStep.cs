/*
 * A pick step whose PlayShow switches on an optional effect object and whose Hide fades the step's
 * own sprite to transparent over the given time.
 */
using DG.Tweening;
using UnityEngine;

public class ProgressivePickStep : MonoBehaviour
{
    public Transform _realPosition;
    public Transform _customShowFx;

    SpriteRenderer _sprite;

    void Awake()
    {
        _sprite = GetComponent<SpriteRenderer>();
    }

    public void PlayShow()
    {
        if (_customShowFx != null)
            _customShowFx.gameObject.SetActive(true);
    }

    public void Hide(float animTime)
    {
        // Without a SpriteRenderer on the object, Hide does nothing.
        if (_sprite != null)
            _sprite.DOFade(0f, animTime);
    }
}
