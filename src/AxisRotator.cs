/*
 * Rotates the object every physics step around its Z axis, or Y when _rotateAroundY is set, in
 * local or world space at _rotationSpeed degrees per second, optionally starting from a random Z
 * angle. With _randomRotation the direction flips when a countdown expires, first after 3 seconds
 * and then every 2 to 10 seconds.
 */
using UnityEngine;

public class AxisRotator : MonoBehaviour
{
    #region Public Members

    public float _rotationTime;
    public bool _rotateAroundY;
    public Space space = Space.Self;
    public float _rotationSpeed = 1440f;
    public bool _startWithRandomAngle = true;
    public bool _randomRotation = true;
    public FloatRange _randomRange = new FloatRange(0f, 360f);

    #endregion

    #region Methods

    void Start()
    {
        if (_startWithRandomAngle)
        {
            Vector3 angles = transform.localEulerAngles;
            angles.z = Random.Range(_randomRange._min, _randomRange._max);
            transform.localEulerAngles = angles;
        }

        // Overrides the inspector value, so the first direction check comes 3 seconds after Start.
        _rotationTime = 3f;
    }

    void FixedUpdate()
    {
        Vector3 angles = space == Space.Self ? transform.localEulerAngles : transform.eulerAngles;

        _rotationTime -= Time.deltaTime;
        if (_rotationTime <= 0f)
        {
            if (_randomRotation)
            {
                _rotationSpeed *= -1f;
            }
            _rotationTime = Random.Range(2f, 10f);
        }

        if (_rotateAroundY)
        {
            // At 1440 degrees per second and a 0.02 s physics step, each call adds 28.8 degrees.
            angles.y += _rotationSpeed * Time.deltaTime;
        }
        else
        {
            angles.z += _rotationSpeed * Time.deltaTime;
        }

        if (space == Space.Self)
        {
            transform.localEulerAngles = angles;
        }
        else if (space == Space.World)
        {
            transform.eulerAngles = angles;
        }
    }

    #endregion
}
