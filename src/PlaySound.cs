/*
 * Each time the object is enabled, it waits _delay seconds (no wait when the delay is zero or
 * negative) and then plays the sound if it is valid.
 */
using UnityEngine;
using System.Collections;

public class PlaySound : MonoBehaviour
{
    public FCSoundClip _sound;
    public float _delay;

    void OnEnable()
    {
        StartCoroutine(DoPlay());
    }

    IEnumerator DoPlay()
    {
        if (_delay > 0f)
        {
            yield return new WaitForSeconds(_delay);
        }

        if (FCSoundClip.IsValid(_sound))
        {
            AudioPlayer.instance.PlaySoundEffect(_sound);
        }
    }
}
