/*
 * A trigger zone that pushes objects tagged Ball along a local direction. It pushes either once on
 * entry or on every physics step while the ball stays, and it can be limited to balls moving along
 * the zone's local +Z. With a positive _activationTime, a ball leaving the zone switches the
 * collider and renderer off for that many seconds, after which Update switches them back on.
 */
using UnityEngine;

public class PinballForceField : MonoBehaviour
{
    public ForceMode _forceMode = ForceMode.Acceleration;
    public Vector3 forceDirection = Vector3.forward;
    public float hoverForce;
    public float _activationTime = 0;
    public bool _applyForceBasedOnDirection = true;
    public bool _applyOnEnter = false;

    private float _time = 0;

    private MeshRenderer _mr;
    private bool _mrWasEnabled;

    public Collider _collider {get; private set;}

    private void Awake()
    {
        _collider = GetComponent<Collider>();
        _mr = GetComponent<MeshRenderer>();
        if(_mr != null)
        {
           // Saved so that reactivation restores the renderer's authored state instead of forcing
           // it visible.
           _mrWasEnabled = _mr.enabled;
        }
    }

    private void Update()
    {

        // _time starts at zero, so with a positive _activationTime this branch runs on the first
        // frame and enables the collider and renderer. _time then stays negative until the next
        // exit sets it again.
        if(_time >= 0 && _activationTime > 0)
        {
            _time -= Time.deltaTime;
            if(_time <= 0)
            {
                _collider.enabled = true;
                if(_mr != null)
                {
                    _mr.enabled = _mrWasEnabled;
                }
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(_applyOnEnter)
        {
            Apply(other);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        if(!_applyOnEnter)
        {
            Apply(other);
        }
    }

    private void Apply(Collider other)
    {
        var tag = other.GetComponent<CustomTag>();
        if(tag == null || tag._tag != "Ball") return;


        Rigidbody r = other.GetComponent<Rigidbody>();
        if (r != null)
        {
            if(_applyForceBasedOnDirection)
            {
                // Velocity is converted to local space, so only a ball moving along the zone's +Z
                // is pushed. A ball moving the opposite way gets no force.
                if(transform.InverseTransformVector(r.velocity).z > 0)
                {
                    r.AddForce(transform.TransformDirection(forceDirection) * hoverForce, _forceMode);
                }
            }
            else
            {
                r.AddForce(transform.TransformDirection(forceDirection) * hoverForce, _forceMode);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var tag = other.GetComponent<CustomTag>();
        if(tag == null || tag._tag != "Ball") return;

        if(_activationTime > 0)
        {
            _time = _activationTime;
            // A disabled collider raises no trigger events, so no force applies until Update
            // re-enables it.
            _collider.enabled = false;
            if(_mr != null)
            {
                _mr.enabled = false;
            }
        }

    }
}
