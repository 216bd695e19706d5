/*
 * Popup that shows a free-spins count and flies the given icon into its icon slot. Its close
 * button works only after AddClickCallback is called. Closing happens once: it drops the listener,
 * raises OnClose, hides then destroys the window, and fades or flattens the icon.
 */
using DG.Tweening;
using ZENLANIX;
using System;
using UnityEngine;
using UnityEngine.UI;

public class CustomFreeSpinsPickResultsWindow : AnimatedBehaviour
{
  [SerializeField] private TextBoxProxy _freeSpinsCount;
  [SerializeField] private Button _closeButton;
  [SerializeField] private Transform _iconRoot;
  [SerializeField] private Animator _animator;

  [SerializeField] private RectTransform bg;
  [SerializeField] private float _tabletYPos;

  private Transform _icon;
  public event Action OnClose;

  protected override void Awake()
  {
    base.Awake();
    // On non-widescreen screens the background moves to _tabletYPos and the animator's Tablet flag
    // is set.
    if (!Brain._widescreen)
    {
      bg.anchoredPosition = new Vector2(bg.anchoredPosition.x, _tabletYPos);
      _animator.SetBool("Tablet", true);
    }
  }

  public void AddClickCallback()
  {
    _closeButton.onClick.AddListener(CloseOnClick);
  }

  public void Fill(int fsCount, Transform icon)
  {
    _icon = icon;
    _freeSpinsCount.text = fsCount.ToString();
    if (icon != null && _iconRoot != null)
    {
      icon.DOMove(_iconRoot.position, 0.2f).SetEase(Ease.OutCirc);
      icon.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack);
    }
  }

  private void CloseOnClick()
  {
    _closeButton.onClick.RemoveListener(CloseOnClick);

    if (OnClose != null)
    {
      OnClose();
    }

    Hide(() => { Destroy(gameObject); });
    if (_icon != null)
    {
      var sa = _icon.GetComponent<SymbolAnimation>();
      if (sa != null)
      {
        // An icon with a SymbolAnimation fades its static sprite to transparent; any other icon is
        // squashed vertically to zero.
        sa._staticAnimationSR.DOColor(new Color(1, 1, 1, 0), 0.2f);
      }
      else
      {
        _icon.DOScaleY(0f, 0.3f);
      }
    }
  }
}
