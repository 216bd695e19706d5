/*
 * Plays the visual and audio sequence that follows a reel stop when the random-symbols mechanic
 * has triggered. Animate first spawns any big Hi_Wild animation over reel 2 and an optional
 * one-off animation. It then walks every visible changed symbol and either flies a wild in from a
 * side spawn point or creates it in place, optionally one after another. Next it sets how long the
 * machine should wait, swaps each changed symbol to the replacement sprite and can move it to an
 * overlay layer. Spawned objects are tracked in _instances and destroyed at the next spin start or
 * on destroy, and a mouse click during the sequence ends the one-after-another pacing.
 */
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;

using UnityEngine;

public class CustomSymbolStopAnimation : MonoBehaviour {
    [System.Serializable]
    public class AnimationEntry {
        public SymbolValue _symbolValue;
        public Transform _animation = null;
    }

    public List<AnimationEntry> _animations = new List<AnimationEntry>();
    private CustomRandomSymbols _mechanics = null;

    /// <summary>
    /// _wild takes precedence. When it is null, GetWildIndicatorPrefab picks a random element of
    /// _wilds for each symbol, so _wilds must then be non-empty.
    /// </summary>
    public Transform _wild = null;
    public Transform[] _wilds = null;
    public float _wildLandDelay = 1.6f;
    
    public FCSoundClip _wildLand = null;
    public FCSoundClip[] _wildTones = null;
    public FCSoundClip _wildCreationSound = null;
    public FCSoundClip _whaleAnimSound = null;

    public Transform _landFx = null;

    /// <summary>
    /// Objects spawned here, destroyed together by ClearAnims at spin start and in OnDestroy.
    /// </summary>
    private List<Transform> _instances = new List<Transform>();

    /// <summary>
    /// Chooses which stop callback runs Animate: true runs it inside the blocking stop coroutine,
    /// and false starts it from the non-blocking stop event.
    /// </summary>
    public bool _playBlockingAnimation = false;
    public Transform _animation = null;
    public float _blockingAnimationDelay = 0.5f;
    public float _overrideDelay = 0;
    public bool _hideAnimatedSymbol = true;

    /// <summary>
    /// Sprite given to every changed symbol after the wild sequence. END_ENUM means keep the symbol
    /// and only turn off its own animation.
    /// </summary>
    public SymbolValue _replacementAnim;

    public Transform _leftSpawn = null;
    public Transform _rightSpawn = null;
    private SlotMachine _slotMachine = null;
    public bool _animateWilds = true;
    public bool _noDelayOnWildLandSound = false;

    private ReelSpinAudioAssistant _reelStopSounds = null;

    //for curved animation
    public bool _curvedAnimation;

    //for consequent creation of wilds/whales
    public bool _consequentWilds;
    /// <summary>
    /// Set when a SlotMachineFlow exists. The reel stop events are then not subscribed, and the
    /// final wait is yielded rather than written to _processingDelay.
    /// </summary>
    private bool _useNewFlow;
    public float _consequentWildsDelay = 0.5f;

    /// <summary>
    /// _waitingForInput opens the click window during the wild sequence. Once _userClicked is set,
    /// the remaining wilds start without waiting one after another.
    /// </summary>
    private bool _waitingForInput;
    private bool _userClicked;

    /// <summary>
    /// Symbol roots moved to the ReelsOverlay layer; they go back to Symbols at the next spin
    /// start.
    /// </summary>
    private List<Transform> _changedLayers = new List<Transform>();
    public bool _changeLayer;

    private void Awake() {
        _slotMachine = SlotMachine.instance;
        _mechanics = _slotMachine._model.GetCustomMechanics<CustomRandomSymbols>();

        _slotMachine.OnSpinStart += OnSpinStart;
        
        if (Core.Exists<SlotMachineFlow>()) {
            _useNewFlow = true;
        }

        if (!_useNewFlow) {
            _slotMachine.OnReelsStopped += OnReelsStopped;
            _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
        }

        // The audio assistant is looked up only when a mechanics container exists. Otherwise it
        // stays null and the voice delay step is skipped.
        if (GameMechanicsContainer.instance != null) {
            _reelStopSounds = ReelSpinManager.instance.gameObject.GetComponent<ReelSpinAudioAssistant>();
        }
    }

