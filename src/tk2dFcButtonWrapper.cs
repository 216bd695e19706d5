/*
 * Wraps a Unity UI Button so callers can switch this component, the button's interactability and
 * the GameObject's active state. Awake falls back to a Button on the same object and logs an error
 * if there is none. The setters skip the button when it is missing.
 */
using UnityEngine;
using ZENLANIX;
using UnityEngine.UI;

public class tk2dFcButtonWrapper : MonoBehaviour
{
  public UnityEngine.UI.Button _uButton;

  public bool Enabled
  {
    get { return enabled; }
    set
    {
      enabled = value;
      if (_uButton != null)
        _uButton.interactable = value;
    }
  }

  public bool Interactable
  {
    set
    {
      if (_uButton != null)
        _uButton.interactable = value;
    }
  }

  //==========================================================================
  public void SetStatus(bool status)
  {
    // Unity's overloaded equality treats a destroyed component as null, so calls on a destroyed
    // wrapper do nothing.
    if (this == null)
      return;
    gameObject.SetActive(status);
  } // SetStatus

  //==========================================================================
  public void Show()
  {
    SetStatus(true);
  } // Show

  //==========================================================================
  void Awake()
  {
    if (_uButton == null)
      _uButton = GetComponent<UnityEngine.UI.Button>();

    if (_uButton == null)
      ZENLANIX.Debug.LogError("No UnityEngine.UI.Button assigned.");
  } // Awake
} // tk2dFcButtonWrapper
