/*
 * Pulses a transform's x and y scale between _minValue and _maxValue every frame along a sine of
 * game time, keeping z at 1.
 */
using UnityEngine;

public class SineTransformScale : MonoBehaviour {

    public Transform _transform;

    public float _minValue;
    public float _maxValue;
    public float _timeScale = 1f;

    void Update()
    {
        if (_transform == null) return;
        float t = Mathf.Sin(Time.time * _timeScale);
        // Maps sine's -1..1 range to 0..1; for example, a sine of 0 gives the midpoint between min
        // and max.
        t = (t + 1f) * 0.5f;
        float scale = Mathf.Lerp(_minValue, _maxValue, t);

        Vector3 newScale = new Vector3(scale, scale, 1f);
        _transform.localScale = newScale;
    }
}
