/*
 * Marks a progress-bar node, holding its number label and cached transform.
 */
using UnityEngine;

public class TimedEventQuestProgressBarNode : MonoBehaviour {
    public TextBoxProxy _missionText;
    public Transform _t;

    private void Awake() {
        // Replaces any inspector value, so _t is this object's transform.
        _t = transform;
    }
}
