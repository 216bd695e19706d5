/*
 * Moves a racer's image along a shared path, easing its travelled path fraction toward a target
 * that AddProgress raises.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AllStarRacingTrackRacer : MonoBehaviour
{
    public Image _image;

    private float _travelDistance;
    private float _targetDistance;
    private float _speed;
    private Tween _pathTween;

    private float _accel;
    private float _slowMod;
    private float _trackStep;

    public void Init(Tween pathTween, float accel, float slowMod, float step)
    {
        _pathTween = pathTween;
        _accel = accel;
        _slowMod = slowMod;
        _trackStep = step;
    }
    public void AddProgress()
    {
        _targetDistance += _trackStep;
        if(_targetDistance >= 1f)
        {
            // Jumping to 2 lets the slowing approach still carry travel past 1, so IsComplete
            // turns true.
            _targetDistance = 2f;
        }
    }

    public bool IsComplete()
    {
        return _travelDistance >= 1;
    }
    
    void Update()
    {
        // Speed is capped at gap times deltaTime times _slowMod: a gap of 0.1, deltaTime of 0.02
        // and _slowMod of 5 give at most 0.01.
        _speed = Mathf.Min(_accel * Time.deltaTime + _speed, (_targetDistance - _travelDistance) * Time.deltaTime * _slowMod);
        _travelDistance += _speed;
        _image.transform.localPosition = _pathTween.PathGetPoint(_travelDistance);
    }
}
