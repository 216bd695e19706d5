using System;
using UnityEngine;

/// <summary>
/// Chooses the music that plays: the lobby's, the machine's, its free spins music, or a bonus
/// game's, and brings the regular music back after a bonus. The clips are played through
/// AudioPlayer's music source.
/// </summary>
public class MusicController : MonoBehaviour
{
	public static MusicController instance;

	/// <summary>
	/// The regular (not bonus) music played last, which PlaySavedMusic brings back.
	/// </summary>
	public FCMusicClip _savedMusic;

	FCMusicClip _currentMusic;
	SlotMachine _slotMachine;
	FCMusicClip _freeSpinsMusic;

	/// <summary>
	/// Raised by FadeMusic with the fade time, the target volume and the delay, so that other
	/// music sources (a machine's ambient sounds) fade along.
	/// </summary>
	public event Action<float, float, float> OnFadeMusic;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Plays music on the music source. Bonus music is not remembered, so PlaySavedMusic returns to
	/// the regular music after it. priority is the source's audio priority.
	/// </summary>
	public void Play(FCMusicClip music, bool isBonusMusic = false, float delay = 0f, int priority = 100, float volume = 1f, bool noFadeUp = false)
	{
		if (!FCMusicClip.IsValid(music))
		{
			FC.Debug.LogWarning("MusicController.Play: no music clip");
			return;
		}
		if (!isBonusMusic)
		{
			_savedMusic = music;
		}
		_currentMusic = music;
		AudioPlayer.instance.PlayMusic(music, delay, volume * music._volume, 0f, source => source.priority = priority, 1f, 0f, noFadeUp);
	}

	/// <summary>
	/// Plays the current machine's music.
	/// </summary>
	public void PlayMusic(float delay = 0f, bool noFadeUp = false)
	{
		if (_slotMachine == null || !FCMusicClip.IsValid(_slotMachine._music))
		{
			FC.Debug.Log("MusicController.PlayMusic: the machine has no music");
			return;
		}
		Play(_slotMachine._music, false, delay, 100, 1f, noFadeUp);
	}

	public void PlayBonusMusic(FCMusicClip music, float delay = 0f)
	{
		Play(music, true, delay);
	}

	public void PlaySavedMusic()
	{
		if (FCMusicClip.IsValid(_savedMusic))
		{
			Play(_savedMusic);
		}
	}

	public void SetSlotMachineRef(SlotMachine slotMachine)
	{
		_slotMachine = slotMachine;
	}

	public void SetFreeSpinsMusic(FCMusicClip music)
	{
		_freeSpinsMusic = music;
	}

	/// <summary>
	/// Free spins music counts as bonus music: the machine's music comes back afterwards.
	/// </summary>
	public void PlayFreeSpinsMusic(float delay = 0f, bool noFadeUp = false)
	{
		if (FCMusicClip.IsValid(_freeSpinsMusic))
		{
			Play(_freeSpinsMusic, true, delay, 100, 1f, noFadeUp);
		}
	}

	/// <summary>
	/// Fades the music up to full volume, or down to volumePercent of it, over time seconds; the
	/// music keeps playing.
	/// </summary>
	public void FadeMusic(float time, bool fadeUp = false, float delay = 0f, int volumePercent = 0)
	{
		float volume = fadeUp ? 1f : volumePercent / 100f;
		if (OnFadeMusic != null)
		{
			OnFadeMusic(time, volume, delay);
		}
		AudioSource source = AudioPlayer.instance._musicAudioSource;
		if (source != null && source.clip != null)
		{
			float maxVolume = _currentMusic != null ? _currentMusic._volume : 1f;
			AudioPlayer.instance.FadeAudioSource(source, time, volume * maxVolume, delay, true, false);
		}
	}

	public void StopMusic()
	{
		AudioSource source = AudioPlayer.instance._musicAudioSource;
		if (source != null)
		{
			source.Stop();
		}
		_currentMusic = null;
	}
}
