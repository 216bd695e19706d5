/*
 * Plays a tall-symbol win animation for one configured symbol after the reels stop, shows the win
 * amount, plays a sound and then waits for a set time unless skipped. ShouldRunView finds the
 * first payline result for _symbol and stores it in winningPayline, which OnReelsStopBlocking then
 * reads, so ShouldRunView has to run first. OnReelsStopBlocking works out whether the win covers
 * the top or bottom part of the tall symbol and picks one of four sections. It passes that section
 * to the CustomPartialSymbolAnimations component on the tall symbol's animation. Skip ends the
 * wait early, and OnSpinStart resets the component half a second after the next spin begins.
 */
using System.Collections;
using UnityEngine;

public class CustomPartialSymbolAnimationManager : MonoBehaviour {
    public SymbolValue _symbol;
    /// <summary>
    /// The payline count is divided by this to get rowNum, and only a rowNum of exactly 1 selects
    /// the "1" sections.
    /// </summary>
    public int _symbolsInRow;
    public float _textScaleTime;
    public float _textScaleDelay;
    
    public FCSoundClip _animSound;
    public float _animTime;

    /// <summary>
    /// Visible only while OnReelsStopBlocking is waiting; it is hidden in Awake, at the end of the
    /// wait and in Skip.
    /// </summary>
    public GameObject _clickCanvas;

    private SlotMachine _sm;
    private PaylineResult winningPayline;

    private CustomPartialSymbolAnimations _currentAnim;
    private AudioSource _animSoundSource;
    /// <summary>
    /// Set by Skip to end the wait loop, and cleared after the loop so the next run waits its full
    /// time.
    /// </summary>
    private bool _skip;

    private void Awake() {
        _sm = SlotMachine.instance;
        // OnDestroy removes this handler, so the subscription lasts exactly as long as the
        // component.
        _sm.OnSpinStart += OnSpinStart;

        _clickCanvas.SetActive(false);
    }

    private void OnDestroy() {
        _sm.OnSpinStart -= OnSpinStart;
    }

    /// <summary>
    /// Free-spin wins always return false. Otherwise the first matching result wins. A false result
    /// does not clear winningPayline, so it keeps the last match.
    /// </summary>
    public bool ShouldRunView() {        
        if (_sm.WonFreeSpins() || _sm.WonMoreFreeSpins()) {
            return false;
        }        

        for (int i = 0, end = _sm._model._currentPaylineResults.Count; i < end ; i++) {
            if (_sm._model._currentPaylineResults[i]._symbol == _symbol) {
                winningPayline = _sm._model._currentPaylineResults[i];                
                return true;
            }            
        }

        return false;
    }
    
    public IEnumerator OnReelsStopBlocking() {
        if (winningPayline == null) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: winningPayline is null!");
        }
        int symbolCount = winningPayline._count;        
        // Integer division: with _symbolsInRow 3, a count of 3 gives 1 (Top1/Bottom1), while 6 or
        // 9 give 2 or 3, and both of those select the "2" sections.
        int rowNum = symbolCount / _symbolsInRow;        
        
