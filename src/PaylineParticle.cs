/*
 * Moves a transform along a payline's points at up to MAX_SPEED units per second, emitting one
 * particle per system each frame, for a set number of passes. PlayParticle sets the start, target
 * and callbacks. Update walks from point to point and restarts at the first point until the passes
 * run out, then calls the done callback and starts StopParticle. StopParticle waits one particle
 * lifetime, stops the systems, disables the component and calls totallyDone so the owner can
 * reclaim it.
 */
using UnityEngine;
using System.Collections;

public class PaylineParticle : MonoBehaviour
{
    private const float MAX_SPEED = 2000f;

    public PaylineSymbolPositions _payline;
    public ParticleSystem[] _p;
    public Transform _t;

    private int _runsLeft;
    private int _currentTarget;
    private System.Action<PaylineParticle> _done;
    private System.Action<PaylineParticle> _totallyDone;

    private bool _enabled = true;

    /// <summary>
    /// The payline needs at least two points because the first target is index 1; a runs value of 0
    /// behaves like 1.
    /// </summary>
    public void PlayParticle(PaylineSymbolPositions payline, System.Action<PaylineParticle> done, System.Action<PaylineParticle> totallyDone, int runs, Color c)
    {
        _payline = payline;
        _t.position = _payline._positions[0];
        _currentTarget = 1;
        _t.LookAt(_payline._positions[_currentTarget]);

        _done = done;
        _totallyDone = totallyDone;
        _runsLeft = runs;
        foreach (var p in _p)
        {
            p.startColor = c;
            p.Simulate(0.0001f);
            p.Play();
        }
        _enabled = true;
        // _enabled gates Update while StopParticle waits; the component flag is set again because
        // StopParticle turns it off.
        enabled = true;
    }

    public IEnumerator StopParticle()
    {
        _enabled = false;
        // Without a payline, as on first pooling, the systems stop at once with no wait.
        if (_payline != null)
        {
            yield return new WaitForSeconds(_p[0].startLifetime);
        }
        foreach (var p in _p)
        {
            p.Stop();
        }
        enabled = false;
        if (_totallyDone != null)
        {
            _totallyDone(this);
        }
    }

    void Update()
    {
        if (!_enabled)
        {
            return;
        }
        //emit particles
        foreach (var p in _p)
        {
            p.Emit(1);
        }

        _t.localPosition = Vector3.MoveTowards(_t.localPosition, _payline._positions[_currentTarget], MAX_SPEED * Time.deltaTime);
        // Exact equality works because MoveTowards returns the target itself once it is within one
        // step.
        if (_t.localPosition == _payline._positions[_currentTarget])
        {
            _currentTarget++;
            if (_currentTarget >= _payline._positions.Length)
            {
                _runsLeft--;
                if (_runsLeft > 0)
                {
                    _t.localPosition = _payline._positions[0];
                    _currentTarget = 1;
                    _t.LookAt(_payline._positions[_currentTarget]);
                }
                else
                {
                    // The done callback fires right away, while the coroutine keeps running until
                    // totallyDone hands the particle back.
                    StartCoroutine(StopParticle());
                    _done(this);
                }
            }
            else
            {
                _t.LookAt(_payline._positions[_currentTarget]);
            }
        }
    }
}
