// Stand-in for Unity's UnityEngine.ParticleSystem (the settings the game reads and writes directly):
// nothing is drawn or simulated. A system plays for its duration (for ever when it loops); each
// particle that Emit makes lives for startLifetime in game time, and a system is alive while it
// plays or any particle lives.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace
	{
		Local = 0,
		World = 1
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
		}

		// What is playing now is not copied by Instantiate.
		[System.NonSerialized] bool _playing;
		[System.NonSerialized] bool _paused;
		[System.NonSerialized] float _playStart;		// Time.time at which the play time was 0
		[System.NonSerialized] float _pausedTime;
		readonly List<float> _births = new List<float>();

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public float startLifetime { get; set; } = 5f;
		public float startDelay { get; set; }
		public Color startColor { get; set; } = Color.white;
		public bool playOnAwake { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public ParticleSystemSimulationSpace simulationSpace { get; set; }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren)
			{
				return new[] { this };
			}
			return GetComponentsInChildren<ParticleSystem>(true);
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				if (!system._playing || system._paused)
				{
					system._playStart = Time.time - (system._paused ? system._pausedTime : 0f);
				}
				system._playing = true;
				system._paused = false;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				system._playing = false;
				system._paused = false;
			}
		}

		public void Pause()
		{
			foreach (var system in Systems(true))
			{
				if (system._playing && !system._paused)
				{
					system._pausedTime = system.time;
					system._paused = true;
				}
			}
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				system._births.Clear();
			}
		}

		public void Emit(int count)
		{
			for (int i = 0; i < count; i++)
			{
				_births.Add(Time.time);
			}
		}

		// Moves the system on by t seconds and leaves it paused there.
		public void Simulate(float t)
		{
			Simulate(t, true);
		}

		public void Simulate(float t, bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				system._pausedTime = system.time + t;
				system._playing = true;
				system._paused = true;
			}
		}

		float elapsed
		{
			get { return _paused ? _pausedTime : Time.time - _playStart; }
		}

		public float time
		{
			get
			{
				if (!_playing)
				{
					return 0f;
				}
				return loop && duration > 0f ? elapsed % duration : Mathf.Min(elapsed, duration);
			}
			set
			{
				if (_paused)
				{
					_pausedTime = value;
				}
				else
				{
					_playStart = Time.time - value;
				}
			}
		}

		public bool isPlaying
		{
			get
			{
				if (_playing && !_paused && !loop && elapsed >= duration && particleCount == 0)
				{
					_playing = false;
				}
				return _playing && !_paused;
			}
		}

		public int particleCount
		{
			get
			{
				_births.RemoveAll(birth => Time.time - birth >= startLifetime);
				return _births.Count;
			}
		}

		public bool IsAlive()
		{
			return IsAlive(true);
		}

		public bool IsAlive(bool withChildren)
		{
			foreach (var system in Systems(withChildren))
			{
				if (system.isPlaying || system.particleCount > 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
