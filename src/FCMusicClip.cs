/*
 * Serializable music entry with clip, mixer group and volume; IsValid requires both the object and
 * the clip.
 */
using UnityEngine;
using UnityEngine.Audio;


[System.Serializable]
public class FCMusicClip
{
    public AudioClip _audioClip;
	public AudioMixerGroup _mixer;
	
	public float _volume = 1.0f;


	public static bool IsValid(FCMusicClip clip)
	{
		return (clip != null && clip._audioClip != null);
	}
}
