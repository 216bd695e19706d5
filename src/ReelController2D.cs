/*
 * Specialises the reel for 2D sprites, placing each ReelSymbol2D on the vertical axis from
 * ReelPosition. When a machine loads it builds a mask, edit collider and scrolling background
 * sized from the theme. Recycled symbols are linked into tall-symbol groups. It also chooses the
 * reel's spin VFX and anticipation state from a list and can fly copies of an expand animation
 * onto every visible symbol.
 */
using System.Collections.Generic;
using DG.Tweening;
using FC;
using UnityEngine;
using Debug = FC.Debug;


public sealed class ReelController2D : ReelController
{
  [SerializeField]
  private ReelMask _reelMask;

  [SerializeField]
  private ScrollingSprite _bg;

  public ScrollingSprite _scrollingBg { get { return _bg; } }

  public override void Init(int id, ReelsConfig reelsConfig, Transform parent, float reelWidth, float reelPadding)
  {
    base.Init(id, reelsConfig, parent, reelWidth, reelPadding);
    // Adds the symbols layer to the base placement.
    gameObject.layer = LayerMask.NameToLayer(Layers.symbols);
  }

  public override void ResetMask() { _reelMask.ResetMask(); }

  public override void OnMachineLoad(SlotMachineThemeConfig themeConfig)
  {
    // Runs after the base load so _symbolDistance, _reelWidth and the visible count are already
    // set.
    base.OnMachineLoad(themeConfig);

    float symbolsHeight = (_symbolDistance * _numSymbolsVisible);
    // Padding is added only when _maskIncludesPadding is true, as the bool converts to 0 or 1:
    // width 100, extra mask 10 and padding 20 give 130 with padding or 110 without.
    float maskSymbolsWidth = _reelWidth + themeConfig._extraReelMask.x + (System.Convert.ToInt32(_maskIncludesPadding) * themeConfig._ReelPadding);

    _reelMask.CreateMask(maskSymbolsWidth, symbolsHeight + themeConfig._extraReelMask.y);
    // The edit collider covers only the visible symbols, without the extra mask.
    _reelEditCollider.size = new Vector3(_reelWidth, symbolsHeight, 1);

    if (themeConfig._config._reelBg != null)
    {
      _bg.ApplySkin(themeConfig._config._reelBg, themeConfig._config._reelBgFS);
      _bg.Show();
      _bg.Setup();
    }
    else
    {
      _bg.Hide();
    }
  }

  protected override void OnResetForSpin()
  {
    base.OnResetForSpin();

    for (int visibleId = 0; visibleId < _numSymbolsVisible; visibleId++)
    {
      _symbolsVisible[visibleId].ShowSymbol();
    }
  }

  protected override ReelSymbol CycleSymbol(SymbolSpriteData data)
  {
    ReelSymbol newSymbol = base.CycleSymbol(data);
    // Reads the data back from the symbol because the base may have replaced it with tall or
    // substitute data.
    data = newSymbol._SpriteData;

    ReelSymbol2D symbol2D = newSymbol as ReelSymbol2D;

    ReelSymbol2D lastSymbol_ = _lastSymbol as ReelSymbol2D;
    // The previous symbol is resolved to its tall owner if attached to one, so every later part of
    // a tall symbol joins the same owner's _TallSymbolRefs.
    ReelSymbol2D lastTallOwner = lastSymbol_._AttachedTallSymbolOwner ?? lastSymbol_;

    bool callOnReelVFX = false;
    if (lastTallOwner._TallPos > -1 && symbol2D._TallPos > 0)
    {
      if (lastTallOwner._AttachedTallSymbol != null)
      {
        lastTallOwner._TallSymbolRefs.Add(symbol2D);
        symbol2D.SetTallSymbolOwner(lastTallOwner);

        callOnReelVFX = true;
      }
    }

    // _lastSymbol advances only here, so the base class's tall-symbol checks on the next cycle see
    // this symbol.
    _lastSymbol = newSymbol as ReelSymbol2D;

    // A symbol without a sprite gets a random substitute unless it was just attached to a tall
    // owner and its _TallPosX is 0 or less.
    if (symbol2D.IsMissingSprite())
    {
      if (!callOnReelVFX || symbol2D._TallPosX > 0)
      {
        symbol2D.SetSubstituteSymbol(_scmm.GetRandomSubstituteSprite());
      }
    }

    symbol2D.CreateComet(data);

    return newSymbol;
  }

