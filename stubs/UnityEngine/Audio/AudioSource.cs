// Stand-in for Unity's UnityEngine.AudioSource, AudioClip and AudioLowPassFilter: nothing is heard.
// A clip is a length and a sample rate; a source that plays a clip counts as playing for the clip's
// length (for ever when it loops), and its play position moves with Time.unscaledTime, as sound is
// not slowed by Time.timeScale.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int frequency { get; private set; }

		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			var clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.frequency = frequency;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		AudioClip _clip;
		// What is playing now is not copied by Instantiate.
		[System.NonSerialized] bool _playing;
		[System.NonSerialized] float _startTime;		// Time.unscaledTime at which the play position was 0

		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public int priority { get; set; } = 128;
		public float panStereo { get; set; }
		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		public AudioClip clip
		{
			get { return _clip; }
			set
			{
				_clip = value;
				_playing = false;
			}
		}

		public void Play()
		{
			if (_clip == null)
			{
				return;
			}
			_playing = true;
			_startTime = Time.unscaledTime - (_pendingTime > 0f ? _pendingTime : 0f);
			_pendingTime = 0f;
		}

		public void Stop()
		{
			_playing = false;
			_pendingTime = 0f;
		}

		float Elapsed
		{
			get { return (Time.unscaledTime - _startTime) * Mathf.Abs(pitch); }
		}

		public bool isPlaying
		{
			get
			{
				if (!_playing || _clip == null)
				{
					return false;
				}
				if (!loop && Elapsed >= _clip.length)
				{
					_playing = false;
				}
				return _playing;
			}
		}

		// A position set before Play is where the next Play starts.
		[System.NonSerialized] float _pendingTime;

		public float time
		{
			get
			{
				if (!isPlaying)
				{
					return _pendingTime;
				}
				float length = _clip.length;
				return length > 0f ? Elapsed % length : 0f;
			}
			set
			{
				if (isPlaying)
				{
					_startTime = Time.unscaledTime - value / Mathf.Max(Mathf.Abs(pitch), 0.0001f);
				}
				else
				{
					_pendingTime = value;
				}
			}
		}

		public int timeSamples
		{
			get { return _clip != null ? Mathf.RoundToInt(time * _clip.frequency) : 0; }
			set { time = _clip != null && _clip.frequency > 0 ? (float)value / _clip.frequency : 0f; }
		}
	}

	public class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency { get; set; } = 5000f;
	}
}
