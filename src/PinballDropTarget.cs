/*
 * A drop target that sinks when hit by an object tagged Ball. It tweens down to a hidden position
 * and, if an activation time is set, counts that time down in Update. When the count ends it
 * tweens back up and raises OnShow with itself. Both positions are world positions captured once
 * in Awake.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PinballDropTarget : MonoBehaviour
{
    private const float _hideAnimTime = 0.5f;
    private const float _hideDelay = 0.1f;
    private const float _showAnimTime = 0.5f;
    [SerializeField]private Transform _hiddenPos;
    [SerializeField]private float _activationTime = 30;
    public Action<PinballDropTarget> OnShow;

    private float _time;

    /// <summary>
    /// True only while the countdown runs. If _activationTime is zero or less, a hit sinks the
    /// target but leaves this false, and nothing in this class raises the target again.
    /// </summary>
    public bool _hidden
    {
        get
        {
            return _time > 0;
        }
    }

    public Vector3 _initialPosition {get; private set;}

    public Vector3 _hiddenPosition {get; private set;}

    private void Awake()
    {
        _initialPosition = transform.position;
        if(_hiddenPos != null)
        {
            _hiddenPosition = _hiddenPos.position;
        }
        else
        {
            // Without a marker transform, the target sinks 3 units straight down in world space
            // from where it started.
            _hiddenPosition = transform.position + new Vector3(0, -3, 0);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        var tag = collision.gameObject.GetComponent<CustomTag>();
        if(tag == null) return;

        switch(tag._tag)
        {
            case "Ball":
                transform
                    .DOMove(_hiddenPosition, _hideAnimTime)
                    .SetDelay(_hideDelay);

                if(_activationTime > 0)
                {
                    // A hit while already hidden restarts the full countdown. For example, a 30 s
                    // timer hit again with 10 s left goes back to 30.
                    _time = _activationTime;
                }

                break;

            default :
                break;
        }
    }

    private void Update()
    {
        if(_time > 0)
        {
            _time -= Time.deltaTime;
            // This runs once, on the frame the countdown crosses zero. _hidden already reads false
            // when OnShow is raised, as the rise tween starts.
            if(_time <= 0)
            {
                transform.DOMove(_initialPosition, _showAnimTime);
                if(OnShow != null)
                {
                    OnShow(this);
                }
            }

        }
    }
}
