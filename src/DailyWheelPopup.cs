/*
 * Shows the daily wheel coin reward popup. Show slides the congrats texts and the panel in from
 * below, then starts a coroutine that counts the coin text up in stages: from zero to the base
 * amount, then through the VIP multiplier, then through the returning multiplier to the final
 * total. Each count-up tween targets this component, so CollectButtonOnClick can stop the
 * coroutine, kill the running tween and jump straight to the stored final total.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DailyWheelPopup : MonoBehaviour
{
    private const string COIN_AMOUNT_PREFIX = "<sprite=0>";
    public Action _collectOnClick;
    public Button _collectButton;
    public Transform _popUp;
    public Transform _congratsTexts;
    public TextBoxProxy _coinAmountText;
    public TextBoxProxy _baseAmountText;
    public TextBoxProxy _vipMultplier;
    public TextBoxProxy _returnMultplier;
    public TextBoxProxy _vipMultplierTitle;
    public TextBoxProxy _returnMultplierTitle;
    public Image _blackHaze;
    public Canvas _inputCanvas;

    private double _targetCoins;
    private System.Collections.IEnumerator _showCor;

    /// <summary>
    /// Hides the panels and multiplier labels so nothing is visible until Show runs.
    /// </summary>
    void Awake(){
        _congratsTexts.gameObject.SetActive(false);
        _popUp.gameObject.SetActive(false);
        if(_vipMultplier != null) _vipMultplier.gameObject.SetActive(false);
        if(_returnMultplier != null) _returnMultplier.gameObject.SetActive(false);
    }

    public void DisableInput(){
        _collectButton.interactable = false;
    }

    public void CollectButtonOnClick(){
        if(_collectOnClick != null) _collectOnClick();

        // special handling for if the player skips the animation
        if(_showCor != null){
            // Stopping the coroutine does not kill a count-up tween that is already running, so
            // that tween is killed here as well.
            StopCoroutine(_showCor);
            DOTween.Kill(this);
            SetText(_targetCoins);
        }
    }

    public void Setup(Transform parent, Camera canvasCamera) {
        transform.parent = parent;
        transform.localPosition = Vector3.zero;
        _inputCanvas.worldCamera = canvasCamera;
    }

    public void Show(double coins, double vipMult, double returningMult){
        _targetCoins = coins;

        _congratsTexts.gameObject.SetActive(true);
        // From() makes the tween start at y = -1000 and end at the current position, so the text
        // slides up into place; Hide moves it back out to -1000.
        _congratsTexts.DOMoveY(-1000, 0.5f).From();
        _popUp.gameObject.SetActive(true);
        _popUp.DOMoveY(-1000, 0.5f).From();

        _showCor = DoShow(coins, vipMult, returningMult);
        StartCoroutine(_showCor);        
    }

    public void Hide(float animTime){
        _congratsTexts.DOMoveY(-1000, animTime);
        _popUp.DOMoveY(-1000, animTime);
    }

    System.Collections.IEnumerator DoShow(double coins, double vipMult, double returningMult){
        // The base amount is found by dividing out both multipliers. For example, coins 3000, vip
        // 2 and returning 1.5 give a base of 1000; the VIP stage then counts 1000 to 2000 and the
        // returning stage counts 2000 to 3000.
        float baseAmt = (float)(coins / (vipMult * returningMult));
        if(_baseAmountText != null)_baseAmountText.text = baseAmt.ToString("N0");
        yield return AnimateText(0, baseAmt, 1).WaitForCompletion();

        float retAmt = (float)(baseAmt * vipMult);
        if(vipMult > 1){
            yield return new WaitForSeconds(0.3f);
            ShowMultiplier(_vipMultplier, vipMult, 0.2f);
            yield return AnimateText(baseAmt, retAmt, 1).WaitForCompletion();
        }else{
            ShowMultiplier(_vipMultplier, 0, 0);
        }

        if(returningMult > 1){
            yield return new WaitForSeconds(0.3f);
            ShowMultiplier(_returnMultplier, returningMult, 0.2f);
            yield return AnimateText(retAmt, (float)coins, 1).WaitForCompletion();
        }else{
            ShowMultiplier(_returnMultplier, 0, 0);
        }
        
        // Marks the animation as finished, so a later collect click leaves the final text alone.
        _showCor = null;
    }

    Tween AnimateText(float startVal, float endVal, float duration){
        // SetTarget(this) is what lets DOTween.Kill(this) in CollectButtonOnClick find and stop
        // this tween.
        Tween t = DOTween.To(a=>{ SetText(a); }, startVal, endVal, duration).SetTarget(this);
        return t;
    }

    void SetText(double coins){
        _coinAmountText.text = COIN_AMOUNT_PREFIX + coins.ToString("N0");
    }

    void ShowMultiplier(TextBoxProxy txt, double mult, float time){
        if(txt == null ) return;
        txt.gameObject.SetActive(true);
        // "N0" rounds the multiplier to a whole number, so 1.5 is displayed as "+2x".
        txt.text = string.Format("+{0}x", mult.ToString("N0"));
        // The label scales up from zero with an OutBack overshoot.
        txt.transform.DOScale(Vector3.zero, time).From().SetEase(Ease.OutBack);
    }
}
