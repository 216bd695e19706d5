/*
 * Drives the visuals of a free-spins feature in which collected symbols fill a bar and, at three
 * count thresholds, lock reel indices 4, 3 and 2 (the model's reel5, reel4 and reel3 flags),
 * turning their symbols into a replacement symbol that is animated through the shared off-screen
 * secondary camera. Awake caches the model, bar, reel view, audio and dark-symbols component and
 * subscribes to slot machine events, which OnDestroy removes. At spin start, symbols on locked
 * reels are handed to the off-screen camera at once. After the reels stop, OnReelsStopBlocking
 * flies collected symbols to the bar and fills it, and ShowBannerBlocking then shows lock banners,
 * swaps newly locked symbols, updates anticipation effects and moves the bar to its next stage.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomSymbolsLockingReelsView : MonoBehaviour {
  /// <summary>
  /// Seconds a collected symbol takes to reach the bar; AnimateSymbols also waits this long before
  /// the bar reacts.
  /// </summary>
  const float FLY_TIME = 0.9f;

  [SerializeField]
  Transform _symbolPrefab;

  [SerializeField] 
  tk2dCamera _secondaryCameraPrefab;

  [SerializeField] 
  Transform _anticipationVFX;

  [SerializeField] 
  Transform _reel5LockedPrefab;

  [SerializeField] 
  Transform _reel4LockedPrefab;

  [SerializeField] 
  Transform _reel3LockedPrefab;

  [SerializeField]
  ReelSpinSequence _extendedSpinSequence;

  [Header("Sounds")]

  [SerializeField]
  FCSoundClip _soundReel5Locked;

  [SerializeField]
  FCSoundClip _soundReel4Locked;

  [SerializeField]
  FCSoundClip _soundReel3Locked;

  [SerializeField]
  FCSoundClip _soundMaracasTrail;

  [SerializeField]
  FCSoundClip _soundBarIncrease;

  SlotMachine _slotMachine;
  CustomSymbolsLockingReels _model;
  ReelManagerView _reelManagerView;

  FillBar _bar;

  AudioPlayer _audio;

  DarkSymbolsWhenNotInPaylines _dark;

  /// <summary>
  /// Live anticipation effect per lockable reel. CreateAnticipation fills these through ref, and
  /// StopAnticipation destroys them.
  /// </summary>
  GameObject _reel5FX;
  GameObject _reel4FX;
  GameObject _reel3FX;

  void Awake() {
    _slotMachine = SlotMachine.instance;
    _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
    _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
    _slotMachine.OnAfterFreeSpinsSummary += OnAfterFreeSpinsSummary;
    _slotMachine.OnSpinStarted += OnSpinStarted;

    // The secondary camera prefab is lent to the OffScreenCameras singleton for this view's
    // lifetime and cleared in OnDestroy.
    OffScreenCameras.instance._secondaryCameraPrefab = _secondaryCameraPrefab;

    _model = _slotMachine._model.GetCustomMechanics<CustomSymbolsLockingReels>();

    // The darken and restore hooks keep the off-screen animations tinted in step with the reel
    // symbols.
    _dark = GetComponent<DarkSymbolsWhenNotInPaylines>();
    if (_dark != null) {
      _dark.OnDarken += OnDarken_DarkSymbolsWhenNotInPaylines;
      _dark.OnRestore += OnRestore_DarkSymbolsWhenNotInPaylines;
    } else {
      ZENLANIX.Debug.LogError("DarkSymbolsWhenNotInPaylines mechanics not found");
    }

    _bar = GameObject.FindObjectOfType<FillBar>();
    // The 0..1 range matches _progressPercent and the SetValue(1) used for a full bar. The bar
    // stays hidden until free spins start.
    _bar._progress.SetValueRange(0, 1);
    _bar.gameObject.SetActive(false);

    _reelManagerView = ReelManagerView.instance;

    _audio = AudioPlayer.instance;
  }

  void OnDestroy() {
    _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
    _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
    _slotMachine.OnAfterFreeSpinsSummary -= OnAfterFreeSpinsSummary;
    _slotMachine.OnSpinStarted -= OnSpinStarted;

    OffScreenCameras.instance._secondaryCameraPrefab = null;
  }

  void OnStartFreeSpins(int numSpins) {
    _bar.gameObject.SetActive(true);
    _bar.SetValue(0, true);
    _bar.ShowReel(5); // set it for the first reel, otherwise, there will be flicker
    // The first stage's segment count is the reel5 threshold, because that reel locks first.
    _bar.ShowSegments(_model._reel5LockSymbolCount);
  }

  void OnEndFreeSpins(double freeSpinPayout) {
    // When free spins end, the swap symbol's secondary-camera animations are disabled, and any
    // Hi_Wild still on reel indices 4, 3 or 2 is redrawn as the replacement symbol as a static
    // sprite.
    OffScreenCameras.instance.DisableSpecificAnimation(_model._symbolToSwapTo, (a) => { return a._symbolValue == _model._symbolToSwapTo && a._useSecondaryCamera; });
    List<ReelSymbol> stoppedSymbols = new List<ReelSymbol>();
    stoppedSymbols.AddRange(_reelManagerView.GetSymbols(4, false));
    stoppedSymbols.AddRange(_reelManagerView.GetSymbols(3, false));
    stoppedSymbols.AddRange(_reelManagerView.GetSymbols(2, false));
    stoppedSymbols.ForEach((s) => {
      if (s._SymbolValue == SymbolValue.Hi_Wild)
      {
        SymbolSpriteData symData = new SymbolSpriteData(_model._replacementSymbol);

        ReelSymbol2D sym = s as ReelSymbol2D;
        // The darkened state is read before ResetSymbol clears it, so the redrawn symbol can be
        // darkened again below.
        bool darkening = sym._darkened;
        _dark.ResetSymbol(s);

        s.ClearData();
        s.SetSpriteData(symData);
        s.ShowSymbol();
        if (darkening) {
          _dark.DarkenSymbol(s);
        }
      }
    });
  }

  void OnAfterFreeSpinsSummary(double winnings) {
    _bar.gameObject.SetActive(false);
  }

  /// <summary>
  /// fx is passed by ref so the reel can create the effect or reuse the one already stored in the
  /// caller's field.
  /// </summary>
  void CreateAnticipation(int reelId, ref GameObject fx)
  {
    if (_anticipationVFX != null) {
      _reelManagerView.GetReel(reelId).SetAnticipationEffect(_anticipationVFX.gameObject, ref fx);
      fx.SetActive(true);
    }
  }

  /// <summary>
  /// Immediate stops destroy the effect now. Otherwise it tweens its Y scale to 1 over 0.6 s and
  /// then destroys itself. The callback null check covers an immediate destroy that happens during
  /// the tween.
  /// </summary>
  void StopAnticipation(GameObject fx, bool immediate) {
    if (fx == null) {
      return;
    }

    if (immediate) {
      Object.Destroy(fx);
    }
    else {
      fx.transform.DOScaleY(1f, 0.6f).OnComplete(() => {
        if (fx != null) {
          Object.Destroy(fx);
        }
      });
    }
  }

  /// <summary>
  /// For each threshold, a met count on a reel not yet locked shows anticipation there, and a count
  /// below it removes the effect. For example, with thresholds 3/6/9 and 4 symbols, index 4 shows
  /// anticipation if it is unlocked, and the effects on indices 3 and 2 are destroyed.
  /// </summary>
  void UpdateAnticipation()
  {
    if (_model._result._numSymbols >= _model._reel5LockSymbolCount) {
      if (!_model._result._lockReel5) {
        CreateAnticipation(4, ref _reel5FX);
      }
    }
    else {
      StopAnticipation(_reel5FX, true);
    }

    if (_model._result._numSymbols >= _model._reel4LockSymbolCount)
    {
      if (!_model._result._lockReel4)
      {
        CreateAnticipation(3, ref _reel4FX);
      }
    }
    else
    {
      StopAnticipation(_reel4FX, true);
    }

    if (_model._result._numSymbols >= _model._reel3LockSymbolCount)
    {
      if (!_model._result._lockReel3)
      {
        CreateAnticipation(2, ref _reel3FX);
      }
    }
    else
    {
      StopAnticipation(_reel3FX, true);
    }
  }

  /// <summary>
  /// Count-based, for use after the reels stop. Every reel whose threshold is met goes into
  /// allLocked, and those whose lock flag in the result is still false also go into newLocked.
  /// </summary>
  void GetNewlyLockedSymbols(ref List<ReelSymbol> allLocked, ref List<ReelSymbol> newLocked) {
    if (_model._result._numSymbols >= _model._reel5LockSymbolCount) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(4, false);
      allLocked.AddRange(syms);
      if (!_model._result._lockReel5) {
        newLocked.AddRange(syms);
      }
    }
    if (_model._result._numSymbols >= _model._reel4LockSymbolCount) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(3, false);
      allLocked.AddRange(syms);
      if (!_model._result._lockReel4) {
        newLocked.AddRange(syms);
      }
    }
    if (_model._result._numSymbols >= _model._reel3LockSymbolCount) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(2, false);
      allLocked.AddRange(syms);
      if (!_model._result._lockReel3) {
        newLocked.AddRange(syms);
      }
    }
  }

  /// <summary>
  /// Flag-based, for spin start. A reel locked in the current result counts as new when it was
  /// unlocked in the previous result.
  /// </summary>
  void GetNewlyLockedSymbolsOnSpinStart(ref List<ReelSymbol> allLocked, ref List<ReelSymbol> newLocked) {
    if (_model._result._lockReel5) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(4, false);
      allLocked.AddRange(syms);
      if (!_model._prevResult._lockReel5) {
        newLocked.AddRange(syms);
      }
    }
    if (_model._result._lockReel4) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(3, false);
      allLocked.AddRange(syms);
      if (!_model._prevResult._lockReel4) {
        newLocked.AddRange(syms);
      }
    }
    if (_model._result._lockReel3) {
      ReelSymbol[] syms = _reelManagerView.GetSymbols(2, false);
      allLocked.AddRange(syms);
      if (!_model._prevResult._lockReel3) {
        newLocked.AddRange(syms);
      }
    }
  }

  void OnSpinStarted() {
    List<ReelSymbol> allLocked = new List<ReelSymbol>();
    List<ReelSymbol> newLocked = new List<ReelSymbol>();
    GetNewlyLockedSymbolsOnSpinStart(ref allLocked, ref newLocked);
    // With immediate set and newOnly cleared, nothing plays the swap animation. Every locked
    // symbol is hidden and replayed on the off-screen camera.
    UpdateAnimations(allLocked, newLocked, true, false);
  }

  /// <summary>
  /// Returns the longest scheduled delay: 0.8 when any new symbol animates, else 0. A new symbol is
  /// reset, swapped and scaled in from 0 over 0.3 s, then plays special animation 2. At 0.8 s it
  /// becomes static, is hidden and moves to the off-screen camera, and all anticipation effects
  /// fade. Other locked symbols, unless newOnly is set, are handed over at once.
  /// </summary>
  float UpdateAnimations(List<ReelSymbol> allLocked, List<ReelSymbol> newLocked, bool immediate, bool newOnly) {
    float totalAnimationTime = 0f;

    foreach (ReelSymbol s in allLocked) {
      ReelSymbol2D sym = s as ReelSymbol2D;
      if (newLocked.Contains(sym) && !immediate) {
        SymbolSpriteData symData = new SymbolSpriteData(_model._replacementSymbol);
        HelperMethods.CallAfterDelay(() => { 
          _dark.ResetSymbol(sym);
          sym.ClearData();
          sym.SetSpriteData(symData, false, null, string.Empty);
          sym._SymbolRoot.DOScale(0f,0.3f).From().SetEase(Ease.OutBack).OnComplete(() => {
            sym._symbolAnimation._smooth.MakeIn();
            sym._symbolAnimation.PlaySpecialAnimation2(sym, null, sym._ReelId);
          });
        }, 0f);
        HelperMethods.CallAfterDelay(() => {
          sym._symbolAnimation.MakeStatic();
          sym.HideSymbol();
          OffScreenCameras.instance.PlayAnimation(sym, OffScreenCameras.AnimationSource.Normal, null, null, false, true);
          StopAnticipation(_reel5FX, false);
          StopAnticipation(_reel4FX, false);
          StopAnticipation(_reel3FX, false);
        }, 0.8f);
        totalAnimationTime = Mathf.Max(totalAnimationTime, 0.8f); // this could be customized to return different values depending on the specific animations
      }
      else if (!newOnly) {
        sym.HideSymbol();
        OffScreenCameras.instance.PlayAnimation(sym, OffScreenCameras.AnimationSource.Normal, null, null, false, true);
      }
    }

    return totalAnimationTime;
  }

  public IEnumerator OnReelsStopBlocking() {
    // Outside free spins, no reel can lock, so pending anticipation is removed.
    if (!_slotMachine._isFreeSpinningOrWonFreeSpins) {
      StopAnticipation(_reel5FX, false);
      StopAnticipation(_reel4FX, false);
      StopAnticipation(_reel3FX, false);
    }
    // Symbols fly to the bar only while the previous count was below the reel3 threshold. Once
    // that last stage is reached, nothing more is collected visually.
    if (_model._prevResult._numSymbols < _model._reel3LockSymbolCount) {
      yield return StartCoroutine(AnimateSymbols(FLY_TIME));
    }
  }

  public IEnumerator ShowBannerBlocking() {
    // Banners show only while free spins remain, in reel5, reel4, reel3 order, each taking about 4
    // s.
    if (_slotMachine._model._numFreeSpins > 0) {
      if (_model._lockedReel5ThisSpin) {
        yield return StartCoroutine(AnimateBannerCor(_reel5LockedPrefab, 4));
      }

      if (_model._lockedReel4ThisSpin) {
        yield return StartCoroutine(AnimateBannerCor(_reel4LockedPrefab, 3));
      }

      if (_model._lockedReel3ThisSpin) {
        yield return StartCoroutine(AnimateBannerCor(_reel3LockedPrefab, 2));
      }
    }

    List<ReelSymbol> allLocked = new List<ReelSymbol>();
    List<ReelSymbol> newLocked = new List<ReelSymbol>();
    GetNewlyLockedSymbols(ref allLocked, ref newLocked);
    UpdateAnticipation();
    if (_model._lockedAnyReelThisSpin) {
      // Forces the extended spin sequence for the locking reels in the next spin.
      ReelSpinManager.instance._forcedReelSpinSequence = _extendedSpinSequence; // use an extended reel spin sequence for the locking reels in this spin

      yield return new WaitForSeconds(0.25f);

      float animTime = UpdateAnimations(allLocked, newLocked, false, true);

      // The extra 0.5 s lets the last swap animation settle before the bar advances.
      yield return new WaitForSeconds(animTime + 0.5f);
    }

    yield return StartCoroutine(AnimateBarAfterBanner());
  }

  /// <summary>
  /// Waits 0.5 s, spawns the banner, then after a further 3 s delay curves it to the reel over 0.5
  /// s. The 3.5 s wait makes the coroutine end as the move does.
  /// </summary>
  IEnumerator AnimateBannerCor(Transform prefab, int reelId) {
    yield return new WaitForSeconds(0.5f);
    Transform inst = Instantiate(prefab);
    Vector3 pos = _reelManagerView.GetReel(reelId).transform.position;
    inst.DOCurvedMove(pos, new Vector3(0, 100, 0), 0.5f).SetDelay(3f);
    yield return new WaitForSeconds(3.5f);
  }

  /// <summary>
  /// Each collected position spawns a copy at that symbol and flies it to the bar's target,
  /// shrinking to 0.23. The bar reacts after animTime, and AnimateBar is started without waiting
  /// for it.
  /// </summary>
  IEnumerator AnimateSymbols(float animTime) { 
    if (_model._result._symbolsPositions.Count == 0) {
      yield break;
    }

    for (int i = 0; i < _model._result._symbolsPositions.Count; i++) {
      SymbolPosition symPos = _model._result._symbolsPositions[i];
      ReelSymbol reelSymbol = _reelManagerView.GetSymbols(symPos._reel, false)[symPos._position];
      Transform inst = _symbolPrefab.InstantiateAt(reelSymbol._SymbolRoot);
      Animate(inst, _bar._targetPos.position, animTime, 0.23f, null);
    }
    TryPlaySound(_soundMaracasTrail, 0);
    yield return new WaitForSeconds(animTime);
    _bar.AnimateOnFill();
    if (_model._lockedAnyReelThisSpin) {
      AnimateBarIcon(_bar, animTime);
    }

    StartCoroutine(AnimateBar());
  }

  /// <summary>
  /// A lock fills the bar to 1, highlights it and plays one lock sound, with reel5 taking priority
  /// over reel4 and reel4 over reel3. Otherwise the bar animates to the new progress.
  /// </summary>
  IEnumerator AnimateBar() {
    float newProgress = _model._progressPercent;
    bool locked5 = _model._lockedReel5ThisSpin;
    bool locked4 = _model._lockedReel4ThisSpin;
    bool locked3 = _model._lockedReel3ThisSpin;

    if (_model._lockedAnyReelThisSpin) {
      TryPlaySound(_soundBarIncrease, 0.2f);
      _bar.SetValue(1, false);
      _bar.HighlightFilled();

      if (locked5) {
        TryPlaySound(_soundReel5Locked);
      }
      else if (locked4) {
        TryPlaySound(_soundReel4Locked); 
      }
      else if (locked3) {
        TryPlaySound(_soundReel3Locked); 
      }
    } 
    else
    {
      _bar.SetValue(newProgress, false);
    }
    yield break;
  }

  /// <summary>
  /// Runs only when symbols were collected this spin. After a reel5 or reel4 lock, the bar switches
  /// to the next reel's stage and resets to 0. A reel3 lock keeps the current segments.
  /// </summary>
  IEnumerator AnimateBarAfterBanner() {
    if (_model._result._symbolsThisSpin > 0) {
      float newProgress = _model._progressPercent;
      bool locked5 = _model._lockedReel5ThisSpin;
      bool locked4 = _model._lockedReel4ThisSpin;
      bool locked3 = _model._lockedReel3ThisSpin;

      if (_model._lockedAnyReelThisSpin) {
        _bar.StopHighlightFilled();

        if (locked5) {
          _bar.ShowReel(4);
          // With thresholds 3 and 6, the reel4 stage shows 6 − 3 = 3 segments.
          _bar.ShowSegments(_model._reel4LockSymbolCount - _model._reel5LockSymbolCount);
          _bar.SetValue(0f, true);
          // Waiting one frame lets the instant reset to 0 appear before the animated fill starts.
          yield return null;
        }
        else if (locked4) {
          _bar.ShowSegments(_model._reel3LockSymbolCount - _model._reel4LockSymbolCount);
          _bar.ShowReel(3);
          _bar.SetValue(0f, true);
          yield return null;
        }

        TryPlaySound(_soundBarIncrease);
      }
      else {
        TryPlaySound(_soundBarIncrease, 0.2f);
      }

      _bar.SetValue(newProgress, false);
    }
  }

  /// <summary>
  /// After the delay, the icon wobbles to −10, 10 and 0 degrees (0.1 s each), yoyoed twice. The
  /// scale target is reset to 1 so the pulse to 2 and back starts from a known size.
  /// </summary>
  void AnimateBarIcon(FillBar bar, float delay) {
    if (bar == null) {
      return;
    }

    Transform t = bar._image;
    Sequence s = DOTween.Sequence();
    s.SetDelay(delay);
    s.SetLoops(2, LoopType.Yoyo);
    s.Append(t.DORotate(new Vector3(0,0,-10), 0.1f));
    s.Append(t.DORotate(new Vector3(0,0,10), 0.1f));
    s.Append(t.DORotate(new Vector3(0, 0, 0), 0.1f));

    bar._scale.localScale = Vector3.one;
    bar._scale.DOScale(2, 0.3f).SetDelay(delay).SetLoops(2, LoopType.Yoyo);
  }

  /// <summary>
  /// For a 0.9 s duration, the move starts at 0.2 s and runs 0.7 s, arriving at 0.9 s. The shrink
  /// starts at 0.27 s and runs 0.585 s, finishing just before arrival. The callback runs, then the
  /// object is destroyed.
  /// </summary>
  void Animate(Transform t, Vector3 finalPos, float duration, float scale, System.Action callback) {
    float durationOriginal = duration;
    float animScaleScaleExtraDelay = 0.2f;
    duration -= animScaleScaleExtraDelay;
    t.DOMove(finalPos, duration)
      .SetEase(Ease.OutQuad)
      .SetDelay(animScaleScaleExtraDelay)
      .OnComplete(() => {
      if (callback != null)
        callback();

      Destroy(t.gameObject);
    });

    t.DOScale(scale, durationOriginal * 0.65f)
      .SetDelay(durationOriginal * 0.3f)
      .SetEase(Ease.InQuad);
  }

  /// <summary>
  /// Clips that fail FCSoundClip.IsValid are skipped silently.
  /// </summary>
  void TryPlaySound(FCSoundClip clip, float delay = 0f) {
    if (FCSoundClip.IsValid(clip)) {
      _audio.PlaySoundEffect(clip, delay);
    }
  }

  #region DarkSymbolsWhenNotInPaylines

  /// <summary>
  /// Only non-dirty secondary-camera animations of the swap symbol are tinted with the special2
  /// color. OnRestore below resets the same set.
  /// </summary>
  void OnDarken_DarkSymbolsWhenNotInPaylines() {
    var list = OffScreenCameras.instance.GetAnimations();
    foreach (var entry in list) {
      if (entry._isDirty == false &&
        entry._symbolValue == _model._symbolToSwapTo && entry._useSecondaryCamera == true) {
        _dark.DarkenAnimatedChildren(entry._animation._animatedChildren, _dark._special2TintColor);
      }
    }
  }

  void OnRestore_DarkSymbolsWhenNotInPaylines() {
    var list = OffScreenCameras.instance.GetAnimations();
    foreach (var entry in list) {
      if (entry._isDirty == false &&
        entry._symbolValue == _model._symbolToSwapTo && entry._useSecondaryCamera == true ) {
        _dark.ResetAnimatedChildren(entry._animation._animatedChildren);
      }
    }
  }

  #endregion
}
