/*
 * Charges and releases the launch plunger. While a ball sits in the lane trigger and _active is
 * held, power rises by one full game power range per second. On release, each ball in the lane
 * gets an impulse along _ballForce's forward axis. Init must run first, and until then Update does
 * nothing.
 */
using UnityEngine;

public class PinballPlunger : MonoBehaviour
{
    private PinballGame _game;
    private PinballPlungerTrigger _trigger;
    private bool _prevActive;

    private bool _ballReady;

    public float _power {get; private set;}
    public float _powerNormalized 
    {
        get
        {
            // Maps power into the 0..1 range for the UI. For example, a range of 10–30 with power
            // 20 gives 0.5.
            return (_power - _game._power._min) / (_game._power._max - _game._power._min);
        }   
    }

    public bool _active {get; set;}
    

    public void Init(PinballGame game)
    {
        _game = game;
        _trigger = _game._env._obj._trigger;
    }

    private void Update()
    {
        if(_trigger == null || _game == null) return;

        if(_trigger._balls.Count > 0)
        {
            _ballReady = true;
            if(_active)
            {
                _power += (_game._power._max - _game._power._min) * Time.deltaTime;
                
                // Holding for longer than one second keeps power at the maximum.
                _power = Mathf.Clamp(_power, _game._power._min, _game._power._max);

            }

            // A release is the frame on which _active turns false after being true on the previous
            // frame.
            if(!_active && _prevActive)
            {
                foreach(var b in _trigger._balls)
                {
                    var pinBall = b.GetComponent<PinballBall>();
                    pinBall._rb.AddForce(_game._env._obj._ballForce.forward * _power,
                        ForceMode.Impulse);
                }
            }
        }
        else
        {
            _ballReady = false;
            // Power resets only once the lane is empty, so each new ball starts charging from
            // zero.
            _power = 0;
        }

       

        _prevActive = _active;
    }

    
}
