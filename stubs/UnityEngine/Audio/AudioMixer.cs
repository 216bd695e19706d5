// Stand-in for Unity's UnityEngine.Audio.AudioMixer and AudioMixerGroup: a mixer's exposed parameters,
// kept by name. A parameter that was never set is not exposed: GetFloat says false.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			_parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return _parameters.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object
	{
	}
}
