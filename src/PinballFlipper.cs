/*
 * Drives a flipper through its HingeJoint spring. Each frame the spring's target angle is set to
 * the pressed or rest angle according to _active, which PinballGame sets from input.
 */
using UnityEngine;

public class PinballFlipper : MonoBehaviour
{

    [SerializeField] private float _restPos;
    [SerializeField] private float _pressedPos = 45;
    [SerializeField] private float _hitStr = 50000;
    [SerializeField] private float _flipperDamper = 250;

    private HingeJoint _joint;

    public bool _active {get; set;}

    private void Start()
    {
        _joint = GetComponent<HingeJoint>();
        _joint.useSpring = true;
    }

    private void Update()
    {
        // JointSpring is a struct, so a whole new value is built and assigned back each frame.
        var s = new JointSpring();
        s.spring = _hitStr;
        s.damper = _flipperDamper;
        s.targetPosition = _active ? _pressedPos : _restPos;
        _joint.spring = s;
        _joint.useLimits = true;
    }
}
