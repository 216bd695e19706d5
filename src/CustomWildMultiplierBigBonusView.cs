/*
 * Locks one reel's visible symbols into wild animations during a bonus and keeps those animations
 * in step with later spins. StartBigBonusCor spins the reel named by the mechanic's _lockedReel,
 * starts the Special animation on each visible symbol, hides the static symbol and stores it in
 * _lockedSymbols. OnSpinStart, raised at the start of every spin, replays that animation while the
 * mechanic is active, or pauses and disables the animations and empties the list once it is not.
 * RunView plays Special2 on the stored symbols, fades the spin sound, plays the land sound and
 * holds for _revealTime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections;

public class CustomWildMultiplierBigBonusView : CustomMechanicsView{

    [Header("Config")]
    public float _spinAmount;
    public float _spinRate;
    public float _preAnimHold;
    public float _revealTime;
    public FCSoundClip _landSound;
    public FCSoundClip _spinSound;

    private CustomWildMultiplierBigBonus _mechanic;
    private SlotMachineModel _model;
    /// <summary>
    /// Filled by StartBigBonusCor and kept across spins; only OnSpinStart clears it, once the
    /// mechanic is inactive.
    /// </summary>
    private List<ReelSymbol2D> _lockedSymbols;
    /// <summary>
    /// Assigned by the audio callback, so it stays null until a spin sound has started; OnSpinStart
    /// checks it to avoid starting a second spin sound while one plays.
    /// </summary>
    private AudioSource _spinSoundSource;

    override protected void Init() {
        base.Init();
        _model = SlotMachine.instance._model;
        _mechanic = _model.GetCustomMechanics<CustomWildMultiplierBigBonus>();
        _lockedSymbols = new List<ReelSymbol2D>();

        // Removed again in OnDestroy so the singleton does not call into a destroyed view.
        SlotMachine.instance.OnSpinStart += OnSpinStart;
    }

    override protected void OnDestroy() {
        base.OnDestroy();
        SlotMachine.instance.OnSpinStart -= OnSpinStart;
    }

    public override bool ShouldRun() {
        // The view runs only while the mechanic reports itself active.
        return _mechanic._active;
    }

    public override IEnumerator RunView() {
        for(int i=0, n=_lockedSymbols.Count; i<n; i++) {
            ReelSymbol2D symbol = _lockedSymbols[i];
            OffScreenCameras.instance.PauseAnimation(symbol._VisibleSymbolPosition, true);
            OffScreenCameras.instance.PlayAnimation(symbol, OffScreenCameras.AnimationSource.Special2);
        }

        // The spin sound may already have ended or never started, so it is faded only when a
        // source exists and is playing.
        if (_spinSoundSource != null && _spinSoundSource.isPlaying)
            AudioPlayer.instance.FadeAudioSource(_spinSoundSource,.1f,0f);
        AudioPlayer.instance.PlaySoundEffect(_landSound);
        yield return new WaitForSeconds(_revealTime);
    }

    void OnSpinStart() {
        for(int k=0, n=_lockedSymbols.Count; k<n; k++) {
            // The active flag is checked per symbol, but it cannot change inside the loop, so
            // every locked symbol takes the same branch.
            if(_mechanic._active == true) {
                OffScreenCameras.instance.PlayAnimation(_lockedSymbols[k], OffScreenCameras.AnimationSource.Special);
                _lockedSymbols[k].HideSymbol();
                if (_spinSoundSource == null || !_spinSoundSource.isPlaying)
                    AudioPlayer.instance.PlaySoundEffect(_spinSound, sourceCb: (source) => _spinSoundSource = source);
            }
            else {  //power toggling
                // Once the mechanic is off, each locked symbol's animation is paused at its
                // position and disabled for its symbol value.
                OffScreenCameras.instance.PauseAnimation(_lockedSymbols[k]._VisibleSymbolPosition, true);
                OffScreenCameras.instance.DisableSpecificAnimation(_lockedSymbols[k]._SymbolValue);
            }
        }
        // Clearing waits until after the loop so each symbol is still read above; with an empty
        // list, later spins do nothing until the next bonus fills it.
        if(_lockedSymbols.Count > 0 && _mechanic._active == false)
            _lockedSymbols.Clear();
    }

    public IEnumerator StartBigBonusCor() {
        SlotMachine.instance.ResetSymbolsAndPaylineForSpin();

        // Set model things
        int wildReel = _mechanic._lockedReel;

        // How far do we need to spin?
        ReelController reel = ReelManagerView.instance.GetReel(wildReel);

        float spinDistance = 0;
        // Adds _spinRate each frame until the remaining distance is within 0.001; the tolerance
        // absorbs float drift. For example, _spinAmount 2 and _spinRate 0.5 give four frames.
        while((_spinAmount-spinDistance) > .001f) {
            reel.Spin(_spinRate, 0);
            spinDistance += _spinRate;
            yield return null; // So it actually spins
        }

        // This is nice because it makes the sound play before they lock in place. otherwise it all kind of happens at once
        yield return new WaitForSeconds(_preAnimHold);

        // Start anims
        for(int i=0; i<reel._symbolsVisible.Length; i++) {
            // Each visible symbol on this reel is treated as a ReelSymbol2D.
            ReelSymbol2D symbol = reel._symbolsVisible[i] as ReelSymbol2D;
            OffScreenCameras.instance.PlayAnimation(symbol, OffScreenCameras.AnimationSource.Special);
            symbol.HideSymbol();
            // Symbols are appended, so they sit alongside any already in the list.
            _lockedSymbols.Add(symbol);
            AudioPlayer.instance.PlaySoundEffect(_spinSound, sourceCb: (source) => _spinSoundSource = source);
        }

        yield return new WaitForSeconds(_preAnimHold);

        // Marks the current spin summary so board verification is skipped, since this reel was
        // moved outside the normal spin.
        SlotMachine.instance._model._currentSpinResultSummary.SetMechanicData("SKIP_BOARD_VERIFY",true);


    }
}
