/*
 * Holds a music source that is faded out and released when the object is destroyed.
 */
using UnityEngine;

public class CustomAmbianceMusic : MonoBehaviour {

    private const float _VOLUME = 0.5f;
    private FCSoundClip _music;
    private AudioSource _musicSrc;

    private void Awake()
    {
        
    }

    private void OnDestroy()
    {
        // Nothing to fade when no source was set.
        if (_musicSrc == null) { return; }

        AudioPlayer.instance.FadeAudioSource(_musicSrc, 0, 0, 0, false, true);
        _musicSrc = null;
    }
}
