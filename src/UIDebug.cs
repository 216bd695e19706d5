/*
 * Logs the name of the EventSystem's selected object as an error each time it changes to a
 * different name. A cleared selection is not logged.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDebug : MonoBehaviour
{
    EventSystem _eventSystem;

    void Awake()
    {
        // Looked up once on Awake, so an EventSystem created later is never seen.
        _eventSystem = FindObjectOfType<EventSystem>();
    }

    string _prevName;
    void Update()
    {
        if (_eventSystem != null && _eventSystem.currentSelectedGameObject != null && _prevName != _eventSystem.currentSelectedGameObject.name)
        {
            FC.Debug.LogError("Selected " + _eventSystem.currentSelectedGameObject.name);
            _prevName = _eventSystem.currentSelectedGameObject.name;
        }
    }
}
