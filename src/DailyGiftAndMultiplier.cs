/*
 * A coroutine that morphs this gift-and-multiplier display toward another: it copies the text at
 * once, starts tweens of color, world position, scale and size, then waits for the longer of the
 * two durations.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DailyGiftAndMultiplier : MonoBehaviour
{
    public CanvasGroup _cg;
    public Image _gift;
    public RectTransform _giftRt;
    public TextBoxProxy _multiplier;
    public RectTransform _multiplierRt;

    public IEnumerator AnimateTo(DailyGiftAndMultiplier target, float moveTime, Ease moveEase, float scaleTime, AnimationCurve scaleCurve, bool animateText = true)
    {
        target._multiplier.text = _multiplier.text;

        _gift.DOColor(target._gift.color, moveTime);
        _giftRt.transform.DOMove(target._giftRt.transform.position, moveTime).SetEase(moveEase);
        _giftRt.transform.DOScale(target._giftRt.transform.localScale, scaleTime).SetEase(scaleCurve);
        _giftRt.DOSizeDelta(target._giftRt.sizeDelta, scaleTime).SetEase(scaleCurve);

        // With animateText false, the multiplier still takes the target's text but its rect stays
        // in place.
        if(animateText)
        {
            _multiplierRt.transform.DOMove(target._multiplierRt.transform.position, moveTime).SetEase(moveEase);
            _multiplierRt.transform.DOScale(target._multiplierRt.transform.localScale, scaleTime).SetEase(scaleCurve);
            _multiplierRt.DOSizeDelta(target._multiplierRt.sizeDelta, scaleTime).SetEase(scaleCurve);
        }

        // Yielding on this lets callers resume after every tween ends; for example, moveTime 0.5
        // and scaleTime 0.8 wait 0.8 seconds.
        yield return new WaitForSeconds(Mathf.Max(moveTime, scaleTime));
    }
}
