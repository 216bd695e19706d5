/*
 * Swaps a symbol between a normal and a free-spins visual. A free-spins flag follows the slot
 * machine's start and end callbacks, but the child objects are only switched when the symbol is
 * attached or played, so a visible symbol keeps its old skin until its next attach or play. Other
 * components read _active, _activeSkin and _activeSkinSR to pick sprites for the current mode.
 */
using UnityEngine;

public class SymbolAnimationFreeSpinsSkin : MonoBehaviour
{
    public Transform _normalSkin;
    public Transform _freeSpinsSkin;

    private SymbolAnimation _symbolAnimation;

    private SlotMachineModel _slotMachineModel;
    private SlotMachine _slotMachine;

    public bool _active { get; private set; }

    public Transform _activeSkin { get; private set; }
    /// <summary>
    /// Stays null until the first ApplySkin call, since Awake only sets _activeSkin.
    /// </summary>
    public SpriteRenderer _activeSkinSR { get; private set; }

    public SpriteRenderer _normalSkinSR { get; private set; }
    public SpriteRenderer _freeSpinsSkinSR { get; private set; }

    private void Awake()
    {
        _slotMachineModel = SlotMachine.instance._model;
        _slotMachine = SlotMachine.instance;

        _slotMachine.AddStartFreeSpinsCallback(OnStartFreeSpins);
		_slotMachine.OnEndFreeSpins += OnEndFreeSpins;

        _symbolAnimation = GetComponent<SymbolAnimation>();

        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach += OnAttach;
            _symbolAnimation.OnPlay += OnPlay;
        }

        _activeSkin = _normalSkin;
        // These lookups run without null checks on the two transforms, so both must be assigned
        // even though ApplySkin tolerates either being null.
        _normalSkinSR = _normalSkin.GetComponent<SpriteRenderer>();
        _freeSpinsSkinSR = _freeSpinsSkin.GetComponent<SpriteRenderer>();
    }

    private void OnDestroy()
    {
        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
    }

    private void OnStartFreeSpins(int numSpins)
    {
        _active = true;
    }

    private void OnEndFreeSpins(double freeSpinPayout)
    {
        _active = false;
    }

    private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
        ApplySkin();
    }

    private void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
    {
        ApplySkin();
    }

    void ApplySkin()
    {
        // Exactly one of the two skins is left active, and the cached renderer moves with it so
        // callers don't have to fetch it each time.
        if (_active)
        {
            if (_normalSkin != null)
                _normalSkin.gameObject.SetActive(false);

            if (_freeSpinsSkin != null)
                _freeSpinsSkin.gameObject.SetActive(true);

            _activeSkin = _freeSpinsSkin;
            _activeSkinSR = _freeSpinsSkinSR;
        }
        else
        {
            if (_normalSkin != null)
                _normalSkin.gameObject.SetActive(true);

            if (_freeSpinsSkin != null)
                _freeSpinsSkin.gameObject.SetActive(false);

            _activeSkin = _normalSkin;
            _activeSkinSR = _normalSkinSR;
        }
    }
}
