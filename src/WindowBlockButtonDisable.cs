/*
 * Keeps the attached Button non-interactable while the WindowManager reports an active window
 * block. Registration in Awake immediately delivers the current block state, and OnDestroy
 * unregisters.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class WindowBlockButtonDisable : MonoBehaviour
{
    Button _button;

    void Awake()
    {
        _button = GetComponent<Button>();
        WindowManager.instance.AddWindowBlockChangedCallback(OnWindowBlockChanged);
    }

    void OnDestroy()
    {
        WindowManager.instance.RemoveWindowBlockChangedCallback(OnWindowBlockChanged);
    }

    void OnWindowBlockChanged(bool status)
    {
        _button.interactable = !status;
    }
}
