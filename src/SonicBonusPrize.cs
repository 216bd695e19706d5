/*
 * Shows one bonus prize made of a sprite, a coin, a value label and a three-piece background.
 * SetPrizeText sizes the middle piece to the label length, SetUnopened dims it and shrinks it, and
 * TweenPrizeOut fades every part to transparent over a given time.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class SonicBonusPrize : MonoBehaviour {

  public SpriteRenderer     _prizeSR;
  public SpriteRenderer     _coinSR;
  public GameObject         _prizeFx;
  public TextBoxProxy       _valueText;
  public SpriteRenderer     _leftBg;
  public SpriteRenderer     _middleBg;
  public SpriteRenderer     _rightBg;
  public Transform          _leftRoot;
  public Transform          _rightRoot;
  public float              _middleWidth;
  public float[]            _xScalePerChar;

  public void SetUnopened() {
    // White at half alpha keeps the sprite's own colours but makes it see-through.
    Color faded = new Color(1f,1f,1f,0.5f);
    if( _prizeSR != null ) { _prizeSR.color = faded; }
    if( _coinSR != null ) { _coinSR.color = faded; }
    if( _valueText != null ) { 
      _valueText.color = faded;
    }
    
    // The three background pieces are faded together as a set.
    if( _leftBg != null ) {
      _leftBg.color = faded;
      _middleBg.color = faded;
      _rightBg.color = faded;
    }
  
    if( _prizeFx != null ) { _prizeFx.SetActive(false); }
    // The scale tween runs after the colour changes and does not wait for them.
    transform.DOScale( 0.8f, 0.3f ).SetEase(Ease.OutBack);
  }

  public void SetPrizeText(double amount) {
    _valueText.text =  HelperMethods.ConvertToShortNumberNotationAlways3(amount);
    // Dots are left out of the count, so "1.5K" counts as 3 characters and indexes
    // _xScalePerChar[3], clamped to the last entry.
    int numChars = _valueText.text.Replace(".", string.Empty).Length;
    
    if( _middleBg != null ) {
      Vector3 scale = _middleBg.transform.localScale;
      scale.x = _xScalePerChar[numChars <_xScalePerChar.Length ? numChars : _xScalePerChar.Length - 1];
      _middleBg.transform.localScale = scale;
      // The side pieces sit symmetrically at plus and minus _middleWidth times the middle piece's
      // new X scale.
      _rightRoot.localPosition = new Vector3( _middleWidth * scale.x, 0f, 0f );
      _leftRoot.localPosition = new Vector3( -_middleWidth * scale.x, 0f, 0f );
    }
  }

  public void TweenPrizeOut(float time) {
    if( _prizeSR != null ) {
      _prizeSR.DOFade(0, time);
    }
    if( _coinSR != null ) {
      _coinSR.DOFade(0, time);
    }
    
    if( _leftBg != null ) {
      _leftBg.DOColor(Color.clear, time);
      _middleBg.DOColor(Color.clear, time);
      _rightBg.DOColor(Color.clear, time);
    }
    if( _valueText != null ) {
      // The label colour is tweened through a getter and setter to white at zero alpha.
      DOTween.To(()=> _valueText.color, x=> _valueText.color = x, new Color(1f,1f,1f,0f), time);
    }
  }
}
