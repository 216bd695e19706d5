/*
 * Plays a timed hit effect. Play starts the particles, shows _objects, hides _disableObjects and
 * sends "Play" to the listeners. Update calls Stop, which reverses those steps, once
 * _cooldownTimerDelta seconds pass after the last Play.
 */
using UnityEngine;

public class CoinHitAnimation : MonoBehaviour
{
	public Transform _t { get; private set; }
	public ParticleSystem[] _particles;
	public GameObject[] _objects;
	public GameObject[] _disableObjects;
	public GameObject[] _eventsListeners;
	/// <summary>
	/// Fallback used when the inspector value is zero or negative.
	/// </summary>
	private const float _CD_TIMER_DELTA = 0.8f;
	public float _cooldownTimerDelta;
	public bool _hideOnBigWin;
	private float _cdTimer;
	private bool _isPlaying;

	private void Awake()
	{
		_t = transform;
		if (_cooldownTimerDelta <= 0)
		{
			_cooldownTimerDelta = _CD_TIMER_DELTA;
		}
		// Hidden at start so they appear only during playback.
		FCUtils.DisableGameObjects(_objects);
	}

	private void Update()
	{
		// Example: Play at 10.0s with a delta of 0.8 stops the effect on the first frame at or
		// after 10.8s.
		if (_isPlaying && Time.time - _cdTimer >= _cooldownTimerDelta)
		{
			Stop();
		}
	}
	
	public void Play()
	{
		// A repeat call only restarts the timer, which extends the effect without replaying the
		// particles.
		if (_isPlaying)
		{
			_cdTimer = Time.time;
			return;
		}
		// When skipped, _isPlaying stays false, so nothing plays and nothing later stops.
		if (_hideOnBigWin && SlotMachine.instance._model._gotBigWin)
		{
			return;
		}
		_isPlaying = true;
		_cdTimer = Time.time;
		foreach (var element in _particles)
		{
			element.Play();
		}

		FCUtils.EnableGameObjects(_objects);
		FCUtils.DisableGameObjects(_disableObjects);

		foreach (var element in _eventsListeners)
		{
			element.SendMessage("Play", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// With immidately set, Stop also clears the particles already spawned and sends "StopInstant"
	/// instead of "Stop".
	/// </summary>
	public void Stop(bool immidately = false)
	{
		_isPlaying = false;
		foreach (var element in _particles)
		{
			element.Stop(true);
			if (immidately)
			{
				element.Clear();
			}
		}

		FCUtils.DisableGameObjects(_objects);
		FCUtils.EnableGameObjects(_disableObjects);

		if (immidately)
		{
			foreach (var element in _eventsListeners)
			{
				element.SendMessage("StopInstant", SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			foreach (var element in _eventsListeners)
			{
				element.SendMessage("Stop", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
