/*
 * Holds the per-reel state of one spin block, resolved from a timed block, its underlying block
 * and a movement configuration. The constructor settles total time, cut time, effects, sounds,
 * speed and an optional reel position, with later steps overriding earlier ones. _elapsedTime and
 * _elapsedDistance track progress, and DoQuickStop jumps both to the end. PlaySFX checks the
 * visible symbols of one reel, rewrites generic landing sounds in _sfx into specific ones and
 * plays clips from the shared sfxDict. OverrideCutTime lets several reels share one random cut
 * time through the container's RandomCutInfo list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stores all the useful information about spin movement per reel
/// </summary>
public class ReelSpinInfo
{
	/// <summary>
	/// Both default to -1; the timed constructor fills _reelPos only when the timed block lists
	/// candidate positions.
	/// </summary>
	public int _setPos = -1;
	public int _reelPos = -1;
	public float _elapsedTime = 0;				//elapsed time on this spin
	public float _totalTime;					//total time needed
	public float _sfxTime;
	/// <summary>
	/// Distance travelled in symbols; its fractional part is the sub-symbol offset that DoQuickStop
	/// keeps.
	/// </summary>
	public float _elapsedDistance = 0;
	public List<ReelSpinVFXConfiguration> _vfx;	//vfx do use during spinning - taken from ReelSpinBlock if ReelSpinBlockTimed doesn't have any
	public List<ReelSpinSFX> _sfx;				//sfx do use during spinning - taken from ReelSpinBlock and ReelSpinBlockTimed
	public ReelSpinMovementConfiguration _config;	//spin configuration - taken from ReelSpin if ReelSpinBlock doesn't have one
	public float _cutTime;						//cut time set up by the specific block
	public bool _cut = false;					//should we use cut or not
	public bool _started = false;
	public float _symbolsPerSecond;
	public float _checkOutcomeTime;
	public bool _quickStop;	
	public bool _postBaseSequence;
	public bool _baseFiller;
	public SymbolValue _perReelReplacement;
	public bool _ignoreTime;
	/// <summary>
	/// Callbacks passed to AudioPlayer with each reel sound so it can register and release the
	/// playing AudioSource; being static, every instance shares them.
	/// </summary>
	public static System.Action<AudioSource> AddAudioSource;
	public static System.Action<AudioSource> RemoveAudioSource;
	/// <summary>
	/// Shared map from sound id to candidate clips; PlaySFX dereferences it, so it must be assigned
	/// before any call.
	/// </summary>
	public static Dictionary<ReelSpinSFX, List<FCSoundClip>> sfxDict;
	
	/// <summary>
	/// Sets only the total time; every other field keeps its default.
	/// </summary>
	public ReelSpinInfo(float totalTime)
	{
		_totalTime = totalTime;
	}
	
	/// <summary>
	/// Resolves timed-block settings in a fixed order: time, cut, vfx, sfx, config, reel position,
	/// roulette speed. reelId is not read here.
	/// </summary>
	public ReelSpinInfo(SingleReelSequence.TimedReelSpinBlock timedBlock, ReelSpinMovementConfiguration config, float timeOverride, float prevBlockTime, int reelId)
	{
		ReelSpinBlock block = timedBlock._block;
		this._ignoreTime = timedBlock._ignoreTime;
		
		// Stores the previous block's time on the timed block before step 1 reads GetTime.
		timedBlock.SetPrevTime(prevBlockTime);

		//step 1 - grab total time of block
		if (timedBlock._time > 0)
		{
			this._totalTime = timedBlock.GetTime();
		}
		else
		{
			this._totalTime = block._time;
		}
		
		// A positive override replaces the block time, but a symbol count or the snapping below
		// still applies after it.
		if (timeOverride > 0)
		{
			this._totalTime = timeOverride;
		}
		
		if (config == null)
		{
			ZENLANIX.Debug.LogError("Config is null. Someone need to look at RSM.");
			// Without a config the time falls back to two seconds.
			this._totalTime = 2;
		}
		else if (timedBlock._symbols > 0)
		{
			// A symbol count wins over every other time source: 12 symbols at 6 per second gives 2
			// seconds.
			this._totalTime = (float)timedBlock._symbols / config._symbolsPerSecond;
		}
		else if (config._symbolsPerSecond > 1 || config._symbolsPerSecond < -1)
		{
			// Snaps down to a whole number of symbols when speed exceeds one per second in either
			// direction: 2.35 s at 10 per second gives floor(23.5) = 23, so 2.3 s.
			this._totalTime = Mathf.Floor(this._totalTime * config._symbolsPerSecond) / config._symbolsPerSecond;
		}
		
		
		//step 2 - grab cutTime of block
		this._cut = timedBlock._cut || block._cut;
		if (timedBlock._symbols > 0)
		{
			// With a symbol count, the timed cut value is read as symbols and converted to
			// seconds.
			this._cutTime = timedBlock._cutTime / config._symbolsPerSecond;
		}
		else
		{
			this._cutTime = timedBlock._cutTime > 0 ? timedBlock._cutTime : block._cutTime;
			// Cut time snaps up, unlike total time: 0.42 s at 10 per second gives ceil(4.2) = 5,
			// so 0.5 s.
			this._cutTime = (config._symbolsPerSecond > 1 || config._symbolsPerSecond < -1) ? Mathf.Ceil(this._cutTime * config._symbolsPerSecond) / config._symbolsPerSecond : this._cutTime;
		}
		
		//step 3 - grab vfx of block
		if (timedBlock._vfx != null && timedBlock._vfx.Count > 0)
		{
			this._vfx = timedBlock._vfx;
		}
		else
		{
			// Timed-block vfx are shared by reference, while block configs are copied into a new
			// list; no vfx gives an empty list, not null.
			List<ReelSpinVFXConfiguration> tempVFX = new List<ReelSpinVFXConfiguration>();
			
			if (block._vfxConfigs != null && block._vfxConfigs.Length > 0)
			{
				tempVFX.AddRange(block._vfxConfigs);
			}
			
			this._vfx = tempVFX;
		}
		
		//step 4 - grab sfx of block
		this._sfx = block._sfx.ToList();
		
		// Block sounds come first, then timed-block sounds; duplicates are kept, so PlaySFX may
		// handle one id twice.
		this._sfx.AddRange(timedBlock._sfx.ToList());

		//step 5 - grab the spin configuration of this block
		//if block has configuration, use it, otherwise don't
		this._config = timedBlock._block._configOverride ?? config;
		// The block's own override wins over the passed config, so _config can differ from the
		// config used for the times above.
		if(this._config == null) 
		{
			_symbolsPerSecond = 1;
			ZENLANIX.Debug.LogError("Check RSM for spins");
		}
		else
		{
			this._symbolsPerSecond = this._config.GetSymbolsPerSecond();
		}
		
		if (timedBlock._reelPos != null && timedBlock._reelPos.Count > 0)
		{
			// Picks one candidate reel position uniformly with the shared game random source.
			this._reelPos = timedBlock._reelPos[Brain.instance._rnd._rand.Next(0, timedBlock._reelPos.Count)];
		}
		
		// Sound duration copies the final total time; PlaySFX passes it as the play length.
		this._sfxTime = this._totalTime;
		
		//roulette has unknown time per spin
		if (this._movement == ReelSpinMovement.Roulette)
		{
			// Roulette gets a random speed: a roll of 50 with _timePerCycle 2 gives 0.5 / 2 =
			// 0.25. Rolls run 0 to 99, so at most 0.99 cycles per _timePerCycle.
			this._symbolsPerSecond = (float)Brain.instance._rnd._rand.Next(0, 100) / 100 / this._config._timePerCycle;
		}
		
		this._perReelReplacement = timedBlock._perReelReplacement;
	}
		
	/// <summary>
	/// The way the spin will behave
	/// </summary>
	public ReelSpinMovement _movement
	{
		get
		{
			// None when there is no config, which DoesPassSymbols treats as not moving.
			return _config != null ? _config._movement : ReelSpinMovement.None;
		}
	}
	
	public bool WillCut()
	{
		return _cut || _cutTime > 0;
	}

	public override string ToString()
	{
		return string.Format("Mvmt: {0}, TotalTime: {1}, CutTime {2}, Elapsed {3}", _movement, _totalTime, _cutTime, _elapsedTime);
	}
	
	/// <summary>
	/// Returns false for movements that hold the strip in place, so quick stop leaves their
	/// distance untouched.
	/// </summary>
	public bool DoesPassSymbols()
	{
		//Bounce Stops and Breath Up don't move symbols
		if (_movement == ReelSpinMovement.ReverseBounceStop 
			|| _movement == ReelSpinMovement.BounceStop 
			|| _movement == ReelSpinMovement.BreatheUp
			|| _movement == ReelSpinMovement.Roulette
			|| _movement == ReelSpinMovement.None)
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Forces the spin to its end at once: elapsed time jumps to total, cutting is cleared, and a
	/// moving reel's distance jumps close to the full run.
	/// </summary>
	public void DoQuickStop()
	{
		_quickStop = true;
		_elapsedTime = _totalTime;
		_cut = false;
		_cutTime = 0;
		
		if (DoesPassSymbols())
		{
			// Keeps the current sub-symbol offset: 10 per second over 2 s is 20, and with 7.3
			// already travelled the result is 20 - (1 - 0.3) = 19.3.
			_elapsedDistance = Mathf.Abs(_symbolsPerSecond * _totalTime) - (1 - Mathf.Abs(_elapsedDistance % 1));
			
			if (_symbolsPerSecond < 0)
			{
				// Restores the sign for reels spinning backwards, since the formula above works on
				// magnitudes.
				_elapsedDistance *= -1;
			}
		}
	}

	/// <summary>
	/// check if reelspininfo has the given sfx, used for whole wheel anticipation 
	/// </summary>
	/// <param name="sfxToCheck"></param>
	/// <returns></returns>
	public bool ContainsSFX(ReelSpinSFX sfxToCheck)
	{
		// A null or empty sound list reports false.
		if (_sfx != null && _sfx.Count > 0)
		{
			for (int i = 0; i < _sfx.Count; ++i)
			{
				if (_sfx[i] == sfxToCheck)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Plays landing sounds for the reel at index. scatterCount keeps running scatter and bonus
	/// counts across reels, and lastLandingSoundTime limits landing sounds to one per frame; both
	/// are written back to the caller. Generic entries in _sfx are rewritten in place, so later
	/// calls see the specific sound.
	/// </summary>
	public void PlaySFX(int index, ReelSpinList reelSpinList, ReelSpinSequence currentSequence, ref int[] scatterCount, ref float lastLandingSoundTime)
	{
		for (int x = 0, y = this._sfx.Count; x < y; ++x)
		{
			int countToUse = -1;
			ReelSymbol[] symbols = null;

			if (_sfx[x] == ReelSpinSFX.ScatterLand || _sfx[x] == ReelSpinSFX.CommonLandingSound)
			{
				// Paired arrays: slot i of scatterCount counts checkScatterSymbols[i] and maps to
				// sfxSymbols[i].
				SymbolValue[] checkScatterSymbols = new SymbolValue[] {SymbolValue.Hi_Scatter, SymbolValue.Hi_Bonus};
				ReelSpinSFX[] sfxSymbols = new ReelSpinSFX[] {ReelSpinSFX.ScatterLand, ReelSpinSFX.BonusLand};
				
				for (int i = 0; i < scatterCount.Length; ++i)
				{
					int symbolAddCount = 0;

					if(symbols == null)
					{
						// Symbols are fetched lazily, at most once per sound entry.
						symbols = ReelManagerView.instance.GetSymbols(index);
					}
				
					for (int j = 0; j < symbols.Length; j++)
					{
						SymbolSpriteData symbolSpriteData = symbols[j]._SpriteData;
						//hadle custom scatter symbols	
						if (symbolSpriteData != null && (symbolSpriteData._symbolValue == checkScatterSymbols[i]
						|| (reelSpinList._useOverride && reelSpinList.IsSearchedForSymbolValue(symbolSpriteData._symbolValue))))
						{
							// With _useOverride, searched-for override values count as scatters
							// too.
							symbolAddCount++;
						}
					}
			
					if (symbolAddCount > 0)
					{
						_sfx[x] = sfxSymbols[i];
						// The count before this reel picks the clip, so each further scatter can
						// sound different.
						countToUse = scatterCount[i];
						// Quick stops do not advance the running count.
						if (!_quickStop)
						{
							scatterCount[i] += symbolAddCount;
						}
					
						if (lastLandingSoundTime == Time.time)
						{
							// Skips the voice line when a landing sound already played this frame;
							// the sound id and count above are still updated.
							continue;
						}
				
						FCSoundClip VOSound = null;
						// Voice hints play only on reels below _oneMoreSoundReelCutoff, during
						// normal or anticipation spins.
						if (!_quickStop && symbolAddCount > 0 && index < reelSpinList._oneMoreSoundReelCutoff )
						{
							if (currentSequence._type == ReelSpinSequence.ReelSpinSequenceType.FeatureAnticipate || currentSequence._type == ReelSpinSequence.ReelSpinSequenceType.NormalSpin)
							{
								// Two-more is offered only when more than three are needed; with a
								// win count of 3 and 2 landed, the one-more branch fires.
								if (SlotMachine.instance._themeConfig._scatterWinCount > 3 &&
								    SlotMachine.instance._themeConfig._scatterWinCount - scatterCount[i] == 2)
								{
									if (sfxDict.ContainsKey(ReelSpinSFX.VOTwoMore))
									{
										List<FCSoundClip> soundClips = sfxDict[ReelSpinSFX.VOTwoMore];
										if (soundClips != null && soundClips.Count > 0)
										{
											VOSound = soundClips[0];
										}
									}
								}
								else if (SlotMachine.instance._themeConfig._scatterWinCount - scatterCount[i] == 1)
								{
									if (sfxDict.ContainsKey(ReelSpinSFX.VOOneMore))
									{
										List<FCSoundClip> soundClips = sfxDict[ReelSpinSFX.VOOneMore];
										if (soundClips != null && soundClips.Count > 0)
										{
											VOSound = soundClips[0];
										}
									}
								}
							}
						}
				
						if (VOSound != null && VOSound._audioClip != null)
						{
							AudioPlayer.instance.PlaySoundEffectForTime(VOSound, 0, null, null);
						}

						lastLandingSoundTime = Time.time;
					}
				}
			}
		
			if (_sfx[x] == ReelSpinSFX.WildLand || _sfx[x] == ReelSpinSFX.CommonLandingSound)
			{
				if (lastLandingSoundTime == Time.time)
				{
					// Skips wild and custom checks for this entry when a landing sound already
					// played this frame.
					continue;
				}
				
				if(symbols == null)
				{
					symbols = ReelManagerView.instance.GetSymbols(index);
				}
				
				for (int i = 0; i < symbols.Length; ++i)
				{
					SymbolSpriteData symbolSpriteData = symbols[i]._SpriteData;
					if (symbolSpriteData != null && symbolSpriteData._symbolValue == SymbolValue.Hi_Wild)
					{
						// A landed wild turns the entry into WildLand; once rewritten to a scatter
						// or bonus sound above, this branch no longer matches.
						_sfx[x] = ReelSpinSFX.WildLand;
						lastLandingSoundTime = Time.time;
						break;
					}
				}
			}
		
			if (reelSpinList._customLandingSounds != null && reelSpinList._customLandingSounds.Length > 0 && _sfx[x] == ReelSpinSFX.CommonLandingSound)
			{
				if (lastLandingSoundTime == Time.time)
				{
					continue;
				}
			
				if(symbols == null)
				{
					symbols = ReelManagerView.instance.GetSymbols(index);
				}
			
				// Each custom sound whose symbol is on the reel plays once, through the audio
				// callbacks.
				for (int i = 0, j = reelSpinList._customLandingSounds.Length; i < j; ++i)
				{
					for (int k = 0; k < symbols.Length; ++k)
					{
						SymbolSpriteData symbolSpriteData = symbols[k]._SpriteData;
						if (symbolSpriteData != null && symbolSpriteData._symbolValue == reelSpinList._customLandingSounds[i]._value)
						{
							AudioPlayer.instance.PlaySoundEffectForTime(reelSpinList._customLandingSounds[i]._sound, 0, AddAudioSource, RemoveAudioSource);
							lastLandingSoundTime = Time.time;
							break;
						}
					}
				}
			}
		
			if (sfxDict.ContainsKey(_sfx[x]))
			{
				bool shouldPlayRegularSound = true;
				// Under this settings flag, scatter and bonus land sounds play only when the model
				// marks the symbol important and this is not a quick stop.
				if (GameSettings.instance._isSegaOrAtlanta)
				{
					if (_sfx[x] == ReelSpinSFX.ScatterLand || _sfx[x] == ReelSpinSFX.BonusLand)
					{
						bool isImportant = SlotMachine.instance._model.HasImportantLandingSymbol(index, (_sfx[x] == ReelSpinSFX.ScatterLand) ? SymbolValue.Hi_Scatter : SymbolValue.Hi_Bonus);
					
						if (_quickStop || !isImportant)
						{
							shouldPlayRegularSound = false;
						}
					}
				}

				if (shouldPlayRegularSound)
				{
					List<FCSoundClip> soundClips = sfxDict[_sfx[x]];
					if (soundClips != null)
					{
						if (soundClips.Count > 0)
						{
							// Counted sounds pick by prior count, capped at the last clip: count 4
							// with 3 clips plays index 2; other sounds pick at random.
							int indexToUse = countToUse != -1 ? Mathf.Min(countToUse, soundClips.Count - 1) : UnityEngine.Random.Range(0, soundClips.Count);
							FCSoundClip clip = soundClips[indexToUse];
			
							if (clip != null && clip._audioClip != null)
							{
								// Looping clips play only when there is a positive duration.
								if (!clip._looping || _sfxTime > 0)
								{
									// Only the normal reel stop uses the configured reel-stop
									// volume.
									float volume = (_sfx[x] == ReelSpinSFX.NormalReelStop) ? GameSettings.instance._soundSettings._reelStopVolume : 1;
									// Looping for the full duration is tied to one sequence name.
									bool loopForTime = currentSequence.name == "WildDuelSuspense";
									AudioPlayer.instance.PlaySoundEffectForTime(clip, _sfxTime, AddAudioSource, RemoveAudioSource , volume, loopForTime);
								}
							}
						}
					}
				}
			}
			else if (this._sfx[x] == ReelSpinSFX.ThemeLaughingHead		&& CustomLightsUiSetup.useLaughingHead) 
			{
				// Missing clips are reported only for these two theme sounds, and only when their
				// feature is enabled.
				ZENLANIX.Debug.LogError("NO SFX found for ID: " + this._sfx[x]);
			}
			else if (this._sfx[x] == ReelSpinSFX.ThemeReelAnimation		&& CustomLightsUiSetup.useReelAnimation) 
			{
				ZENLANIX.Debug.LogError("NO SFX found for ID: " + this._sfx[x]);
			}
		}		
	}
	
	public bool GetRandomCutTime()
	{
		bool hasRandomCut = false;
		return hasRandomCut;
	}
	
	/// <summary>
	/// Sets _cutTime from a name-keyed table, or else from a RandomCutInfo shared by every reel
	/// using the same name, so those reels cut together.
	/// </summary>
	public void OverrideCutTime(string name, int reelId, ReelSpinInfoContainer reelSpinInfos, Dictionary<string, float> cutTimes)
	{
		if (cutTimes != null && cutTimes.Count > 0)
		{
			if (cutTimes.ContainsKey(name))
			{
				_cutTime = cutTimes[name];
				if (!SlotMachine.instance._simulatorSkipLogs)
				{
					ZENLANIX.Debug.Log("CutTime.OverrideCutTime1: reel=" + reelId + ", cutTime=" + _cutTime.ToString("N2"));
				}
				// A cut longer than the spin is reset to zero.
				if (_cutTime > _totalTime)
				{
					ZENLANIX.Debug.LogError("THIS SHOULD DEFINITELY NEVER HAPPEN");
					_cutTime = 0;
					if (!SlotMachine.instance._simulatorSkipLogs)
					{
						ZENLANIX.Debug.Log("CutTime.OverrideCutTime2: reel=" + reelId + ", cutTime=" + _cutTime.ToString("N2"));
					}
				}
			}
			else
			{
				// A name missing from a non-empty table leaves _cutTime unchanged.
				ZENLANIX.Debug.LogError("THIS SHOULD ALSO DEFINITELY NEVER HAPPEN");
			}
		}
		else
		{
			RandomCutInfo randomCutInfo = null;
			if (reelSpinInfos._randomCutInfos == null)
			{
				reelSpinInfos._randomCutInfos = new List<RandomCutInfo>();
			}
			
			// If several entries share the name, the last one found is used.
			for (int i = 0, j = reelSpinInfos._randomCutInfos.Count; i < j; ++i)
			{
				if (reelSpinInfos._randomCutInfos[i]._name == name)
				{
					randomCutInfo = reelSpinInfos._randomCutInfos[i];
				}
			}
			
			if (randomCutInfo == null)
			{
				// The first reel to ask for a name creates its entry, passing itself and its reel
				// id.
				randomCutInfo = new RandomCutInfo(name, this, reelId);
				reelSpinInfos._randomCutInfos.Add(randomCutInfo);
			}
			
			// Only the entry's master reel rolls a new cut, while cuts remain; other reels just
			// read the current value.
			if (randomCutInfo._masterReelId == reelId && randomCutInfo.HasMoreCuts())
			{
				randomCutInfo.SetRandomCutTime();
			}
			
			_cutTime = randomCutInfo.GetCutTime();
			if (!SlotMachine.instance._simulatorSkipLogs)
			{
				ZENLANIX.Debug.Log("CutTime.OverrideCutTime3: reel=" + reelId + ", cutTime=" + _cutTime.ToString("N2"));
			}
		}
	}
}
