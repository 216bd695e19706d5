/*
 * Implements a single pick button laid over a scatter symbol. It stays non-interactable for
 * _animTime after Start, then reports a click through OnButtonClicked. ShowSymbol borrows a pooled
 * symbol animation and lays it over the button, keeping its original layer and scale. OnDestroy
 * uses those saved values to restore the animation and return it to the pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomFreeSpinsReelStripPickButton : MonoBehaviour
{

    public Button _button;
    public GameObject _pickVfx;
    public float _animTime;

    /// <summary>
    /// Raised after the button has disabled itself and set _isPicked, so listeners see the button
    /// already marked as picked.
    /// </summary>
    public Action<CustomFreeSpinsReelStripPickButton> OnButtonClicked;

    /// <summary>
    /// Both are saved from the pooled symbol in ShowSymbol so OnDestroy can put them back before
    /// returning it to the pool.
    /// </summary>
    private int _oldLayer;
    private Vector3 _oldScale;

    public SymbolAnimation _symbol { get; private set; }
    public bool _isPicked { get; private set; }

    private void Start()
    {
        DisableButton();
        // The button turns interactable only after _animTime, so a click during the intro
        // animation cannot register.
        HelperMethods.CallAfterDelay(() =>
        {
            _button.interactable = true;
        }, _animTime);
    }

    public void OnClick()
    {
        DisableButton();
        _pickVfx.SetActive(true);
        _isPicked = true;
        if (OnButtonClicked != null)
        {
            OnButtonClicked(this);
        }
    }

    public void DisableButton()
    {
        _button.interactable = false;
    }

    public void HideVfx()
    {
        _pickVfx.SetActive(false);
    }

    public void ShowSymbol(SymbolValue symbol)
    {
        SymbolSpriteData d = new SymbolSpriteData(SlotMachine.instance._model._symbolCollectionManagerModel.GetSymbol(symbol));
        SymbolAnimation sym = SymbolPoolManager.GetFromPool(d._symbolAnimationPrefab);
        sym._t.position = transform.position;

        // The symbol takes the button's scale and UI layer; the picked symbol sorts at 20 above
        // the others, which sort at -4.
        _oldScale = sym._t.localScale;
        sym._t.localScale = transform.localScale;

        _oldLayer = sym.gameObject.layer;
        HelperMethods.ChangeLayer(sym.gameObject, "svUI");
        sym._staticAnimationSR.sortingOrder = _isPicked ? 20 : -4;

        _symbol = sym;

        if (_isPicked)
        {
            FCUtils.SafeSetStatus(_symbol._frame, false);
            // Reparenting the pick effect onto the pooled symbol means it is destroyed in
            // OnDestroy rather than returned to the pool with the symbol.
            _pickVfx.transform.SetParent(_symbol._t);
        }
        else
        {
            UITools.SetOrderInLayer(-3, _symbol._frame);
        }
    }

    /// <summary>
    /// Undoes the changes ShowSymbol made: layer, sort order, frame state, scale and tint. It does
    /// this before returning the symbol to the pool so later users get it in its pooled state.
    /// </summary>
    private void OnDestroy()
    {
        if (_symbol != null)
        {
            HelperMethods.ChangeLayer(_symbol.gameObject, _oldLayer);
            _symbol._staticAnimationSR.sortingOrder = 0;

            if (_isPicked)
            {
                Destroy(_pickVfx);
                FCUtils.SafeSetStatus(_symbol._frame, true);
            }
            else
            {
                UITools.SetOrderInLayer(1, _symbol._frame);
            }

            _symbol._t.localScale = _oldScale;
            _symbol._staticAnimationSR.color = Color.white;
            SymbolPoolManager.ReturnToPool(_symbol);
        }
    }
}