    private void OnDestroy() {
        _slotMachine.OnSpinStart -= OnSpinStart;
        if (!_useNewFlow) {
            _slotMachine.OnReelsStopped -= OnReelsStopped;
            _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
        }
        foreach (Transform t in _instances) {
            if (t != null) {
                Destroy(t.gameObject);
            }
        }
        _instances.Clear();
    }

    void Update() {
        // GetMouseButtonDown is true only on the frame the button goes down, so one click
        // registers once, and the window then closes.
        if (_waitingForInput && Input.GetMouseButtonDown(0)) {
            OnUserClick();
            _waitingForInput = false;
        }
    }

    public void OnReelsStopped() {
        if (!_playBlockingAnimation) {
            StartCoroutine(Animate(false));
        }
    }

    public System.Collections.IEnumerator OnReelsStopBlocking() {
        if (_playBlockingAnimation) {
            yield return StartCoroutine(Animate(true));
        }
    }

    private System.Collections.IEnumerator Animate(bool blocking) {
        // Resets the click state so a click from an earlier sequence can't skip this one.
        _waitingForInput = false;
        _userClicked = false;

        if (_mechanics != null && _mechanics._triggered) {
            bool shouldPitchShiftRs = false;
            List<Transform> bigAnims = new List<Transform>();
            foreach (AnimationEntry e in _animations) {
                // The big animation is parented to the first symbol of reel 2 but placed at the
                // reel holder's position with z -300. It is also kept in bigAnims so it can
                // outlive the cleanup at the end.
                if (e._symbolValue == SymbolValue.Hi_Wild && e._animation != null) {
                    Transform symbol = ReelManagerView.instance.GetSymbols(2)[0].transform;
                    Transform replacementAnim = FCUtils.InstantiateAsChild(e._animation, symbol);
                    Vector3 position = _slotMachine._reelsHolder.position;
                    position.z = -300;
                    replacementAnim.position = position;
                    
                    _instances.Add(replacementAnim);
                    bigAnims.Add(replacementAnim);

                    shouldPitchShiftRs = true;
                }
            }
            if (blocking) {
                yield return new WaitForSeconds(_blockingAnimationDelay);
            }
            GameObject go = null;

            if (_animation != null) {
                Transform t = Instantiate(_animation);
                go = t.gameObject;
            }


            // Unity compares a destroyed object as null, so in blocking mode this waits frame by
            // frame until the spawned animation destroys itself. If _animation is unset, go stays
            // null and there is no wait.
            if (blocking) {
                while (go != null) {
                    yield return null;
                }
            }

            // Clicks count only from here, after the one-off animation.
            _waitingForInput = true;
            _userClicked = false;

            //*whale animation*
            if(FCSoundClip.IsValid(_whaleAnimSound)) {
                AudioPlayer.instance.PlaySoundEffect(_whaleAnimSound, 0, 1, null);
            }

            // numWild counts changed symbols in reel-then-row order and sets each one's stagger
            // and tone index.
            int numWild = 0;
            for (int i = 0; i < _slotMachine._model._reelsConfig._NumReels; ++i) {                              // reel loop
                for (int j = 0; j < _slotMachine._model._reelsConfig._Reels[i]._NumSymbolsVisible; ++j) {       // symbol loop
                    CustomRandomSymbols.ChangedSymbol s = _mechanics._changedSymbols[i][j];
                    if (s != null) {
                        if (_animateWilds) {
                            // Wilds are awaited in sequence only while _consequentWilds is on and
                            // no click has come. After a click, the rest are started non-blocking,
                            // and the Animate overload then uses its stagger delay instead.
                            if (_consequentWilds && !_userClicked) {
                                yield return StartCoroutine(Animate(i, j, numWild, blocking));
                            } else {
                                yield return StartCoroutine(Animate(i, j, numWild));
                            }
                        } else {
                            if (_consequentWilds  && !_userClicked) {
                                yield return StartCoroutine(CreateSymbolAnimAt(i, j, blocking, numWild));
                            } else {
                                yield return StartCoroutine(CreateSymbolAnimAt(i, j, false, numWild));
                            }
                        }
                        ++numWild;
                    }
                }
            }

            // Delays the reel stop voice by 0.65 s per wild, e.g. 3 wilds give 1.95 s. This
            // happens only when a big Hi_Wild animation was spawned.
            if (shouldPitchShiftRs && _reelStopSounds != null) {
                _reelStopSounds._customVoDelay = numWild * 0.65f;
            }

            ///we need time to play both sounds. this can be overriden in inspector.
            float delay = _overrideDelay;
           
            // With no override, 3 wilds give 3 × 0.5 + 1.5 = 3.0 s when _noDelayOnWildLandSound is
            // set, and 4.0 s otherwise.
            if (delay == 0) {
                if (_noDelayOnWildLandSound) {
                    delay = numWild * 0.5f + 1.5f;
                } else {
                    delay = numWild * 0.5f + 1.5f + 1f;
                }
            }
            
            if (_consequentWilds) {
                if (_userClicked) {
                    delay = 0;
                } else {
                    delay = 0;
                }
            }

            // The old flow hands the wait to the slot machine through _processingDelay and swaps
            // symbols at once. The new flow waits here first, so the swap comes after the delay.
            if (!_useNewFlow) {
                _slotMachine._processingDelay = delay;
            } else {
                yield return new WaitForSeconds(delay);
            }
            
            // Goes over every symbol the view returns on each reel, not only the visible rows
            // counted above.
            for (int i = 0; i < _slotMachine._model._reelsConfig._NumReels; ++i) {                  // reel loop
                ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(i);
                for (int j = 0; j < symbols.Length; ++j) {                                          // symbol loop
                    ReelSymbol symbol = symbols[j];
                    // While the big Hi_Wild animation covers reel 2, that reel's symbols are
                    // hidden and stop animating, if _hideAnimatedSymbol allows it.
                    if (i == 2 && _mechanics != null && _mechanics._triggered && shouldPitchShiftRs && _hideAnimatedSymbol) {
                        symbol.SetIgnoreAnimation(true);
                        symbol.HideSymbol();
                    }
                    CustomRandomSymbols.ChangedSymbol s = _mechanics._changedSymbols[i][j];
                    if (s != null) {
                        if (_replacementAnim != SymbolValue.END_ENUM) {
                            symbol.ClearData();
                            SymbolSpriteData symbolData = _slotMachine._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId(_replacementAnim);
                            // Copies the symbol's tall height and positions into the new sprite
                            // data so tall symbols keep their layout.
                            symbolData.SetTallSymbolData(symbol._TallSymbolHeight, symbol._TallPos, symbol._TallPosX);
                            symbol.SetSpriteData(symbolData);

                            if (_changeLayer) {
                                HelperMethods.ChangeLayersRecursively(symbol._SymbolRoot, "ReelsOverlay");
                                _changedLayers.Add(symbol._SymbolRoot);
                            }
                        } else {
                            symbol.SetIgnoreAnimation(true);
                        }
                    }
                }
            }

            // bigAnims are taken out of _instances so ClearAnims destroys only the per-symbol
            // wilds, then put back so the next spin start destroys them. When _hideAnimatedSymbol
            // is false, they are destroyed here along with the rest.
            if (_replacementAnim != SymbolValue.END_ENUM) {
                if (_hideAnimatedSymbol) {
                    _instances.RemoveAll(bigAnims.Contains);
                }
                ClearAnims();
                if (_hideAnimatedSymbol) {
                    _instances.AddRange(bigAnims);
                }
            }
        }
    }

