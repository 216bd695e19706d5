/*
 * Drives one slot reel column by keeping a ring of ReelSymbol objects and a scalar offset,
 * ReelPosition, with every move going through Spin, which lowers that offset by whole or
 * fractional symbol distances. The ReelPosition setter records the direction and calls
 * UpdateReelPosition. That method keeps moving the end symbol to the opposite end (CycleSymbol,
 * fed by GetNextSprite from the symbol collection model) until the offset is back within half a
 * symbol, then lets derived classes place each symbol. Mouse drags either nudge the reel in edit
 * mode or, past a threshold, start a real spin, and each path raises SlotMachine._spinLockout and
 * later releases it. SetupReel must run before any spin, since it sets the symbol distance and
 * builds and fills the symbol array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FC;
using UnityEngine;
using Debug = FC.Debug;

public partial class ReelController : MonoBehaviour
{
  /// <summary>
  /// Index 0 of _symbols: forward cycling moves the symbol at the last index here, and backward
  /// cycling moves this one to the last index.
  /// </summary>
  const int BottomSymbolIndex = 0;

  [SerializeField]
  protected Transform _symbolRoot;

  [SerializeField]
  protected List<ReelSpinVFXConfiguration> _defaultVfx;

  [SerializeField]
  protected GameObject _anticipationEffect;

  [SerializeField]
  protected GameObject _anticipationEffectSecondary;

  [SerializeField]
  protected bool _maskIncludesPadding;

  [SerializeField]
  protected BoxCollider _reelEditCollider;

  [SerializeField]
  protected float _reelEditMod = 1.0f;

  [SerializeField]
  protected bool _perSymbolUpdate = true;

  /// <summary>
  /// Assigned by Init from the reels config; SetupSymbol clones it once for every slot.
  /// </summary>
  protected ReelSymbol _symbolPrefab;

  /// <summary>
  /// -1 when the last ReelPosition change lowered the offset (forward), 1 otherwise; CycleSymbol
  /// uses it to pick which end to recycle and which way to shift the offset.
  /// </summary>
  protected int _dirMod = 1;

  protected bool _reelEditEnabled;

  protected bool _draggingForReelEdit;

  /// <summary>
  /// Set by CycleSymbol and cleared when a spin drag starts, so any symbol crossing the edge during
  /// a drag makes UpdateMouse treat the drag as a spin request.
  /// </summary>
  protected bool _doDragForSpin;

  protected bool _draggingForSpin;

  protected float _dragDistanceForSpin;

  protected Vector3 _prevMousePos;

  /// <summary>
  /// Last speed passed to Spin; ResetReel sets it back to 0.
  /// </summary>
  protected float _reelSpeed;

  protected float _blurredSymbolSpeed;

  protected bool _isLocked;

  /// <summary>
  /// World positions of the visible slots, captured once in SetupReel; _allSymbolPositions holds
  /// the same for every slot, extras included.
  /// </summary>
  public Vector3[] _symbolPositions;

  public Vector3[] _allSymbolPositions;

  protected SymbolCollectionManagerModel __scmm;

  protected SymbolCollectionManagerModel _scmm
  {
    get
    {
      // Resolved from Brain on first use and cached for later calls.
      return __scmm ?? (__scmm = Brain.instance._slotMachineModel._symbolCollectionManagerModel);
    }
  }

  protected bool _IsSpinningBackwards
  {
    get
    {
      // Backwards means the last change raised the offset, as an upward mouse drag or a negative
      // Spin distance does.
      return _dirMod > 0;
    }
  }

  protected float _symbolDistance;

  protected float _symbolDistanceHalf;

  protected float _reelWidth;

  /// <summary>
  /// Set by SetupSymbol to the newest instance; CycleSymbol reads its tall-symbol fields to decide
  /// whether incoming data continues a tall symbol.
  /// </summary>
  protected ReelSymbol _lastSymbol;

  protected ReelsConfig _config;

  /// <summary>
  /// Offset of the reel within one symbol step; cycling keeps it within about half a symbol
  /// distance of 0. It is written directly wherever direction tracking and symbol updates must not
  /// run.
  /// </summary>
  protected float _reelPosition;

  public int _reelId
  {
    get;
    protected set;
  }

  protected int _numSymbolsVisible
  {
    get
    {
      return _config._Reels[_reelId]._NumSymbolsVisible;
    }
  }

  protected int _extraSymbolsTop
  {
    get
    {
      return _config._Reels[_reelId]._ExtraSymbolsTop;
    }
  }

  protected int _extraSymbolsBot
  {
    get
    {
      return _config._Reels[_reelId]._ExtraSymbolsBot;
    }
  }

  protected int _numTotalSymbols
  {
    get
    {
      return _config._Reels[_reelId]._NumTotalSymbols;
    }
  }

  protected float _centerOffset
  {
    get
    {
      return _config._Reels[_reelId]._CenterOffset;
    }
  }

  protected float ReelPosition
  {
    get
    {
      return _reelPosition;
    }
    private set
    {
      // Direction is recorded before UpdateReelPosition so cycling picks the right end; the
      // background then scrolls by old minus new offset, e.g. going from 0 to -30 scrolls by 30.
      var prevReelPos = _reelPosition;

      _dirMod = (value - _reelPosition) < 0f ? -1 : 1;
      _reelPosition = value;
      UpdateReelPosition();

      UpdateReelBackground(prevReelPos - _reelPosition);
    }
  }

  // Getters
  public ReelSymbol[] _symbols
  {
    get;
    private set;
  }

  public ReelSymbol[] _symbolsVisible
  {
    get;
    private set;
  }

  protected event System.Action<int> _reelHasStopped;

  public event System.Action<int, ReelSymbol, SymbolSpriteData> _onCycleSymbol;

  public event System.Action<int, ReelSpinVFXConfiguration> _onReelVfx;

  /// <summary>
  /// Subscribes to the machine's per-spin reset; OnDestroy removes the same handler.
  /// </summary>
  protected virtual void Start()
  {
    SlotMachine slotMachine = SlotMachine.instance;
    slotMachine.OnResetForSpin += OnResetForSpin;
  }

  // Virtual
  protected virtual void OnDestroy()
  {
    SlotMachine slotMachine = SlotMachine.instance;
    slotMachine.OnResetForSpin -= OnResetForSpin;
  }

  protected virtual void OnResetForSpin()
  {
  }

  protected void InvokeOnReelVfx(ReelSpinVFXConfiguration vfx)
  {
    if (_onReelVfx != null)
    {
      _onReelVfx(_reelId, vfx);
    }
  }

  /// <summary>
  /// Writes the field, not ReelPosition, so no symbols are cycled or moved.
  /// </summary>
  void ResetReel()
  {
    _reelSpeed = 0.0f;
    _reelPosition = 0.0f;
  }

  public void AddReelStoppedCallback(System.Action<int> cb)
  {
    _reelHasStopped += cb;
  }

  public void RemoveReelStoppedCallback(System.Action<int> cb)
  {
    _reelHasStopped -= cb;
  }

  public void SetReelEdit(bool enable)
  {
    _reelEditEnabled = enable;
  }

  public void ToggleCollider(bool enable)
  {
    _reelEditCollider.enabled = enable;
  }

  #region Dragging

  void OnMouseDown()
  {
    if (UiManager.instance._state != UiState.SlotMachine)
    {
      // In other machine, do nothing
      return;
    }

    // In edit mode a drag always starts, even mid-spin; UpdateMouse then cancels it if a spin is
    // running or cannot be paid for.
    if (_reelEditEnabled)
    {
      _draggingForReelEdit = true;
      _prevMousePos = Input.mousePosition;
      StartCoroutine(UpdateMouse());

      // Clear reel highlight before lock down
      SlotMachine.instance.ResetSymbolsAndPaylineForSpin();
    }
    else
    {
      // A spin drag starts only when none is active and the machine is idle. _doDragForSpin is
      // cleared so that only cycling during this drag can trigger a spin.
      if (_draggingForSpin == false && SlotMachine.instance._isSpinning == false)
      {
        _draggingForSpin = true;
        _doDragForSpin = false;

        _prevMousePos = Input.mousePosition;
        _dragDistanceForSpin = 0.0f;

        StartCoroutine(UpdateMouse());
      }
    }
  }

  void OnMouseUp()
  {
    // FinishDrag runs only if the drag is still active; a drag that UpdateMouse cancelled or
    // turned into a spin has already cleared its flag.
    bool wasDraggingForReelEdit = _draggingForReelEdit;
    _draggingForReelEdit = false;
    if (_reelEditEnabled)
    {
      if (wasDraggingForReelEdit)
      {
        FinishDrag();
      }
    }
    else
    {
      if (_draggingForSpin)
      {
        _draggingForSpin = false;
        FinishDrag();
      }
    }
  }

  protected virtual void FinishDrag()
  {
    // Snaps to the nearest whole symbol with a short overshooting tween. With _symbolDistance 100
    // and ReelPosition -30, curMod is -30, the destination 0 and numMoves 0.3, and the tween's
    // increments fed to Spin(-delta) raise the offset by 30. At -70 the destination is -100 and
    // numMoves -0.3, so the reel moves down and cycles one symbol.
    float curMod = (ReelPosition % _symbolDistance);
    float destinationMod = (Mathf.Round(curMod / _symbolDistance) * _symbolDistance);

    float numMoves = (destinationMod - curMod) / _symbolDistance;
    float prevSpin = 0;

    if (Mathf.Abs(numMoves) <= 0.01f)
    { // We were already at the end without a visible roll
      FinishDragOnComplete();
    }
    else
    {
      float t = 0;

      DOTween.To(() => t,
          s =>
          {
            Spin(-(s - prevSpin));
            prevSpin = s;
          }, numMoves, 0.3f)
          .SetEase(Ease.OutBack)
          .OnComplete(FinishDragOnComplete);
    }
  }

  /// <summary>
  /// Pins the offset to exactly 0, saves reel positions in edit mode, then releases the
  /// _spinLockout taken in UpdateMouse.
  /// </summary>
  void FinishDragOnComplete()
  {
    ReelPosition = 0.0f;
    if (_reelEditEnabled)
    {
      _scmm.SaveReelPositions();
    }
    SlotMachine.instance._spinLockout--;
  }

  /// <summary>
  /// Per-frame drag loop started by OnMouseDown. It waits for the end of the frame and aborts
  /// without taking the lockout if a spin is under way or cannot be paid for. Otherwise it
  /// increments _spinLockout and follows the vertical mouse delta until a drag flag is cleared.
  /// </summary>
  IEnumerator UpdateMouse()
  {
    var slotMachine = SlotMachine.instance;
    yield return new WaitForEndOfFrame();

    if (slotMachine.IsSpinningOrEndOfSpin || slotMachine._model.CanPayForSpin() == false)
    {
      _draggingForSpin = false;
      _draggingForReelEdit = false;
      yield break;
    }

    slotMachine._spinLockout++;

    while (_draggingForSpin || _draggingForReelEdit)
    {
      var mousePos = Input.mousePosition;
      // Mouse delta scaled by _reelEditMod; Spin(-distance / _symbolDistance) then raises
      // ReelPosition by exactly this many units.
      float distance = ((mousePos.y - _prevMousePos.y)) * _reelEditMod;

      if (slotMachine.IsSpinningOrEndOfSpin == false)
      {
        Spin(-distance / _symbolDistance);
      }

      if (_draggingForSpin)
      {
        _dragDistanceForSpin += Mathf.Abs(distance);

        var reelPos = Mathf.Abs(ReelPosition);

        // Do symbol reset when only a small amount of drag is completed, stops golden symbol display bug
        if (_doDragForSpin || reelPos >= (_symbolDistanceHalf * 0.05f))
        {
          slotMachine.ResetSymbolsAndPaylineForSpin();
        }

        // With _symbolDistance 100 the threshold is 30. A spin starts on an offset of 30 or more,
        // on any symbol cycled during this drag, or, while the previous spin's end is handled, on
        // 30 units of total drag in either direction.
        if (_doDragForSpin
            || reelPos >= (_symbolDistanceHalf * 0.6f)
            || (slotMachine._isHandlingEndOfSpin && _dragDistanceForSpin >= (_symbolDistanceHalf * 0.6f)))
        {
          Debug.Log("ReelController.UpdateMouse - spinning. _doDragForSpin=" + _doDragForSpin + " || " + reelPos.ToString("N5") + " >= " + (_symbolDistanceHalf * 0.6f).ToString("N5") + " || endOfSpin=" + SlotMachine.instance._isHandlingEndOfSpin + " && " + _dragDistanceForSpin.ToString("N5") + " >= " + (_symbolDistanceHalf * 0.6f).ToString("N5"));

          // The lockout is released here because clearing the flag stops OnMouseUp from calling
          // FinishDrag.
          _draggingForSpin = false;
          SlotMachine.instance._spinLockout--;

          // The offset is pinned to one unit in the drag's direction before the spin button logic
          // runs.
          ReelPosition = ReelPosition > 0f ? 1 : -1;
          Brain.instance._slotMachine._uiManagerSlotMachine.Handle_spinButtonButtonDownEventInternal(false);
          break;
        }
      }

      _prevMousePos = mousePos;
      yield return 1;
    }
  }

  #endregion Dragging

  public void SetAnticipationActive(bool active)
  {
    _anticipationEffect.SetActive(active);
  }

  /// <summary>
  /// Replaces the object held in the caller's field. Any old instance is destroyed, and the prefab
  /// is instantiated under this reel at the local origin with unit scale. It is initialised if it
  /// has an AnticipationVFXController and left inactive until turned on.
  /// </summary>
  public void SetAnticipationEffect(GameObject prefab, ref GameObject replace)
  {
    if (replace != null)
    {
      Destroy(replace);
    }

    replace = Instantiate(prefab);
    var replacetTransform = replace.transform;
    replacetTransform.SetParent(transform);
    replacetTransform.localPosition = Vector3.zero;
    replacetTransform.localScale = Vector3.one;

    var anticipationVfx = replace.GetComponent<AnticipationVFXController>();
    if (anticipationVfx != null)
    {
      anticipationVfx.OnCreate();
    }
    replace.SetActive(false);
  }

  public virtual void SetReelBackground(Texture texture, Vector2 scale, Vector2 offset)
  {
  }

  protected virtual ReelSymbol SetupSymbol(SlotMachineThemeConfig themeConfig, float symbolWidth,
      float symbolHeight, bool overlappingMasks)
  { // To be overwritten in derived classes...
    // Each call also makes the new symbol _lastSymbol, so after SetupReel's backward loop it holds
    // the symbol created for index 0.
    ReelSymbol symbol = Instantiate(_symbolPrefab);
    symbol.Init(_reelId, _symbolRoot, symbolWidth, symbolHeight, overlappingMasks);
    _lastSymbol = symbol;
    return symbol;
  }

  /// <summary>
  /// Destroys every symbol object and drops the array, so SetupReel has to run again before the
  /// reel can spin.
  /// </summary>
  public virtual void OnMachineDisable()
  {
    if (_symbols != null)
    {
      for (int symbolId = 0, cachedSymbolCount = _symbols.Length; symbolId < cachedSymbolCount; symbolId++)
      {
        if (_symbols[symbolId] != null)
        {
          Destroy(_symbols[symbolId].gameObject);
        }
      }
      _symbols = null;
    }

    ResetReel();
  }

  public virtual void ResetMask() { }

  public virtual void OnMachineLoad(SlotMachineThemeConfig themeConfig)
  {
    SetupReel(themeConfig._reelsConfig, themeConfig._SymbolSize.x, themeConfig._SymbolSize.y, themeConfig);
  }

  public void SetupReel(ReelsConfig reelsConfig, float reelWidth, float symbolDistance, SlotMachineThemeConfig themeConfig = null)
  {
    // Config and distances are set first because SetPosition, the symbol loop and Spin depend on
    // them, and _dirMod is forced to forward before anything moves.
    _config = reelsConfig;
    _dirMod = -1;

    _reelWidth = reelWidth;
    _symbolDistance = symbolDistance;
    _symbolDistanceHalf = _symbolDistance * 0.5f;

    if (themeConfig != null)
    {
      _blurredSymbolSpeed = themeConfig._blurredSymbolSpeed;
      if (themeConfig._firstTimePerReelStripStart != null &&
          _reelId < themeConfig._firstTimePerReelStripStart.Length &&
          (themeConfig._alwaysUseStripStart || Brain.instance._pd.ThemePlayedFirstTime(themeConfig._id)))
      {
        // The strip start, either the theme's first-time value or a random index below the reel's
        // symbol count, is offset by NumTotalSymbols, the same number of symbols the closing Spin
        // cycles through.
        SetPosition(themeConfig._firstTimePerReelStripStart[_reelId] + _config._Reels[_reelId]._NumTotalSymbols, false);
      }
      else
      {
        SetPosition(Random.Range(0, _scmm.GetReelsConfig().SymbolsCount(_reelId)) + _config._Reels[_reelId]._NumTotalSymbols, false);
      }
    }

    _symbols = new ReelSymbol[_numTotalSymbols];
    _symbolsVisible = new ReelSymbol[_numSymbolsVisible];

    // Setup symbols - back to front (so that symbols in front are drawn over ones behind)...
    for (int symbolId = _numTotalSymbols - 1; symbolId >= 0; symbolId--)
    {
      ReelSymbol symbol = SetupSymbol(themeConfig, reelWidth, symbolDistance, themeConfig != null && themeConfig._overlappingMasks);

      SetSymbolAtIndex(symbolId, symbol);
    }

    // Places the fresh symbols so their world positions can be captured below, before the closing
    // Spin runs.
    UpdateReelPosition();

    _symbolsVisible = _symbols.Skip(_extraSymbolsTop).Take(_numSymbolsVisible).ToArray();
    _allSymbolPositions = _symbols.Select(s => s.transform.position).ToArray();
    _symbolPositions = _allSymbolPositions.Skip(_extraSymbolsTop).Take(_numSymbolsVisible).ToArray();

    SetReelEdit(SlotMachine.instance._editReelMode);

    if (themeConfig != null)
    {
      /// Anticipation
      var reelSpinConfig = themeConfig._reelSpinList;

      if (reelSpinConfig._reelAnticipationEffect != null)
        SetAnticipationEffect(reelSpinConfig._reelAnticipationEffect, ref _anticipationEffect);

      if (reelSpinConfig._reelAnticipationEffectSecondary != null)
        SetAnticipationEffect(reelSpinConfig._reelAnticipationEffectSecondary, ref _anticipationEffectSecondary);

      /// End of Anticipation
    }

    // Spinning forward by the total count cycles each symbol once and gives it sprite data: 5
    // symbols at distance 100 drop the offset to -500, and five cycles bring it back to 0.
    Spin(_numTotalSymbols); // Immediately fill the blank spot
  }

  public virtual void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
  {
    _reelId = id;
    _symbolPrefab = reelsConfig._SymbolPrefab;
    name = "ReelController - reel " + _reelId;

    transform.SetParent(parent, false);
    // Reels are laid out around the parent using integer division. With 5 reels the half is 2, so
    // reel 0 sits two columns left and reel 4 two columns right; with 4 reels the columns run from
    // -2 to +1.
    transform.localPosition = new Vector3((_reelId - (reelsConfig._NumReels / 2)) * (reelWidth + reelPadding), 0, 0) + reelsConfig._ReelsOffset;
  }

  protected void UpdateReelPosition()
  {
    // Each cycle moves the offset one symbol distance back toward 0, so the loop runs once per
    // whole symbol crossed.
    while (ShouldCycleSymbol())
    {
      CycleSymbol(GetNextSprite());
    }

    if (_symbols != null)
    { // Going from non-edit reel mode to edit reel mode can sometimes cause this to be null
      for (int symbolId = 0; symbolId < _symbols.Length; symbolId++)
      {
        // posMod is the slot index relative to the configured center, e.g. index 0 with
        // _centerOffset 2 gives -2.
        UpdateSymbolPosition(_symbols[symbolId], symbolId - _centerOffset);
      }
    }
  }

  protected virtual void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
  {
    // To be overwritten in derived classes...
  }

  protected virtual SymbolSpriteData GetNextSprite()
  {
    SymbolSpriteData data = _scmm.GetNextSymbolSpriteIdSlotDesigner(_reelId, _IsSpinningBackwards);

    return data;
  }

  bool ShouldCycleSymbol()
  {
    // Going backwards this means the offset is above half a symbol distance, and going forwards
    // that it is below minus half; at distance 100 a forward reel cycles at -51 but not at -50.
    return (_IsSpinningBackwards && (ReelPosition + _symbolDistanceHalf) > _symbolDistance) ||
        (!_IsSpinningBackwards && (ReelPosition - _symbolDistanceHalf) < -_symbolDistance);
  }

  protected void SetSymbolAtIndex(int index, ReelSymbol symbol)
  {
    _symbols[index] = symbol;

    // The visible index is negative for slots before _extraSymbolsTop and at least the visible
    // count for slots after the visible run; only in-range slots go into _symbolsVisible.
    int symbolId = index - _extraSymbolsTop;
    if (IsSymbolAtIndexVisible(index))
    {
      _symbolsVisible[symbolId] = symbol;
    }

    symbol.UpdateSymbolIds(index, symbolId);
  }

  /// <summary>
  /// Moves one symbol from one end of the ring to the other. While _lastSymbol is an unfinished
  /// tall part (e.g. part 1 of height 3), data that isn't part 2 of the same value is rebuilt from
  /// _lastSymbol. A non-first tall part that doesn't follow an unfinished tall symbol of the same
  /// value is swapped for a random substitute.
  /// </summary>
  protected virtual ReelSymbol CycleSymbol(SymbolSpriteData data)
  {
    _doDragForSpin = true;
    // The field is written directly so UpdateReelPosition is not re-entered and _dirMod keeps its
    // value.
    _reelPosition -= _symbolDistance * _dirMod;

    if (_lastSymbol._TallPos >= 0 && _lastSymbol._TallPos + 1 < _lastSymbol._TallSymbolHeight) // tall symbol!
    {
      if (data._tallSymbolPosition != _lastSymbol._TallPos + 1
          || data._symbolValue != _lastSymbol._SymbolValue)
      {
        data = _scmm.GetTallSymbolSpriteData(_lastSymbol);
        data.IncTallSymbolPosition();
      }
    }

    if (data._tallSymbolPosition > 0)
    {
      if (_lastSymbol._TallPos == -1
          || _lastSymbol._TallPos + 1 == _lastSymbol._TallSymbolHeight
          || data._symbolValue != _lastSymbol._SymbolValue)
      {
        data = _scmm.GetRandomSubstituteSprite();
      }
    }

    ReelSymbol symbol = null;

    // Forward shifts every symbol up one index and wraps the last to index 0; backward is the
    // mirror image.
    if (_IsSpinningBackwards == false)
    { // Forwards
      symbol = _symbols[_numTotalSymbols - 1];
      for (int index = _numTotalSymbols - 1; index > 0; index--)
      {
        SetSymbolAtIndex(index, _symbols[index - 1]);
      }
      SetSymbolAtIndex(BottomSymbolIndex, symbol);
    }
    else
    { // Backwards
      symbol = _symbols[BottomSymbolIndex];

      for (int index = 0; index < _numTotalSymbols - 1; index++)
      {
        SetSymbolAtIndex(index, _symbols[index + 1]);
      }

      SetSymbolAtIndex(_numTotalSymbols - 1, symbol);
    }

    // Set data (e.g. sprite) of moved symbol
    symbol.ClearData();
    symbol.SetSpriteData(data);

    if (_onCycleSymbol != null)
    {
      _onCycleSymbol(_reelId, symbol, data);
    }

    return symbol;
  }

  protected bool IsSymbolAtIndexVisible(int index)
  {
    return index >= _extraSymbolsTop && index < _extraSymbolsTop + _numSymbolsVisible;
  }

  public void UpdateReelLock()
  {
    _isLocked = _scmm._lockedReels[_reelId];
  }

  protected virtual void UpdateReelBackground(float distance) { }

  /// <summary>
  /// Distance is in symbols: Spin(1.5) at distance 100 lowers ReelPosition by 150, marks the move
  /// as forward and cycles one symbol, leaving -50.
  /// </summary>
  public void Spin(float distance, float speed = 0.0f)
  {
    _reelSpeed = speed;
    ReelPosition -= distance * _symbolDistance;
  }

  public bool Cut(int symbolsUntilEnd, int overridePos = -1)
  {
    return _scmm.SetOrderedReelPos(_reelId, symbolsUntilEnd, true, overridePos);
  }

  public void SetPosition(int position)
  {
    // Takes checkBlank from the model's blank-symbol setting.
    SetPosition(position, _scmm._usingBlankSymbols);
  }

  public void SetPosition(int position, bool checkBlank)
  {
    _scmm.SetReelPos(_reelId, position, checkBlank);
  }

  /// <summary>
  /// Tells each symbol whether it is visible, then re-aligns the offset to 0. It clears this reel's
  /// remaining big-symbol count, refreshes the lock state, and notifies stopped listeners last.
  /// </summary>
  public virtual void ReelHasStopped()
  {
    for (int index = 0, count = _symbols.Length; index < count; index++)
    { // Set animations to play (or not) in case it's a stopped reel
      bool isSymbolVisible = IsSymbolAtIndexVisible(index);
      _symbols[index].OnSymbolStopped(isSymbolVisible);
    }

    _reelPosition %= _symbolDistance;
    // More than 5 units of leftover offset is logged and a log dump is sent, but the reel is still
    // re-aligned.
    if (Mathf.Abs(_reelPosition) > 5f)
    {
      Debug.LogError(string.Format("ReelId({0}) out of sync. _reelPosition({1})", _reelId, _reelPosition));
      ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
    }

    // Lowers ReelPosition by the leftover, landing it on 0; a leftover of 3 at distance 100 spins
    // by 0.03 symbols.
    Spin(_reelPosition / _symbolDistance);

    OrderedReels ordered = _scmm.GetReelsConfig();
    if (ordered._bigSymbolRemainingPositions != null)
    {
      ordered._bigSymbolRemainingPositions[_reelId] = 0;
    }

    UpdateReelLock();

    if (_reelHasStopped != null)
    {
      _reelHasStopped(_reelId);
    }
  }

  public bool IsLocked()
  {
    return _isLocked;
  }

  public int GetCurrentReelIndex()
  {
    return _scmm.GetCurrentReelIndex(_reelId);
  }

  public int GetLengthOfReel()
  {
    return _scmm.GetReelLength(_reelId);
  }

  public int GetFinalReelIndex()
  {
    return _scmm._lastFinalBoardPositions[_reelId];
  }

  public virtual void SetReelVFX(List<ReelSpinVFXConfiguration> vfx)
  {
  }
}
