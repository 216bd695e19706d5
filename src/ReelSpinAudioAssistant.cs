using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

[RequireComponent(typeof(ReelSpinManager))]
public class ReelSpinAudioAssistant : MonoBehaviour
{
    // External Dependency
    public Func<bool> PlayingCustomStopSoundEvent;

    public Dictionary<ReelSpinSFX, List<FCSoundClip>> _sfxDict { set; get; }

    //list of active audio sources so we can clear soudn on machine freeze and anticipation
    private List<AudioSource> _sfxSources;

    private ReelSpinManager _reelSpinManager;

    public bool _ignoreReelStopVoiceOversThisSpinTrigger { get; set; }
    [HideInInspector]
    public float _customVoDelay = 0.0f;

    private void Start()
    {
        _reelSpinManager = GetComponent<ReelSpinManager>();

        _sfxDict = new Dictionary<ReelSpinSFX, List<FCSoundClip>>();

        _sfxSources = new List<AudioSource>();

        StartCoroutine(WaitForSlotMachine());
    }

    private IEnumerator WaitForSlotMachine()
    {
        // Start can run before the SlotMachine singleton exists, so this waits one frame at a time
        // until it appears before subscribing.
        while (SlotMachine.instance == null)
        {
            yield return 1;
        }

        GotSlotMachine();
    }

    private void GotSlotMachine()
    {
        SlotMachine.instance.OnReelsStopped += PlayReelStopVoiceOvers;
    }

    /// <summary>
    /// Add an audiosource to our inventory for cleanup
    /// </summary>
    /// <param name="source">Audio Source</param>
    public void AddAudioSource(AudioSource source)
    {
        _sfxSources.Add(source);
    }

    public void RemoveAudioSource(AudioSource source)
    {
        if (_sfxSources.Contains(source))
        {
            _sfxSources.Remove(source);
        }
    }

    /// <summary>
    /// Stops all SFX that have been added via the list
    /// </summary>
    public void StopAllSfx()
    {
        // The count is captured once, so sources added during the fade loop are not faded but are
        // still cleared by Clear below.
        for (int i = 0, l = _sfxSources.Count; i < l; i++)
        {
            AudioPlayer.instance.FadeAudioSource(_sfxSources[i], 0.5f);
        }
        _sfxSources.Clear();
    }

    /// <summary>
    /// Play Reel Stop voice overs
    /// </summary>
    public void PlayReelStopVoiceOvers()
    {
        // A custom delay is used once and then cleared, so the next spin goes back to 0.3 seconds
        // unless a new one is set.
        float finalVOdelay = 0.3f;
        if(_customVoDelay > 0.0f)
        {
            finalVOdelay = _customVoDelay;
            _customVoDelay = 0.0f;
        }

        StartCoroutine(PlayReelStopVoiceOversCor(finalVOdelay));
    }

    private IEnumerator PlayReelStopVoiceOversCor(float delay)
    {
        //allow stopping on ANYTHING
        if (_ignoreReelStopVoiceOversThisSpinTrigger)
        {
            _ignoreReelStopVoiceOversThisSpinTrigger = false;

            yield break;
        }

        // The ratio is read before the wait so the voice line matches the outcome at the moment
        // the reels stopped, not whatever state exists after the delay.
        double ratio = SlotMachine.instance.GetWinRatio();

        yield return new WaitForSeconds(delay);

        //lets just forget it for the most part we do not want to play stop vo when triggering a feature
        //trying to avoid trigger sounds but still play vo - this does not impact anticipation or multi wild reel stuff!
        if (SlotMachine.instance.WonFreeSpins() || SlotMachine.instance.WonMoreFreeSpins())
        {
            yield break;
        }

        if (AudioPlayer.instance._globalVo != null)
        {
            FCSoundClip soundToPlay = null;

            // Ratios at or below _randomExclamationAmount leave soundToPlay null, so ordinary
            // small wins play no voice line.
            if (ratio > _reelSpinManager._reelSpinList._bigWinAmount)
            {
                soundToPlay = GetReelStopBigWinVO(BigWinText.GetBigWinType(ratio));
            }
            else if (ratio > _reelSpinManager._reelSpinList._randomExclamationAmount)
            {
                if (SlotMachine.instance.WonXInARow(5))
                {
                    soundToPlay = AudioPlayer.instance._globalVo._lights_VO_five_of_a_kind;

                    //fallback if null
                    if (soundToPlay._audioClip == null)
                    {
                        soundToPlay = AudioPlayer.instance._globalVo.GetRandomExclamation();
                    }
                }
                else
                {
                    // External Dependeny - Check Custom Stop Sound Event
                    if (PlayingCustomStopSoundEvent != null && PlayingCustomStopSoundEvent.Invoke())
                    {
                        yield break;
                    }

                    soundToPlay = AudioPlayer.instance._globalVo.GetRandomExclamation();
                }
            }


            //play big win vo if wagered above threshold
            if (soundToPlay != null)
            {
                AudioPlayer.instance.PlaySoundEffect(soundToPlay);
            }
        }
    }

