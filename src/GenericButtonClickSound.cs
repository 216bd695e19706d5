/*
 * Hooks the Button on the same object, if any; each click while it is interactable plays the
 * UiManager button sound when a UiManager instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a click sound effect.
/// </summary>
public class GenericButtonClickSound : MonoBehaviour {
    private Button _button;

    void Start() {
        _button = GetComponent<Button>();
        if (_button != null) {
            _button.onClick.AddListener(OnClick);
        }
    }

    void OnClick() {
        if (_button.interactable && UiManager.instance != null) {
            UiManager.instance.PlayButtonSound(0f);
        }
    }
}
