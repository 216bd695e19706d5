/*
 * Shows wild multiplier effects on the slot machine: a per-spin animation when the wilds
 * multiplier mechanic triggers, and a static marker kept visible through free spins. State passes
 * between the slot machine's event handlers. Free-spin start sets a flag that the next payout
 * turns into showing the marker. Each spin start destroys the previous spin's objects and restores
 * the marker, and a triggered multiplier hides it again for that spin.
 */
using DG.Tweening;
using UnityEngine;

public class WinMultiplierAnimation : MonoBehaviour {
    
    public GameObject _animationContainerPrefab;
    public GameObject _animationContainerStaticPrefab;
    public WildsMultiplierAnimation _animationPrefab;
    public Transform    _anchor;    
    private GameObject  _animationContainer;
    private GameObject  _animationContainerStatic;
    private WildsMultiplier _wildsMultiplier;
    private SlotMachine _slotMachine;
    
    private WildsMultiplierAnimation _multiplierAnimation;

    private bool    _freeSpinning;
    private bool    _showAnimation;
    
    private void Awake() {
        _slotMachine = SlotMachine.instance;
        // This is null when the machine has no such mechanic, which OnReelsStopped checks before
        // use.
        _wildsMultiplier = _slotMachine._model.GetCustomMechanics<WildsMultiplier>();
        _slotMachine.OnReelsStopped += OnReelsStopped;
        _slotMachine.OnSpinStart    += OnSpinStart;
        _slotMachine.OnPayout       += OnPayout;
    }
        
    private void Start() {
        // Created once and kept hidden; the free-spin handlers only toggle it, and OnDestroy
        // destroys it.
        _animationContainerStatic    = Instantiate(_animationContainerStaticPrefab);
        _animationContainerStatic.transform.parent   = SlotMachine.instance._reelsHolder;
        _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;
        _animationContainerStatic.SetActive(false);
        _slotMachine.OnStartFreeSpins   += OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins     += OnEndFreeSpins;
    }
    
    private void OnDestroy() {
        _slotMachine.OnReelsStopped     -= OnReelsStopped;
        _slotMachine.OnSpinStart        -= OnSpinStart;
        _slotMachine.OnStartFreeSpins   -= OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins     -= OnEndFreeSpins;
        _slotMachine.OnPayout           -= OnPayout;

        if (_animationContainer != null) { Destroy(_animationContainer); }
        if (_animationContainerStatic != null) { Destroy(_animationContainerStatic); }
        if (_multiplierAnimation != null) { Destroy(_multiplierAnimation.gameObject); }
    }
    
    private void OnReelsStopped() {
        if (_wildsMultiplier != null && _wildsMultiplier._triggered) {
            var multiplier = 0;
            // The loop keeps the multiplier of the last wild enumerated, not a sum or maximum;
            // with no wilds it stays 0 and nothing is shown.
            foreach (var wild in _wildsMultiplier._wilds) {
                multiplier = wild._multiplier;
            }
            if (_animationContainerPrefab != null && multiplier > 0) {
                // This container lives for one spin; OnSpinStart destroys it when the next spin
                // begins.
                _animationContainer = Instantiate(_animationContainerPrefab);
                _animationContainer.transform.parent = SlotMachine.instance._reelsHolder;
                _animationContainerStatic.transform.localPosition = _anchor.transform.localPosition;

                _animationContainer.transform.localPosition = _anchor.transform.localPosition;
                PlayMultiplierAnimation(multiplier, _animationContainer.transform);
            }
        }
    }
    
    private void OnStartFreeSpins(int numSpins) {
        // The marker is not shown yet; OnPayout shows it at the next payout and clears this flag,
        // so later payouts do nothing.
        _showAnimation = true;
    }
    
    private void OnPayout() {
        if (_showAnimation) {
            _showAnimation = false;
            if (_animationContainerStatic != null) {
                _animationContainerStatic.SetActive(true);
                _freeSpinning = true;
            }
        }
    }
    
    /// <summary>
    /// Hides the marker and clears the free-spin state, so OnSpinStart stops restoring it.
    /// </summary>
    private void OnEndFreeSpins(double freeSpinPayout) {
        if (_animationContainerStatic != null) {
            _animationContainerStatic.SetActive(false);
            _freeSpinning = false;
        }
    }
    
    private void OnSpinStart() {
        if (_animationContainer != null) {
            Destroy(_animationContainer);
        }
        // PlayMultiplierAnimation hides the marker during a multiplier win, so each following free
        // spin brings it back.
        if (_freeSpinning == true) {
            _animationContainerStatic.gameObject.SetActive(true);
        }
        if (_multiplierAnimation != null) {
            Destroy(_multiplierAnimation.gameObject);
        }
    }

    //WildsMultiplier stuff
    private void PlayMultiplierAnimation(int multiplier, Transform symbol) {
        if (_animationPrefab == null) { return; }
        // Hidden so the marker and the multiplier animation are not shown together.
        _animationContainerStatic.gameObject.SetActive(false);
        WildsMultiplierAnimation newAnimation = Instantiate(_animationPrefab);
        if (newAnimation != null) {
            // Placed at the container's world position moved 300 units along negative z, and
            // parented to the slot machine's transform rather than to the container.
            Vector3 pos = symbol.position + new Vector3(0, 0, -300);
            newAnimation._t.parent = _slotMachine._t;
            newAnimation._t.position = pos;
            newAnimation.AnimateX(multiplier, false);
            // Kept so the next OnSpinStart or OnDestroy can destroy it.
            _multiplierAnimation = newAnimation;
        }
    }
}
