/*
 * A roulette ball whose velocity is rewritten in every physics step. Init stores the two
 * callbacks, colour and start height, and StartRound launches the ball. Until drop-in, the ball's
 * speed is held at the launch speed and its height is pulled back to _startY, so it circles. After
 * drop-in, from a timer or from a click on the player ball (id 0), the speed is no longer held.
 * Once the ball touches a Ground-tagged object, gravity and friction slow it. When it falls below
 * 0.1, it freezes, reports _onStopped and turns its collider off.
 */
using System;
using System.Collections;
using UnityEngine;

public class RouletteBall : MonoBehaviour
{
    Rigidbody _rb;
    float _startY;
    bool _hitGround;
    bool _slowdown;
    bool _init;
    Action<RouletteBall> _onStopped, _onDropIn;
    
    public int _id { get; private set; }
    public bool _player => _id == 0;   

    public float _gravity;   
    public Vector2 _slowDownTimeRange;
    public float _playerTimeLimit;
    public float _groundFriction;
    public Color[] _colors;
    public GameObject _collectEffect;

    Vector3 _startVelocity;
    
    public void Init(int id, Action<RouletteBall> onStopped, Action<RouletteBall> onDropIn)
    {
        _onStopped = onStopped;
        _onDropIn = onDropIn;
        _rb = GetComponent<Rigidbody>();
        _id = id;
        // _colors needs at least id + 1 entries, so ball 2 needs three colours.
        GetComponent<Renderer>().material.color = _colors[_id];
        // The height at Init is the level that the circling motion keeps pulling the ball back to.
        _startY = _rb.position.y;
    }

    public void StartRound(Vector3 vel)
    {
        _rb.isKinematic = false;
        _startVelocity = vel;
        _rb.velocity = vel;
        // Passing false clears the flag without firing _onDropIn, so each round can report drop-in
        // again.
        SetDropIn(false);
        StartCoroutine(SlowDownCor());
        _init = true;
    }

    IEnumerator SlowDownCor()
    {
        // The player ball waits exactly _playerTimeLimit; the others wait a random time between x
        // and y of _slowDownTimeRange.
        yield return new WaitForSeconds(_player ? _playerTimeLimit : UnityEngine.Random.Range(_slowDownTimeRange.x, _slowDownTimeRange.y));
        SetDropIn(true);
    }

    void SetDropIn(bool active)
    {
        // _onDropIn fires only on the change from not dropping to dropping, so a click followed by
        // the timer reports once.
        if (!_slowdown && active)
        {
            _onDropIn(this);
        }

        _slowdown = active;
    }

    public void ShowCollect()
    {
        _collectEffect.SetActive(true);
        // The effect object is destroyed one second after it is shown.
        Destroy(_collectEffect, 1);
    }

    void Update()
    {
        // Clicks last a single rendered frame, so they are read here rather than in FixedUpdate.
        if (_init && _player && Input.GetMouseButtonDown(0))
        {
            SetDropIn(true);
        }
    }

    void FixedUpdate()
    {
        if (!_init)
            return;

        // The stop check comes first, so a stopped ball never gets another velocity change. The
        // launch sets the full start speed, so this cannot trigger right away unless that speed is
        // under 0.1.
        if (_rb.velocity.magnitude < 0.1f)
        {
            _rb.velocity = Vector3.zero;
            _rb.isKinematic = true;
            _onStopped(this);
            _init = false;
            GetComponent<Collider>().enabled = false;
            return;
        }

        if (_player && Input.GetMouseButtonDown(0))
        {
            SetDropIn(true);
        }

        if (!_hitGround)
        {
            _rb.velocity += new Vector3(0, _gravity, 0);
            // The current velocity is treated as one step's displacement; the target is the next
            // position with its height forced back to _startY.
            Vector3 newPos = _rb.position + _rb.velocity;
            newPos.y = _startY;
            if (!_slowdown)
            {
                // Before drop-in, the direction toward that target plus one gravity step is
                // rescaled to the launch speed. With a launch speed of 5, the ball keeps moving at
                // 5 while it curves.
                _rb.velocity = (newPos - _rb.position + new Vector3(0, _gravity, 0)).normalized * _startVelocity.magnitude;
            }
            else
            {
                // After drop-in, the same vector is used unscaled, so the speed changes freely
                // until the ball reaches the ground.
                _rb.velocity = newPos - _rb.position + new Vector3(0, _gravity, 0);
            }
        }
        else
        {
            _rb.velocity += new Vector3(0, _gravity, 0);
            // Friction removes a share of the speed in each step: with _groundFriction 0.05, the
            // ball keeps 95% of its velocity per step.
            _rb.velocity *= 1 - _groundFriction;
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("Ground"))
        {
            _hitGround = true;
        }
    }
}