        if (winningPayline._reelPositions == null || winningPayline._reelPositions.Length == 0) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: winningPayline._reelPositions is null or length is 0!");
        }
        if (winningPayline._symbolPositions == null || winningPayline._symbolPositions.Length == 0) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: winningPayline._symbolPositions is null or length is 0!");
        }

        ReelSymbol firstSymbol = ReelManagerView.instance.GetVisibleSymbol(new SymbolPosition(winningPayline._reelPositions[0], winningPayline._symbolPositions[0]));
        if (firstSymbol == null) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: firstSymbol is null!");
        }

        int tallSymbolHeight = firstSymbol._TallSymbolHeight;
        bool isTopPart = false;
        // Walks the payline cells in order and stops at the first that is the tall symbol's base
        // (_TallPos 0, meaning bottom) or its last part (height - 1, meaning top). Example: height
        // 3 with _TallPos values 1 then 2 gives top. If neither is found, the bottom is used.
        for (int i = 0, end = winningPayline._count; i < end; i++) {            
            ReelSymbol symbol = ReelManagerView.instance.GetVisibleSymbol(new SymbolPosition(winningPayline._reelPositions[i], winningPayline._symbolPositions[i]));
            if (symbol._TallPos == 0) {
                isTopPart = false;
                break;
            }
            if (symbol._TallPos == tallSymbolHeight - 1) {
                isTopPart = true;
                break;
            }
        }

        PartialAnimationSection section;
        if (isTopPart) {
            section = rowNum == 1 ? PartialAnimationSection.Top1 : PartialAnimationSection.Top2;
        } else {
            section = rowNum == 1 ? PartialAnimationSection.Bottom1 : PartialAnimationSection.Bottom2;
        }

        SymbolAnimation anim;
        // When the first cell doesn't carry the tall animation itself, its owner is used, and
        // firstSymbol is swapped to that owner so the flags and PlaySpecialAnimation1 target it.
        if (firstSymbol._AttachedTallSymbol != null) {
            anim = firstSymbol._AttachedTallSymbol;
        } else {
            if (firstSymbol._AttachedTallSymbolOwner == null) {
                ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: firstSymbol._AttachedTallSymbolOwner is null!");
            }
            firstSymbol = firstSymbol._AttachedTallSymbolOwner;
            anim = firstSymbol._AttachedTallSymbol;
        }

        firstSymbol.SetIgnoreAnimation(true);
        firstSymbol.SetIgnoreDarken(true);

        if (anim == null) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: anim is null!");
        }
        // Without this component no animation or sound plays, but the canvas and the wait below
        // still run.
        _currentAnim = anim.GetComponent<CustomPartialSymbolAnimations>();
        if (_currentAnim != null) {
            // Payout multiplier times the last bet, e.g. 2.5 × 400 = 1000, which "N0" formats with
            // group separators and no decimals.
            double total = winningPayline._payOut * _sm._model._lastBetAmount;
            anim._specialAnimatedGameObject = _currentAnim.GetAnimationAndSetText(section, total.ToString("N0"), _textScaleTime, _textScaleDelay);
            anim.PlaySpecialAnimation1(firstSymbol);

            // The callback keeps the AudioSource so that Skip can fade it out.
            AudioPlayer.instance.PlaySoundEffect(_animSound, 0f, 1f, (aSrc) => _animSoundSource = aSrc);
        }

        if (_clickCanvas == null) {
            ZENLANIX.Debug.LogError("CustomPartialSymbolAnimationManager.OnReelsStopBlocking: _clickCanvas is null!");
        }
        _clickCanvas.SetActive(true);
        
        // Deadline from Time.time; yielding null re-checks it and _skip once per frame.
        float finalTime = Time.time + _animTime;
        while (Time.time < finalTime && !_skip) {            
            yield return null;
        }
        _skip = false;

        _clickCanvas.SetActive(false);
    }

    /// <summary>
    /// The reset is delayed by 0.5 s, then hides the flower animations and the amount canvas;
    /// nulling _currentAnim stops a later spin start from repeating it.
    /// </summary>
    private void OnSpinStart() {
        if (_currentAnim != null) {
            HelperMethods.CallAfterDelay(() => {
                _currentAnim.Reset();
                _currentAnim = null;
            }, 0.5f);
        }
    }

    /// <summary>
    /// Hides the canvas, lets the wait loop exit on its next frame, fades the sound if it is still
    /// playing, and jumps the dialog and text to their end state.
    /// </summary>
    public void Skip() {
        _clickCanvas.SetActive(false);
        _skip = true;
        if (_animSoundSource != null && _animSoundSource.isPlaying) {
            AudioPlayer.instance.FadeAudioSource(_animSoundSource, 0.2f, 0, 0);
        }
        _currentAnim.SkipAnimation();
    }
}
