/*
 * Plays slot-machine spin sounds, subscribing to SlotMachine.instance events in Awake and
 * unsubscribing in OnDestroy. A spin start plays a random start clip, a delayed normal clip and,
 * when valid, a delayed loop. Each reel stop plays a random clip unless the spin was
 * quick-stopped, and the end of all reels stops the loop.
 */
using UnityEngine;

public class PinballCustomSounds : MonoBehaviour
{ 
    [SerializeField]
    private FCSoundClip[] _spinStart;

    [SerializeField]
    private FCSoundClip _spinStartNormal;

    [SerializeField]
    private float _spinStartNormalDelay;

    [SerializeField]
    private FCSoundClip[] _reelStop;

    [SerializeField]
    private FCSoundClip _spinLoop;

    [SerializeField]
    private float _loopDelay;

    private AudioSource _loopAudioSource;
    private SlotMachine _slotMachine;

    void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnSpinStart += OnSpinStart; ;
        _slotMachine.OnReelStop += OnReelStop;
        _slotMachine.OnReelsStopped += OnReelsStop;
    }

    void OnDestroy()
    {
        _slotMachine.OnSpinStart -= OnSpinStart; ;
        _slotMachine.OnReelStop -= OnReelStop;
        _slotMachine.OnReelsStopped -= OnReelsStop;
        StopSpinLoop();
    }

    void OnSpinStart()
    {
        AudioPlayer.instance.PlayRandomSoundEffect(_spinStart);
        AudioPlayer.instance.PlaySoundEffect(_spinStartNormal, _spinStartNormalDelay, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);

        if (FCSoundClip.IsValid(_spinLoop))
        {
            // The loop's AudioSource arrives through this callback, so StopSpinLoop can only stop
            // it once the callback has run.
            AudioPlayer.instance.PlaySoundEffect(_spinLoop, _loopDelay, 1f, (source) => { _loopAudioSource = source; }, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false);
        }
    }

    void OnReelStop(int reel)
    {
        if (!_slotMachine._didQuickStop)
        {
            AudioPlayer.instance.PlayRandomSoundEffect(_reelStop);
        }
    }

    void OnReelsStop()
    {
        StopSpinLoop();
    }

    private void StopSpinLoop()
    {
        if (_loopAudioSource != null)
        {
            _loopAudioSource.Stop();
            // Clearing it makes later stops, such as OnReelsStop followed by OnDestroy, do
            // nothing.
            _loopAudioSource = null;
        }
    }
}
