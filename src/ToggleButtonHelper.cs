using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Turns on/off object on objet on any toggle change
/// </summary>

[RequireComponent(typeof(Toggle))]
public class ToggleButtonHelper : MonoBehaviour {
	// Object to show when toggle is ON
	public GameObject _onObject;

	// Toggle object
	public Toggle _toggle;

	/// <summary>
	/// Listener is added in Awake, so the object follows the toggle only for changes made after
	/// this point.
	/// </summary>
	private void Awake() {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(val => {
            _onObject.SetActive (val);
        });
	}
}
