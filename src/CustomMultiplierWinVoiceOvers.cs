/*
 * Plays one voice-over naming the largest payline multiplier when the reel stop sound event fires
 * and the win ratio is above _multiplierWinVoiceOverAmount. The handler is attached in Awake and
 * removed in OnDestroy. Its return value is true only when a clip was started.
 */
using UnityEngine;

public class CustomMultiplierWinVoiceOvers : MonoBehaviour
{
    /// <summary>
    /// The win ratio must be strictly greater than this value before any voice-over is considered.
    /// </summary>
    public float _multiplierWinVoiceOverAmount;

    public FCSoundClip _2TimesVO;
    public FCSoundClip _3TimesVO;
    public FCSoundClip _4TimesVO;
    public FCSoundClip _5TimesVO;
    public FCSoundClip _6TimesVO;
    public FCSoundClip _8TimesVO;
    public FCSoundClip _10TimesVO;
    public FCSoundClip _12TimesVO;
    public FCSoundClip _16TimesVO;
    public FCSoundClip _20TimesVO;

    private void Awake()
    {
        ReelSpinManager.instance._audio.PlayingCustomStopSoundEvent += PlayVoiceOverForMultiplier;
    }

    void OnDestroy()
    {
        ReelSpinManager.instance._audio.PlayingCustomStopSoundEvent -= PlayVoiceOverForMultiplier;
    }

    private bool PlayVoiceOverForMultiplier()
    {
        if (SlotMachine.instance.GetWinRatio() > _multiplierWinVoiceOverAmount)
        {
            var paylines = SlotMachine.instance._lastPaylineResults;

            // Starts at 1, so only a multiplier of 2 or more on some payline can select a clip.
            int maxMultiplier = 1;
            for (int i = 0, n = paylines.Count; i < n; ++i)
            {
                if (paylines[i]._multiplier > maxMultiplier)
                {
                    maxMultiplier = paylines[i]._multiplier;
                }
            }

            if (maxMultiplier > 1)
            {
                var voiceOver = GetVoiceOverForClip(maxMultiplier);
                // Nothing plays when the field or its audio clip is unset, and the method then
                // returns false.
                if (voiceOver != null && voiceOver._audioClip != null)
                {
                    AudioPlayer.instance.PlaySoundEffect(voiceOver,
                        soundGroup: AudioPlayer.SoundGroup.Important);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Maps an exact multiplier to its clip. Values without a field, such as 7 or 9, log an error
    /// and return null.
    /// </summary>
    private FCSoundClip GetVoiceOverForClip(int multiplier)
    {
        switch (multiplier)
        {
            case 2:
                return _2TimesVO;
            case 3:
                return _3TimesVO;
            case 4:
                return _4TimesVO;
            case 5:
                return _5TimesVO;
            case 6:
                return _6TimesVO;
            case 8:
                return _8TimesVO;
            case 10:
                return _10TimesVO;
            case 12:
                return _12TimesVO;
            case 16:
                return _16TimesVO;
            case 20:
                return _20TimesVO;
            default:
                FC.Debug.LogError("CustomMultiplierWinVoiceOvers.GetVoiceOverForClip: No multiplier voice over found for multiplier of value:" + multiplier);
                return null;
        }
    }
}
