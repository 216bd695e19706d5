/*
 * A trigger that, when an object tagged Ball enters, switches a linked force field's collider on
 * or off according to _action. This gates whether that field can push.
 */
using UnityEngine;

public class PinballForceManipulator : MonoBehaviour
{
    public enum Action
    {
        EnablesForce,
        DisablesForce
    }

    [SerializeField] private PinballForceField _force;
    [SerializeField] private Action _action;

    private void Start()
    {
        if(_force == null)
        {
            Debug.LogError("Force is null");
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(_force == null) return;

        var tag = other.GetComponent<CustomTag>();
        if(tag == null) return;

        if(tag._tag != "Ball") return;

        switch(_action)
        {
            case Action.EnablesForce :
                // Only the collider is toggled, and the field's renderer and timer are untouched.
                // The field's own timer can later re-enable a collider that this disabled.
                _force._collider.enabled = true;
                break;
            case Action.DisablesForce :
                _force._collider.enabled = false;
                break;
        }
    }
}