    public FCSoundClip GetReelStopBigWinVO(BigWinText.BigWinType winType)
    {
        FCSoundClip bigWinVo = null;
        AudioVoPack pack = AudioPlayer.instance._globalVo;

        if (pack == null)
        {
            return bigWinVo;
        }

        switch (winType)
        {
            case BigWinText.BigWinType.Epic:
                bigWinVo = pack._lights_VO_epic_win;
                break;
            case BigWinText.BigWinType.Mega:
                bigWinVo = pack._lights_VO_mega_win;
                break;
            case BigWinText.BigWinType.Big:
                // The check is against less than zero, so this branch runs only if
                // GetRandomPercent can return a negative value; otherwise Big always plays
                // _lights_VO_big_win.
                if (_reelSpinManager.GetRandomPercent() < 0)
                {
                    bigWinVo = pack.GetRandomExclamation();
                }
                else
                {
                    bigWinVo = pack._lights_VO_big_win;
                }
                break;
            case BigWinText.BigWinType.None:
                return null;
        }

        return bigWinVo;
    }

    /// <summary>
    /// Return the strongest sounding big vo for the final wager amount (allow feature specific overrides)
    /// </summary>
    public FCSoundClip GetBigWinVO(double winWager)
    {
        BigWinText.BigWinType type = BigWinText.GetBigWinType(winWager);

        return GetBigWinVO(type);
    }

