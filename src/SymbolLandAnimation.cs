/*
 * Plays landing effects on reel symbols. OnReelStopLate spawns an animator, or starts a symbol's
 * own special animation, for each configured symbol that lands. OnReelsStopBlocking can then hold
 * the slot machine flow until the longest blocking delay has passed, adding win-only effects on
 * paying lines. Instances live in _instances and are destroyed on the next spin reset, when their
 * symbol cycles, or by DelayedDestruction once no free spins were won. Entries come from
 * _defaultAnimations or a SymbolLandAnimationContainer; the load and disable events fill and clear
 * them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
public class SymbolLandAnimation : MonoBehaviour
{
    public static SymbolLandAnimation instance;

    public List<AnimationEntry> _defaultAnimations;
    /// <summary>
    /// Active entries. Filled from defaults on load only when empty, replaced whole by
    /// NewDataLoaded, and cleared on disable.
    /// </summary>
    List<AnimationEntry> _animations = new List<AnimationEntry>();

    [Serializable]
    public class AnimationEntry
    {
        public SymbolValue _symbolValue;
        public SymbolLandAnimator _animation;
        public bool _blocking;
        public float _blockingDelay;
        public bool _ignoreForMachineSymbolTutorial;
        public bool _ignoreOnReelStop;
        public bool _alwaysPlay;
        public bool _playSpecial;
        public bool _showOnSymbolWinOnly;
        public bool _ignoreOnQuickStop;
        public bool _destroyOnReelStopNoWin;
    }

    List<SymbolLandAnimator> _instances = new List<SymbolLandAnimator>();
    /// <summary>
    /// Symbols whose own special animation was started, so OnResetForSpin can make them static
    /// again.
    /// </summary>
    List<ReelSymbol> _specialAnimations = new List<ReelSymbol>();

    /// <summary>
    /// Optional veto hook that receives reel and row. With no handler attached, every matching
    /// symbol animates.
    /// </summary>
    public event Func<int, int, bool> ShouldPlayAnimationForSymbol;
    public event Action<SymbolLandAnimator, ReelSymbol> OnAnimationCreated;

    /// <summary>
    /// Per-spin blocking state: whether any blocking entry played, and the latest time until which
    /// the flow is held.
    /// </summary>
    bool _blockFlowThisSpin;
    float _blockFlowStartTime;
    float _blockFlowStopTime;

    SlotMachine _slotMachine;

    void Awake()
    {
        // Registers the single instance that SymbolLandAnimationContainer writes to; a container
        // whose Awake runs first finds none and logs an error.
        instance = this;
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnLoad += OnLoad;
        _slotMachine.OnResetForSpin += OnResetForSpin;
        _slotMachine.OnReelStopLate += OnReelStopLate;
        _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
        _slotMachine.OnBeforeDisable += OnDisable;

        // Through this event, DestroyAnimsOnReelStop runs at the start of OnReelsStopBlocking.
        OnReelsStopped += DestroyAnimsOnReelStop;

        ReelManagerView.instance.AddOnCycleSymbolCallback(OnCycleSymbol);
    }

    void OnLoad(SlotMachineThemeConfig themeConfig)
    {
        // Skipped when a container already supplied entries, so defaults do not replace them.
        if (_animations.Count == 0)
        {
            foreach (var animation in _defaultAnimations)
            {
                _animations.Add(animation);
            }
        }
    }

    public void NewDataLoaded(List<AnimationEntry> animations)
    {
        _animations.Clear();

        foreach (var animation in animations)
        {
            _animations.Add(animation);
        }
    }

    void OnDisable()
    {
        _animations.Clear();
    }

    public void RemoveAnimations()
    {
        foreach (var instance in _instances)
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }
        }

        _instances.Clear();
    }

    void OnReelStopLate(int reelId)
    {
        // When reel 0 reports, last spin's animators and blocking state are cleared; later reels
        // of the same spin add to the new state.
        if (reelId == 0)
        {
            RemoveAnimations();

            _blockFlowThisSpin = false;
            _blockFlowStartTime = 0.0f;
            _blockFlowStopTime = 0.0f;
        }

        // Locked reels get no landing effects.
        if (_slotMachine._model._symbolCollectionManagerModel.IsReelLocked(reelId))
        {
            return;
        }

        foreach (var animation in _animations)
        {
            if (animation._ignoreOnReelStop)
            {
                continue;
            }

            // On a quick stop, entries flagged to ignore it are skipped. The exception is
            // Hi_Scatter, which still plays when the spin awarded free spins.
            if (animation._ignoreOnQuickStop && _slotMachine._didQuickStop)
            {
                if (animation._symbolValue == SymbolValue.Hi_Scatter)
                {
                    if (_slotMachine._model._currentSpinResultSummary._freeSpins == 0)
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }

            // Wild entries and _alwaysPlay entries skip the model's important-landing check.
            if (animation._alwaysPlay || animation._symbolValue == SymbolValue.Hi_Wild || _slotMachine._model.HasImportantLandingSymbol(reelId, animation._symbolValue))
            {
                ReelSymbol[] reelSymbols = ReelManagerView.instance.GetSymbols(reelId);

                for (int symIndex = 0; symIndex < reelSymbols.Length; symIndex++)
                {
                    SymbolValue lastSymbol = _slotMachine._model._symbolCollectionManagerModel._finalBoard[reelId][symIndex]._symbolValue;
                    if (lastSymbol == animation._symbolValue)
                    {
                        ReelSymbol reelSymbol = reelSymbols[symIndex];

                        // The drawn symbol must match the final board at that row; otherwise it is
                        // skipped.
                        if (!reelSymbol.SymbolDataValueEquals(lastSymbol))
                        {
                            continue;
                        }

                        bool playAnimation = true;
                        if (ShouldPlayAnimationForSymbol != null)
                        {
                            playAnimation = ShouldPlayAnimationForSymbol(reelId, symIndex);
                        }

                        if (playAnimation)
                        {
                            if (animation._blocking)
                            {
                                _blockFlowThisSpin = true;
                                _blockFlowStartTime = Time.time;
                                // The stop time only grows. A delay of 1.5 at time 10 gives 11.5,
                                // and a later delay of 0.5 at time 10.2 keeps 11.5 rather than
                                // 10.7.
                                _blockFlowStopTime = Mathf.Max(_blockFlowStopTime, _blockFlowStartTime + animation._blockingDelay);
                            }

                            if (animation._playSpecial)
                            {
                                ReelSymbol2D reelSymbol2D = reelSymbol as ReelSymbol2D;

                                // Special entries reuse the symbol's own animation rather than
                                // spawning an animator.
                                reelSymbol2D._symbolAnimation.PlaySpecialAnimation1(null, null);
                                _specialAnimations.Add(reelSymbol2D);
                            }
                            else
                            {
                                SymbolLandAnimator animationInstance = CreateAnimation(animation, reelSymbol);
                                _instances.Add(animationInstance);

                                if (OnAnimationCreated != null)
                                {
                                    OnAnimationCreated(animationInstance, reelSymbol);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public event Action OnReelsStopped;
    public IEnumerator OnReelsStopBlocking()
    {
        if (OnReelsStopped != null)
        {
            // Fired before the blocking check, so DestroyAnimsOnReelStop runs on every spin.
            OnReelsStopped();
        }

        // When no blocking entry landed this spin, win-only effects are skipped too and the flow
        // is not held.
        if (!_blockFlowThisSpin)
        {
            yield break;
        }

        foreach (var animation in _animations)
        {
            if (!animation._blocking)
            {
                continue;
            }
            
            // Win-only entries add an animator on every position of each payline paid with their
            // symbol, and push the stop time out from now.
            if (animation._showOnSymbolWinOnly)
            {
                List<PaylineResult> paylines = _slotMachine._model._currentPaylineResults;
                for (int i=0, n=paylines.Count;i<n;i++)
                {
                    PaylineResult payline = paylines[i];
                    if (payline._symbol != animation._symbolValue)
                    {
                        continue;
                    }

                    int count = payline._symbolPositions.Length;
                    for (int j = 0; j < count; j++)
                    {
                        SymbolPosition symbolPos = payline.GetSymbolPositionAt(j);
                        ReelSymbol sym = ReelManagerView.instance.GetVisibleSymbol(symbolPos);

                        SymbolLandAnimator a = CreateAnimation(animation, sym);
                        _instances.Add(a);

                        if (OnAnimationCreated != null)
                        {
                            OnAnimationCreated(a, sym);
                        }
                    }

                    _blockFlowStartTime = Time.time;
                    _blockFlowStopTime = Mathf.Max(_blockFlowStopTime, _blockFlowStartTime + animation._blockingDelay);
                }
            }
        }
        
        // The flow waits only when the spin paid out or won a feature; a blocking landing on a
        // losing spin does not delay it.
        if (_slotMachine._model._currentSpinResultSummary._totalPayout > 0 || _slotMachine._model._currentSpinResultSummary.WonAnyFeature())
        {
            while (Time.time < _blockFlowStopTime)
            {
                yield return null;
            }
        }
    }

    void OnResetForSpin()
    {
        // cleanup custom symbol animations instances still active
        foreach (var instance in _instances)
        {
            if (instance != null)
            {
                // Stop runs before Destroy, so subclasses can end effects they placed outside this
                // object, such as the scaled symbol root.
                instance.Stop();

                Destroy(instance.gameObject);
            }
        }

        _instances.Clear();

        // cleanup special animations
        foreach (var special in _specialAnimations)
        {
            ReelSymbol2D reelSymbol2D = special as ReelSymbol2D;
            if (reelSymbol2D != null)
            {
                reelSymbol2D._symbolAnimation.MakeStatic();
            }
        }

        _specialAnimations.Clear();
    }

    void OnCycleSymbol(int reelId, ReelSymbol symbol, SymbolSpriteData newSprite)
    {
        // remove animation instance owned by symbol
        foreach (var anim in _instances)
        {
            // Destroyed animators stay in the list and read as null afterwards, which is why every
            // loop over _instances checks for null.
            if (anim != null && anim._t.parent == symbol._SymbolRoot)
            {
                Destroy(anim.gameObject);
            }
        }
    }

    void DestroyAnimsOnReelStop()
    {
        var slot = SlotMachine.instance;
        // When free spins were won, delayed destruction is not started, so those animators stay
        // until the next spin reset.
        if (!slot.WonFreeSpins() && !slot.WonMoreFreeSpins())
        {
            foreach (SymbolLandAnimator anim in _instances)
            {
                if (anim != null)
                {
                    DelayedDestruction des = anim.GetComponent<DelayedDestruction>();
                    if (des != null)
                    {
                        des.enabled = true;
                    }
                }
            }
        }
    }

    SymbolLandAnimator CreateAnimation(AnimationEntry entry, ReelSymbol reelSymbol)
    {
        // Instantiate runs the animator's Awake, so _t is set for the next line. Its Start, and
        // with it the animation, runs later, after SetReelSymbol.
        SymbolLandAnimator animation = Instantiate(entry._animation);
        animation._t.parent = reelSymbol.transform;
        animation._t.localPosition = Vector3.zero;
        animation._t.localScale = Vector3.one;
        animation.SetReelSymbol(reelSymbol);

        if (entry._destroyOnReelStopNoWin)
        {
            // Added disabled, so the object is released only once DestroyAnimsOnReelStop enables
            // it.
            HelperMethods.GetOrAddComponent<DelayedDestruction>(animation);
            animation.GetComponent<DelayedDestruction>().enabled = false;
        }

        return animation;
    }
}
