/*
 * One row of the debug list. Fill sets its text, shows or hides its button and stores the object,
 * and GUIOnClick passes the row to onClick listeners.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DebugUILine : MonoBehaviour
{
  public Action<DebugUILine> onClick;

  public Button _button;

  public TextBoxProxy _text;

  [HideInInspector]
  public object _userData;

  public void GUIOnClick()
  {
    if (onClick != null)
    {
      onClick(this);
    }
  }

  public void Fill(string text, bool showButton, object userData)
  {
    _button.gameObject.SetActive(showButton);
    _text.text = text;
    _userData = userData;
  }
}
