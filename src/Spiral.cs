/*
 * Moves the object around a center point in the XY plane once a start delay has passed. Each frame
 * it adds a fixed step to its angle and takes a fixed step off its radius. SprialToCenter derives
 * those steps from a duration, while StartOrbit takes them directly. Both measure the starting
 * radius and angle from the current position. The collide callback runs once, when the radius
 * first drops below zero.
 */
using UnityEngine;

public class Spiral : MonoBehaviour
{
    private float _rotationSpeed;
    private float _pullSpeed;

    private Vector3 _centerPos;
    private float _angle;
    private float _radius;

    private bool _initialized;
    private System.Action _onCollide;

    public void SprialToCenter(Vector3 centerPos, float totalRotation, float duration, float delay = 0)
    {
        _centerPos = centerPos;
        Vector3 v = transform.position - centerPos;
        _radius = v.magnitude;
        _angle = Mathf.Atan2(v.y, v.x);

        // The frame count is estimated from the current deltaTime, so the real duration depends on
        // a steady frame rate. For example, duration 2 at deltaTime 0.02 gives 100 frames, and
        // totalRotation 360 then gives 2π/100 radians per frame.
        var totalFrames = duration / Time.deltaTime;

        _rotationSpeed = Mathf.Deg2Rad * totalRotation / totalFrames;
        _pullSpeed = _radius / totalFrames;

        HelperMethods.CallAfterDelay(() => { _initialized = true; }, delay, false);
    }

    public void StartOrbit(Vector3 centerPos, float rotationSpeed, float pullSpeed, float delay = 0)
    {
        _centerPos = centerPos;
        _rotationSpeed = rotationSpeed;
        _pullSpeed = pullSpeed;

        Vector3 v = transform.position - centerPos;
        _radius = v.magnitude;
        _angle = Mathf.Atan2(v.y, v.x);

        HelperMethods.CallAfterDelay(() => { _initialized = true; }, delay, false);
    }

    public void SetOnCollide(System.Action onCollide)
    {
        this._onCollide = onCollide;
    }

    void Update()
    {
        // The object stays put until the delayed callback sets _initialized.
        if (!_initialized)
            return;

        _angle += _rotationSpeed;
        _radius -= _pullSpeed;

        // The radius keeps shrinking past zero, which places the object on the opposite side of
        // the center. The callback is cleared so it fires only once.
        if (_radius < 0 && _onCollide != null)
        {
            _onCollide();
            _onCollide = null;
        }

        transform.position = _centerPos + new Vector3(Mathf.Cos(_angle), Mathf.Sin(_angle), 0) * _radius;
    }
}
