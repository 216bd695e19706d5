/*
 * Plays the end-of-game summary. Show keeps the completion callback and starts a coroutine that
 * counts coins up, then free spins, reveals the multiplier and counts free spins on to the given
 * total. The close button squashes the panel and runs the callback.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class PinballResultsUI : MonoBehaviour
{
    [SerializeField] TextBoxProxy _coins;
    [SerializeField] TextBoxProxy _multiplier;
    [SerializeField] TextBoxProxy _freeSpins;

    [SerializeField] Button _closeButton;
    
    Action _onComplete;

    public void Show(PinballGame game, int totalFS, Action onComplete)
    {
        _onComplete = onComplete;
        StartCoroutine(Animate(game, totalFS));
    }

    private void Hide()
    {
        transform.DOScaleY(0, 0.5f);
    }

    IEnumerator Animate(PinballGame game, int totalFS)
    {
        _coins.text = "0";
        _freeSpins.text = "0";
        _multiplier.text = "x1";


        // Counts from 0 to the coin result over one second; N0 adds group separators and drops
        // decimals.
        Tween twC = DOVirtual.Float(0, (float)game.result._coins, 1, (v) =>
        {
            _coins.text = v.ToString("N0");
        });

        yield return twC.WaitForCompletion();

        Tween twF = DOVirtual.Float(0, (float)game.result._freeSpins + game._baseFreeSpinsAmount, 0.5f, (v) =>
        {
            _freeSpins.text = ((int)v).ToString();
            
        });

        yield return twF.WaitForCompletion();

        _multiplier.text = string.Format("x{0}",game.result._multiplier.ToString("N0"));
        if(game.result._multiplier > 1)
        {
            _multiplier.transform.localScale = Vector3.zero;
            Tween m = _multiplier.transform.DOScale(1, 1).SetEase(Ease.OutBounce);
            yield return m.WaitForCompletion();
        }
       
        // This count starts where the first free-spin count ended (result plus base, e.g. 5 + 3 =
        // 8) and runs to totalFS, e.g. 12.
        Tween twF2 = DOVirtual.Float((float)game.result._freeSpins + game._baseFreeSpinsAmount, (float)totalFS, 0.5f, (v) =>
        {
            _freeSpins.text = ((int)v).ToString();
        });
        _freeSpins.transform.DOScale(1.3f, 0.1f).SetLoops(2, LoopType.Yoyo);

        yield return twF2.WaitForCompletion();
    }


    private void Awake()
    {
        _closeButton.onClick.AddListener(GUIOnClose);
    }

    void GUIOnClose()
    {
        Hide();
        // The callback runs at once, without waiting for the half-second squash.
        if(_onComplete!= null)
        {
            _onComplete();
        }
    }
}
