/*
 * Animates the map progress bar. After a spin pays out, or once a big win display closes, copies
 * of each progress symbol on the reels fly to the bar. After the flight time, the bar moves to the
 * mechanic's current visual percent. When the mechanic reports a completed step, the bar fills
 * completely and locks until the view signals that the step feature is done. That signal releases
 * the lock and forces a refresh. Clicking the bar opens the map screen.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class MapProgressBonusBar : MonoBehaviour
{
    public Transform _flySymbol;
    public Transform _flyTarget;
    public ParticleSystem _partialFillEffect;
    public ParticleSystem _conpleteFillEffect;
    public float _flyTime;
    public float _finalScale;
    public FloatRange[] _flyPowerRange;
    public ProgressBarControl _progressBar;
    public float _delayAfterFill;
    public float _flyDelay;
    
    /// <summary>
    /// Holds the symbols already flown this spin. It is cleared on spin start, so a payout followed
    /// by a big-win close does not fly the same symbol twice.
    /// </summary>
    List<ReelSymbol> _collectedSymbols;
    MapProgressBonus _mechanic;
    MapProgressBonusView _view;
    MapProgressBonusMap _map;
    
    void Awake()
    {
        _collectedSymbols = new List<ReelSymbol>();
        _mechanic = SlotMachine.instance._model.GetCustomMechanics<MapProgressBonus>();
        _progressBar.SetValue(_mechanic._visualPercent, true);
        SlotMachine.instance.OnPayout += OnPayout;
        SlotMachine.instance.OnSpinStart += OnSpinStart;
        BigWinText bwt = Core.Get<BigWinText>();
        if (bwt != null) {
            bwt.OnHide += OnBigWinEnded;
        }
    }

    void Start()
    {
        _view = SlotMachine.instance.GetMechanicsView<MapProgressBonusView>();
        _view.OnMapBonusStepCompleteView += OnBarFeatureComplete;
    }

    public void OnClick()
    {
        if(SlotMachine.instance._inFreeSpinModeVfx)
            return;
        
        if(UiManager.instance.CacheSlotMachineButtonClick(OnClick))
            return;
        
        SlotMachine.instance.SetAutoSpin(false);
        // The screen is kept so OnDestroy can destroy it along with the bar.
        _map = _view.ShowMapScreen();
    }

    void OnDestroy()
    {
        SlotMachine.instance.OnPayout -= OnPayout;
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
        BigWinText bwt = Core.Get<BigWinText>();
        if (bwt != null)
        {
            bwt.OnHide -= OnBigWinEnded;
        }

        if(_map != null)
            Destroy(_map.gameObject);
    }

    void OnPayout()
    {
        // Big wins are handled by OnBigWinEnded instead, once the big win text hides.
        if (SlotMachine.instance._model._gotBigWin)
            return;
        
        CollectSymbolsAndUpdateProgress(_mechanic._gotStepIncrease);
    }

    void OnBigWinEnded () {
        if (!_view._showingBigWins) {
            CollectSymbolsAndUpdateProgress(_mechanic._gotStepIncrease);
        }
    }

    /// <summary>
    /// Collect the appropriate symbols, fly them to the bar,
    /// and report the new percent of the bar to fill to.
    /// </summary>
    void CollectSymbolsAndUpdateProgress(bool gotStepIncrease, bool forceUpdate = false) {

        if (SlotMachine.instance._gameplaySimulator)
            return;

        if(_barLocked)
            return;

        SymbolValue mainSymbol = _mechanic._progressBarSymbol;
        ReelManagerView.instance.ForEachSymbol(symbol => {
            if(symbol._SymbolValue == mainSymbol && !_collectedSymbols.Contains(symbol)) {
                Transform flySymbol = FCUtils.InstantiateAsChild(_flySymbol, symbol.transform);
                // _flyPowerRange is indexed by reel id, so it needs an entry for every reel. The
                // random curve size varies each symbol's arc.
                var curveSize = UnityEngine.Random.Range(_flyPowerRange[symbol._ReelId]._min, _flyPowerRange[symbol._ReelId]._max);
                HelperMethods.DOCurvedMove2D(flySymbol, _flyTarget.position, curveSize, _flyTime).SetDelay(_flyDelay).OnComplete(() => {
                    Destroy(flySymbol.gameObject);
                });

                _collectedSymbols.Add(symbol);
            }
        }, false);

        // The count covers the whole spin, not just this call, so a repeat call in the same spin
        // still refreshes the bar. forceUpdate refreshes it even when no symbols were collected.
        if(_collectedSymbols.Count > 0 || forceUpdate) {
            HelperMethods.CallAfterDelay(() =>
            {
                // _visualPercent is read when the delay ends, not when the symbols were collected.
                ProgressBarUpdate(_mechanic._visualPercent, gotStepIncrease);
            }, _flyTime);
        }

    }

    /// <summary>
    /// Fill up the progress bar, or if we get the prize, play special full effect. 
    /// </summary>
    void ProgressBarUpdate(float percent, bool gotFill = false, bool noVfx = false) {
        
        if(gotFill)
        {
            // A step increase shows a full bar whatever the percent is. The lock then blocks
            // further collection until OnBarFeatureComplete.
            _progressBar.SetValue(1, false);
            _conpleteFillEffect.Play();
            _barLocked = true;
        }
        else
        {
            _progressBar.SetValue(percent, false);
            if(!noVfx)
                _partialFillEffect.Play();
        }
    }

    bool _barLocked;
    void OnBarFeatureComplete()
    {
        _barLocked = false;
        // Forcing the update moves the bar from full to the mechanic's current percent, even if no
        // new symbols landed.
        CollectSymbolsAndUpdateProgress(false,true);
    }

    void OnSpinStart()
    {
        // Lets symbols be collected again on the next spin.
        _collectedSymbols.Clear();
    }
}
