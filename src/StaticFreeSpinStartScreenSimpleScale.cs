/*
 * Scales the root up from zero over _animTime and reveals the close button once the scale
 * finishes. _shown stays true until ReadyToClose clears it.
 */
using DG.Tweening;
using UnityEngine;

public class StaticFreeSpinStartScreenSimpleScale : StaticFeatureStartScreen
{
    public Transform _root;
    public GameObject _closeButton;
    public float _animTime;

    public override void Show(bool autoDestroy = false)
    {
        _closeButton.SetActive(false);
        _root.DOScale(0,_animTime).From().OnComplete(()=> 
        {
            _closeButton.SetActive(true) ;
        });
        _shown = true;
    }

    public void ReadyToClose()
    {
        _shown = false;
    }
}
