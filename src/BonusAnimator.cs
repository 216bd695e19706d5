/*
 * Polls a sibling Bonus component every frame and acts only when its ready flag changes: it swaps
 * the on and off objects and, if enabled, slides the animated rect between two anchor positions.
 */
using DG.Tweening;
using UnityEngine;

public class BonusAnimator : MonoBehaviour
{
    [SerializeField]
    RectTransform _animated;
    [SerializeField]
    RectTransform _visiblePos;
    [SerializeField]
    RectTransform _hiddenPos;
    [SerializeField]
    GameObject _onObject;
    [SerializeField]
    GameObject _offObject;
    [SerializeField]
    bool _animatePosition = false;

    Bonus _bonus;
    bool _wasOn;

    void Awake()
    {
        _bonus = GetComponent<Bonus>();
        // Starting as off means a bonus that is already ready on the first frame still plays the
        // show transition, while a bonus that is not ready leaves the objects as they were placed.
        _wasOn = false;
    }

    void Update()
    {
        bool isOn = _bonus._IsBonusReady;

        if (isOn != _wasOn)
        {
            switch (isOn)
            {
                case true:
                    if(_animatePosition)
                    {
                        // Tweens are tagged with the rect as their id, so this kill stops a
                        // half-finished opposite slide before the new one starts.
                        DOTween.Kill(_animated);
                        _animated.DOAnchorPos(_visiblePos.anchoredPosition, 0.6f).SetEase(Ease.OutQuad).SetId(_animated);
                    }
                    if (_onObject != null) _onObject.SetActive(true);
                    if (_offObject != null) _offObject.SetActive(false);
                    break;
                case false:
                    if(_animatePosition)
                    {
                        DOTween.Kill(_animated);
                        _animated.DOAnchorPos(_hiddenPos.anchoredPosition, 0.6f).SetId(_animated);
                    }
                    if (_onObject != null) _onObject.SetActive(false);
                    if (_offObject != null) _offObject.SetActive(true);
                    break;
            }
        }

        _wasOn = isOn;
    }
}
