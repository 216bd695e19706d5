/*
 * Plays the free spins trigger and retrigger sounds and switches between free spins and normal
 * music. In the new flow the sounds run on the custom flow event named by FLOW_EVENT_NAME. In the
 * old flow they run after each spin's result calculation, and only when a trigger sound is set,
 * and the free spins win accent is suppressed. Free spins music starts from the start-free-spins
 * callback, or on a timer right after the trigger sound when
 * _musicPlaysImmediatelyAfterTriggerSound is set. Normal music returns when free spins end.
 */
using System.Collections.Generic;
using UnityEngine;


public class CustomFreeSpinsSounds : CustomMechanicsView
{

    private const string FLOW_EVENT_NAME = "freespins";

    public FCMusicClip _freeSpinsMusic;
    public FCSoundClip _toFreeSpins;
    public FCSoundClip _retriggerFreeSpins;
    public bool _noFadeUpOnMusic;
    /// <summary>
    /// When set, the start-free-spins callback is not registered; the music is instead started
    /// _musicDelay seconds after the trigger sound.
    /// </summary>
    public bool _musicPlaysImmediatelyAfterTriggerSound;
    public float _musicDelay;
    private bool _useNewFlow;

    /// <summary>
    /// Delay in seconds before the trigger or retrigger sound, and before normal music stops in
    /// immediate-music mode.
    /// </summary>
    public float _delay = 0.5f;

    public SlotMachine _slotMachine { get; set; }
    public SlotMachineModel _model { get; set; }

    protected override void Init()
    {
        _slotMachine = SlotMachine.instance;
        _model = _slotMachine._model;

        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }

        if (FCMusicClip.IsValid(_freeSpinsMusic))
        {
            if (!_musicPlaysImmediatelyAfterTriggerSound)
            {
                // The music handlers are registered only when a valid free spins music clip is
                // set.
                _slotMachine.AddStartFreeSpinsCallback(OnStartFreeSpins);
            }
            _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
        }

        if (_useNewFlow)
        {
            _slotMachine.OnCustomFlowEvent += OnCustomFlowEvent;
        }
        else if (FCSoundClip.IsValid(_toFreeSpins))
        {
            // Returning false stops the machine's own free spins win accent, so it does not play
            // over the trigger sound.
            _slotMachine.ShouldPlayFreeSpinsWinAccent += ShouldPlayFreeSpinsWinAccent;
            _slotMachine.OnAfterSpinResultCalculation += OnAfterSpinResultCalculation;
        }
    }

    protected override void Unload()
    {
        if (FCMusicClip.IsValid(_freeSpinsMusic))
        {
            if (!_musicPlaysImmediatelyAfterTriggerSound)
            {
                _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
            }
            _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
        }

        if (_useNewFlow)
        {
            _slotMachine.OnCustomFlowEvent -= OnCustomFlowEvent;
        }
        else if (FCSoundClip.IsValid(_toFreeSpins))
        {
            _slotMachine.OnAfterSpinResultCalculation -= OnAfterSpinResultCalculation;
            _slotMachine.ShouldPlayFreeSpinsWinAccent -= ShouldPlayFreeSpinsWinAccent;
        }
    }

    private bool ShouldPlayFreeSpinsWinAccent()
    {
        return false;
    }

    private void OnStartFreeSpins(int numSpins)
    {
        MusicController.instance.SetFreeSpinsMusic(_freeSpinsMusic);
        MusicController.instance.PlayFreeSpinsMusic(0f, _noFadeUpOnMusic);
    }

    private void OnCustomFlowEvent(EventFlow.Arg flowEvent)
    {
        if (flowEvent._name == FLOW_EVENT_NAME)
        {
            PlaySounds(_model._currentSpinResultSummary);
        }
    }

    private void OnAfterSpinResultCalculation(List<PaylineResult> results, SpinResultSummary summary)
    {
        PlaySounds(summary);
    }

    /// <summary>
    /// Does nothing on spins that award no free spins. A retrigger plays its own sound when one is
    /// set; otherwise the trigger sound plays, or, without one, the music starts after _musicDelay.
    /// For example, with _delay 0.5 and _musicDelay 1 in immediate mode, music stops and the
    /// trigger sound starts at 0.5 seconds, and free spins music starts at 1.5 seconds.
    /// </summary>
    private void PlaySounds(SpinResultSummary summary)
    {
        if (summary._freeSpins != 0)
        {
            if (_slotMachine.WonMoreFreeSpins() && FCSoundClip.IsValid(_retriggerFreeSpins))
            {
                AudioPlayer.instance.PlaySoundEffect(_retriggerFreeSpins, _delay, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
            }
            else if (FCSoundClip.IsValid(_toFreeSpins))
            {
                if (_musicPlaysImmediatelyAfterTriggerSound)
                {
                    HelperMethods.CallAfterDelay(MusicController.instance.StopMusic, _delay, false);
                    AudioPlayer.instance.PlaySoundEffect(_toFreeSpins, _delay, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
                    HelperMethods.CallAfterDelay(() => OnStartFreeSpins(0), _delay + _musicDelay, false);
                }
                else
                {
                    AudioPlayer.instance.PlaySoundEffect(_toFreeSpins, _delay, 1f, null, null, 0, 1f, 0f, null, AudioPlayer.SoundGroup.Important);        
                }
            }
            else if (FCMusicClip.IsValid(_freeSpinsMusic))
            {
                // In the old flow this handler is only subscribed when a trigger sound is valid,
                // so this branch can run only in the new flow.
                HelperMethods.CallAfterDelay(() => OnStartFreeSpins(0), _musicDelay, false);
            }
        }
    }

    private void OnEndFreeSpins(double freeSpinPayout)
    {
        MusicController.instance.PlayMusic();
    }
}
