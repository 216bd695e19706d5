/*
 * Plays ambient sound effects on randomised timers and keeps their volume in step with the music.
 * Awake creates one timer per configured entry. Update then fires, through PlaySound, each entry
 * whose delay has passed. The sources that AudioPlayer hands back are collected in a list, so that
 * OnFadeMusic and a change of the music setting fade them together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomAmbientSounds : MonoBehaviour
{
    /// <summary>
    /// One timer per SoundEntry, in the same order as _sounds. Entries are never removed, so each
    /// one keeps replaying.
    /// </summary>
    private List<PlayingSound> _playingSounds = new List<PlayingSound>();
    private List<AudioSource> _audioSources = new List<AudioSource>();
    /// <summary>
    /// Holds the last volume set by OnFadeMusic. It stays 0 until the first music fade arrives, so
    /// turning music on before then fades the sources to 0.
    /// </summary>
    private float _musicVolume;
    private bool _prevMusicState;

    public SoundEntry[] _sounds;

    private SlotMachine _slotMachine;

    [System.Serializable]
    public class SoundEntry
    {
        public FCSoundClip[] _sound;
        public Vector2 _timeRange;
        public Vector2 _timeRangeFreeSpins;
        public bool _playOnAwake;
    }

    private class PlayingSound
    {
        public SoundEntry _sound;
        public float _startTime;
        public float _timePlaying;

    }

    private bool _musicEnabled { get { return DataPersister.instance._data.music; } }

    void Awake()
    {
        _slotMachine = SlotMachine.instance;

        MusicController.instance.OnFadeMusic += OnFadeMusic;

        for (int i = 0; i < _sounds.Length; i++)
        {
            var sound = _sounds[i];
            // Entries without _playOnAwake wait half the normal range at first. For example, a
            // _timeRange of (10, 30) gives a first delay between 5 and 15 seconds.
            _playingSounds.Add(new PlayingSound 
            {
                _sound = sound, 
                _startTime = Time.time, 
                _timePlaying = sound._playOnAwake ? 0f :Random.Range(sound._timeRange.x / 2f, sound._timeRange.y / 2f)
            });
        }

        _prevMusicState = _musicEnabled;
    }

    void Update()
    {
        // When the music setting changed since the last frame, every live source snaps (fade time
        // 0) to the stored volume, or to 0.001 when music is off.
        if(_musicEnabled != _prevMusicState)
        {
            _prevMusicState = _musicEnabled;
            foreach(var audio in _audioSources)
            {
                if(audio != null)
                    AudioPlayer.instance.FadeAudioSource(audio, 0f, _musicEnabled ? _musicVolume : 0.001f, 0f, false, true, false);
            }
        }

        foreach(var sound in _playingSounds)
        {
            // The comparison is strict, so a zero delay still waits until Time.time moves past the
            // start time.
            if(sound._startTime + sound._timePlaying < Time.time)
            {
                PlaySound(sound);
            }
        }
    }

    private void OnFadeMusic(float time, float volume, float delay)
    {
        _musicVolume = _musicEnabled ? volume : 0.001f;

        foreach(var audio in _audioSources)
        {
            if(audio != null)
                AudioPlayer.instance.FadeAudioSource(audio, time, _musicVolume, delay, false, true, false);
        }

        // Drops sources that were destroyed, so later fades skip them.
        _audioSources.RemoveAll(source => source == null);
    }

    private void PlaySound(PlayingSound snd)
    {
        // The first callback adds the playing source to _audioSources and the second removes it,
        // so fades reach only sources passed to these callbacks.
        AudioPlayer.instance.PlayRandomSoundEffect(
            snd._sound._sound, 
            0f,
            1f,
            (AudioSource src) => _audioSources.Add(src),
            (AudioSource src) => _audioSources.RemoveAll(source => source == src),
            0f,
            1f,
            0f,
            null);

        snd._startTime = Time.time;
        // While free spins are active or have been won, the next delay comes from the separate
        // free-spins range.
        Vector2 timeRange = _slotMachine._model._isFreeSpinningOrWonFreeSpins ? snd._sound._timeRangeFreeSpins : snd._sound._timeRange;
        snd._timePlaying = Random.Range(timeRange.x, timeRange.y);
    }
}
