/*
 * Runs the in, idle and out phases of a results window on the big-win animator base. In can scale
 * the window down on non-widescreen screens. It hides a collect button and subscribes to
 * BigWinText's score-stop event so the button fades in once the total stops counting. It then pops
 * the window open from zero height and hides the last-win balance. Out fades the button away,
 * drops that subscription, shrinks the window, waits animTime and only then shows the last-win
 * text again, so each In should be paired with an Out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG;
using DG.Tweening;

public class GAFSResultsAnimator : BigWinAnimator
{
    [SerializeField] BigWinTextTitle        _title;     // animator for "big win" logo
    [SerializeField] bool                   _noAnimIn;  // disable "in" animation
    [SerializeField] CanvasGroup            _collectButton; // fade this in and out
    [SerializeField] bool                   _fadeWinAreaText = true;
    [SerializeField] float                  _tabletSizeAdjustment = 1f;

    public override IEnumerator In (BigWinText.CustomBigWin.Message msg, Transform bigWinT)
	{
        if (_noAnimIn)
        {
            yield break;
        }

        // This multiplies the current scale rather than setting it, e.g. an adjustment of 0.8
        // turns a scale of 1 into 0.8; the default of 1 leaves it unchanged.
        if (!Brain._widescreen)
        {
            // scale down the title for tablet
            bigWinT.localScale = bigWinT.localScale * _tabletSizeAdjustment;
        }

        if (_collectButton != null)
        {
            // can hide the button until the total counts up
            BigWinText bigWin = Core.Get<BigWinText>();
            if (bigWin != null) 
                bigWin.OnStopScoreAnimation += OnStopScoreAnimation;
            _collectButton.alpha = 0;
        }
        // scale up window and inner/tiled parts
        bigWinT.DOScaleY(0, 0.2f).SetEase(Ease.InCirc).From();

        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(0, 0, false);
            // Forcing the stop makes the last-win balance jump to its target on its next step, so
            // no count-up keeps running hidden behind the window.
            CreditBalance.instanceLastWin.StopCreditsAnimation(true);
        }

        yield return new WaitForSeconds(0.8f);
	}

    /// <summary>
    /// Handles BigWinText's score-stop event and reveals the collect button that In set to zero
    /// alpha.
    /// </summary>
    void OnStopScoreAnimation()
    {
        if (_collectButton != null)
        {
            _collectButton.DOFade(1, 0.3f);
        }
    }

    public override IEnumerator Idle(BigWinText.CustomBigWin.Message msg, Transform bigWinT, bool clicked)
    {
        // Ignores clicked and always waits half a second.
        yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator Out(BigWinText.CustomBigWin.Message msg, Transform bigWinT, float animTime)
    {
        if (_collectButton != null)
        {
            _collectButton.DOFade(0, 0.3f);

            // remove this after using it once:
            BigWinText bigWin = Core.Get<BigWinText>();
            if (bigWin != null) 
                bigWin.OnStopScoreAnimation -= OnStopScoreAnimation;
        }
            
        // scale off window
        bigWinT.DOScaleY(0, 0.5f).SetEase(Ease.InCirc);
        // The window shrink takes 0.5 seconds, so an animTime below that brings the last-win text
        // back while the window is still closing.
        yield return new WaitForSeconds(animTime);

        if (_fadeWinAreaText && CreditBalance.instanceLastWin._textBox != null)
        {
            CreditBalance.instanceLastWin._textBox.FadeColor(1, 0.3f, false);
        }
    }

    /// <summary>
    /// Returns the WinAreaAnimator on the first WinAreaUIPlugin among the custom UI plugins, or
    /// null if there is no such plugin or no CustomUIPlugins view.
    /// </summary>
    private WinAreaAnimator GetWinAreaAnimator()
    {
        CustomUIPlugins custUI = SlotMachine.instance.GetMechanicsView< CustomUIPlugins >();
        if (custUI != null)
        {
            foreach (UIPlugin ui in custUI._instances)
            {
                if (ui is WinAreaUIPlugin)
                {
                    WinAreaUIPlugin win = ui as WinAreaUIPlugin;
                    return win.GetComponent<WinAreaAnimator>();
                }
            }
        }

        return null;
    }
}
