/*
 * Plays back a spin's winning paylines as a timed animation that can loop. ShowPaylineResults
 * activates the component and starts a coroutine. That coroutine can first pulse every win
 * together, then steps through the wins one at a time, waiting SlotMachine._paylineAnimTime after
 * each pulse, and starts a fresh copy of itself to loop. Each shown win becomes a
 * PaylineSymbolPositions, is announced through SlotMachine.EmitOnPaylineAnimate and is drawn
 * through virtual hooks that subclasses fill in, and its symbols are animated. Instance flags
 * carry the first-cycle, loop and stop state between chained coroutine runs, and registered
 * callbacks fire once the first full cycle ends.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using FC;


public class PaylineController : MonoBehaviour
{


    /// <summary>
    /// The single active controller; a newer enabled instance replaces it in Awake.
    /// </summary>
    public static PaylineController instance;
    /// <summary>
    /// How many times each show is repeated, each repeat followed by a wait of
    /// SlotMachine._paylineAnimTime; with 2 pulses and 3 wins, the per-win cycle takes 6 waits.
    /// </summary>
    public int _numPulses = 1;
    public PaylineColors _colorsPrefab;
    /// <summary>
    /// Set by each ShowPaylineResults call; when true, each cycle that ends while the object is
    /// active starts the next one.
    /// </summary>
    bool _loop = false;
    /// <summary>
    /// When true, the first win is shown without its information message at first and replayed with
    /// the message at the end of the cycle.
    /// </summary>
    bool _skipFirstPaylineText = false;
    /// <summary>
    /// True from ShowPaylineResults until the end of the first cycle. It is read at the start of
    /// chained runs, so the run started after the all-wins pulse still counts as the first cycle.
    /// </summary>
    bool _firstAnimLoop = false;
    /// <summary>
    /// Makes the done callbacks fire once per ShowPaylineResults call, at the end of its first
    /// cycle, not on every loop.
    /// </summary>
    bool _resultsCallbackOneTimeTrigger = false;
    /// <summary>
    /// Checked before each win and at the end of a cycle, so the current pulse and its wait finish
    /// before playback halts.
    /// </summary>
    bool _stopAfterNextAnimFinishes = false;

    /// <summary>
    /// Each one-time registration replaces this rather than adding to it; it is cleared after it
    /// runs.
    /// </summary>
    event Action _oneTimeResultsCallback;
    event Action _doneShowingResultsCallback;



    #region public protected properties

    /// <summary>
    /// Set true when an in-a-row win is shown and false when a scatter win is shown.
    /// </summary>
    protected bool _isPaylineShown { get; private set; }

    protected bool _arePaylinesShown { get; set; }

    #endregion

    #region general
    
    /// <summary>
    /// Only an enabled component registers itself. The previous instance has its whole GameObject
    /// destroyed, so only the latest controller stays alive.
    /// </summary>
    protected virtual void Awake()
    {
        if (enabled)
        {
            if (instance != null)
            {
                Destroy(instance.gameObject);
            }
            instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
    }

    #endregion

    #region Slot methods

    /// <summary>
    /// Does nothing on an empty list. Otherwise it clears any pending stop, activates the object
    /// and its payline, and records the loop and first-text options. It marks the coming cycle as
    /// the first, so its first item gets the highlight and the done callbacks fire after it. A
    /// second call while playing starts a second coroutine next to the first; ResetForSpin or Hide
    /// stop both.
    /// </summary>
    public void ShowPaylineResults(List<PaylineResult> results, bool skipFirstPaylineText = true, bool loop = true, bool showAllWins = true, bool playFirstSound = true)
    {
        if (results.Count == 0)
        {
            return;
        }
        _stopAfterNextAnimFinishes = false;
        Show(true);
        _skipFirstPaylineText = skipFirstPaylineText;
        _loop = loop;
        _firstAnimLoop = true;
        _resultsCallbackOneTimeTrigger = true;
        StartCoroutine(ShowPaylineResultsCor(results, false, showAllWins, playFirstSound));
    }

    /// <summary>
    /// Per-pulse description passed to SlotMachine.EmitOnPaylineAnimate and to each animated
    /// symbol; a new one is built for every pulse of the all-wins phase and for every win in the
    /// per-win phase.
    /// </summary>
    public class PaylineAnimationState
    {
        public bool _firstLoop;
        public bool _firstItem;
        public int _pulseNumber;
        public bool _animateIcons = true;
        public Phase _phase = Phase.All;
        public PaylineResult _paylineResult = null;
    }

    public enum Phase
    {
        All,
        Single,
        PreReelsStop,
    }

    /// <summary>
    /// showAllWins shows every win at once for each pulse. skipFirstPayline drops the first per-win
    /// pulse, because that win was just replayed at the end of the previous cycle. Looping works by
    /// starting a new coroutine, so state that must survive between cycles lives in fields, not
    /// locals.
    /// </summary>
    IEnumerator ShowPaylineResultsCor(List<PaylineResult> results, bool skipFirstPayline = false, bool showAllWins = true, bool playFirstSound = true)
    {
        int resultsCount = results.Count;
        if (resultsCount == 0)
        {
            yield break;
        }
        // Captures whether this run is the first cycle; it is cleared after the first per-win
        // pulse, so only one pulse counts as the first item.
        bool firstItemFirstLoop = _firstAnimLoop;
        bool skippedFirstPayline = false;
        bool firstItem = true;
        bool playWinAccents = false;
        // Win accents need the all-wins phase and a model that is neither free-spinning nor has
        // won free spins.
        bool noFreeSpins = SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins == false;
        if (showAllWins && resultsCount > 0 && noFreeSpins)
        {
            playWinAccents = true;
        }
        if (playWinAccents && playFirstSound && _firstAnimLoop)
        {
            if (!firstItemFirstLoop)
            {
                var playWinLineWhooshDefault = false;
                var playwinLineWoosh = SlotMachine.instance.ShouldPlayWinLineWhooshSound != null ? SlotMachine.instance.ShouldPlayWinLineWhooshSound() : playWinLineWhooshDefault;
                if (playwinLineWoosh)
                {
                    AudioPlayer.instance.PlayRandomSoundEffect(AudioPlayer.instance._globalAudio._winLineWoosh);
                }
            }
        }
        if (showAllWins)
        {
            // All wins get the same pulse number and are shown with no wait between them, so they
            // appear together; the wait comes once per pulse.
            for (int i = 0; i < _numPulses; ++i)
            {
                int index = 0;
                foreach (PaylineResult result in results)
                {
                    // Phase.All with both first flags false means this phase never triggers the
                    // staggered highlight.
                    var state = new PaylineAnimationState();
                    state._firstLoop = false;
                    state._firstItem = false;
                    state._pulseNumber = i;
                    state._phase = Phase.All;
                    ShowPaylineResult(result, state, true, index);
                    index++;
                }
                yield return new WaitForSeconds(SlotMachine._paylineAnimTime);
            }
            if (!_loop)
            {
                // With looping off, the all-wins pulse hands over to a fresh run without the
                // combined pulse, which goes on to the per-win cycle and done callback.
                StartCoroutine(ShowPaylineResultsCor(results, skipFirstPayline, false, playFirstSound));
                yield break;
            }
        }

        for (int i = 0; i < resultsCount; i++)
        {
            PaylineResult result = results[i];
            // A stop request takes effect between wins, before the next one starts.
            if (_stopAfterNextAnimFinishes)
            {
                yield break;
            }
            PaylineAnimationState state = new PaylineAnimationState();
            state._phase = Phase.Single;
            state._paylineResult = result;
            for (int pulseNum = 0; pulseNum < _numPulses; ++pulseNum)
            {
                state._pulseNumber = pulseNum;
                // Only the very first pulse of the first cycle goes here; the flag is copied into
                // state._firstItem and then cleared.
                if (firstItemFirstLoop)
                {
                    state._firstLoop = _firstAnimLoop || false;
                    state._firstItem = firstItemFirstLoop;
                    firstItemFirstLoop = false;
                    // The first win is drawn without its message; skippedFirstPayline later
                    // triggers a replay of results[0] with the message.
                    if (_skipFirstPaylineText)
                    {
                        skippedFirstPayline = true;
                        ShowPaylineResult(result, state, false, i);
                    }
                    else
                    {
                        ShowPaylineResult(result, state, true, i);
                    }
                }
                else
                {
                    // firstItem only turns false on the first skip. So with skipFirstPayline set,
                    // only the first pulse that reaches here is dropped along with its wait,
                    // normally pulse 0 of results[0]; with two pulses, the second still plays.
                    if (firstItem && skipFirstPayline)
                    {
                        firstItem = false;
                        continue;
                    }
                    state._firstLoop = _firstAnimLoop || false;
                    state._firstItem = firstItemFirstLoop;
                    ShowPaylineResult(result, state, true, i);
                }
                yield return new WaitForSeconds(SlotMachine._paylineAnimTime);
            }
            // A Hi_Scatter win ends the per-win cycle after its pulses, so later wins in the list
            // are not shown in that cycle.
            if (result._symbol == SymbolValue.Hi_Scatter) // looks ugly when we have scatter wins aslong as paylines wins
            {
                break;
            }
        }

        // Replays the first win, now with its message, for the full pulse count.
        if (skippedFirstPayline)
        {
            for(int i=0;i<_numPulses;++i) {
                PaylineAnimationState state = new PaylineAnimationState();
                state._firstLoop = false;
                state._firstItem = false;
                state._pulseNumber = i;
                state._paylineResult = results[0];
                state._phase = Phase.Single;
                ShowPaylineResult(results[0], state);
                yield return new WaitForSeconds(SlotMachine._paylineAnimTime);
            }
        }

        if (_firstAnimLoop)
        {
            _firstAnimLoop = false;
        }

        // Fires once, after the first full cycle, including the all-wins pulse, every win shown
        // and any replay.
        if (_resultsCallbackOneTimeTrigger)
        {
            _resultsCallbackOneTimeTrigger = false;
            DoneShowingResultsCallback();
        }

        // An inactive object cannot run coroutines, so the loop is not restarted then.
        if (gameObject.activeInHierarchy)
        {
            if (_stopAfterNextAnimFinishes)
            {
                yield break;
            }
            if (_loop)
            {
                // The next cycle skips the all-wins pulse and, if the first win was just replayed,
                // its first pulse as well.
                StartCoroutine(ShowPaylineResultsCor(results, skippedFirstPayline, false, true));
            }
        }
        else
        {
            FC.Debug.Log("not looping because we are disabled");
        }
    }

    /// <summary>
    /// Builds the on-screen geometry for the win first, then shows its text only when showMessage
    /// is set and an InformationMessages instance exists.
    /// </summary>
    void ShowPaylineResult(PaylineResult result, PaylineAnimationState state, bool showMessage = true, int index = 0)
    {
        ShowPayline(new PaylineSymbolPositions(result), state, index);
        if (showMessage && InformationMessages.instance != null)
        {
            InformationMessages.instance.ShowPayline(result);
        }
    }

    /// <summary>
    /// Announces the pulse, draws according to the match type, then animates the winning symbols.
    /// Match types other than InARow and Scatter draw nothing but still reach the symbol animation.
    /// </summary>
    void ShowPayline(PaylineSymbolPositions payline, PaylineAnimationState state, int index)
    {
        SlotMachine sm = SlotMachine.instance;
        sm.EmitOnPaylineAnimate(payline, state, index);
        SlotMachineThemeConfig config = sm._themeConfig;
        int[] symbolPositions = payline._paylineResult._symbolPositions;
        int[] reelPositions = payline._paylineResult._reelPositions;
        switch (payline._paylineResult._match)
        {
            case PaylineResultMatchType.InARow:
                // 1024-ways and island-pays themes draw no line; only the symbol animations mark
                // the win.
                if (config._use1024Paylines == false && config._useIslandPays == false)
                {
                    ShowInARowMatchPayline(payline, state._firstItem, index);
                }
                // Staggers the highlight by 0.1 s per position, so 5 symbols start at 0, 0.1, 0.2,
                // 0.3 and 0.4 s. This happens only on the first pulse of the first cycle.
                if (state._firstLoop && state._firstItem)
                {
                    for (int i = 0; i < symbolPositions.Length; ++i)
                    {
                        ReelSymbol symbol = ReelManagerView.instance.GetSymbols(reelPositions[i], false)[symbolPositions[i]];
                        symbol.PaylineHighlight((float)i * 0.1f);
                    }
                }
                _isPaylineShown = true;
                break;
            case PaylineResultMatchType.Scatter:
                HidePayline();
                _isPaylineShown = false;
                ShowScatterMatchPayline(payline);
                break;
        }
        if (!state._animateIcons || symbolPositions == null)
        {
            return;
        }
        // play animations on symbol :
        int lastReel = -1;
        // In 1024-ways and island-pays themes, every listed position animates. Otherwise only the
        // first _count positions do; a 3-of-a-kind on a 5-reel line animates positions 0 to 2. A
        // non-empty _realSymbolPositions overrides both rules and animates exactly the positions
        // found in it.
        for (int i = 0; i < symbolPositions.Length; i++)
        {
            bool playedAnimation = false;
            bool isUniqueTallReels = false;
            if (config._use1024Paylines)
            {
                playedAnimation = true;
                isUniqueTallReels = true;
            }
            else if (config._useIslandPays)
            {
                playedAnimation = true;
                isUniqueTallReels = true;
            }
            else if (i < payline._paylineResult._count)
            {
                playedAnimation = true;
            }
            if (payline._paylineResult._realSymbolPositions.Count > 0)
            {
                SymbolPosition symbolPosition = payline._paylineResult._realSymbolPositions.Find(a => a._position == symbolPositions[i] && a._reel == reelPositions[i]);
                if (symbolPosition != null)
                {
                    playedAnimation = true;
                }
                else
                {
                    playedAnimation = false;
                }
            }
            if (playedAnimation == true)
            {
                ReelSymbol symbol = payline.GetSymbol(i);
                // In those themes a tall symbol covers several positions on one reel, and only the
                // first of them per reel animates. lastReel is updated only by tall symbols.
                if (isUniqueTallReels && (symbol._AttachedTallSymbol != null))
                    if (symbol._ReelId == lastReel)
                    { // same reel, don't animate this symbol
                        playedAnimation = false;
                    }
                    else
                    { // first reel from its type, animate
                        lastReel = symbol._ReelId;
                    }
                if (playedAnimation == true)
                {
                    symbol.PlaySymbolAnim(null, state);
                }
            }
        }
    }

    /// <summary>
    /// Line-drawing hook; it receives state._firstItem as its firstLoop argument.
    /// </summary>
    protected virtual void ShowInARowMatchPayline(PaylineSymbolPositions payline, bool firstLoop, int index)
    {
    }
    protected virtual void ShowScatterMatchPayline(PaylineSymbolPositions payline)
    {
    }

    /// <summary>
    /// Stops playback and hides the line but leaves the object active, unlike Hide.
    /// </summary>
    public void ResetForSpin()
    {
        StopAllCoroutines();
        HidePayline();
    }

    /// <summary>
    /// Unlike ResetForSpin, this also deactivates and disables the component; ShowPaylineResults
    /// reactivates it through Show.
    /// </summary>
    public void Hide()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
        enabled = false;
        HidePayline();
    }

    public void Show(bool turnPaylineOn)
    {
        gameObject.SetActive(true);
        enabled = true;
        if (turnPaylineOn)
        {
            ShowPayline();
        }
    }

    public virtual void UpdatePaylineSize(int overrideHeight = -1)
    {

    }

    protected virtual void HidePayline()
    {
    }

    protected virtual void ShowPayline()
    {
    }

    #endregion

    #region Control

    /// <summary>
    /// Takes effect at the next win boundary or at the end of the cycle; the next
    /// ShowPaylineResults call clears it.
    /// </summary>
    public void StopAfterNextAnimFinishes()
    {
        _stopAfterNextAnimFinishes = true;
    }

    /// <summary>
    /// A custom colour takes priority over rainbow. Rainbow picks by payline id modulo palette
    /// size, so id 7 with 5 colours gives colours[2]. A missing palette or result falls back to
    /// white.
    /// </summary>
    protected Color GetPaylineColor(PaylineSymbolPositions payline)
    {
        SlotMachineThemeConfig config = SlotMachine.instance._themeConfig;
        if (config._useCustomPaylinesColor)
        {
            return config._customPaylinesColor;
        }
        else if (config._useRainbowPaylinesColor)
        {
            if (payline != null && payline._paylineResult != null && _colorsPrefab != null && _colorsPrefab._colors != null && _colorsPrefab._colors.Length > 0)
            {
                return _colorsPrefab._colors[payline._paylineResult._paylineId % _colorsPrefab._colors.Length];
            }
            return Color.white;
        }
        return Color.white;
    }

    #endregion

    #region listeners

    /// <summary>
    /// The one should pass cb to know when all paylines were shown. So for instance assuming
    /// two wins, not all wins show on screen at the same time. First win is displayed, then after
    /// a halt, the subsequent (second win is shown). The only way using the current 
    /// Payline controller api to know when all was shown, is to use this callback.
    /// </summary>
    public void AddDoneShowingResultsCallback(System.Action cb, bool oneTime = false)
    {
        // A one-time callback replaces any earlier one-time callback rather than joining it.
        if (oneTime)
        {
            _oneTimeResultsCallback = cb;
        }
        else
        {
            _doneShowingResultsCallback += cb;
        }
    }

    /// <summary>
    /// Only persistent callbacks can be removed here.
    /// </summary>
    public void RemoveDoneShowingResultsCallback(System.Action cb)
    {
        _doneShowingResultsCallback -= cb;
    }

    

    /// <summary>
    /// A pending one-time callback runs instead of the persistent ones, not as well as them, and is
    /// then cleared; the persistent ones run whenever no one-time callback is pending.
    /// </summary>
    protected void DoneShowingResultsCallback()
    {
        if(_oneTimeResultsCallback != null)
        {
            _oneTimeResultsCallback();
            _oneTimeResultsCallback = null;
        }
        else if (_doneShowingResultsCallback != null)
        {
            _doneShowingResultsCallback();
        }
    }

    #endregion
}