  /// <summary>
  /// Walks the list in order. Null entries are logged, entries with HasReelVFX are skipped,
  /// ReelAnimation entries go out through _onReelVfx, and the first other non-None entry with
  /// _reelEffect ends the walk. That entry's flags set the anticipation objects, the secondary only
  /// when the primary exists.
  /// </summary>
  public override void SetReelVFX(List<ReelSpinVFXConfiguration> vfxList)
  {
    base.SetReelVFX(vfxList);

    ReelSpinVFXConfiguration reelVfx = null;

    for (int index = 0; index < vfxList.Count; index++)
    {
      var vfx = vfxList[index];
      if (vfx != null)
      {
        if (vfx.HasReelVFX)
        {
          // This vfx is already played, skip
          // eg. ReelWinTrail
          continue;
        }
        if (vfx._type == ReelSpinVFXConfiguration.ReelSpinVfxType.ReelAnimation)
        {
          InvokeOnReelVfx(vfx);
        }
        else if (vfx._type != ReelSpinVFXConfiguration.ReelSpinVfxType.None && vfx._reelEffect)
        {
          reelVfx = vfx;
          break;
        }
      }
      else
      {
        Debug.LogError("What the hell! Reel VFX null in " + _reelId);
      }
    }

    if (reelVfx != null && _anticipationEffect != null)
    {
      _anticipationEffect.SetActive(reelVfx._anticipationOn);
      if (_anticipationEffectSecondary != null)
      {
        _anticipationEffectSecondary.SetActive(reelVfx._anticipationSecondaryOn);
      }
    }
  }

  public override void OnMachineDisable()
  {
    base.OnMachineDisable();

    // Pool
    SymbolPoolManager.DestroyPools();
  }

  protected override void UpdateReelBackground(float distance)
  {
    base.UpdateReelBackground(distance);
    // Scrolls only once _bg reports _isSetup; distance is old minus new offset.
    if (_bg._isSetup)
      _bg.ScrollBg(distance);
  }

  protected override void UpdateSymbolPosition(ReelSymbol symbol, float posMod)
  {
    base.UpdateSymbolPosition(symbol, posMod);

    // Normal 2D reel sytle
    ReelSymbol2D symbol2D = symbol as ReelSymbol2D;

    // With distance 100, posMod -2 and offset 0 this gives -200 + 50 = -150; the second value
    // passed is posMod * -0.01, here 0.02.
    float symbolPosition = -ReelPosition + (posMod * _symbolDistance) + _symbolDistanceHalf;
    symbol2D.UpdatePosition(symbolPosition, posMod * -0.01f);

    // Blur is on while _reelSpeed is at least _blurredSymbolSpeed, and Spin's default speed is 0.
    if (symbol2D._AttachedTallSymbolOwner == null)
    {
      // Blurred, staggered symbol check. Note that TallSymbol parts shouldn't do blurred test - they should check their "owner"
      symbol2D.SetBlurredStatic(_reelSpeed >= _blurredSymbolSpeed);
    }
  }

  public void AnimateExpandedSymbols(ReelSymbol symbol, Vector3 startPos, SymbolAnimation animPrefab, float expandTime, IExpandingSymbolsAnimator animator, int expandingIndex)
  {
    // The cast gives null for animators that are not Unity objects, and Unity's equality also
    // treats destroyed ones as null; both cases use the built-in path.
    if ((animator as UnityEngine.Object) != null)
    {
      animator.Animate(this, symbol, animPrefab, startPos, expandTime, expandingIndex);
    }
    else
    {
      if (animPrefab == null)
      {
        Debug.LogError("Animation is null");
      }

      // Each visible slot gets its own copy of animPrefab on the symbols layer, tweened from
      // startPos over expandTime to 100 units in front of the symbol, after which the symbol's
      // expand animation is hidden.
      for (int visibleId = 0; visibleId < _numSymbolsVisible; visibleId++)
      {
        var dummy = Instantiate(animPrefab);
        dummy._t.position = startPos;
        dummy._t.localScale = Vector3.one;

        if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
          dummy.PlaySpecialAnimation1();

        HelperMethods.ChangeLayersRecursively(dummy._t, Layers.symbols);
        var symbol2D = _symbolsVisible[visibleId] as ReelSymbol2D;
        symbol2D.SetExpandAnimation(dummy, symbol._SymbolValue);

        dummy._t.DOMove(symbol2D.transform.position
                + new Vector3(0, 0, -100),
            expandTime)
            .SetEase(Ease.OutQuad)
            .OnComplete(delegate ()
            {
              symbol2D.HideAnimationAfterExpandAnimationSet();
              if (symbol._SpriteData._playSpecialAnimationDuringExpanding)
                dummy.MakeStatic();

              if (symbol2D._symbolAnimation != null)
                symbol2D._substituteAnimation.gameObject.SetActive(false);
            });
      }
    }
  }
}