    /// <summary>
    /// Removes last spin's spawned objects and moves overlaid symbols back to the Symbols layer.
    /// </summary>
    private void OnSpinStart() {
        ClearAnims();
        foreach (Transform t in _changedLayers) {
            if (t != null) {
                HelperMethods.ChangeLayersRecursively(t, "Symbols");
            }
        }
        _changedLayers.Clear();
    }

    private void ClearAnims() {
        foreach (Transform t in _instances) {
            if (t != null) {
                Destroy(t.gameObject);
            }
        }
        _instances.Clear();
    }

    private System.Collections.IEnumerator Animate(int reelId, int index, int wildNumber = 0, bool blocking = false) {
        // Flies one wild over 0.3 s to the symbol's position, 200 units nearer in z. It starts
        // from the left spawn for reels 0 and 1 and from the right spawn for later reels.
        Transform wild = CreateSymbolAnim(reelId, index);
        // Kept hidden until the tween starts so it doesn't sit on the symbol during the delay.
        wild.gameObject.SetActive(false);

        Vector3 endP = ReelManagerView.instance.GetSymbolPositions(reelId)[index];
        endP.z -= 200;
        Vector3 startP = (reelId < 2 ? _leftSpawn.position : _rightSpawn.position);
        startP.z = endP.z;

        Vector3[] path = { startP, endP };

        //if true curve animation:
        if (_curvedAnimation) {
            // The curved path passes through a point 80 units above the midpoint.
            Vector3 midP = (startP + endP) / 2 + new Vector3(0, 80, 0);

            path = new Vector3[] { startP, midP, endP };
        }

        // Staggers the landings: the third wild (wildNumber 2) starts after 1.7 s with
        // _noDelayOnWildLandSound and after 1.2 s without it. Blocking drops the delay because the
        // caller waits for each tween in turn.
        float delay = (_noDelayOnWildLandSound ? 0.7f : 0.2f) + wildNumber * 0.5f;
        
        if (blocking) {
            delay = 0;
        }

        Tweener t = HOTween.To(wild, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(path, PathType.Curved)).Ease(EaseType.EaseOutCirc)
            .OnStart(()=> {
                wild.gameObject.SetActive(true);
            })
            .OnComplete(() => {
                if (FCSoundClip.IsValid(_wildLand)) {
                    if (_noDelayOnWildLandSound) {
                        AudioPlayer.instance.PlaySoundEffect(_wildLand, 0, 1, null);
                    } else {
                        AudioPlayer.instance.PlaySoundEffect(_wildLand, _wildLandDelay, 1, null);
                    }
                }
            //Instantiate whale colision effect on main reels
                if (_landFx != null) {
                    Instantiate(_landFx, wild.position, Quaternion.identity);
                }
            })
            .Delay(delay));

