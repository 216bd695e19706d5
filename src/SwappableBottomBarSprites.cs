/*
 * Reskins the bottom bar from a BottomBarSprites set. SwapSprites writes each non-null sprite to
 * its images and leaves images whose entry is null unchanged, then replaces the last-win
 * animation. While _isActive is false, only the animation is replaced.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwappableBottomBarSprites : MonoBehaviour
{
  public Image[] _middleBarAreas;
  public Image[] _sideBarAreas;
  public Image _betInputArea;
  public Image _lastWinArea;
  public Image[] _lastWinAreaSides;
  public Image[] _winAreaSides;
  public CoinHitAnimation _lastWinVfx;
  public bool _isActive = true;

  public void SwapSprites(BottomBarSprites _newSprites)
  {
    if (!_isActive)
    {
      ChangeLastWinVfx(_newSprites);
      return;
    }

    if (_newSprites._middleBottomBarSprite != null)
    {
      for (int i = 0, cnt = _middleBarAreas.Length; i < cnt; i++)
      {
        if (_middleBarAreas[i] != null)
        {
          _middleBarAreas[i].sprite = _newSprites._middleBottomBarSprite;
        }
      }
    }

    if (_newSprites._sideBottomBarSprite != null)
    {
      for (int i = 0, cnt = _sideBarAreas.Length; i < cnt; i++)
      {
        if (_sideBarAreas[i] != null)
        {
          _sideBarAreas[i].sprite = _newSprites._sideBottomBarSprite;
        }
      }
    }

    if (_betInputArea != null && _newSprites._inputSprite != null)
    {
      _betInputArea.sprite = _newSprites._inputSprite;
      // Sizes the area 100 times larger and scales it to 0.01, so its on-screen size stays the
      // same while the sprite is laid out at the larger size.
      if (_newSprites._usesSpineAtlas)
      {
        _betInputArea.rectTransform.sizeDelta = _betInputArea.rectTransform.sizeDelta * 100;
        _betInputArea.rectTransform.localScale = new Vector3(0.01f,0.01f,0.01f);
      }
    }

    if (_lastWinArea != null && _newSprites._winArea != null)
    {
      _lastWinArea.sprite = _newSprites._winArea;
    }

    if (_newSprites._lastWinAreaSides != null)
    {
      for (int i = 0, cnt = _lastWinAreaSides.Length; i < cnt; i++)
      {
        if (_lastWinAreaSides[i] != null)
        {
          _lastWinAreaSides[i].sprite = _newSprites._lastWinAreaSides;
        }
      }
    }

    if (_newSprites._winAreaSide != null)
    {
      for (int i = 0, cnt = _winAreaSides.Length; i < cnt; i++)
      {
        if (_winAreaSides[i] != null)
        {
          _winAreaSides[i].sprite = _newSprites._winAreaSide;
        }
      }
    }

    ChangeLastWinVfx(_newSprites);
  }

  /// <summary>
  /// The tablet variant is chosen when GameLoadingManager._tabletSlotMachine is set. The new copy
  /// takes the old one's parent and keeps its own local transform (SetParent with false), inherits
  /// the old event listeners and is registered with CreditBalance.instanceLastWin in place of the
  /// destroyed one. Nothing happens when either the current animation or the chosen prototype is
  /// null.
  /// </summary>
  private void ChangeLastWinVfx(BottomBarSprites _newSprites)
  {
    var vfxProto = GameLoadingManager._tabletSlotMachine ? _newSprites._lastWinVfxTablet : _newSprites._lastWinVfx;
    if (_lastWinVfx != null && vfxProto != null)
    {
      var newVfx = Instantiate(vfxProto);
      newVfx._t.SetParent(_lastWinVfx._t.parent, false);
      newVfx._eventsListeners = _lastWinVfx._eventsListeners;
      Destroy(_lastWinVfx.gameObject);
      _lastWinVfx = newVfx;
      CreditBalance.instanceLastWin._addAnimation = _lastWinVfx;
    }
  }
}