    /// <summary>
    /// Return the strongest sounding big vo for the final wager amount (allow feature specific overrides)
    /// </summary>
    public FCSoundClip GetBigWinVO(BigWinText.BigWinType winType)
    {
        AudioVoPack pack = AudioPlayer.instance._globalVo;

        if (pack != null)
        {
            switch (winType)
            {
                case BigWinText.BigWinType.Epic:
                    return pack._bigWinVOEpic;
                case BigWinText.BigWinType.Mega:
                    return pack._bigWinVOMega;
                case BigWinText.BigWinType.Big:
                    return pack._bigWinVOBig;
                case BigWinText.BigWinType.None:
                    return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Play a random exclamation.
    /// </summary>
    /// <param name="delay"></param>
    public void PlayRandomExclamation(float delay = 0.0f)
    {
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo.GetRandomExclamation(), delay);
    }

    public void SetupSoundDict()
    {
        AudioPlayerGlobalAudio pack = AudioPlayer.instance._globalAudio;

        _sfxDict = new Dictionary<ReelSpinSFX, List<FCSoundClip>>()
        {
            { ReelSpinSFX.Build1, new List<FCSoundClip>() { pack._lights_SFX_Riser_1 } },
            { ReelSpinSFX.Build2, new List<FCSoundClip>() { pack._lights_SFX_Riser_2 } },
            { ReelSpinSFX.Build3, new List<FCSoundClip>() { pack._lights_SFX_Riser_3 } },
            { ReelSpinSFX.Build4, new List<FCSoundClip>() { pack._lights_SFX_Riser_4 } },
            { ReelSpinSFX.BonusLand, pack._defaultBonusSymbolHits.ToList() },
            { ReelSpinSFX.ScatterTrigger, new List<FCSoundClip>() { pack._lights_bonus_trigger } },
            { ReelSpinSFX.NormalReelStop, new List<FCSoundClip>() { pack._lights_normal_stop } },
            { ReelSpinSFX.Shing, new List<FCSoundClip>() { pack._lights_shing} },            
            { ReelSpinSFX.WildLand, new List<FCSoundClip>() { pack._defaultWildSymbolHit } },
            { ReelSpinSFX.Nudge1, new List<FCSoundClip>() { pack._lights_nudge_1 } },
            { ReelSpinSFX.Nudge2, new List<FCSoundClip>() { pack._lights_nudge_2 } },
            { ReelSpinSFX.Nudge3, new List<FCSoundClip>() { pack._lights_nudge_3 } },
            { ReelSpinSFX.Nudge4, new List<FCSoundClip>() { pack._lights_nudge_4 } },
            { ReelSpinSFX.Nudge5, new List<FCSoundClip>() { pack._lights_nudge_5 } },
            { ReelSpinSFX.Rumble, new List<FCSoundClip>() { pack._lights_rumble} },
            { ReelSpinSFX.Cascade, new List<FCSoundClip>() { pack._lights_cascade} },
            { ReelSpinSFX.RiserEnd, new List<FCSoundClip>() { pack._lights_riser_end} },
            { ReelSpinSFX.RumbleV2, new List<FCSoundClip>() { pack._lights_rumble_v2} },
            { ReelSpinSFX.RumbleV3, new List<FCSoundClip>() { pack._lights_rumble_v3} },
            { ReelSpinSFX.ScatterLand, pack._defaultScatterSymbolHits.Length > 0 ? pack._defaultScatterSymbolHits.ToList() : new List<FCSoundClip>(){pack._lights_nudge_1, pack._lights_nudge_2, pack._lights_nudge_3, pack._lights_nudge_4, pack._lights_nudge_5} }
        };

        AudioVoPack voPack = AudioPlayer.instance._globalVo;
        if (voPack != null)
        {
            _sfxDict.Add(ReelSpinSFX.VOBonus, new List<FCSoundClip>() { voPack._lights_VO_bonus });
            // VOFreeSpins uses the same bonus clip as VOBonus. It is missing from the null branch
            // below, so its key exists only when a voice pack is present.
            _sfxDict.Add(ReelSpinSFX.VOFreeSpins, new List<FCSoundClip>() { voPack._lights_VO_bonus });
            _sfxDict.Add(ReelSpinSFX.VOOneMore, new List<FCSoundClip>() { voPack._lights_VO_onemore });
            _sfxDict.Add(ReelSpinSFX.VOChance, new List<FCSoundClip>() { voPack._lights_VO_chance });
            _sfxDict.Add(ReelSpinSFX.VODoubleWildChance, new List<FCSoundClip>() { voPack._lights_VO_doublewildchance });
            _sfxDict.Add(ReelSpinSFX.VO1Bonus, new List<FCSoundClip>() { voPack._lights_VO_1_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO2Bonus, new List<FCSoundClip>() { voPack._lights_VO_2_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO3Bonus, new List<FCSoundClip>() { voPack._lights_VO_3_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO4Bonus, new List<FCSoundClip>() { voPack._lights_VO_4_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO5Bonus, new List<FCSoundClip>() { voPack._lights_VO_5_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO6Bonus, new List<FCSoundClip>() { voPack._lights_VO_6_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO7Bonus, new List<FCSoundClip>() { voPack._lights_VO_7_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO8Bonus, new List<FCSoundClip>() { voPack._lights_VO_8_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO9Bonus, new List<FCSoundClip>() { voPack._lights_VO_9_Bonus });
            _sfxDict.Add(ReelSpinSFX.VO10Bonus, new List<FCSoundClip>() { voPack._lights_VO_10_Bonus });
            _sfxDict.Add(ReelSpinSFX.VORetrigger, new List<FCSoundClip>() { voPack._lights_VO_Retrigger });
            _sfxDict.Add(ReelSpinSFX.VOTwoMore, new List<FCSoundClip>() { voPack._lights_VO_twomore });
            _sfxDict.Add(ReelSpinSFX.VOBonusToWild, new List<FCSoundClip>() { voPack._lights_VO_bonus_to_wild });
        }
        else
        {
            // Without a voice pack the scatter trigger sound is nulled too, and every VO key still
            // exists but maps to null. Callers must check for null as well as checking the key.
            _sfxDict[ReelSpinSFX.ScatterTrigger] = null;
            _sfxDict.Add(ReelSpinSFX.VOBonus, null);
            _sfxDict.Add(ReelSpinSFX.VOOneMore, null);
            _sfxDict.Add(ReelSpinSFX.VOChance, null);
            _sfxDict.Add(ReelSpinSFX.VODoubleWildChance, null);
            _sfxDict.Add(ReelSpinSFX.VO1Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO2Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO3Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO4Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO5Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO6Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO7Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO8Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO9Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VO10Bonus, null);
            _sfxDict.Add(ReelSpinSFX.VORetrigger, null);
            _sfxDict.Add(ReelSpinSFX.VOTwoMore, null);
            _sfxDict.Add(ReelSpinSFX.VOBonusToWild, null);
        }

        SlotMachineThemeConfig theme = SlotMachine.instance._themeConfig;
        if (theme != null)
        {
            SlotMachineThemeConfig.AudioOverride[] overrides = theme._sfxOverrides;
            if (overrides != null && overrides.Length > 0)
            {
                for (int i = 0, l = overrides.Length; i < l; i++)
                {
                    // An override's clipArray wins when it is non-empty; otherwise only its single
                    // clip is used, and that clip may be null.
                    List<FCSoundClip> sfxList = overrides[i].clipArray != null
                        && overrides[i].clipArray.Length > 0
                        ? overrides[i].clipArray.ToList()
                        : new List<FCSoundClip>() { overrides[i].clip };

                    // Theme overrides run last, so they replace both the defaults and the voice
                    // pack entries.
                    if (_sfxDict.ContainsKey(overrides[i].sfx))
                    {
                        _sfxDict[overrides[i].sfx] = sfxList;
                    }
                    else
                    {
                        _sfxDict.Add(overrides[i].sfx, sfxList);
                    }
                }
            }
        }

        // ReelSpinInfo reads from this same dictionary instance, so later changes to _sfxDict are
        // visible there until SetupSoundDict runs again.
        ReelSpinInfo.sfxDict = _sfxDict;
    }

    /// <summary>
    /// Looks at a list of Info on all reels, and adds the duration of the clip onto it if it has consecutive clips.
    /// (Each ReelSpinInfo in an array will have a single reel affected)
    /// </summary>
    /// <param name="singleReelInfo">The list of info on each reel</param>
    public void PotentiallyExtendSounds(List<ReelSpinInfo> singleReelInfo)
    {
        // Each pass may fold later reels' timed sfx into this reel, so a reel whose time was
        // zeroed by an earlier reel is skipped by the _sfxTime > 0 check below.
        for(int reelNumber = 0; reelNumber < singleReelInfo.Count; reelNumber++)
        {
            ReelSpinInfo info = singleReelInfo[reelNumber];
            //If there is sfx, and it plays for a duration
            if(info._sfx != null && info._sfx.Count > 0 && info._sfxTime > 0)
            {
                for(int i = 0; i < info._sfx.Count; i++)
                {
                    if (_sfxDict.ContainsKey(info._sfx[i]))
                    {
                        // An entry here can be null when no voice pack exists or a theme override
                        // sets it so, and it is checked before Count is read.
                        List<FCSoundClip> sfxList = _sfxDict[info._sfx[i]];
                        FCSoundClip clip = null;

                        if (sfxList != null && sfxList.Count > 0)
                        {
                            // Only the first clip of a list decides whether the sound loops and
                            // gets extended.
                            clip = sfxList[0];
                        }
                        else
                        {
                            continue;
                        }

                        //Check if the clip is supposed to loop
                        //IF it is we deem it, as of writing this as a SFX that we need to mutate. 
                        if (clip._looping)
                        {
                            //Only loop over if we aren't on the last reel
                            for (int otherReel = reelNumber+1; otherReel < singleReelInfo.Count; otherReel++)
                            {
                                //Check if the timed sfx is also there (Wheel chance vs spin) and also is on the sfx's list
                                if (singleReelInfo[otherReel]._sfxTime > 0 && singleReelInfo[otherReel].ContainsSFX(info._sfx[i]))
                                {
                                    //Clip is already getting played
                                    info._sfxTime += singleReelInfo[otherReel]._sfxTime;
                                    // Zeroing the later reel's time stops it starting its own copy
                                    // of the looping clip, and stops it being counted again when
                                    // the outer loop reaches that reel.
                                    singleReelInfo[otherReel]._sfxTime = 0;
                                }
                                else
                                {
                                    //No point in checking rest of the reels if this one failed the checks.
                                    break;
                                }
                            }
                        }
                    }

                }                
            }
        }
    }
}
