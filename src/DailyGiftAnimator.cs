/*
 * Watches a DailyGiftController's state each frame and plays a transition only when that state
 * changes. On slides the rect in, then bobs it and swaps the static skeleton for a looping idle
 * one with effects. Off plays a hit animation, slides the rect out after a delay, and raises the
 * static skeleton back into place.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class DailyGiftAnimator : MonoBehaviour
{
    [SerializeField]
    RectTransform _animated;
    [SerializeField]
    RectTransform _visiblePos;
    [SerializeField]
    RectTransform _hiddenPos;
    [SerializeField]
    GameObject _vfx;
    [SerializeField]
    SkeletonAnimation _anim;
    [SerializeField]
    SkeletonAnimation _static;
    [SerializeField]
    string _idleAnimationName = "idle";
    [SerializeField]
    string _hitAnimationName = "hit";

    DailyGiftController _gift;
    DailyGiftController.State _prevState;
    Vector3 _staticStartPos;

    void Awake()
    {
        _gift = GetComponent<DailyGiftController>();
        // Seeding from the current state means no transition plays for the state the gift starts
        // in.
        _prevState = _gift._currentState;

        _staticStartPos = _static.transform.localPosition;
        // The static skeleton starts 100 units below its rest spot, the same offset the Off
        // transition raises it from.
        _static.transform.localPosition = _staticStartPos + new Vector3(0, -100, 0);
    }

    void Update()
    {
        DailyGiftController.State newState = _gift._currentState;
        if (newState != _prevState)
        {
            switch (newState)
            {
                case DailyGiftController.State.On:
                    DOTween.Kill(_animated);
                    _animated.DOAnchorPos(_visiblePos.anchoredPosition, 0.6f).SetEase(Ease.OutQuad).SetId(_animated)
                        .OnComplete(() =>
                        {
                            // An endless relative yoyo of 27 units over 2 seconds; it shares the
                            // rect's id, so the kill in the Off case stops it.
                            _animated.DOLocalMoveY(27, 2.0f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad).SetRelative().SetId(_animated);
                            _anim.gameObject.SetActive(true);
                            _anim.Reset();
                            _static.gameObject.SetActive(false);
                            if (_anim.state != null)
                            {
                                _anim.state.ClearTracks();
                                _anim.state.AddAnimation(0, _idleAnimationName, true, 0f);
                            }
                            if (_vfx != null)
                            {
                                _vfx.SetActive(true);
                            }
                        });
                    break;
                case DailyGiftController.State.Off:
                    // Killing first also stops a show still in progress, so its completion
                    // callback, which would restart the bob and the idle animation, never fires.
                    DOTween.Kill(_animated);
                    if (_vfx != null)
                    {
                        _vfx.SetActive(false);
                    }
                    if (_anim.state != null)
                    {
                        _anim.Reset();
                        _anim.state.ClearTracks();
                        _anim.state.AddAnimation(0, _hitAnimationName, false, 0f);
                    }
                    // The slide out begins after a 0.7-second delay, during which the hit
                    // animation plays.
                    _animated.DOAnchorPos(_hiddenPos.anchoredPosition, 0.6f).SetId(_animated).SetDelay(0.7f)
                        .OnComplete(() =>
                        {
                            _anim.gameObject.SetActive(false);
                            _static.gameObject.SetActive(true);
                            _static.transform.localPosition = _staticStartPos + new Vector3(0, -100, 0);
                            _static.transform.DOLocalMove(_staticStartPos, 0.3f);
                        });
                    break;
            }
        }
        _prevState = newState;
    }
}
