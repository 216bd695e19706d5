/*
 * Plays a looping anticipation animation on chosen symbols (scatter and bonus by default) on reels
 * that have stopped. It is driven by the reel spin manager's anticipation event and the slot
 * machine's stop events. Stopped reels are tracked in _stoppedReels and animated reels in
 * _animatingReels, so each reel is animated at most once per spin. After anticipation starts, each
 * later reel stop animates that reel too. Started animations are kept in _runningAnimations and
 * stopped at the next spin start, or as soon as all reels stop if the spin won no free spins.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomSymbolAniticipationAnimation : CustomMechanicsView
{
    public List<SymbolValue> _anticipationSymbols = new List<SymbolValue>() { SymbolValue.Hi_Scatter, SymbolValue.Hi_Bonus };

    public bool _playSpecial;

    /// <summary>
    /// Set once anticipation begins; while it is set, each reel stop animates any newly stopped
    /// reel.
    /// </summary>
    bool _aniticipationStarted;
    readonly List<int> _stoppedReels = new List<int>();

    readonly List<int> _animatingReels = new List<int>();

    SlotMachine _slotMachine;
    ReelSpinManager _rsm;

    List<ReelSymbol> _runningAnimations;

    public CustomSymbolAniticipationAnimation()
    {
        _runningAnimations = new List<ReelSymbol>();
    }
    protected override void Init()
    {
        _slotMachine = SlotMachine.instance;
        _rsm = ReelSpinManager.instance;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnReelsStopped += OnReelsStopped;
        _slotMachine.OnReelStop += OnReelStop;
        _rsm.PlayAnticipationAnimation += PlayAnticipationAnimation;
    }

    protected override void Unload()
    {
        _slotMachine.OnSpinStart -= OnSpinStart;
        _slotMachine.OnReelsStopped -= OnReelsStopped;
        _slotMachine.OnReelStop -= OnReelStop;
        _rsm.PlayAnticipationAnimation -= PlayAnticipationAnimation;
    }

    void OnSpinStart()
    {
        foreach (ReelSymbol symbol in _runningAnimations)
        {
            ReelSymbol2D sym = symbol as ReelSymbol2D;
            sym.StopPlayingAnimation();
        }
        _runningAnimations.Clear();
    }

    void OnReelsStopped()
    {
        // With no free spins won, the animations stop at once; the list is left for OnSpinStart to
        // clear.
        if (_slotMachine._model._currentSpinResultSummary._freeSpins == 0)
        {
            foreach (ReelSymbol symbol in _runningAnimations)
            {
                ReelSymbol2D sym = symbol as ReelSymbol2D;
                sym.StopPlayingAnimation();
            }
        }
        else if (!_aniticipationStarted)
        {
            // If free spins were won without any anticipation, replaying each reel's stop animates
            // every stopped reel. The first call animates all reels in _stoppedReels, and the
            // later calls find them already animating.
            _aniticipationStarted = true;

            for (int i = 0; i < _slotMachine._model._reelsConfig._NumReels; i++)
            {
                OnReelStop(i);
            }
            _aniticipationStarted = false;
        }

        // Per-spin tracking is cleared here and the flag is reset below, so each spin starts with
        // no reels recorded.
        _stoppedReels.Clear();
        _animatingReels.Clear();

        if (_aniticipationStarted)
        {
            _aniticipationStarted = false;
        }
    }

    void OnReelStop(int reelId)
    {
        _stoppedReels.Add(reelId);

        if (_aniticipationStarted && !_animatingReels.Contains(reelId))
        {
            PlayAnticipationAnimation();
        }
    }

    void PlayAnticipationAnimation()
    {
        _aniticipationStarted = true;
        // Only 2D reels that have stopped and are not yet animating are handled; each is marked
        // before its symbols play.
        for (int i = 0; i < _rsm._reels.Length; i++)
        {
            ReelController reel = _rsm._reels[i];
            ReelController2D reel2d = reel as ReelController2D;
            if (reel2d == null)
            {
                continue;
            }

            if (_stoppedReels.Contains(i) && !_animatingReels.Contains(i))
            {
                _animatingReels.Add(i);

                foreach (ReelSymbol symbol in reel2d._symbolsVisible)
                {
                    if (_anticipationSymbols.Contains(symbol._SymbolValue))
                    {
                        // Both paths pass 30f and the PreReelsStop phase; _playSpecial chooses the
                        // special symbol animation over the normal one.
                        if (_playSpecial)
                        {
                            ReelSymbol2D symbol2d = symbol as ReelSymbol2D;
                            symbol2d.PlaySpecialSymbolAnimation(30f, new PaylineController.PaylineAnimationState
                            {
                                _phase = PaylineController.Phase.PreReelsStop
                            });
                        }
                        else
                        {
                            symbol.PlaySymbolAnim(null, new PaylineController.PaylineAnimationState
                            {
                                _phase = PaylineController.Phase.PreReelsStop
                                }, 30f, true);
                        }

                        _runningAnimations.Add(symbol);
                    }
                }
            }
        }
    }
}
