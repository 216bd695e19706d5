/*
 * Plays one configured sound effect through AudioPlayer when the object starts.
 */
using UnityEngine;

public class AudioAutoPlay : MonoBehaviour
{
	public FCSoundClip _sound;
	public float _delay;
	public float _volume = 1.0f;

	void Start()
	{
		AudioPlayer.instance.PlaySoundEffect(_sound, _delay, _volume);
	}
}
