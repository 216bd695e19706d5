/*
 * Publishes the most recently awakened instance statically and forwards sound names to
 * AudioPlayerStats when one is assigned.
 */
using UnityEngine;

public class AudioPlayerStatsClient : MonoBehaviour 
{
	public AudioPlayerStats _audios = null;

	public static AudioPlayerStatsClient instance;

	void Awake() 
	{
		instance = this;
	}

	public void TrackSound(string sound)
	{
		if (_audios != null)
		{
			_audios.TrackSound(sound);
		}
	}
}
