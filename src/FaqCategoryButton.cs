/*
 * A button that shows the title of an FAQ category or section part. It keeps that object as
 * _userData for listeners and raises OnClick with itself when pressed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FaqCategoryButton : MonoBehaviour
{
  [SerializeField]
  private Button _button;

  [SerializeField]
  private TextBoxProxy _text;

  [SerializeField]
  private TextBoxProxy _description;

  public event Action<FaqCategoryButton> OnClick;

  public object _userData { get; set; }


  public void Init(FaqData.Category userData)
  {
    _userData = userData;

    _text.text = userData._title;
  }

  public void Init(FaqData.SectionPart userData)
  {
    _userData = userData;

    _text.text = userData._title;
  }

  private void Awake()
  {
    _button.onClick.AddListener(GUI_OnClick);
  }


  void GUI_OnClick()
  {
    if (OnClick != null) OnClick(this);
  }
}
