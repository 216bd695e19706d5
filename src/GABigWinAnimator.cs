using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG;
using DG.Tweening;

public class GABigWinAnimator : BigWinAnimator
{
    [SerializeField] AnimationCurve         _inCurve;   // add a one time bounce into the pop in to make it feel more good
    [SerializeField] BigWinTextTitle        _title;     // animator for "big win" logo
    [SerializeField] CanvasGroup            _background;     // animator for (and sibling object) full frame background that dims behind movies
    [SerializeField] Image                  _titleImage;
    [SerializeField] bool                   _fadeWinAreaText = true;
    [SerializeField] bool                   _fadeWinTitle = true;

    /// <summary>
    /// Saves the title scale and background position first so both can animate back to them from
    /// zero scale.
    /// </summary>
    public override IEnumerator In(BigWinText.CustomBigWin.Message msg, Transform bigWinT)
    {
        // title live on top of the continue button along with the confetti - none of the other states are "on top", there are lights etc but they're behind the title
        Transform titT = _titleImage.transform;
        Vector3 titSc = titT.localScale;

        RectTransform bgRT = null;
        Vector2 bgPos = Vector2.zero;

        // hide and minimize background
        if (_background != null)
        {
            bgRT = _background.transform as RectTransform;
            bgPos = bgRT.anchoredPosition;
            _background.alpha = 0;
            _background.transform.localScale = Vector3.zero;
            // Starts the background at a fixed offset; the tween below moves it back to its saved
            // position.
            bgRT.anchoredPosition = new Vector2(0f, -355.9f);
        }

        // hide the win title
        if (_fadeWinTitle)
        {
            _titleImage.color = new Color(1, 1, 1, 0);
        }
        // hide the title image
        _titleImage.transform.localScale = Vector3.zero;

        // hide the last win text and count up the title
        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            // Fades the Last Win text out at once so it does not show next to the big-win
            // count-up.
            CreditBalance.instanceLastWin._textBox.FadeColor(0, 0, false);
        }
        // The title counts from 0 to the total payout in 0.4s, cast to float, so very large
        // payouts lose precision.
        DOVirtual.Float(0f, (float)msg._summary._totalPayout, 0.4f, (float a) => { _title._textLabelOverride.text = a.ToString("N0"); });

        // animate background
        if (_background != null)
        {
            _background.DOFade(1f, 0.3f);
            bgRT.DOScale(1f, 0.3f).SetEase(_inCurve);
            bgRT.DOAnchorPos(bgPos, 0.3f);          // you MUST pass this "Y" value because of "repositioning" shenanigans done by mechanic/s and sooo unique animations calcing their starting spots
        }

        // animate backgrounds (different speeds)
        if (_fadeWinTitle)
        {
            _titleImage.DOFade(1f, 0.8f);
        }
        _titleImage.transform.DOScale(titSc, 0.5f).SetDelay(0.2f).SetEase(_inCurve);

        // Waits 0.8s, which covers the longest tween here, the 0.8s title fade.
        yield return new WaitForSeconds(0.8f);
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
    {
        if (clicked)
        {
            yield break;
        }

        yield break;
    }

    /// <summary>
    /// The win-area text fades back in only after animTime, once the panel has left.
    /// </summary>
    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        _title.Hide(-1f, false);

        yield return new WaitForSeconds(animTime);

        // unhide last win text
        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(1, 0.3f, false);
        }
    }
}
