/*
 * Sets up one debug button's label, click handler and visibility value from a single Setup call.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DebugButton : MonoBehaviour {
  public Button _button;
  public TextBoxProxy _text;
  public OptionsScreenDebugButtons.Visiblity _vis;

  public void Setup(string text, UnityAction onClick, OptionsScreenDebugButtons.Visiblity vis) {
    _text.text = text;
    _button.onClick.AddListener(onClick);
    _vis = vis;
  }
}
