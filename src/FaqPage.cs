/*
 * Shows one FAQ category. Init sets the title and spawns one question button per part from the
 * window's prefab, and each button's click is raised again as OnClick with this page and that
 * button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FaqPage : MonoBehaviour
{

  [SerializeField]
  private TextBoxProxy _title;

  [SerializeField]
  private Button _backButton;

  [SerializeField]
  private RectTransform _buttonsRoot;

  public event Action<FaqPage, FaqCategoryButton> OnClick;

  public object _userData { get; set; }

  public void Init(FaqWindow wnd, FaqData.Category category)
  {
    _userData = category;

    _title.text = category._title;

    foreach (var part in category._parts)
    {
      FaqCategoryButton newQuestion = Instantiate(wnd._questionButtonPrefab);

      // Activated explicitly in case the prefab template is inactive.
      newQuestion.gameObject.SetActive(true);
      UITools.ParentToStretched(newQuestion.transform, _buttonsRoot);

      newQuestion.Init(part);

      newQuestion.OnClick += GUI_PartOnClick;
    }

  }

  private void GUI_PartOnClick(FaqCategoryButton button)
  {
    if (OnClick != null) OnClick(this, button);
  }
}
