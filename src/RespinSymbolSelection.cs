/*
 * Runs a full-screen hero pick screen through the states Intro, Selection, OnPick and then Outro
 * or Outro2. Each state turns on its own objects and turns off those of the previous state. While
 * the screen exists it holds a window block and forces the UI into full-screen state every frame.
 * On destroy it restores UI alpha and state, resumes auto-spin and removes the block. A pick
 * rebinds the respin symbol, the bonus credit symbols, the win voice-overs and the symbol skins to
 * the chosen hero. With no UiManager it runs in debug mode, logging states and skipping the
 * game-side changes.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class RespinSymbolSelection : MonoBehaviour
{
    /// <summary>
    /// The objects of a state, turned on when the state is entered and off when the next state
    /// takes over.
    /// </summary>
    [Serializable]
    public class StateObjects
    {
        public GameObject[] _objects;
    }

    /// <summary>
    /// The panel animation is frozen with timeScale 0 in Awake and released when Intro begins.
    /// </summary>
    [Serializable]
    public class IntroObjects : StateObjects
    {
        public Spine.Unity.SkeletonAnimation _panel;
        public Spine.Unity.SkeletonAnimation _leaves;
        public FCSoundClip _panelSound;
    }

    [Serializable]
    public class OutroObjects : StateObjects
    {
        /// <summary>
        /// Objects switched off when Outro begins.
        /// </summary>
        public GameObject[] _disableObj;
    }

    [Serializable]
    public class SelectionObjects : StateObjects
    {
    }

    [Serializable]
    public class OnPickObjects : StateObjects
    {
    }

    /// <summary>
    /// Win voice lines for one hero, indexed by the picked option; they replace the big-win and
    /// respin-hit voice lines.
    /// </summary>
    [Serializable]
    public class HeroWinVoiceOvers
    {
        public FCSoundClip[] _winVoiceOvers;
    }

    const string															TAG												= "RespinSymbolSelection";
    /// <summary>
    /// Applied to _panel in Awake when the screen is not widescreen.
    /// </summary>
    public Vector3 _tabletPanelScale = Vector3.one;

    [Header("Animation Objects")]
    public IntroObjects 												_intro;
    public SelectionObjects 											_selection;
    public OnPickObjects 												_pick;
    public OutroObjects 												_outro;
    public OutroObjects 												_outro2;

    [Header("Other Objects")]
    public GameObject 													_bgBack;
    public GameObject 													_bgFront;
    public GameObject 													_skipButton;

    [Header("Sounds")]
    public FCSoundClip[] 												_heroSelectVoiceOvers;
    public HeroWinVoiceOvers[] 											_winVoiceOversPerSymbol;
    public FCSoundClip 													_selectionSound;
    public FCSoundClip 													_selectionSoundFromBonus;
    /// <summary>
    /// Indexed by option, as are _animPrefix and _heroSelectVoiceOvers. _monkeySelectVFX may be
    /// shorter and is bounds-checked.
    /// </summary>
    public Spine.Unity.SkeletonAnimation[] 								_monkeys;
    public GameObject[] 												_monkeySelectVFX;
    public Transform 													_monkeysRoot;
    public string[] 													_animPrefix;


    public Transform													_panel;

    /// <summary>
    /// Makes sure only the first pick during Selection is accepted.
    /// </summary>
    bool 																_selected;
    int 																_selectedOption;
    State 																_state;
    /// <summary>
    /// Set by SetSourceFromClick. It skips the intro wait, picks the bonus selection sound, skips
    /// the monkey pick animations and goes straight to Outro2.
    /// </summary>
    bool 																_fromClick;
    /// <summary>
    /// Set when the screen ends through SkipAnimation or Outro2; OnDestroy then restores the UI
    /// instantly and does not play the bonus outro.
    /// </summary>
    bool 																_skipped;
    AudioSource 														_selectSoundSource;
    /// <summary>
    /// Set when no UiManager exists; it turns on state logging and stops OnSelect before any
    /// game-side change.
    /// </summary>
    bool 																_debug;

    void Awake()
    {
        WindowManager.instance.AddWindowBlock("SMB hero select");

        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.FullScreenWindow;
            UiManager.instance._lastState = UiState.SlotMachine;
        }
        else
        {
            _debug = true;
        }

        // Intro reads _fromClick, so delaying it by 0.1 s lets a SetSourceFromClick call made
        // right after creation take effect.
        StartCoroutine(ChangeStateDelayed(State.Intro, 0.1f));

        _intro._panel.timeScale = 0f;

        if (Brain._widescreen == false)
        {
            _panel.localScale = _tabletPanelScale;
        }
    }

    void Start()
    {
        if (_debug == false)
        {
            // In debug mode the object keeps its authored position.
            transform.localPosition = Vector3.zero;
        }
    }

    void OnDestroy()
    {
        // With a 0 duration, the alpha restores below take effect at once; a normal ending fades
        // them over 0.5 s.
        float timeToFade = 0f;
        if (_skipped == false)
        {
            if (SuperMonkeyBonusTriggerView.instance != null)
            {
                if (SuperMonkeyBonusTriggerView.instance.GetMonkeyController() != null)
                {
                    SuperMonkeyBonusTriggerView.instance.GetMonkeyController().PlayBonusOutro2();
                }
            }

            timeToFade = 0.5f;
        }

        if (LobbyTopBar.instance != null)
        {
            LobbyTopBar.instance.SetUIAlpha(1, timeToFade);
        }

        SlotMachine sm = SlotMachine.instance;
        if (sm != null)
        {
            if (_fromClick)
            {
                sm._uiManagerSlotMachine.SetUIAlpha(1, timeToFade);
            }

            if (sm._isAutoSpinning)
            {
                sm.StopCountUp();
                // Auto-spin resumes a quarter second after the screen is gone.
                HelperMethods.CallAfterDelay(sm.TrySpinAgain, 0.25f);
            }
        }

        // Tweens the trigger view's root alpha from 0 up to 1 over timeToFade.
        DOTween.To(() => { return 0f; }, (float a) => { SuperMonkeyBonusTriggerView.instance._rootCanvasGroup.alpha = a; }, 1, timeToFade);

        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.SlotMachine;
            UiManager.instance._lastState = UiState.SlotMachine;
        }

        WindowManager.instance.RemoveWindowBlock("SMB hero select complete");
    }

    void Update()
    {
        // Reasserted every frame so the full-screen state holds for the whole life of the screen.
        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.FullScreenWindow;
            UiManager.instance._lastState = UiState.SlotMachine;
        }
    }

    public void HideBackground()
    {
        if (_bgBack != null)
        {
            _bgBack.SetActive(false);
        }

        if (_bgFront != null)
        {
            _bgFront.SetActive(false);
        }
    }

    public void SetSourceFromClick(bool fromClick)
    {
        _fromClick = fromClick;
    }

    public void OnSelect(int option)
    {
        // Picks are ignored outside Selection and after the first pick.
        if (_state != State.Selection)
        {
            return;
        }

        if (_selected)
        {
            return;
        }

        _skipButton.SetActive(true);
        _selected = true;
        _selectedOption = option;

        // OnPick schedules the outro through a coroutine, so the game-side changes below still run
        // before the object is destroyed.
        ChangeState(State.OnPick);

        if (_debug)
        {
            return;
        }

        SymbolAnimationSkinOverrides.instance.SetDefault();
        // symbolToSwap1 is always Mid7. Option 0 to 3 maps symbolToSwap2 to Mid7, Mid6, Mid5 or
        // Mid4; any other option leaves it Mid7. For example, option 2 gives Mid5.
        SymbolValue symbolToSwap1 = SymbolValue.Mid7;
        SymbolValue symbolToSwap2 = SymbolValue.Mid7;
        switch (option)
        {
            case 0:
                symbolToSwap2 = SymbolValue.Mid7;
                break;
            case 1:
                symbolToSwap2 = SymbolValue.Mid6;
                break;
            case 2:
                symbolToSwap2 = SymbolValue.Mid5;
                break;
            case 3:
                symbolToSwap2 = SymbolValue.Mid4;
                break;
        }

        FCSoundClip sound = _selectionSound;
        if (_fromClick == true)
        {
            sound = _selectionSoundFromBonus;
        }

        // The playing source is kept so SkipAnimation can hand it to FadeAudioSource.
        AudioPlayer.instance.PlaySoundEffect(sound, sourceCb: (AudioSource source) => { _selectSoundSource = source; });
        AudioPlayer.instance.PlaySoundEffect(_heroSelectVoiceOvers[option]);
        
        SlotMachine slotMachine = SlotMachine.instance;
        // When the dark-symbol mechanic is present, every visible symbol is reset before the
        // rebinding below.
        DarkSymbolsWhenNotInPaylines darkSymbol = slotMachine.GetMechanicsView<DarkSymbolsWhenNotInPaylines>();
        if (darkSymbol != null)
        {
            for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
            {
                ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i);
                for (int j = 0, jlen = symbols.Length; j < jlen; j++)
                {
                    ReelSymbol rs = symbols[j];
                    darkSymbol.ResetSymbol(rs);
                }
            }
        }

        CustomRespins respins = slotMachine._model.GetCustomMechanics<CustomRespins>();
        if (respins != null)
        {
            // The respin mechanic is always bound to Mid7; only the skins decide which hero it
            // looks like.
            respins.SetSymbol(symbolToSwap1);
        }

        CustomBonusPoints bonusPoints = slotMachine._model.GetCustomMechanics<CustomBonusPoints>();
        if (bonusPoints != null)
        {
            // The bonus credit list is replaced, so it ends with exactly one entry, Mid7.
            bonusPoints._bonusCreditSymbols.Clear();
            bonusPoints._bonusCreditSymbols.Add(symbolToSwap1);
        }

        GenericBigWinSounds bigWinSound = slotMachine.GetMechanicsView<GenericBigWinSounds>();
        if (bigWinSound != null)
        {
            // Both big-win lists and the static respin-hit list below get the same array of the
            // chosen hero.
            bigWinSound._randomExclamations = bigWinSound._bigWinVos = _winVoiceOversPerSymbol[option]._winVoiceOvers;
        }

        CustomRespinsView._respinHitSounds = _winVoiceOversPerSymbol[option]._winVoiceOvers;
        SuperMonkeyBonusTriggerView bonusView = SuperMonkeyBonusTriggerView.instance;
        if (bonusView != null)
        {
            bonusView.SetSelection(symbolToSwap2);
        }

        // clean up the symbols already on the screen
        for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
        {
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i);
            for (int j = 0, jlen = symbols.Length; j < jlen; j++)
            {
                ReelSymbol rs = symbols[j];
                ReelSymbol2D rs2D = rs as ReelSymbol2D;
                if (rs2D != null)
                {
                    SymbolAnimation sa = rs2D._symbolAnimation;
                    if (sa != null)
                    {
                        // Each visible symbol's skin components are flagged dirty; the skin
                        // overrides change further down within this same call.
                        SymbolAnimationSkin sas = sa.GetComponent<SymbolAnimationSkin>();
                        if (sas != null)
                        {
                            sas.SetDirty();
                        }

                        SMBCustomSymbolAnimationSkin smbsas = sa.GetComponent<SMBCustomSymbolAnimationSkin>();
                        if (smbsas != null)
                        {
                            smbsas.SetDirty();
                        }
                    }
                }

                if (darkSymbol != null)
                {
                    darkSymbol.ResetSymbol(rs);
                }
            }
        }

        // Only off-screen camera animations whose source is Special are marked dirty.
        OffScreenCameras.instance.MarkDirty(a => a._source == OffScreenCameras.AnimationSource.Special);

        // Exchanges the skins of the chosen symbol and Mid7. Option 0 makes them equal, so nothing
        // is swapped.
        SwapSymbols(symbolToSwap2, symbolToSwap1);

        SymbolAnimationSkinOverrides.SkinSettings skin1 = SymbolAnimationSkinOverrides.instance.GetSkin(symbolToSwap1);
        string name1 = skin1._name;
        string symName1 = skin1._symbolName;

        // After the swap, Mid7's skin name gets "r" appended; for example "abc" becomes "abcr".
        SymbolAnimationSkinOverrides.instance.SetSkin(symbolToSwap1, name1 + "r", "", symName1);

        FC.Debug.Log(TAG + ".OnSelect: idx=" + option + ", symbol=" + symbolToSwap2);

        TrackingEvent bet = new TrackingEvent(
            TrackingEventCategory.debug,
            TrackingEventType.info)
        {
            sub6 = TAG + ".OnSelect",
            val  = option,
            txt_val = symbolToSwap2.ToString()
        };
        TrackingEngine.UploadEvent(bet, true);
    }

    /// <summary>
    /// Both skins are read before either is written, so neither is overwritten before it is copied.
    /// Equal symbols return with no change.
    /// </summary>
    void SwapSymbols(SymbolValue sv1, SymbolValue sv2)
    {
        if (sv1 == sv2)
        {
            return;
        }

        SymbolAnimationSkinOverrides.SkinSettings skin1 = SymbolAnimationSkinOverrides.instance.GetSkin(sv1);
        SymbolAnimationSkinOverrides.SkinSettings skin2 = SymbolAnimationSkinOverrides.instance.GetSkin(sv2);

        string name1 = skin1._name;
        string name2 = skin2._name;

        string symName1 = skin1._symbolName;
        string symName2 = skin2._symbolName;

        SymbolAnimationSkinOverrides.instance.SetSkin(sv1, name2, "", symName2);
        SymbolAnimationSkinOverrides.instance.SetSkin(sv2, name1, "", symName1);
    }

    void ChangeState(State newState)
    {
        // The state is stored before the switch, so the recursive call from Intro leaves _state at
        // Selection.
        _state = newState;
        if (_debug)
        {
            FC.Debug.LogError(newState);
        }
        switch (newState)
        {
            case State.Intro:
                {
                    _intro._panel.timeScale = 1f;
                    if (FCSoundClip.IsValid(_intro._panelSound))
                    {
                        AudioPlayer.instance.PlaySoundEffect(_intro._panelSound);
                    }

                    SetStatus(_intro._objects, true);

                    // From a click, Selection is entered at once in the same call; otherwise it
                    // follows after one second.
                    if (_fromClick)
                    {
                        ChangeState(State.Selection);
                    }
                    else
                    {
                        StartCoroutine(ChangeStateDelayed(State.Selection, 1f));
                    }
                }
                break;
            case State.Selection:
                {
                    foreach (Spine.Unity.SkeletonAnimation anim in _monkeys)
                    {
                        anim.gameObject.SetActive(true);
                    }
                    SetStatus(_intro._objects, false);
                    SetStatus(_selection._objects, true);
                }
                break;
            case State.OnPick:
                {
                    SetStatus(_selection._objects, false);
                    SetStatus(_pick._objects, true);

                    // The full Outro plays only when the screen did not come from a click and the
                    // machine wants its intro shown. Otherwise Outro2 ends the screen after the
                    // coroutine's wait.
                    if (!_fromClick && SlotMachine.instance.ShouldShowIntro())
                    {
                        StartCoroutine(ChangeStateDelayed(State.Outro, 0.3f));
                    }
                    else
                    {
                        StartCoroutine(ChangeStateDelayed(State.Outro2, 0f));
                    }

                    if (_fromClick == false)
                    {
                        for (int i = 0; i < _monkeys.Length; i++)
                        {
                            Spine.Unity.SkeletonAnimation anim = _monkeys[i];
                            if (i == _selectedOption)
                            {
                                // Pick
                                anim.transform.SetParent(_monkeysRoot, true);
                                // Tracks are cleared first so the queued pick animation starts
                                // right away instead of waiting behind the idle animation.
                                anim.state.ClearTracks();

                                const string baseName = "animation INTRO Get Picked2-final";
                                anim.state.AddAnimation(0, GetFullAnimName(baseName, i), false, 0f);
                            }
                            else
                            {
                                // No Pick
                                anim.state.ClearTracks();

                                const string baseName = "animation INTRO Not Get Picked-final";
                                anim.state.AddAnimation(0, GetFullAnimName(baseName, i), false, 0f);
                            }
                        }
                    }
                }
                break;
            case State.Outro:
                {
                    SetStatus(_pick._objects, false);
                    SetStatus(_outro._objects, true);
                    SetStatus(_outro._disableObj, false);

                    // The picked monkey falls off screen and turns on its VFX if it has one; the
                    // other monkeys' VFX are turned off.
                    for (int i = 0; i < _monkeys.Length; i++)
                    {
                        Spine.Unity.SkeletonAnimation anim = _monkeys[i];
                        GameObject go = null;
                        if (i < _monkeySelectVFX.Length)
                        {
                            go = _monkeySelectVFX[i];
                        }

                        if (i == _selectedOption)
                        {
                            // go off screen
                            anim.state.ClearTracks();

                            const string baseName = "animation INTRO Get Picked2-falling";
                            anim.state.AddAnimation(0, GetFullAnimName(baseName, i), true, 0f);

                            // The picked monkey dips 400 units in 0.2 s, then rises by 200 to 499
                            // units over 0.7 s, since Random.Range with ints excludes 300. After a
                            // 1 s delay it drops 1000 units in 0.5 s. The "skippable" id lets
                            // SkipAnimation finish these tweens.
                            DOTween.Sequence()
                                .Append(anim.transform.DOLocalMoveY(-400f, 0.2f).SetRelative())
                                .Append(anim.transform.DOLocalMoveY(200 + UnityEngine.Random.Range(0, 300), 0.7f).SetRelative())
                                .SetId("skippable");

                            anim.transform.DOLocalMoveY(-1000f, 0.5f).SetRelative().SetId("skippable").SetDelay(1f);

                            if (go != null)
                            {
                                go.SetActive(true);
                            }
                        }
                        else
                        {
                            if (go != null)
                            {
                                go.SetActive(false);
                            }
                        }
                    }

                    // Gives the outro 2 s before the screen destroys itself.
                    DelayedCall(2f, () => { Destroy(gameObject); });

                    SuperMonkeyBonusTriggerView triggerView = SuperMonkeyBonusTriggerView.instance;
                    if (triggerView._reelAnimator != null)
                    {
                        // The animator is off while the reels tween, so it cannot override their
                        // position; the tween's completion turns it back on.
                        triggerView._reelAnimator._animator.enabled = false;

                        float tmxDuration = 0.5f;
                        float delay = 1.7f;

                        // From(true) is relative, so the reels start 500 units below their place
                        // and rise into it over 0.5 s after a 1.7 s delay. The border makes the
                        // same move.
                        triggerView._reelAnimator._reelsRoot.DOMoveY(-500f, tmxDuration).SetDelay(delay).From(true).SetId("skippable").OnComplete(() => {
                            triggerView._reelAnimator._animator.enabled = true;
                        });
                        triggerView._reelAnimator._border.DOMoveY(-500f, tmxDuration).SetDelay(delay).SetId("skippable").From(true);
                    }
                }
                break;
            case State.Outro2:
                {
                    Destroy(gameObject);
                    // Destroy takes effect only at the end of the frame, so OnDestroy still sees
                    // _skipped set here.
                    _skipped = true;
                }
                break;
            default:
                {
                    // Do nothing
                }
                break;
        }
    }

    public void SkipAnimation()
    {
        // Stopping coroutines cancels any pending state change and the delayed Destroy. Kill with
        // complete set to true jumps the skippable tweens to their end.
        StopAllCoroutines();
        DOTween.Kill("skippable", true);
        _skipped = true;
        if (_selectSoundSource != null && _selectSoundSource.isPlaying)
        {
            AudioPlayer.instance.FadeAudioSource(_selectSoundSource, 0.2f, 0f);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// WaitForSeconds yields at least once, even with a delay of 0.
    /// </summary>
    IEnumerator ChangeStateDelayed(State newState, float delay)
    {
        yield return new WaitForSeconds(delay);
        ChangeState(newState);
    }

    void DelayedCall(float delay, Action cb)
    {
        StartCoroutine(DelayedCallCor(delay, cb));
    }

    IEnumerator DelayedCallCor(float delay, Action cb)
    {
        yield return new WaitForSeconds(delay);

        if (cb != null)
        {
            cb();
        }
    }

    void SetStatus(GameObject[] obj, bool val)
    {
        // Activates or deactivates every object in the array.
        foreach (GameObject go in obj)
        {
            go.SetActive(val);
        }
    }

    enum State
    {
        Intro,
        Selection,
        OnPick,
        Outro,
        Outro2
    }

    string GetFullAnimName(string baseName, int index)
    {
        // For example, a prefix of "A" for index 1 yields "A" followed by the base name.
        return _animPrefix[index] + baseName;
    }
}
