/*
 * Shows the bonus bar and plays the bonus voice-over for the free-spin reward symbol, using counts
 * that the CustomFreeSpinSymbolReward model fills in before payline evaluation. When the model
 * raises its bonus-spins-done event, the view shows the bonus area and hooks a per-reel stop
 * handler and a blocking reel-stop coroutine. OnEndFreeSpins hides the bar and unhooks both.
 * _stoppedFS lets the AFTER_BIGWIN flow event resume music only after free spins have ended.
 */
using ZENLANIX;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomFreeSpinSymbolRewardView : CustomMechanics
{
    public Sprite _symbolSprite;

    public float _barHideDelay;

    [SerializeField]
    private bool _usesSameSlotWithWinArea;

    public CustomFreeSpinSymbolReward _mechanics { get; private set; }

    SlotMachine _slotMachine;

    UiManagerLights _uiLights;
    AudioPlayer _audio;
    MusicController _music;
    ReelSpinManager _reelSpinManager;
    bool _useNewFlow;

    InformationMessagesSwitcher _info;

    void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _uiLights = UiManagerLights.instance;
        _audio = AudioPlayer.instance;
        _music = MusicController.instance;
        _reelSpinManager = ReelSpinManager.instance;
        _mechanics = _slotMachine._model.GetCustomMechanics<CustomFreeSpinSymbolReward>();
        if (_mechanics == null)
        {
            UnityEngine.Debug.LogError("CustomFreeSpinSymbolRewardView: CustomFreeSpinSymbolReward model not found!");
            return;
        }
        _mechanics._onBonusSpinsDone += OnBonusSpinsDone;
        _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
        _slotMachine.OnBeforeReelsStopped += OnBeforeReelsStopped;
        _slotMachine.OnCustomFlowEvent += OnCustomFlowEvent;

        _info = _slotMachine._uiManagerSlotMachine.GetComponentInChildren<InformationMessagesSwitcher>();
    }

    void OnDestroy()
    {
        _mechanics._onBonusSpinsDone -= OnBonusSpinsDone;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
        _slotMachine.OnBeforeReelsStopped -= OnBeforeReelsStopped;
        _slotMachine.OnCustomFlowEvent -= OnCustomFlowEvent;
    }

    void OnBonusSpinsDone()
    {
        if (_uiLights != null)
        {
            _uiLights.SetBonusDataInitial(_mechanics._coinRewardForSymbol, _symbolSprite);
            _uiLights.ShowBonusArea();
        }

        // These hooks stay in place only from the bonus-spins-done event until OnEndFreeSpins
        // removes them, so spins outside the bonus never update the bar.
        _slotMachine.OnReelStop += OnReelStop;
        _slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
    }

    void OnReelStop(int reel)
    {
        // The model filled these per-reel counts before this spin's payline evaluation, so they
        // are ready as each reel lands; a reel with no reward symbols leaves the bar untouched.
        int symbols = _mechanics._rewardsSymbolCountPerReel[reel];
        if (symbols == 0)
        {
            return;
        }

        if (_uiLights != null)
        {
            _uiLights.ShowBonusArea();
            _uiLights.UpdateBonusData(symbols);
        }

        // Reel indices start at zero, so on a 5-reel machine only reel 4 sets the flag, which adds
        // a 0.5 second pause before the voice-over in OnReelsStopBlocking.
        if ((reel + 1) == _slotMachine._model._reelsConfig._NumReels)
        {
            _symbolOnFinalReel = true;
        }
    }

    void SetWinAreaStatus(bool status)
    {
        var wap = _slotMachine.GetMechanicsView<CustomUIPlugins>();
        if (wap != null)
        {
            foreach (var instance in wap._instances)
            {
                if (instance is WinAreaUIPlugin)
                {
                    instance.gameObject.SetActive(status);
                }
            }
        }
    }

    bool _symbolOnFinalReel;

    IEnumerator OnReelsStopBlocking()
    {
        // Cleared at each blocking reel stop during the bonus, so it stays true only from
        // OnEndFreeSpins until this coroutine is hooked and run again.
        _stoppedFS = false;

        if (_mechanics._symbolsThisSpin == 0)
        {
            yield break;
        }

        if (_symbolOnFinalReel)
        {
            yield return new WaitForSeconds(0.5f);
        }
        _symbolOnFinalReel = false;
        if (_audio.hasVO)
        {
            // The clip list is indexed by symbol count minus one, so 3 reward symbols play the
            // entry at index 2.
            var clip = _audio._globalVo._youWonXBonusPrizeVO[_mechanics._symbolsThisSpin - 1];
            _audio.PlaySoundEffect(clip, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

            // The reel-stop flow waits for the whole clip only when no free spins remain or more
            // were just won; otherwise the voice-over plays while the flow moves on.
            if ((_slotMachine._model._numFreeSpins == 0) || _slotMachine.WonMoreFreeSpins())
            {
                yield return new WaitForSeconds(clip._audioClip.length);
            }
        }
    }

    void OnBeforeReelsStopped()
    {
        if (_mechanics._symbolsThisSpin > 0)
        {
            // Sets the reel audio's ignore flag for this spin whenever reward symbols landed.
            _reelSpinManager._audio._ignoreReelStopVoiceOversThisSpinTrigger = true;
        }
    }

    bool _stoppedFS;

    void OnEndFreeSpins(double payout)
    {
        if (_barHideDelay > 0f)
        {
            HelperMethods.CallAfterDelay(() =>
            {
                if (_uiLights != null)
                {
                    _uiLights.HideBonusArea();
                }
            }, _barHideDelay, true);
        }
        else if (_uiLights != null)
        {
            _uiLights.HideBonusArea();
        }

        if (_usesSameSlotWithWinArea)
        {
            SetWinAreaStatus(true);
        }

        _slotMachine.OnReelStop -= OnReelStop;
        _slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);

        _symbolOnFinalReel = false;
        _stoppedFS = true;
    }

    void ResumeMusic()
    {
        if (FCMusicClip.IsValid(_slotMachine._music))
        {
            _music.PlayMusic(0f, false);
        }
        else
        {
            _music.Play(_audio._globalAudio._inGameAmbience, false, 0f, 100, 0.25f, false);
        }
    }

    void OnCustomFlowEvent(EventFlow.Arg flowEvent)
    {
        if (flowEvent._name == "AFTER_BIGWIN" && _stoppedFS)
        {
            ResumeMusic();
        }
    }
}
