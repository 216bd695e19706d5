/*
 * Presents the respin feature from CustomRespins on the reels. Locked cells are hidden and
 * replaced by looping animations rendered through OffScreenCameras, outline effects mark runs of
 * respin symbols, and sounds play on the trigger. Reel events drive it: OnSpinStarted replays
 * locked animations, OnReelStop swaps locked symbols as each reel lands, and OnReelsStopped adds
 * animations, outlines and sounds. The OnReelsHaveStopped coroutine either tears everything down
 * when a sequence ends or briefly darkens unlocked symbols. _lockedAnimations records which cells
 * already have an animation.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class CustomRespinsView : MonoBehaviour
{
  public WildsMultiplierAnimation _animationPrefab;
  public FCSoundClip _animationSound;
  public FCSoundClip _respinSound;
  public FCSoundClip _respinCheersSound;
  public FCSoundClip _reelStartSound;
  public Transform _respinTextVfx;
  public SpriteRenderer _blackLayer;
  public Transform[] _respinOutlineVfx;
  public tk2dCamera _secondaryCameraPrefab;

  /// <summary>
  /// Raised on each continuing respin.
  /// </summary>
  public Action OnNewRespin;
  /// <summary>
  /// Raised once when a sequence ends, before the locked animations are cleared.
  /// </summary>
  public Action OnRespinsOver;

  public CustomRespins _model { get; protected set; }

  private WildsMultiplierAnimation _animation;
  private SlotMachineModel _smModel;
  private SlotMachine _sm;
  private Transform _instantiatedOutlineVfxReelOne;
  /// <summary>
  /// Outline effects for reels after the first; destroyed and rebuilt on every respin.
  /// </summary>
  private List<Transform> _instantiatedOutlineVfxs = new List<Transform>();
  private List<Transform> _instantiatedRespinTextVfxs;
  private AudioSource _respinSoundSource;
  private AudioSource _respinCheersSoundSource;
  /// <summary>
  /// Cells that already have a looping animation; cleared only when a sequence ends.
  /// </summary>
  private List<SymbolPosition> _lockedAnimations = new List<SymbolPosition>();

  /// <summary>
  /// Static, so the hit sound set is shared by every instance.
  /// </summary>
  public static FCSoundClip[] _respinHitSounds;

  public static CustomRespinsView instance;

  void Awake()
  {
    _sm = SlotMachine.instance;
    _smModel = _sm._model;
    _model = _smModel.GetCustomMechanics<CustomRespins>();

    _sm.OnReelStop += OnReelStop;
    _sm.OnSpinStarted += OnSpinStarted;
    _sm.OnBeforeDisable += OnBeforeDisable;
    // Hands the secondary camera prefab to the off-screen renderer; OnDestroy clears it again.
    OffScreenCameras.instance._secondaryCameraPrefab = _secondaryCameraPrefab;
    _instantiatedRespinTextVfxs = new List<Transform>();
    instance = this;
  }

  void OnDestroy()
  {
    _sm.OnReelStop -= OnReelStop;
    _sm.OnSpinStarted -= OnSpinStarted;
    _sm.OnBeforeDisable -= OnBeforeDisable;
    StopRespinAnimation();

    OffScreenCameras.instance._secondaryCameraPrefab = null;
  }

  void Update()
  {
    AudioSource music = AudioPlayer.instance._musicAudioSource;

    if (_respinSoundSource != null && _respinSoundSource.isPlaying && music != null)
    {
      // Keeps the looping respin sound aligned with the music. The target is the music position
      // wrapped to the clip length, and any nonzero difference snaps the source there. Example:
      // music at 100000 samples with a 44100-sample clip gives 11800, and a source at 11790 is
      // moved to 11800.
      int diff = music.timeSamples % _respinSoundSource.clip.samples - _respinSoundSource.timeSamples;

      if (Mathf.Abs(diff) > 0)
      {
        _respinSoundSource.timeSamples = music.timeSamples % _respinSoundSource.clip.samples;
      }
    }
  }

  void OnBeforeDisable()
  {
    StopRespinSound(true);
  }

  void OnReelStop(int reelId)
  {
    // Statistics runs skip all presentation.
    if (DebugGameplayTracker.StatsRun(true))
      return;
    if (_model._active || _model._endedRespins)
    {
      ReelSymbol[] syms = ReelManagerView.instance.GetSymbols(reelId);
      for (int i = 0, n = syms.Length; i < n; i++)
      {
        ReelSymbol sym = syms[i];
        if (_model._lockedPositions.Contains(sym._VisibleSymbolPosition))
        {
          bool swapped = false;
          // A locked cell that is already animated gets the replacement sprite and stays hidden,
          // so the off-screen animation shows in its place.
          if (_lockedAnimations.Contains(sym._VisibleSymbolPosition))
          {
            sym.ClearData();
            sym.SetSpriteData(new SymbolSpriteData(_model._replacementSymbol, false));
            sym.HideSymbol();
            swapped = true;
          }
          ReelSymbol2D sym2d = sym as ReelSymbol2D;
          if (sym2d != null)
          {
            // Only symbols that were not swapped get their mask reset to the reel before being
            // re-rendered off screen.
            if (!swapped)
              sym2d.SetMaskIdToReel();
            OffScreenCameras.instance.UpdateReelSymbol(sym, true);
          }
        }
      }
    }
  }

  public void OnReelsStopped()
  {
    // Runs only while respins continue; a sequence that has ended is handled by
    // OnReelsHaveStopped.
    if (_model._active && !_model._endedRespins)
    {
      PlayRespinAnimation();
      // The first reel's outline is created once per sequence, using the same element
      // CreateOutlineVfx picks for a run of four.
      if (_instantiatedOutlineVfxReelOne == null && _respinOutlineVfx != null && _respinOutlineVfx.Length > 0)
      {
        var reel = ReelSpinManager.instance._reels[_model._startReel];
        _instantiatedOutlineVfxReelOne = FCUtils.InstantiateAsChild(_respinOutlineVfx[3], reel.transform);
      }
      CreateOutlineVfx();

      // Newly locked cells are collected first, then hidden and given a looping animation.
      // Recording them stops later respins from starting a second animation on the same cell.
      List<SymbolPosition> lockedAnimationsToAdd = new List<SymbolPosition>();
      if (_model._active)
      {
        for (int i = 0, n = _model._lockedPositions.Count; i < n; i++)
        {
          var pos = _model._lockedPositions[i];
          if (_lockedAnimations.Contains(pos) == false)
          {
            lockedAnimationsToAdd.Add(pos);
          }
        }
      }

      for (int i = 0; i < lockedAnimationsToAdd.Count; i++)
      {
        var pos = lockedAnimationsToAdd[i];
        ReelSymbol sym = ReelManagerView.instance.GetSymbols(pos._reel)[pos._position];
        sym.HideSymbol();
        OffScreenCameras.instance.PlayAnimation(sym, OffScreenCameras.AnimationSource.Special, null, null, false);
        _lockedAnimations.Add(pos);
      }

      // A continuing respin raises OnNewRespin. The triggering spin instead plays a random hit
      // sound, the looping respin sound at music volume, and the cheers.
      if (_model._startedRespins == false)
      {
        if (OnNewRespin != null) OnNewRespin();
      }
      else
      {
        PlayRandomHitSound();

        if (FCSoundClip.IsValid(_respinSound))
        {
          AudioPlayer.instance.PlaySoundEffect(_respinSound, 0f, GameSettings.instance._soundSettings._musicVolume, delegate (AudioSource src)
          {
            _respinSoundSource = src;
            if (AudioPlayer.instance._musicAudioSource != null)
            {
              // Starts the loop at the music position wrapped to the clip length; Update keeps it
              // aligned after that.
              _respinSoundSource.timeSamples = AudioPlayer.instance._musicAudioSource.timeSamples % _respinSoundSource.clip.samples;
            }
          }, delegate (AudioSource src)
          {
            _respinSoundSource = null;
          });
        }

        if (FCSoundClip.IsValid(_respinCheersSound))
        {
          AudioPlayer.instance.PlaySoundEffect(_respinCheersSound, 0f, 1f, delegate (AudioSource src)
          {
            _respinCheersSoundSource = src;
          }, delegate (AudioSource src)
          {
            _respinCheersSoundSource = null;
          });
        }
      }

      if (_blackLayer != null)
      {
        _blackLayer.gameObject.SetActive(true);
        // From() makes the layer fade in from transparent to its current alpha.
        _blackLayer.DOFade(0f, 0.5f).From();
      }
    }
  }

  public IEnumerator OnReelsHaveStopped()
  {
    if (_model._endedRespins)
    {
      StopRespinSound(false);
      if (_instantiatedOutlineVfxReelOne != null)
      {
        Destroy(_instantiatedOutlineVfxReelOne.gameObject);
        _instantiatedOutlineVfxReelOne = null;
      }
      DestroyOutlineVfx();
      if (_instantiatedRespinTextVfxs.Count > 0)
      {
        for (int i = 0, n = _instantiatedRespinTextVfxs.Count; i < n; i++)
        {
          Destroy(_instantiatedRespinTextVfxs[i].gameObject);
        }
        _instantiatedRespinTextVfxs.Clear();
      }
      // Bonus credits recorded under SMB_BONUS_CREDITS skip the wait below. Otherwise the locked
      // animations linger for up to 1.5 seconds, or until the player tries to spin.
      bool wonCredits = false;
      double playerBonusCredits;
      if (_sm._model._currentSpinResultSummary.TryGetMechanicData("SMB_BONUS_CREDITS", out playerBonusCredits) && playerBonusCredits > 0)
      {
        wonCredits = true;
      }
      if (OnRespinsOver != null) OnRespinsOver();
      if (wonCredits == false)
      {
        float endTime = Time.time + 1.5f;
        while (Time.time < endTime && _sm._triedToSpin == false)
        {
          yield return 1;
        }
      }
      {
        // Locked animations are paused and the respin symbol's animation disabled before the reel
        // symbols are shown again, so the reels take over the display.
        for (int i = 0, n = _lockedAnimations.Count; i < n; i++)
        {
          OffScreenCameras.instance.PauseAnimation(_lockedAnimations[i], true);
        }
      }
      OffScreenCameras.instance.DisableSpecificAnimation(_model._symbol);
      {
        for (int i = 0, n = _lockedAnimations.Count; i < n; i++)
        {
          var pos = _lockedAnimations[i];
          var sym = ReelManagerView.instance.GetVisibleSymbol(pos);
          sym.ShowSymbol();
        }
      }
      _lockedAnimations.Clear();
      if (_blackLayer != null)
      {
        // The original colour is restored after the fade-out so the next From() fade-in has its
        // full alpha to return to.
        var blackLayerColor = _blackLayer.color;
        _blackLayer.DOFade(0f, 0.5f).OnComplete(() =>
        {
          _blackLayer.color = blackLayerColor;
          _blackLayer.gameObject.SetActive(false);
        });
      }
    }
    // On a continuing respin, unlocked symbols are darkened for one second and restored, then a
    // further 0.3 seconds pass before the coroutine finishes.
    if (_model._active && !_model._endedRespins)
    {
      var dark = GetComponent<DarkSymbolsWhenNotInPaylines>();
      for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
      {
        var symbols = ReelManagerView.instance.GetSymbols(i);
        for (int s = 0, n = symbols.Length; s < n; s++)
        {
          var sym = symbols[s];
          if(_model.ContainsLockedPosition(new SymbolPosition(i, s)) == false)
          {
            dark.DarkenSymbol(sym);
          }
        }
      }

      yield return new WaitForSeconds(1f);

      for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
      {
        var symbols = ReelManagerView.instance.GetSymbols(i);
        for (int s = 0, n = symbols.Length; s < n; s++)
        {
          var sym = symbols[s];
          if (_model.ContainsLockedPosition(new SymbolPosition(i, s)) == false)
          {
            dark.ResetSymbol(sym);
          }
        }
      }

      yield return new WaitForSeconds(0.3f);
    }
  }

  /// <summary>
  /// Flags read here come from the last evaluated spin. After a continuing respin, or when a
  /// sequence has just ended, this plays the reel start sound and restarts the locked animations
  /// with their symbols shown.
  /// </summary>
  void OnSpinStarted()
  {
    StopRespinAnimation();
    if ((_model._startedRespins == false && _model._active) || _model._endedRespins)
    {
      if (FCSoundClip.IsValid(_reelStartSound))
      {
        AudioPlayer.instance.PlaySoundEffect(_reelStartSound);
      }
      for (int i = 0, n = _lockedAnimations.Count; i < n; i++)
      {
        var pos = _lockedAnimations[i];

        var sym = ReelManagerView.instance.GetVisibleSymbol(pos);
        sym.ShowSymbol();
        OffScreenCameras.instance.PlayAnimation(sym, OffScreenCameras.AnimationSource.Special, null, null, false);
      }
    }
  }

  public void SetRespinSounds(FCSoundClip[] clips)
  {
    _respinHitSounds = clips;
  }

  private void PlayRandomHitSound()
  {
    // Random.Range with int bounds excludes the upper bound, so any clip in the array can be
    // chosen.
    if (_respinHitSounds != null && _respinHitSounds.Length > 0)
    {
      var sound = _respinHitSounds[UnityEngine.Random.Range(0, _respinHitSounds.Length)];
      AudioPlayer.instance.PlaySoundEffect(sound);
    }
  }

  /// <summary>
  /// Fades both the respin loop and the cheers to silence over one second.
  /// </summary>
  private void StopRespinSound(bool stopRespinLoop)
  {
    if (_respinSoundSource != null)
    {
      AudioPlayer.instance.FadeAudioSource(_respinSoundSource, 1f, 0f);
    }
    if (_respinCheersSoundSource != null)
    {
      AudioPlayer.instance.FadeAudioSource(_respinCheersSoundSource, 1f, 0f);
    }
  }

  /// <summary>
  /// Spawns the floating "+1 respin" animation under the slot machine, plus a copy of the text
  /// effect offset by the same position. The text copy is kept for cleanup when the sequence ends.
  /// The sound plays whenever a prefab is set.
  /// </summary>
  private void PlayRespinAnimation()
  {
    if (_animationPrefab == null) return;

      WildsMultiplierAnimation animation = Instantiate(_animationPrefab);
    if (animation != null)
    {
      Vector3 pos = new Vector3(512.0f, 386.0f, 0f) + new Vector3(0, 0, -300f);
      animation._t.parent = _sm._t;
      animation._t.position = pos;
      animation.Animate("+1 respin");
      
      _animation = animation;
      if (_respinTextVfx != null)
      {
        Transform newRespinTextVfx = Instantiate(_respinTextVfx);
        newRespinTextVfx.SetParent(transform);
        newRespinTextVfx.position = _respinTextVfx.position + pos;
        _instantiatedRespinTextVfxs.Add(newRespinTextVfx);
      }
    }
    AudioPlayer.instance.PlaySoundEffect(_animationSound);
  }

  /// <summary>
  /// Only the latest "+1" animation is tracked, so only that one is destroyed here.
  /// </summary>
  private void StopRespinAnimation()
  {
    if (_animation != null)
    {
      Destroy(_animation.gameObject);
    }
  }

  private void DestroyOutlineVfx()
  {
    for (int i = 0, n = _instantiatedOutlineVfxs.Count; i < n; i++)
    {
      Destroy(_instantiatedOutlineVfxs[i].gameObject);
    }
    _instantiatedOutlineVfxs.Clear();
  }

  /// <summary>
  /// Reel 0 is skipped because it has its own outline. Each other reel is scanned top to bottom for
  /// runs of respin symbols. When a run ends, at a different symbol or at the last row, an effect
  /// chosen by run length (element count minus one) is placed on it. Example: rows S,S,X,S give a
  /// two-run effect between rows 0 and 1 and a one-run effect on row 3.
  /// </summary>
  private void CreateOutlineVfx()
  {
    if (_respinOutlineVfx == null || _respinOutlineVfx.Length == 0)
      return;
    DestroyOutlineVfx();
    for (int reelId = 1, nReels = ReelManagerView.instance._NumReels; reelId < nReels; reelId++)
    {
      var syms = ReelManagerView.instance.GetSymbols(reelId);
      int count = 0;
      for (int pos = 0, nSyms = syms.Length; pos < nSyms; pos++)
      {
        bool isRespinSymbol = syms[pos]._SymbolValue == _model._symbol;
        if (isRespinSymbol)
        {
          count++;
        }
        bool isLast = pos == nSyms - 1;
        if (count > 0)
        {
          if (!isRespinSymbol || pos == nSyms - 1)
          {
            // outPos is the last row of the run: the current row if the run reaches the bottom,
            // otherwise the row before.
            int outPos = isRespinSymbol && isLast ? pos : pos - 1;
            var vfxTransform = _respinOutlineVfx[count - 1];
            Vector3 position = Vector3.zero;
            switch (count)
            {
              case 1:
                position = syms[outPos].GetPosition();
                break;
              case 2:
                var posA = syms[outPos - 1].GetPosition();
                var posB = syms[outPos].GetPosition();
                position = new Vector3(posA.x, (posA.y + posB.y) / 2f, posA.z);
                break;
              // A run of three is centred on its middle symbol, and a run of four on the reel
              // itself.
              case 3:
                position = syms[outPos - 1].GetPosition();
                break;
              case 4:
                position = ReelManagerView.instance.GetReelPosition(reelId);
                break;
              // Other lengths log an error and leave the effect at the origin.
              default:
                ZENLANIX.Debug.LogError("Can't figure out where to put VFX. Symbols in a row:" + count);
                break;
            }

            Transform outlineVfx = FCUtils.InstantiateAsChild(vfxTransform, ReelSpinManager.instance._reels[reelId].transform);
            outlineVfx.position = position;
            _instantiatedOutlineVfxs.Add(outlineVfx);

            count = 0;
          }
        }
      }
    }
  }
}