        if (blocking) {
            yield return t.WaitForCompletion();
        }
    }

    private Transform CreateSymbolAnim(int reelId, int index) {
        // The wild is added to _instances so the next spin start destroys it.
        Transform symbol = ReelManagerView.instance.GetSymbols(reelId)[index].transform;
        Transform t = FCUtils.InstantiateAsChild(GetWildIndicatorPrefab(), symbol);
        _instances.Add(t);
        return t;
    }

    //whale in fusion
    private System.Collections.IEnumerator CreateSymbolAnimAt(int reelId, int index, bool blocking, int number) {
        // Creates the wild in place. The creation sound is skipped once the player has clicked.
        if (!_userClicked && FCSoundClip.IsValid(_wildCreationSound)) {
            AudioPlayer.instance.PlaySoundEffect(_wildCreationSound, 0, 1, null);
        }

        Transform sym = CreateSymbolAnim(reelId, index);
        // In blocking mode, waits _consequentWildsDelay and then plays the tone for this wild's
        // position, clamped to the last tone. With 5 tones, the seventh wild (number 6) uses index
        // 4.
        if (blocking) {
            yield return new WaitForSeconds(_consequentWildsDelay);
            if (!_userClicked && _wildTones != null && _wildTones.Length > 0) {
                int soundIndex = 0;
                if (number >= 0 && number < _wildTones.Length) {
                    soundIndex = number;
                } else {
                    soundIndex = _wildTones.Length - 1;
                }
                if (FCSoundClip.IsValid(_wildTones[soundIndex])) {
                    AudioPlayer.instance.PlaySoundEffect(_wildTones[soundIndex], 0, 1, null);//wild tones sounds, played in sequence
                }
            }
        }
    }
    private Transform GetWildIndicatorPrefab() {
        if (_wild != null) {
            return _wild;
        } else {
            return _wilds[Random.Range(0, _wilds.Length)];
        }
    }

    public void OnUserClick() {
        // A click registers only while the window is open.
        if (_waitingForInput) {
            _userClicked = true;
        }
    }
}
