/*
 * Reference-counts one sound so overlapping users share a single playback. Play starts it only
 * while the count is zero, and it fades once Stop brings the count to zero or force is passed, if
 * the source is still held.
 */
using UnityEngine;

[System.Serializable]
public class SharedSoundClip
{
	public FCSoundClip _sound;
	
	AudioSource _src;
	int _referenceCount = 0;

	public void Play()
	{
		if (_referenceCount == 0)
		{
			AudioPlayer.instance.PlaySoundEffect(_sound, 
				0f, 
				1f, 
				( AudioSource src ) => { 
				_src = src; 
				}, 
				( AudioSource src ) => { 
				_src = null; 
				}
			);
		}

		_referenceCount ++;
	}

	public void Stop(bool force = false)
	{
		_referenceCount --;
		if (force)
		{
			_referenceCount	= 0;
		}

		if (_referenceCount <= 0 && _src != null)
		{
			AudioPlayer.instance.FadeAudioSource(_src, 0.5f);
			_src = null;
		}
	}
}
