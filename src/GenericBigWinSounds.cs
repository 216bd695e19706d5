/*
 * Chooses and plays win sounds for a slot machine by reacting to SlotMachine and BigWinText
 * events. Awake subscribes to those events and picks the machine-specific ranged sound tables,
 * falling back to the global ones on AudioPlayerGlobalAudio when a machine table is empty. When
 * credits are assigned, OnBeforeCreditsAssign routes the win to TryPlayRangedSound. That method
 * picks a clip by win-to-bet ratio, may start voice-overs, and tracks the playing AudioSource in
 * _playingSources. Spin reset and user clicks fade the tracked sources and stop the voice-over
 * coroutine; disable fades them as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GenericBigWinSounds : MonoBehaviour
{
    /// <summary>
    /// One entry of a ranged table: the clip plus an upper bound on the win-to-bet ratio, read by
    /// GetRangedSound. Big-win tables ignore _end and are indexed by big-win type instead.
    /// </summary>
    [System.Serializable]
    public class RangedSound
    {
        public FCSoundClip _clip;
        public float _end = -1; //-1 if no end!
    }

    public RangedSound[] _machineSpecialSmallWinSounds;
    public RangedSound[] _machineSpecialBigWinSounds;
    public RangedSound[] _machineSpecialRanged5OAKSounds;

    public FCSoundClip[] _bigWinVos;
    public FCSoundClip _wildWinSound;
    /// <summary>
    /// Pool for small-win exclamations; a null or empty pool disables them.
    /// </summary>
    public FCSoundClip[] _randomExclamations;
    public FCSoundClip _freeSpinEndSound;

    /// <summary>
    /// One-shot switch that suppresses voice-overs for the next TryPlayRangedSound call, which then
    /// clears it.
    /// </summary>
    public bool _noVoThisSpin;

    /// <summary>
    /// Gap in seconds between consecutive big-win voice-overs in PlayBigWinVoiceOvers.
    /// </summary>
    public float _timeInBigWinToPlaySpecialWinSound;

    /// <summary>
    /// How many big-win voice lines play, indexed by big-win type.
    /// </summary>
    public int[] _numSoundPerBigWinType;

    public bool _playSoundOnFreeSpinsAvailable;
    public bool _playFiveOfAKindSound;
    public bool _playSoundOnBonusSpin;

    /// <summary>
    /// Skips the end-of-free-spins sound for one sequence; OnEndFreeSpins clears it each time it
    /// runs.
    /// </summary>
    public bool _disableFreeSpinSoundThisSequence;

    SlotMachine _slotMachine;
    BigWinText _bigWin;
    AudioSource _bigWinMusicSource;
    AudioSource _normalWinMusicSource;

    /// <summary>
    /// Sources started by this component, kept so reset and disable can fade them; the list is
    /// emptied after each fade pass.
    /// </summary>
    List<AudioSource> _playingSources = new List<AudioSource>();

    /// <summary>
    /// Tables actually used, resolved once in Awake from the machine or global arrays.
    /// </summary>
    RangedSound[] _smallWinSounds;
    RangedSound[] _bigWinSounds;
    RangedSound[] _ranged5OAKSounds;

    /// <summary>
    /// Running voice-over coroutine, kept so OnResetForSpin can stop it; null when none is running.
    /// </summary>
    Coroutine _bigWinSpecialSoundsCor;

    /// <summary>
    /// Requires SlotMachine.instance, BigWinText via Core and AudioPlayer.instance to exist
    /// already. _ranged5OAKSounds stays null unless _playFiveOfAKindSound is set, so every reader
    /// checks that flag first.
    /// </summary>
    void Awake()
    {
        _slotMachine = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();

        _slotMachine.OnBeforeDisable += OnBeforeDisable;
        _slotMachine.OnResetForSpin += OnResetForSpin;
        _slotMachine.OnBeforeCreditsAssign += OnBeforeCreditsAssign;
        _slotMachine.OnEndFreeSpins += OnEndFreeSpins;
        _slotMachine.OnEndMinigame += OnEndMinigame;

        _bigWin.ShouldPlayBigWinSound += BigWinShouldPlayBigWinSound;
        _bigWin.OnStopScoreAnimation += BigWinOnStopScoreAnimation;
        _bigWin.OnUserClicked += BigWinOnUserClicked;

        if (_machineSpecialBigWinSounds.Length > 0)
            _bigWinSounds = _machineSpecialBigWinSounds;
        else
            _bigWinSounds = AudioPlayer.instance._globalAudio._rangedBigWinSounds;

        if (_machineSpecialSmallWinSounds.Length > 0)
            _smallWinSounds = _machineSpecialSmallWinSounds;
        else
            _smallWinSounds = AudioPlayer.instance._globalAudio._rangedWinSounds;

        if (_playFiveOfAKindSound)
        {
            if (_machineSpecialRanged5OAKSounds.Length > 0)
                _ranged5OAKSounds = _machineSpecialRanged5OAKSounds;
            else
                _ranged5OAKSounds = AudioPlayer.instance._globalAudio._ranged5OAKSounds;
        }
    }

    /// <summary>
    /// Removes exactly the handlers added in Awake, so SlotMachine and BigWinText stop calling into
    /// this component once it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        _slotMachine.OnBeforeDisable -= OnBeforeDisable;
        _slotMachine.OnResetForSpin -= OnResetForSpin;
        _slotMachine.OnBeforeCreditsAssign -= OnBeforeCreditsAssign;
        _slotMachine.OnEndFreeSpins -= OnEndFreeSpins;
        _slotMachine.OnEndMinigame -= OnEndMinigame;

        _bigWin.ShouldPlayBigWinSound -= BigWinShouldPlayBigWinSound;
        _bigWin.OnStopScoreAnimation -= BigWinOnStopScoreAnimation;
        _bigWin.OnUserClicked -= BigWinOnUserClicked;
    }

    /// <summary>
    /// Hands both win music sources and every tracked source to FadeAudioSource, then drops the
    /// references. Unlike OnResetForSpin, it does not stop the voice-over coroutine.
    /// </summary>
    void OnBeforeDisable()
    {
        if (_bigWinMusicSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_bigWinMusicSource, 1.0f, 0f, 0f, false, true);
            _bigWinMusicSource = null;
        }
        if (_normalWinMusicSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_normalWinMusicSource, 1.0f, 0f, 0f, false, true);
            _normalWinMusicSource = null;
        }

        for (int i = 0, l = _playingSources.Count; i < l; ++i)
        {
            AudioSource source = _playingSources[i];
            // Destroyed sources and sources without a clip are skipped here, but the list is still
            // emptied below.
            if (source != null && source.clip != null)
                AudioPlayer.instance.FadeAudioSource(source, 1.0f, 0f, 0f, false, true);
        }
        _playingSources.Clear();
    }

    /// <summary>
    /// Fades every tracked source, empties the list and stops any voice-over coroutine.
    /// StopAllSounds and a click on the big-win display also run this.
    /// </summary>
    void OnResetForSpin()
    {
        for (int i = 0, l = _playingSources.Count; i < l; ++i)
        {
            AudioSource source = _playingSources[i];
            if (source != null && source.clip != null)
                AudioPlayer.instance.FadeAudioSource(source, 1.0f, 0f, 0f, false, true);
        }
        _playingSources.Clear();

        if (_bigWinSpecialSoundsCor != null)
        {
            StopCoroutine(_bigWinSpecialSoundsCor);
            _bigWinSpecialSoundsCor = null;
        }
    }

    /// <summary>
    /// Picks the win sound for the current spin result in priority order: big win, then five of a
    /// kind, then wild win, then the small-win table.
    /// </summary>
    void OnBeforeCreditsAssign()
    {
        SpinResultSummary results = _slotMachine._model._currentSpinResultSummary;

        // Spins that award free spins or minigame plays stay silent here unless the matching flag
        // allows them.
        if (!_playSoundOnFreeSpinsAvailable && results._freeSpins > 0)
            return;

        if (!_playSoundOnBonusSpin && results._minigamePlays > 0)
            return;

        // The payout passes through the tournament manager's conversion before any threshold is
        // compared; zero or negative winnings play nothing.
        double winnings = TournamentDataManager.instance.CheckPointsToCoinsGuam(results._totalPayout);
        if (winnings > 0)
        {
            // Big-win and five-of-a-kind sounds are skipped while a SlotMachineFlow exists, which
            // drops the win to the small-win path.
            if (_slotMachine._model._gotBigWin && !Core.Exists<SlotMachineFlow>())
            {
                TryPlayRangedSound(_bigWinSounds, winnings, true);
            }
            else if (_playFiveOfAKindSound && _slotMachine._model._got5OAK && _ranged5OAKSounds.Length > 0 && !Core.Exists<SlotMachineFlow>())
            {
                TryPlayRangedSound(_ranged5OAKSounds, winnings, false, true);
            }
            else
            {
                // The small-win voice is muted for a big win or a five-of-a-kind covered by a
                // custom big-win skin. Reaching this point with _gotBigWin set means a
                // SlotMachineFlow exists.
                bool playVOIfAvailable = true;
                if (_slotMachine._model._gotBigWin)
                {
                    playVOIfAvailable = false;
                }
                else if (_slotMachine._model._got5OAK && _bigWin._customBigWinSkin != null && _bigWin._customBigWinSkin._containsFiveOfAKind)
                {
                    playVOIfAvailable = false;
                }

                // A wild-symbol win plays its own sound instead of the small-win table.
                if (!TryPlayWildWinSound(_slotMachine._model._currentPaylineResults))
                    TryPlayRangedSound(_smallWinSounds, winnings, false, false, playVOIfAvailable);
            }
        }
    }

    /// <summary>
    /// The skip flag covers only one sequence; it is cleared whether or not the sound played.
    /// </summary>
    void OnEndFreeSpins(double winAmount)
    {
        if (!_disableFreeSpinSoundThisSequence)
            PlayEndFreeSpinsSound(winAmount);
		
	  	_disableFreeSpinSoundThisSequence = false;
    }
	
	public void StopAllSounds() {
		OnResetForSpin();
	}

	/// <summary>
	/// Plays nothing for zero winnings. It uses the dedicated end clip when that clip has audio,
	/// tracking its source so a reset fades it; otherwise it uses the big-win table entry for the
	/// win-to-bet ratio.
	/// </summary>
	public void PlayEndFreeSpinsSound(double winAmount)
	{
		if (winAmount > 0)
		{
			if (FCSoundClip.IsValid(_freeSpinEndSound))
			{
				AudioPlayer.instance.PlaySoundEffect(_freeSpinEndSound, 0f, 1f, obj => {
					_playingSources.Add(obj);
				});
			}
			else
			{
				TryPlayRangedSound(_bigWinSounds, winAmount, true);
			}
		}
    }

    public void PlayBigWinSound(double winAmount)
    {
        TryPlayRangedSound(_bigWinSounds, winAmount, true);
    }

    /// <summary>
    /// Does nothing unless five-of-a-kind sounds were enabled, since the table is only set up in
    /// that case.
    /// </summary>
    public void Play5OAKSound(double winAmount)
    {
        if (_playFiveOfAKindSound)
            TryPlayRangedSound(_ranged5OAKSounds, winAmount, false, true);
    }

    /// <summary>
    /// No sound plays without a prize or when congratulations are not shown. The prize quantity is
    /// used as the win amount, so the big-win tier comes from the quantity divided by the last bet.
    /// </summary>
    void OnEndMinigame(MiniGameBase game, TreasurePrize prize, bool showCongrats)
    {
        if (prize == null)
            return;

        if (!showCongrats)
            return;

        TryPlayRangedSound(_bigWinSounds, prize._quantity, true);
    }

    bool BigWinShouldPlayBigWinSound()
    {
        return false; //We aren't using the built in one but via TryPlayRangedSound
    }

    void BigWinOnStopScoreAnimation()
    {

    }

    /// <summary>
    /// A click on the big-win display cuts all tracked win sounds and voice-overs.
    /// </summary>
    void BigWinOnUserClicked()
    {
        OnResetForSpin();
    }

    /// <summary>
    /// Returns whether an exclamation was started; a null or empty pool plays nothing.
    /// </summary>
    bool PlaySmallWinVO()
    {
        if (_randomExclamations != null && _randomExclamations.Length > 0)
        {
            AudioPlayer.instance.PlayRandomSoundEffect(_randomExclamations);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The ratio is win divided by the last bet, so a 500 win on a 50 bet gives 10. Big wins pick
    /// by the big-win type derived from that ratio, and other wins pick by _end range. Returns true
    /// only when the chosen entry has an audio clip.
    /// </summary>
    bool TryPlayRangedSound(RangedSound[] sounds, double winAmount, bool bigWin, bool fiveOfAKind = false, bool playVO = true)
    {
        BigWinText.BigWinType bigWinType = BigWinText.BigWinType.None;
        double ratio = winAmount / (double)SlotMachine.instance._model._lastBetAmount;
        RangedSound s = bigWin ? GetBigWinSound(sounds, ratio, out bigWinType) : GetRangedSound(sounds, winAmount);

        // Big wins start the voice-over coroutine. Other wins play one exclamation, and only when
        // playVO is set and the win is five of a kind or the ratio exceeds the reel spin list's
        // _randomExclamationAmount.
        if (!_noVoThisSpin)
        {
            if (bigWin && _bigWinVos != null && _bigWinVos.Length > 0)
            {
                _bigWinSpecialSoundsCor = StartCoroutine(PlayBigWinVoiceOvers(bigWinType));
            }
            else if (!bigWin && _randomExclamations != null && _randomExclamations.Length > 0 && playVO)
            {
                if (fiveOfAKind || ratio > ReelSpinManager.instance._reelSpinList._randomExclamationAmount)
                    PlaySmallWinVO();
            }
        }
        // Cleared on every call, so the suppression lasts for one ranged sound.
        _noVoThisSpin = false;

        if (s != null && s._clip != null && s._clip._audioClip != null)
        {
            // BigWinText is told the clip length only when sounds are enabled in the saved
            // settings.
            if (DataPersister.instance._data.sounds)
                _bigWin.NotifyBigWinSoundStarted(s._clip._audioClip.length);

            if (s._clip._audioClip != null)
            {
                // The first callback tracks the source, lowers the coin-hit volume to 0.4 and
                // delays the free-spins banner by the clip length. The second callback notifies
                // BigWinText, restores the volume to 1 and untracks the source.
                AudioPlayer.instance.PlaySoundEffect(s._clip, 0f, 1f, obj =>
                {
                    _playingSources.Add(obj);
                    _normalWinMusicSource = obj;
                    SpewManager.instance._coinHitVolume = 0.4f;
                    SlotMachine.instance._freeSpinsBannerShowDelay = obj.clip.length;
                },
                 obj =>
                 {
                     _bigWin.NotifyBigWinSoundFinished();

                     SpewManager.instance._coinHitVolume = 1f;
                     _normalWinMusicSource = null;
                     _playingSources.Remove(obj);
                 });
            }
            else
            {
                ZENLANIX.Debug.LogError("Sound is null");
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans paylines in order and plays the wild clip once, on the first Hi_Wild original symbol;
    /// the two breaks end both loops. Returns false without scanning when the wild clip has no
    /// audio.
    /// </summary>
    bool TryPlayWildWinSound(List<PaylineResult> paylines)
    {
        bool didPlayWild = false;
        if (FCSoundClip.IsValid(_wildWinSound))
        {
            for (int i = 0, l = paylines.Count; i < l; ++i)
            {
                for (int j = 0, n = paylines[i]._processPaylineData._originalSymbols.Length; j < n; ++j)
                {
                    SymbolValue value = paylines[i]._processPaylineData._originalSymbols[j];
                    if (value == SymbolValue.Hi_Wild)
                    {
                        AudioPlayer.instance.PlaySoundEffect(_wildWinSound);
                        didPlayWild = true;
                        break;
                    }
                }

                if (didPlayWild)
                    break;
            }
        }

        return didPlayWild;
    }

    /// <summary>
    /// Returns a uniform random entry when the game setting asks for random small-win tunes.
    /// Otherwise it returns the first entry whose _end exceeds the ratio or is -1. With ends 5, 20,
    /// -1 and a ratio of 10, the second entry is chosen; with ends 5, 20 and a ratio of 30, the
    /// result is null.
    /// </summary>
    RangedSound GetRangedSound(RangedSound[] sounds, double winAmount)
    {
        if (GameSettings.instance._soundSettings._smallWinTunesPlayedRandomly)
            return sounds[Random.Range(0, sounds.Length)];

        double ratio = winAmount / (double)SlotMachine.instance._model._lastBetAmount;
        for (int i = 0; i < sounds.Length; ++i)
        {
            if (ratio < sounds[i]._end || sounds[i]._end == -1)
                return sounds[i];
        }

        return null;
    }

    /// <summary>
    /// Indexes the table by the BigWinType computed from the ratio; a type outside the table logs
    /// an error and falls back to entry 0.
    /// </summary>
    RangedSound GetBigWinSound(RangedSound[] sounds, double ratio, out BigWinText.BigWinType winType)
    {
        winType = BigWinText.GetBigWinType((float)ratio);
        if ((int)winType >= 0 && (int)winType < sounds.Length)
        {
            return sounds[(int)winType];
        }
        else
        {
            ZENLANIX.Debug.LogError("GenericBigWinSounds.GetBigWinSound: Something is broken!! Don't have a sound for wintype" + winType);
            return sounds[0];
        }
    }

    /// <summary>
    /// Draws _numSoundPerBigWinType[type] clips from _bigWinVos, redrawing up to 50 times per pick
    /// to avoid repeats, then plays them one after another. With three clips and a count of two,
    /// two distinct clips play; with one clip and a count of two, it plays twice once the retries
    /// run out.
    /// </summary>
    IEnumerator PlayBigWinVoiceOvers(BigWinText.BigWinType type)
    {
        List<FCSoundClip> _randomVoiceOvers = new List<FCSoundClip>();
        int voiceOverNum = _numSoundPerBigWinType[(int)type];

        for (int i = 0; i < voiceOverNum; i++)
        {
            int safetyCount = 0;

            FCSoundClip vo;
            do
            {
                vo = _bigWinVos[UnityEngine.Random.Range(0, _bigWinVos.Length)];
                safetyCount++;
            }
            while (_randomVoiceOvers.Contains(vo) && safetyCount < 50);

            _randomVoiceOvers.Add(vo);
        }

        for (int i = 0, n = _randomVoiceOvers.Count; i < n; ++i)
        {
            AudioPlayer.instance.PlaySoundEffect(_randomVoiceOvers[i]);
            yield return new WaitForSeconds(_timeInBigWinToPlaySpecialWinSound);
        }

        // Cleared at the end so OnResetForSpin only stops a coroutine that is still running.
        _bigWinSpecialSoundsCor = null;
    }
}
