/*
 * Flips a checkmark on each button click and raises OnStateChanged only when the state actually
 * changes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class uGUIToggleControl : MonoBehaviour {
    public event System.Action<bool> OnStateChanged;

    public GameObject _mark;
    public bool _on = true;

    public bool _Enabled {
        get {
            return _on;
        }
        set {
            // Setting the same value returns early, so neither the mark nor the listeners are
            // touched.
            if (_on == value)
                return;
            _on = value;
            _mark.SetActive(value);

            if (OnStateChanged != null)
                OnStateChanged(value);

        }
    }

    void Start() {
        GetComponent<Button>().onClick.AddListener(() => {
            OnClick();
        });
        // This first call flips the serialized _on, so the default true starts the control off,
        // with the mark hidden.
        OnClick();
    }

    void OnClick() {
        _Enabled = !_Enabled;
    }
}
