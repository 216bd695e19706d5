/*
 * Chooses a reel spin sequence for each slot machine spin and plays it out on the reels. A
 * sequence is expanded into one ordered list of ReelSpinInfo blocks per reel. Each head block is
 * advanced in FixedUpdate, which also starts its sfx, vfx and events, and the reel views are moved
 * in Update. The calls must come in order: Initialize hooks OnSlotMachineLoad, which loads the
 * reel spin list; SetReels allocates per-reel state; SetupSpin picks the sequence and builds
 * _reelSpinInfos; Spin starts playback. Sequence choice evaluates condition blocks against the
 * spin result, and some conditions simulate where the reels would show mid-spin to reject spins
 * that tease a better outcome. QuickStop swaps the remaining blocks for a shorter sequence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Awake reads this component into _audio, and Unity adds it automatically when the manager is
/// added.
/// </summary>
[RequireComponent(typeof(ReelSpinAudioAssistant))]
public class ReelSpinManager : MonoBehaviour
{ 
	public List<ReelSpinMovementConfiguration> _movementConfigs;

	/// <summary>
	/// These defaults are used when the active reel spin list has no quick stop sequence of its
	/// own; OnSlotMachineLoad picks one per machine.
	/// </summary>
	public ReelSpinSequence _defaultQuickStopReelSequence;
	public ReelSpinSequence _defaultQuickStopReelSequenceFreeSpins;
	public ReelSpinSequence _defaultQuickStopReelSequenceSpecialSpins;
	public ReelSpinList _defaultReelSpinList;
	/// <summary>
	/// Set on every machine load from the theme, then GameSettings, then _defaultReelSpinList.
	/// Sequence choice, condition checks and cutting all read it, so a machine must be loaded
	/// before spins are built.
	/// </summary>
	public ReelSpinList _reelSpinList { get; set; }
	/// <summary>
	/// Sequences actually used by QuickStop. The special-spins one is only assigned in
	/// OnSlotMachineLoad and may stay null, which QuickStop checks.
	/// </summary>
	private ReelSpinSequence _quickStopReelSequence;
	private ReelSpinSequence _quickStopReelSequenceFreeSpins;
	private ReelSpinSequence _quickStopReelSequenceSpecialSpins;
	/// <summary>
	/// Fallback sequence for the gameplay simulator, for modes with no matching sequence, and for a
	/// build that yields no reel lists.
	/// </summary>
	public ReelSpinSequence _defaultSpin;
	public List<ReelSpinSequence> _globalTestSequences;
	public ReelSpinSequence _defaultTestSequence;
	public enum ReelSpinManagerMode
	{
		Disabled,
		UseGlobalTestSequences,
		UseDefaultTestSequence,
		UseModeFromGameSettings,
		UseNewListTech,
		UseServerSpins,
		SetModeBasedOnServerSpins
	}
	public ReelSpinManagerMode _reelSpinManagerMode;
	/// <summary>
	/// Resolves the mode actually used. Only UseModeFromGameSettings defers to GameSettings, and a
	/// GameSettings value of SetModeBasedOnServerSpins becomes UseServerSpins or UseNewListTech
	/// from ServerSpinsManager.UseServerSpins. For example, local mode UseModeFromGameSettings,
	/// settings SetModeBasedOnServerSpins and server spins off gives UseNewListTech.
	/// </summary>
	public ReelSpinManagerMode _ReelSpinManagerMode 
	{
		get 
		{
			if(_reelSpinManagerMode == ReelSpinManagerMode.UseModeFromGameSettings)
			{
				if(GameSettings.instance._reelSpinManagerMode == ReelSpinManagerMode.SetModeBasedOnServerSpins)
				{
					
					if(ServerSpinsManager.UseServerSpins)
					{
						return ReelSpinManagerMode.UseServerSpins;
					}
					return ReelSpinManagerMode.UseNewListTech;
				}
				return GameSettings.instance._reelSpinManagerMode;
			}
			return _reelSpinManagerMode;
		}
	}

	public ReelSpinConditionBlockContainer _simulatorConditions;
	[Header("Riley test shit")]
	public bool _reelSpinResultsWriterLogging;
	public bool _useSameRand;
	public bool _runDynamicTuningSimulation;
	public int _dynamicTuningManagerSimMin = 2;
	public int _dynamicTuningManagerSimMax = 20;
	public int _dynamicTuningManagerSimRuns = 100;
	/// <summary>
	/// Maps a configured vfx to its replacement for the loaded machine. It is rebuilt on each load,
	/// and ActivateVfx swaps an entry before using it.
	/// </summary>
	private Dictionary<ReelSpinVFXConfiguration, ReelSpinVFXConfiguration> _vfxOverrides;
	public event System.Action OnReelSpinManagerSetUpForMachine;
	public event System.Action OnQuickStop;
    /// <summary>
    /// Raised with the reel index and the total time left in that reel's block list, so a listener
    /// can size the animation to the remaining spin.
    /// </summary>
    public event System.Action<int, float> PlayNudgeAnimation;
	public event System.Action<int, float> PlaySingleReelRespinAnimation;
	public event System.Action PlayRespinAnimation;
	public event System.Action PlayAnticipationAnimation;
	/// <summary>
	/// Raised when a block starts outside the simulator, with the reel index and that block's
	/// replacement symbol.
	/// </summary>
	public event System.Action<int, SymbolValue> OnPerReelReplacement;
	/// <summary>
	/// True while any reel still has blocks. It gates FixedUpdate and Update, Spin sets it, and
	/// CheckEndOfSpin clears it once all lists are empty.
	/// </summary>
	private bool _spinning;

	public static ReelSpinManager instance;
	private SlotMachineModel _slotMachineModel;
	private SymbolCollectionManagerModel _symbolCollectionManagerModel;
	/// <summary>
	/// Two counters passed by ref into each block's PlaySFX so sound logic can track scatter
	/// landings across reels. They are zeroed in SetupSpin and replaced in SetReels.
	/// </summary>
	private int[] _scatterCount = new int[2];
	/// <summary>
	/// Passed by ref to PlaySFX to space landing sounds across reels. It is reset to -1 at the
	/// start of each spin.
	/// </summary>
	private float _lastLandingSoundTime = -1f;
	public ReelSpinAudioAssistant _audio { get; private set; }
	/// <summary>
	/// Indexed the same way as _reelSpinInfos: entry i is the view driven by list i.
	/// </summary>
	public ReelController[] _reels { get; set; }
	/// <summary>
	/// One list per reel. Index 0 of each list is the active block, and UpdateReel removes it when
	/// its time runs out. An empty list means that reel has finished.
	/// </summary>
	public List<List<ReelSpinInfo>> _reelSpinInfos { get; set; }
	private int _numReels;
	/// <summary>
	/// Counts bounce-stop blocks that have started this spin. When it equals the reel count,
	/// CanQuickStop reports false.
	/// </summary>
	private int _bounceStopCounter;
	public bool _midSpinLogging;
	/// <summary>
	/// In hardcore mid-spin checks, a candidate stop is ignored when any reel that differs from the
	/// real result shows one of these symbols, unless the list sets _powerfulSymbolOverride.
	/// </summary>
	private readonly SymbolValue[] _powerfulSymbols 
	= new SymbolValue[]
	{
		SymbolValue.Mid7,
		SymbolValue.Hi_Wild,
		SymbolValue.Hi_Scatter,
		SymbolValue.Hi_Bonus
	};

	/// <summary>
	/// Five flag slots, reset to 2 in SetupSpin. Blocks with a positive flag overwrite the slot
	/// while ParseSpinBlocks runs, and conditions with a positive flag require an exact match.
	/// Blocks parsed earlier therefore affect the conditions of blocks parsed later in the same
	/// build.
	/// </summary>
	private int[] _globalFlags;

	[HideInInspector]
	public ReelSpinSequence _forcedReelSpinSequence;
	[HideInInspector]
	public double _noSequenceFound;
	[HideInInspector]
	public double _noSequenceFoundNoRatio;
	[HideInInspector]
	public bool _useReelSpinResultsWriter;
	/// <summary>
	/// Source for GetRandomPercent. Subsequence and weighted picks use Brain.instance._rnd
	/// directly, and percent-chance conditions use the secure generator.
	/// </summary>
	private UnityRandom _rand;

	private void Awake()
	{
		_audio = GetComponent<ReelSpinAudioAssistant>();
		if (_audio == null)
		{
			FC.Debug.LogError("ReelSpinAudioAssistant is required");
		}
	}

	void Start ()
	{
		// The first manager to start becomes the shared instance; any later one leaves it
		// unchanged.
		if(instance == null)
		{
			instance = this;
		}
		_useSameRand = false;
		if(_useSameRand)
		{
			_rand = new UnityRandom(5);
		}
		else
		{
			_rand = Brain.instance._rnd;
		}
		// Created before Initialize subscribes to machine loads, because OnSlotMachineLoad clears
		// and fills it.
		_vfxOverrides = new Dictionary<ReelSpinVFXConfiguration, ReelSpinVFXConfiguration>();
		_quickStopReelSequence = _defaultQuickStopReelSequence;
		_quickStopReelSequenceFreeSpins = _defaultQuickStopReelSequenceFreeSpins;
		StartCoroutine(Initialize());
	}

	public void BuildMovementConfigDict(ReelSpinMovementConfiguration[] movementConfigOverrides)
	{

	}

	/// <summary>
	/// Waits a frame at a time until the audio player, its global audio, the slot machine and its
	/// model all exist. Only then does it subscribe to machine loads and add the debug buttons.
	/// </summary>
	private IEnumerator Initialize()
	{
		while(AudioPlayer.instance == null || AudioPlayer.instance._globalAudio == null
			|| SlotMachine.instance == null || SlotMachine.instance._model == null)
		{
			yield return 1;
		}
		SlotMachine.instance.OnLoad += OnSlotMachineLoad;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
		_audio.SetupSoundDict();
		// Static hooks shared by every ReelSpinInfo, pointed at this manager's audio assistant.
		ReelSpinInfo.AddAudioSource = _audio.AddAudioSource;
		ReelSpinInfo.RemoveAudioSource = _audio.RemoveAudioSource;
	}

	/// <summary>
	/// Adds one debug button per distinct stats name in the spin doctor list, so entries that share
	/// a name produce a single button. Each delegate captures its own spinName because the variable
	/// is declared inside the loop.
	/// </summary>
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		if (_reelSpinList == null)
		{
			return;
		}
		if (_reelSpinList._spinDoctorList != null && _reelSpinList._spinDoctorList.Length > 0)
		{
			List<string> addedDebugSpinButtons = new List<string>();
			for (int i = 0; i < _reelSpinList._spinDoctorList.Length; i++)
			{
				string spinName = _reelSpinList._spinDoctorList[i]._sequence._statsName;
				if (addedDebugSpinButtons.Contains(spinName))
				{
					continue;
				}
				buttons.Add(debug.AddButton("RSM Spin:\n" + spinName, delegate 
				{
					h.ForceSpinSequence(spinName);
				}, true));
				addedDebugSpinButtons.Add(spinName);
			}
		}
	}

	/// <summary>
	/// Rebinds the manager to a newly loaded machine. It resolves the spin list, movement
	/// overrides, quick stop sequences, vfx overrides and VO pack, rebuilds the sound dictionary,
	/// and only then raises OnReelSpinManagerSetUpForMachine so listeners see a ready manager.
	/// </summary>
	private void OnSlotMachineLoad(SlotMachineThemeConfig themeConfig)
	{
		_reelSpinList = themeConfig._reelSpinList;
		_numReels = themeConfig._reelsConfig._NumReels;
		if (_reelSpinList == null)
		{
			// by default select the default
			_reelSpinList = GameSettings.instance._defaultReelSpinList ?? _defaultReelSpinList;
			if (_reelSpinList == null)
			{
				FC.Debug.LogError("ERROR! NO REEL SPIN LIST SET FOR THEME!");
			}
		}
		// The spin list's own movement overrides win when non-empty; otherwise the theme's reel
		// config overrides are used.
		if (_reelSpinList._movementConfigOverrides != null && _reelSpinList._movementConfigOverrides.Length > 0)
		{
			BuildMovementConfigDict(_reelSpinList._movementConfigOverrides);
		}
		else
		{
			BuildMovementConfigDict(themeConfig._reelsConfig._OverrideMovementConfigs);
		}
		_slotMachineModel = SlotMachine.instance._model;
		_symbolCollectionManagerModel = SlotMachine.instance._model._symbolCollectionManagerModel;
		// Each quick stop kind falls back to its inspector default when the list does not define
		// one.
		_quickStopReelSequence = _reelSpinList._quickStop ?? _defaultQuickStopReelSequence;
		_quickStopReelSequenceFreeSpins = _reelSpinList._quickStopFreeSpins ?? _defaultQuickStopReelSequenceFreeSpins;
		_quickStopReelSequenceSpecialSpins =_reelSpinList._quickStopSpecialSpins ?? _defaultQuickStopReelSequenceSpecialSpins;
		_vfxOverrides.Clear();
		if (_reelSpinList._vfxOverrides != null)
		{
			// Pairs with a null side are logged and skipped. A second pair with the same old vfx
			// makes Dictionary.Add throw.
			foreach (var vfxOverride in _reelSpinList._vfxOverrides)
			{
				if (vfxOverride._oldVfx == null || vfxOverride._newVfx == null)
				{
					FC.Debug.LogError("ReelSpinManager: Null Vfx found in Vfx Override List");
					continue;
				}
				_vfxOverrides.Add(vfxOverride._oldVfx, vfxOverride._newVfx);
			}
		}

		// The VO pack is chosen per theme before the sound dictionary is rebuilt, so the
		// dictionary can see the new pack.
		AudioPlayer.instance._globalVo = AudioPlayer.instance._globalAudio.GetVoPack(themeConfig._voPack);
		_audio.SetupSoundDict();
		if(OnReelSpinManagerSetUpForMachine != null)
		{
			OnReelSpinManagerSetUpForMachine();
		}
	}

	/// <summary>
	/// Symbols a block passes in the given time, rounded to the nearest whole number, and 0 for
	/// blocks that do not pass symbols. For example, 12 symbols per second over 0.45 s gives 5.4,
	/// which rounds to 5. A negative speed gives a negative count.
	/// </summary>
	private int GetSymbolsToPass(ReelSpinInfo info, float time)
	{
		if (!info.DoesPassSymbols())
		{
			return 0;
		}
		return Mathf.RoundToInt(info._symbolsPerSecond * time);
	}

	/// <summary>
	/// Sums the unplayed time of every block. For example, blocks of 1.0 s with 0.4 s played and
	/// 0.5 s unplayed give 1.1 s.
	/// </summary>
	private float InfosTimeRemaining(List<ReelSpinInfo> infos)
	{
		float value = 0f;
		for (int i = 0, n = infos.Count; i < n; i++)
		{
			ReelSpinInfo info = infos[i];
			value += (info._totalTime - info._elapsedTime);
		}
		return value;
	}

	public bool HasSpinWithName(string name)
	{
		return _reelSpinList.HasSpinWithName(name);
	}

	public bool CanQuickStop()
	{
		// Quick stop is blocked only while the counter equals the reel count;
		// CheckDisableQuickStop resets it when a symbol-passing block starts afterwards.
		return _bounceStopCounter != _reels.Length;
	}

	/// <summary>
	/// Sums the block times of a single reel sequence. Multi-sequence choice and conditions are not
	/// considered here.
	/// </summary>
	public float GetSequenceTime(SingleReelSequence sequence)
	{
		float time = 0f;
		for (int i = 0; i < sequence._spinBlocks.Length; i++)
		{
			time += sequence._spinBlocks[i].GetTime();
		}
		return time;
	}

	/// <summary>
	/// Replaces the rest of each eligible reel's spin with the quick stop sequence. It returns true
	/// if at least one reel changed, and false without touching anything when quick stop is
	/// disabled or the current sequence blocks it.
	/// </summary>
	public bool QuickStop(FullSpinData fullSpinData)
	{
		if (!CanQuickStop() || _currentSequence._blockQuickStop)
		{
			return false;
		}
		// Uses the free-spins quick stop only when the previous spin count is positive and the
		// machine is free spinning or has won free spins. The special-spins one, when set, takes
		// precedence during special spins.
		ReelSpinSequence quickStopSequence = SlotMachine.instance._prevNumFreeSpins > 0 && SlotMachine.instance._isFreeSpinningOrWonFreeSpins ? _quickStopReelSequenceFreeSpins : _quickStopReelSequence;
		if (SlotMachine.instance.IsSpecialSpinning() && _quickStopReelSequenceSpecialSpins != null)
		{
			quickStopSequence = _quickStopReelSequenceSpecialSpins;
		}
		ReelSpinInfoContainer container;
		// For a sequence with a base part, the quick stop is built as the base override, so the
		// current sequence's own reel blocks follow it. Those blocks come back marked
		// _postBaseSequence.
		if (_currentSequence._baseSequence != null)
		{
			ReelSpinSequence seqToUse = quickStopSequence;
			container = CreateReelSpinInfo(_currentSequence, fullSpinData, null, false, seqToUse);
		}
		else
		{
			container = CreateReelSpinInfo(quickStopSequence, fullSpinData);
		}
		// Reel 0's quick stop length is used as the threshold for every reel.
		float quickStopTimeRemaining = InfosTimeRemaining(container._fullInfoLists[0]);
		FC.Debug.Log("RSM: Quick stopping!");
		bool quickStopped = false;
		for (int i = 0; i < _reelSpinInfos.Count; i++)
		{
			if (_reelSpinInfos[i] != null && _reelSpinInfos[i].Count > 0)
			{
				ReelSpinInfo reelInfo = _reelSpinInfos[i][0];
				float reelInfoTimeLeft = InfosTimeRemaining(_reelSpinInfos[i]);
				// A reel that will finish sooner than the quick stop is left alone. For example,
				// with a 0.8 s quick stop, a reel with 0.3 s left keeps its blocks, and one with
				// 2.5 s left is replaced.
				if (reelInfoTimeLeft < quickStopTimeRemaining)
				{
					continue;
				}
				// A reel whose only remaining block does not pass symbols, such as a final bounce,
				// is already stopping and is left alone.
				if (_reelSpinInfos[i].Count == 1 && !reelInfo.DoesPassSymbols())
				{
					continue;
				}
				// Blocks from the part after a base sequence are never cut short.
				if (reelInfo._postBaseSequence)
				{
					continue;
				}
				reelInfo.DoQuickStop();
				// A base filler only pads time, so the quick stop length is added to it instead of
				// replacing anything.
				if (reelInfo._baseFiller)
				{
					reelInfo._totalTime += quickStopTimeRemaining;
				}
				else
				{
					// The active block is kept at the head so its progress carries on, and
					// everything after it is dropped. It is followed by the quick stop blocks for
					// this reel, each flagged _quickStop.
					List<ReelSpinInfo> newInfos = new List<ReelSpinInfo>();
					newInfos.Add(reelInfo);
					for (int j = 0; j < container._fullInfoLists[i].Count; j++)
					{
						ReelSpinInfo info = container._fullInfoLists[i][j];
						info._quickStop = true;
						newInfos.Add(info);
					}
					_reelSpinInfos[i] = newInfos;
				}
				quickStopped = true;
			}
		}
		// Sounds are stopped and OnQuickStop is raised only when some reel was actually changed.
		if (quickStopped)
		{
			_audio.StopAllSfx();
			if (OnQuickStop != null)
			{
				OnQuickStop();
			}
		}
		return quickStopped;
	}

	/// <summary>
	/// Returns true in every mode; for Disabled it also logs an error.
	/// </summary>
	public bool Enabled()
	{
		if(_ReelSpinManagerMode == ReelSpinManagerMode.Disabled)
		{
			FC.Debug.LogError("RSM is set to disabled BUT YOU CAN'T DO THAT ANYMORE");
		}
		return true;
	}

	/// <summary>
	/// Runs once per block when it first advances. The bounce-stop bookkeeping happens even in the
	/// gameplay simulator, while sound, vfx and replacement events are skipped there.
	/// </summary>
	private void ActivateReelSpinBlock(ReelSpinInfo info, ReelController reel, int index)
	{
		CheckDisableQuickStop(info);
		if (!SlotMachine.instance._gameplaySimulator)
		{
			if (info._sfx != null && info._sfx.Count > 0)
			{
				info.PlaySFX(index, _reelSpinList, _currentSequence, ref _scatterCount, ref _lastLandingSoundTime);
			}
			ActivateVfx(info, reel, index);
			if (OnPerReelReplacement != null)
			{
				OnPerReelReplacement(index, info._perReelReplacement);
			}
		}
	}

	/// <summary>
	/// Sends a block's vfx to the reels and raises the matching animation events. Per-reel vfx
	/// entries are split so entry j goes to reel j. The list is a copy, so appending to it never
	/// changes info._vfx. A block with no vfx still calls SetReelVFX, with an empty list.
	/// </summary>
	private void ActivateVfx(ReelSpinInfo info, ReelController reel, int index)
	{
		// collect vfx
		List<ReelSpinVFXConfiguration> vfx = new List<ReelSpinVFXConfiguration>();
		if (info._vfx != null)
		{
			for (int i = 0, n = info._vfx.Count; i < n; i++)
			{
				vfx.Add(info._vfx[i]);
			}
		}

		// activate vfx
		List<ReelSpinVFXConfiguration> vfxList = vfx;
		if (vfxList != null && vfxList.Count > 0)
		{
			// n is read once, so per-reel entries appended below for this reel are not visited by
			// this loop. They are not overridden and raise no events, but they are included in the
			// final SetReelVFX call.
			for (int i = 0, n = vfxList.Count; i < n; i++)
			{
				if ((vfxList[i] != null))
				{
					if (_vfxOverrides.ContainsKey(vfxList[i]))
					{
						vfxList[i] = _vfxOverrides[vfxList[i]];
					}

					// if reel vfx, build per reel vfx list to send to all reels
					if (vfxList[i].HasReelVFX)
					{
						ReelSpinVFXConfiguration[] reelVfx = vfxList[i]._reelVfx;
						// When there are fewer reels than per-reel vfx entries, the whole per-reel
						// split is skipped after logging. The entry's own events below still fire.
						if (_reels.Length < reelVfx.Length)
						{
							FC.Debug.LogError("HUGE ERROR! NOT ENOUGH REELS FOR THIS REEL VFX BLOCK! " + vfxList[i].name);
						}
						else
						{
							for (int j = 0, m = reelVfx.Length; j < m; j++)
							{
								if (reelVfx[j] != null)
								{
									// The entry for this block's own reel joins this reel's list.
									// Every other reel gets a one-item list right away.
									if (_reels[j] == reel)
									{
										vfxList.Add(reelVfx[j]);
									}
									else
									{
										List<ReelSpinVFXConfiguration> list = new List<ReelSpinVFXConfiguration>();
										list.Add(reelVfx[j]);
										_reels[j].SetReelVFX(list);
									}
								}
							}
						}
					}

					// Anticipation can fire together with one of the three animation types below.
					// Only one of those three fires per entry, because they are checked as an
					// else-if chain.
					if (vfxList[i]._type != ReelSpinVFXConfiguration.ReelSpinVfxType.None && vfxList[i]._anticipationOn && PlayAnticipationAnimation != null)
					{
						PlayAnticipationAnimation();
					}
					if (vfxList[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.NudgeAnimation && PlayNudgeAnimation != null)
					{
						PlayNudgeAnimation(index, InfosTimeRemaining(_reelSpinInfos[index]));

					}
                    else if (vfxList[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.RespinAnimation && PlayRespinAnimation != null)
					{
						PlayRespinAnimation();
					}
                    else if (vfxList[i]._type == ReelSpinVFXConfiguration.ReelSpinVfxType.SingleReelRespinAnimation && PlaySingleReelRespinAnimation != null)
					{
						PlaySingleReelRespinAnimation(index, InfosTimeRemaining(_reelSpinInfos[index]));
					}
				}
			}
		}
		reel.SetReelVFX(vfxList);
	}

	/// <summary>
	/// Advances reel reelId's head block by elapsedTime. It starts the block on its first tick,
	/// performs a cut when the cut time passes, and removes the block when it ends, carrying any
	/// excess time into the next block. The end-of-spin check runs only on the outer call; the
	/// recursive call passes false.
	/// </summary>
	private void UpdateReel(float elapsedTime, int reelId, bool checkForEndOfSpin = true)
	{
		List<ReelSpinInfo> infoList = _reelSpinInfos[reelId];
		ReelController reel = _reels[reelId];
		if (infoList.Count > 0 && elapsedTime > 0f)
		{
			ReelSpinInfo info = infoList[0];
			// if needed, activate sound effects and vfx
			if (!reel.IsLocked())
			{
				if (!info._started)
				{
					ActivateReelSpinBlock(info, reel, reelId);
					info._started = true;
				}
				info._elapsedTime += elapsedTime;
				// Cut: the view is first moved to exactly the cut time, then snapped to _setPos,
				// which DealWithCutting computed so the reel still lands on its final index.
				// Elapsed time is then restored, and the cut fields are cleared.
				if (info.WillCut() && info._elapsedTime >= info._cutTime)
				{
					if (info._setPos < 0)
					{
						FC.Debug.LogError("INFO'S SET POSITION IS NOT SET RIGHT! THIS IS A BIG PROBLEM!");
					}
					float leftover = info._elapsedTime;
					info._elapsedTime = info._cutTime;
					SpinViewReel(info, reel);
					reel.SetPosition(info._setPos);
					info._elapsedTime = leftover;
					info._cutTime = 0f;
					info._cut = false;
				}
				float overFlow = 0f;
				// Overflow example: a 0.02 s tick with 0.005 s left leaves 0.015 s. The block is
				// removed after its final view move, and the recursive call spends the 0.015 s on
				// the next block.
				if (info._elapsedTime >= info._totalTime)
				{
					overFlow += (info._elapsedTime - info._totalTime);
					info._elapsedTime = info._totalTime;
					infoList.Remove(info);
					SpinViewReel(info, reel);
				}
				if (overFlow > 0f && infoList.Count > 0)
				{
					UpdateReel(overFlow, reelId, false);
				}
			}
			else if (checkForEndOfSpin)
			{
				// REEL IS LOCKED BECAUSE IT HIT A SCATTER OR SOMETHING! Stop all sound? Stop all events?
				if (reelId == 0 || _reelSpinInfos[reelId - 1].Count == 0)
				{
					// clear all remaining vfx, specifically frames ones
					for (int i = 0; i < infoList.Count; i++)
					{
						ActivateVfx(infoList[i], reel, reelId);
					}
					infoList.Clear();
				}
			}
			// With the list empty, the reel view is told it stopped, and the manager checks
			// whether every reel is done.
			if (checkForEndOfSpin && infoList.Count == 0)
			{
				// silence all reel vfx
				reel.ReelHasStopped();
				CheckEndOfSpin();
			}
		}
	}

	//Fixes issue where blocks with a defined time at the end would visually jump at the end. Must happen in multiples
	//of final reel offset to maintain visual correctness
	public void OffsetFinalReelCut(int reelId, int offset)
	{
		// Scans from the last block backwards and shifts only the last cut block's snap position.
		// The position is wrapped into the reel length; for example, 30 plus 5 on a 32-symbol reel
		// gives 3.
		List<ReelSpinInfo> singleReelInfos = _reelSpinInfos[reelId];
		for (int i = singleReelInfos.Count - 1; i >= 0; i--)
		{
			ReelSpinInfo info = singleReelInfos[i];
			if (info.WillCut()) 
			{
				info._setPos += offset;
				int reelLength = _symbolCollectionManagerModel.GetReelLength(reelId);
				info._setPos = HelperMethods.Mod(info._setPos, reelLength);
				break;
			}
		}

		if(singleReelInfos[0]._quickStop)
		{
			FC.Debug.Log("stop here");
		}
	}

	/// <summary>
	/// The distance is the gap between where the block should be now and how far it has already
	/// moved. Calling this every Update frame is therefore idempotent between FixedUpdate steps:
	/// after the first call a frame adds nothing until time advances.
	/// </summary>
	private void SpinViewReel(ReelSpinInfo info, ReelController reel)
	{
		if (!reel.IsLocked())
		{
			float distance = GetDistanceToMove(info);
			if(distance != 0)
			{
				info._elapsedDistance += distance;
				reel.Spin(distance, info._symbolsPerSecond);
			}
		}
	}

	/// <summary>
	/// Counts bounce-stop blocks as they start. Once the count reaches the reel count, the next
	/// symbol-passing block to start resets it to 0, which allows quick stop again. For example,
	/// with 5 reels, after five bounce stops a following spinning block re-enables it.
	/// </summary>
	private void CheckDisableQuickStop(ReelSpinInfo info)
	{
		if (info._movement == ReelSpinMovement.BounceStop || info._movement == ReelSpinMovement.ReverseBounceStop)
		{
			_bounceStopCounter++;
		}
		if (!CanQuickStop() && info.DoesPassSymbols())
		{
			_bounceStopCounter = 0;
		}
	}
	/// <summary>
	/// Leaves _spinning true if any reel still has blocks, and false otherwise.
	/// </summary>
	private void CheckEndOfSpin()
	{
		_spinning = false;
		for (int i = 0; i < _reelSpinInfos.Count; i++)
		{
			if (_reelSpinInfos[i].Count > 0)
			{
				_spinning = true;
				return;
			}
		}
	}

	private void FixedUpdate()
	{
		if (_spinning)
		{
			for (int i = 0, n = _reelSpinInfos.Count; i < n; i++)
			{
				// The simulator uses 10-second steps, so each block usually finishes in one tick
				// and the overflow recursion runs through the list quickly.
				if (SlotMachine.instance._gameplaySimulator)
				{
					UpdateReel(10f, i);
				}
				else
				{
					UpdateReel(Time.fixedDeltaTime, i);
				}
			}
		}
	}

	private void Update()
	{
        if (_spinning)
        {
            for (int i = 0, n = _reelSpinInfos.Count; i < n; i++)
            {
				List<ReelSpinInfo> infoList = _reelSpinInfos[i];
				if(infoList.Count > 0)
				{
					SpinViewReel(infoList[0], _reels[i]);
				}
            }
        }
    }

	/// <summary>
	/// Returns the target position at the block's elapsed time minus _elapsedDistance, which is the
	/// delta to apply. Linear movements target speed times time; for example, 10 symbols per second
	/// at 0.3 s with 2.5 already moved returns 0.5. Curve movements scale the curve, sampled at
	/// elapsed over total time, by _symbolsPerSecond. Bounce stops and breathe-up negate that
	/// value.
	/// </summary>
	private float GetDistanceToMove(ReelSpinInfo info)
	{
		ReelSpinMovementConfiguration config = info._config;
		float currentPosition = info._elapsedDistance;
		float timeSinceStart = info._elapsedTime;
		float timeRatio = info._elapsedTime / info._totalTime;
		float amountToMove = 0f;
		AnimationCurve curve = null;
		switch (info._movement)
		{
			case ReelSpinMovement.Rumble:
				// Rumble samples a repeating curve. The phase is elapsed time plus
				// _symbolsPerSecond, wrapped into one _timePerCycle, and the result is scaled by
				// the config's _additionalParameter. When the block ends, it returns minus the
				// distance moved, which brings the reel back to where the rumble began.
				if (timeRatio < 1f)
				{
					float offsetTime = timeSinceStart + info._symbolsPerSecond;
					while (offsetTime > config._timePerCycle)
					{
						offsetTime -= config._timePerCycle;
					}
					float cycleRatio = offsetTime / config._timePerCycle;
					return (config._movementCurve.Evaluate(cycleRatio) * config._additionalParameter) - info._elapsedDistance;
				}
				else
				{
					// end rumble
					return -currentPosition;
				}
			case ReelSpinMovement.Normal:
			case ReelSpinMovement.Reverse:
			case ReelSpinMovement.Sync:
			case ReelSpinMovement.Cascading:
			case ReelSpinMovement.ReverseSync:
				amountToMove = info._symbolsPerSecond * timeSinceStart - info._elapsedDistance;
				return amountToMove;
			case ReelSpinMovement.BreatheUp:
			case ReelSpinMovement.BounceStop:
			case ReelSpinMovement.ReverseBounceStop:
				curve = config._movementCurve;
				amountToMove = -curve.Evaluate(timeRatio) * info._symbolsPerSecond - info._elapsedDistance;
				return amountToMove;
			case ReelSpinMovement.Nudge:
			case ReelSpinMovement.ReverseNudge:
				curve = config._movementCurve;
				amountToMove = ((curve.Evaluate(timeRatio) * info._symbolsPerSecond) - info._elapsedDistance);
				return amountToMove;
			case ReelSpinMovement.None:
				return 0;
			default:
				FC.Debug.LogError("No reel spin movement found for: " + info._movement);
				return 0f;
		}
	}

	/// <summary>
	/// Symbols passed from the start of the list up to the given time: whole blocks count in full,
	/// and the block containing the time counts up to it. For example, blocks of 1.0 s at 10
	/// symbols per second and 2.0 s at 20, at 1.5 s, give 10 plus 10, which is 20.
	/// </summary>
	public int GetSymbolsFromStartAtTime(List<ReelSpinInfo> infoList, float time)
	{
		float sum = 0f;
		int symbols = 0;
		for (int i = 0; i < infoList.Count; i++)
		{
			ReelSpinInfo info = infoList[i];
			if (sum + info._totalTime > time)
			{
				symbols += GetSymbolsToPass(info, time - sum);
				return symbols;
			}
			else
			{
				symbols += GetSymbolsToPass(info, info._totalTime);
			}
			sum += info._totalTime;
		}
		return symbols;
	}

	/// <summary>
	/// Symbols still to pass from the given time to the end of the list. The block containing the
	/// time counts from that time to its end. Later blocks count only the part after their cut
	/// time, since a cut snaps the reel. For example, with blocks of 1.0 s and 2.0 s and no cuts,
	/// time 1.5 counts 1.5 s of the second block.
	/// </summary>
	public int GetSymbolsFromEndAtTime(List<ReelSpinInfo> infoList, float time)
	{
		float endTime = 0f;
		for (int i = 0; i < infoList.Count; i++)
		{
			endTime += infoList[i]._totalTime;
		}
		int symbols = 0;
		for (int i = infoList.Count - 1; i >= 0; i--)
		{
			ReelSpinInfo info = infoList[i];
			if (endTime - info._totalTime < time)
			{
				symbols += GetSymbolsToPass(info, endTime - time);
				return symbols;
			}
			else
			{
				symbols += GetSymbolsToPass(info, info._totalTime - info._cutTime);
			}
			endTime -= info._totalTime;
		}
		return symbols;
	}

	/// <summary>
	/// Position the reel shows at that time if it is to end on its final index: the final index
	/// plus the symbols still to pass, wrapped to the reel length. Spinning steps the index
	/// downward in both of these helpers.
	/// </summary>
	public int GetReelPositionAtTimeFromEnd(ReelController reel, List<ReelSpinInfo> infoList, float time)
	{
		int symbols = GetSymbolsFromEndAtTime(infoList, time);
		int finalReelIndex = reel.GetFinalReelIndex();
		int reelLength = reel.GetLengthOfReel();
		int position = finalReelIndex + symbols;
		return HelperMethods.Mod(position, reelLength);
	}

	/// <summary>
	/// Position after playing the list from the reel's current index up to the time: the current
	/// index minus the symbols passed so far, wrapped.
	/// </summary>
	public int GetReelPositionAtTimeFromStart(ReelController reel, List<ReelSpinInfo> infoList, float time)
	{
		int symbols = GetSymbolsFromStartAtTime(infoList, time);
		int currentReelIndex = reel.GetCurrentReelIndex();
		int reelLength = reel.GetLengthOfReel();
		int position = currentReelIndex - symbols;
		return HelperMethods.Mod(position, reelLength);
	}

	/// <summary>
	/// For every block that will cut, this computes _setPos so the reel still stops on its target.
	/// The target is the next block's forced _reelPos if there is one, otherwise the final index.
	/// _setPos is that target plus the symbols passed from the cut to there. With classic cutting,
	/// a cut whose jump has the wrong parity has its speed and cut time nudged by one symbol.
	/// </summary>
	public void DealWithCutting(ReelController reel, List<ReelSpinInfo> singleReelInfo, int index)
	{
		for (int i = 0; i < singleReelInfo.Count; i++)
		{
			if (singleReelInfo[i].WillCut())
			{
				int indexEndCut = singleReelInfo.Count;
				int finalPos = reel.GetFinalReelIndex();
				for (int j = i + 1; j < singleReelInfo.Count; j++)
				{
					if (singleReelInfo[j]._reelPos >= 0)
					{
						indexEndCut = j;
						finalPos = singleReelInfo[j]._reelPos;
						break;
					}
				}
				int symbolsEndCut = 0;
				for (int j = i; j < indexEndCut; j++)
				{
					symbolsEndCut += GetSymbolsToPass(singleReelInfo[j], singleReelInfo[j]._totalTime - singleReelInfo[j]._cutTime);
				}
				int reelLength = reel.GetLengthOfReel();
				int totalEndCut = finalPos + symbolsEndCut;
				int cutPos = HelperMethods.Mod(totalEndCut, reelLength);
				singleReelInfo[i]._setPos = cutPos;
				// The estimated position at the cut starts from the reel's current index, advanced
				// past the unplayed part of the active block when a spin is already running, as
				// during a quick stop.
				int startCut = reel.GetCurrentReelIndex();
				if (_reelSpinInfos != null && _reelSpinInfos.Count > index &&
					_reelSpinInfos[index] != null && _reelSpinInfos[index].Count > 0)
				{
					ReelSpinInfo currentInfo = _reelSpinInfos[index][0];
					int currentInfoSymbols = GetSymbolsToPass(currentInfo, currentInfo._totalTime - currentInfo._elapsedTime);
					startCut = HelperMethods.Mod((startCut + currentInfoSymbols), reelLength);
				}
				int indexStartCut = 0;
				// The loop keeps overwriting, so the lowest-indexed earlier block with a positive
				// _reelPos becomes the starting point, and symbols are summed from there to the
				// cut.
				for (int j = i; j >= 0; j--)
				{
					if (singleReelInfo[j]._reelPos > 0)
					{
						indexStartCut = j;
						startCut = singleReelInfo[j]._reelPos;
					}
				}
				int symbolsStartCut = 0;
				for (int j = indexStartCut; j <= i; j++)
				{
					if (j == i)
					{
						symbolsStartCut += GetSymbolsToPass(singleReelInfo[j], singleReelInfo[j]._cutTime);
					}
					else
					{
						symbolsStartCut += GetSymbolsToPass(singleReelInfo[j], singleReelInfo[j]._totalTime);
					}
				}
				startCut = HelperMethods.Mod(startCut + symbolsStartCut, reelLength);
				bool badCut = false;
				
				// The parity rule is that the jump from the estimated position to _setPos must be
				// even. An even distance needs the start and target to share parity, and an odd
				// distance needs them to differ. For example, target 10 with 3 symbols after the
				// cut gives _setPos 13, so a start of 7 passes and a start of 8 is bad.
				if(_reelSpinList._classicCutting)
				{
					if(symbolsEndCut % 2 == 0)
					{
						if(startCut % 2 != finalPos % 2)
						{
							badCut = true;
						}
					}
					else if(symbolsEndCut % 2 == 1)
					{
						if(startCut % 2 == finalPos % 2)
						{
							badCut = true;
						}
					}
				}
				
				if (badCut)
				{
					// The block passes one more symbol in its direction of travel, and the cut
					// time is re-derived for one more symbol before the cut. For example, 20
					// symbols over 2 s with a 0.5 s cut becomes 10.5 symbols per second, with a
					// cut at 6 / 10.5, about 0.571 s.
					ReelSpinInfo cutInfo = singleReelInfo[i];
					int symbols = GetSymbolsToPass(cutInfo, cutInfo._totalTime);
					int cutSymbols = Mathf.Abs(Mathf.RoundToInt(cutInfo._symbolsPerSecond * cutInfo._cutTime));
					cutInfo._symbolsPerSecond = ((symbols > 0 ? symbols + 1 : symbols - 1) / cutInfo._totalTime);
					cutInfo._cutTime = Mathf.Abs((cutSymbols + 1) / cutInfo._symbolsPerSecond);
					cutInfo._cut = false;
				}
			}
		}
	}

	/// <summary>
	/// Appends the blocks of one reel sequence to that reel's list and adds their durations to the
	/// reel's running time. A multi-sequence first picks a random subsequence. Nested sequences are
	/// expanded in place before their parent's own block. Reels are parsed in ascending order, so
	/// the lists for lower reels are already complete here.
	/// </summary>
	private void ParseSpinBlocks(ReelSpinInfoContainer reelSpinInfoContainer, FullSpinData fullSpinData, SingleReelSequence reelSequence, int reelId, Dictionary<string, float> cutTimes = null)
	{
		if (reelSequence != null && reelSequence._spinBlocks != null)
		{
			List<ReelSpinInfo> infoList = reelSpinInfoContainer._fullInfoLists[reelId];
			float[] times = reelSpinInfoContainer._reelSpinTimes;
			SingleReelSequence seqToUse = reelSequence;
			if (reelSequence._multiSequence)
			{
				seqToUse = reelSequence.GetRandomSubSequence();
				if (seqToUse == null)
				{
					FC.Debug.LogError("THIS SHOULD NEVER HAPPEN! NULL SUBSEQUENCE!");
					seqToUse = reelSequence;
				}
			}
			for (int i = 0, n = seqToUse._spinBlocks.Length; i < n; i++)
			{
				SingleReelSequence.TimedReelSpinBlock timedBlock = seqToUse._spinBlocks[i];
				// if no conditions, we already know it is accepted
				// otherwise, check to see if the conditions are accepted and continue if necessary
				if (!AreConditionsMet(timedBlock._conditions, fullSpinData, null, reelId))
				{
					continue;
				}
				// Records this reel's time before the block as a moment at which
				// CheckMidSpinOutcomeCore tests what the reels would show.
				if (timedBlock._cancelSpinIfOutcomeHereIsBetter)
				{
					reelSpinInfoContainer.AddTimeToCheck(times[reelId]);
				}
				if (timedBlock._nestedSequence != null)
				{
					ParseSpinBlocks(reelSpinInfoContainer, fullSpinData, timedBlock._nestedSequence, reelId, cutTimes);
				}
				if (timedBlock._block == null)
				{
					continue;
				}
				ReelSpinBlock block = seqToUse._spinBlocks[i]._block;
				float time = -1f;
				if (block._useThemeSpecificOverride && _reelSpinList._customMovementConfigs != null && _reelSpinList._customMovementConfigs.Length > 0)
				{
					for (int j = 0, n2 = _reelSpinList._customMovementConfigs.Length; j < n2; j++)
					{
						time = _reelSpinList._customMovementConfigs[j]._time;
					}
				}
				float offset = 0f;
				// Offset is the total time of Normal-movement blocks on the reel to the left,
				// passed to the new ReelSpinInfo.
				if (reelId > 0)
				{
					List<ReelSpinInfo> infoListBelow = reelSpinInfoContainer._fullInfoLists[reelId - 1];
					for (int j = 0; j < infoListBelow.Count; j++)
					{
						ReelSpinInfo info = infoListBelow[j];
						if (info._movement == ReelSpinMovement.Normal)
						{
							offset += info._totalTime;
						}
					}
				}
				ReelSpinInfo reelInfo = new ReelSpinInfo(timedBlock, block._movementConfig, time, offset, reelId);
				// Only in server-spins mode does a marked block take a forced mid-spin position
				// from the server list. The per-reel counter selects the row, so with 5 reels the
				// second mark on reel 2 reads entry 1 * 5 + 2, which is 7.
				if(timedBlock._setMidSpinReelPosHere && ServerSpinsManager.UseServerSpins && _ReelSpinManagerMode == ReelSpinManagerMode.UseServerSpins)
				{
					int outcomeHere = reelSpinInfoContainer._midSpinOutcomesSet[reelId]++;
					reelInfo._reelPos = ServerSpinsManager.GetMidSpinOutcomeIndexes()[outcomeHere * _numReels + reelId];
				}
				times[reelId] += reelInfo._totalTime;

				// Sterilized early version of sync movement, needs to be validated
				if (reelInfo._movement == ReelSpinMovement.Sync || reelInfo._movement == ReelSpinMovement.ReverseSync)
				{
					// The config's _additionalParameter names the other reel as 1-based. Its
					// position comes from whatever blocks its list holds at this point.
					int otherReelId = (int)reelInfo._config._additionalParameter - 1;
					// healed!
					int otherReelInfo = GetReelPositionAtTimeFromEnd(_reels[otherReelId],
						reelSpinInfoContainer._fullInfoLists[otherReelId], times[reelId]);
					int thisReelInfo = GetReelPositionAtTimeFromStart(_reels[reelId],
						infoList, times[reelId] - reelInfo._totalTime);
					// end of healing version
					int reelLength = _reels[reelId].GetLengthOfReel();
					int symbols = 0;
					if (reelInfo._movement == ReelSpinMovement.Sync)
					{
						symbols = thisReelInfo - otherReelInfo;
					}
					else if (reelInfo._movement == ReelSpinMovement.ReverseSync)
					{
						symbols = otherReelInfo - thisReelInfo;
					}

					// The symbol gap is wrapped to non-negative. The speed is then the gap plus
					// whole turns of the reel, divided by the block time, using the first value
					// above the config's speed. For example, a gap of 7 on a 30-symbol reel, a 1 s
					// block and a config speed of 20 tries 7, then uses 37 symbols per second.
					while (symbols < 0)
					{
						symbols += reelLength;
					}
					do 
					{
						reelInfo._symbolsPerSecond = symbols / reelInfo._totalTime;
						symbols += reelLength;
					} while (reelInfo._symbolsPerSecond <= reelInfo._config.GetSymbolsPerSecond());

					if (reelInfo._movement == ReelSpinMovement.ReverseSync)
					{
						reelInfo._symbolsPerSecond = -reelInfo._symbolsPerSecond;
					}
				}

				// Cascading spin code, starts on this reel and calculates the amount of time needed to align perfectly
				// with the previous non-cascading reel spin. May still be a little buggy at low WPM during the start.

				if (reelInfo._movement == ReelSpinMovement.Cascading)
				{
					int thisReelInfo = GetReelPositionAtTimeFromStart(_reels[reelId], infoList, times[reelId] - reelInfo._totalTime);
					int finalReelIndex = _reels[reelId].GetFinalReelIndex();
					int reelLength = _reels[reelId].GetLengthOfReel();
					int symbols = thisReelInfo - finalReelIndex;
					while (symbols < 0)
					{
						symbols += reelLength;
					}
					ReelSpinMovementConfiguration config = reelInfo._config;
					times[reelId] -= reelInfo._totalTime;
					reelInfo._totalTime = symbols / config.GetSymbolsPerSecond();
					times[reelId] += reelInfo._totalTime;
					reelInfo._symbolsPerSecond = config.GetSymbolsPerSecond();
				}

				for (int g = 0; g < timedBlock._globalFlags.Length; g++)
				{
					if (timedBlock._globalFlags[g] > 0)
					{
						_globalFlags[g] = timedBlock._globalFlags[g];
					}
				}
				infoList.Add(reelInfo);
			}
		}
		else
		{
			FC.Debug.LogError("Warning! Null sequence!");
		}
	}

	/// <summary>
	/// Pads one reel to longestTime with the list's filler block when its conditions hold for that
	/// reel. Then, if the append sequence's first-block conditions hold, its blocks are parsed onto
	/// the reel. It returns the reel's time before the append sequence, or its whole time when none
	/// was added.
	/// </summary>
	private float AppendFillerAndEndSequence(ReelSpinInfoContainer reelSpinInfoContainer, FullSpinData fullSpinData, int reelId, float longestTime)
	{
		float[] times = reelSpinInfoContainer._reelSpinTimes;
		if (_reelSpinList._appendFiller != null)
		{
			// assume only one block in filler
			SingleReelSequence.TimedReelSpinBlock timedBlock = _reelSpinList._appendFiller._spinBlocks[0];
			ReelSpinBlock spinBlock = _reelSpinList._appendFiller._spinBlocks[0]._block;
			if (AreConditionsMet(timedBlock._conditions, fullSpinData, null, reelId))
			{
				ReelSpinInfo fillerInfo = new ReelSpinInfo(timedBlock, spinBlock._movementConfig, longestTime - times[reelId], 0f, reelId);
				times[reelId] += fillerInfo._totalTime;
				reelSpinInfoContainer._fullInfoLists[reelId].Add(fillerInfo);
			}
		}

		// if any conditions for end sequence are met, add it to the end
		if (_reelSpinList._appendSequence != null && 
			AreConditionsMet(_reelSpinList._appendSequence._spinBlocks[0]._conditions, fullSpinData, null, reelId))
		{
			// The returned time marks where the appended part begins. For the longest reel this
			// becomes the padding target for every other reel.
			float offset = times[reelId];
			ParseSpinBlocks(reelSpinInfoContainer, fullSpinData, _reelSpinList._appendSequence, reelId);
			return offset;
		}
		return times[reelId];
	}

	/// <summary>
	/// Builds per-reel block lists for a sequence, reusing a given container when passed one. A
	/// base sequence, or an override for it, is built first into the same container and padded so
	/// all reels finish it together. The sequence's own blocks follow it. Only the outer build does
	/// cutting, sound extension and post-base marking.
	/// </summary>
	private ReelSpinInfoContainer CreateReelSpinInfo(ReelSpinSequence sequence, FullSpinData fullSpinData, ReelSpinInfoContainer reelSpinInfoOverride = null, bool baseSequence = false, ReelSpinSequence baseSequenceOverride = null)
	{
		ReelSpinInfoContainer reelSpinInfoContainer = reelSpinInfoOverride ?? new ReelSpinInfoContainer(_reels.Length);
		List<List<ReelSpinInfo>> infoLists = reelSpinInfoContainer._fullInfoLists;
		float[] times = reelSpinInfoContainer._reelSpinTimes;
		int[] freeSpinCounts = null;
		if(sequence._baseSequence != null || baseSequenceOverride != null)
		{
			infoLists = CreateReelSpinInfo(baseSequenceOverride ?? sequence._baseSequence, fullSpinData, reelSpinInfoContainer, true)._fullInfoLists;
			// Block counts after the base part. Blocks beyond these counts are flagged
			// _postBaseSequence below, which QuickStop leaves untouched.
			freeSpinCounts = new int[infoLists.Count];
			for (int i = 0; i < infoLists.Count; i++)
			{
				freeSpinCounts[i] = infoLists[i].Count;
			}
		}
		float longestTime = -1f;
		int longestReelIndex = -1;
		for (int i = 0; i < _numReels; i++)
		{
			if (sequence._reelSequences[i] != null)
			{
				ParseSpinBlocks(reelSpinInfoContainer, fullSpinData, sequence._reelSequences[i], i, sequence._cutTimes);
				if (times[i] > longestTime)
				{
					longestTime = times[i];
					longestReelIndex = i;
				}
			}
		}
		if(baseSequence)
		{
			for (int i = 0, n = sequence._reelSequences.Count; i < n; i++)
			{
				// Base filler: pads each reel to the longest reel so every reel starts the
				// following blocks at the same moment.
				ReelSpinInfo fillerInfo = new ReelSpinInfo(longestTime - times[i]);
				fillerInfo._baseFiller = true;
				times[i] += fillerInfo._totalTime;
				infoLists[i].Add(fillerInfo);
			}
		}
		else if (sequence._canAppendSequences)
		{
			// The longest reel is padded first, and its time before its append sequence becomes
			// the target for every other reel.
			longestTime = AppendFillerAndEndSequence(reelSpinInfoContainer, fullSpinData, longestReelIndex, longestTime);
			for (int i = 0; i < _numReels; i++)
			{
				if (i != longestReelIndex)
				{
					AppendFillerAndEndSequence(reelSpinInfoContainer, fullSpinData, i, longestTime);
				}
			}
		}
		if(!baseSequence)
		{
			for (int i = 0, n = infoLists.Count; i < n; i++)
			{
				DealWithCutting(_reels[i], infoLists[i], i);
				_audio.PotentiallyExtendSounds(infoLists[i]);
				if(freeSpinCounts != null)
				{
					for (int j = freeSpinCounts[i]; j < infoLists[i].Count; j++)
					{
						infoLists[i][j]._postBaseSequence = true;
					}
				}
			}

			// fall back if empty
			if (reelSpinInfoContainer._fullInfoLists.Count == 0)
			{
				reelSpinInfoContainer = CreateReelSpinInfo(_defaultSpin, fullSpinData);
				FC.Debug.LogError(string.Format("RSM: Spin {0} Empty Sequence List. Falling back on Spin {1}",
					sequence.gameObject.name, _defaultSpin.gameObject.name));
			}
		}
		return reelSpinInfoContainer;
	}

	/// <summary>
	/// Free-spin logic for a condition; values not listed here always pass.
	/// </summary>
	private bool CheckFreeSpinCondition(ReelSpinFreeSpinEnum freeSpinType, SpinResultSummary summary)
	{
		switch (freeSpinType)
		{
			case ReelSpinFreeSpinEnum.FreeSpinning:
				return SlotMachine.instance._inFreeSpinModeOrWonFreeSpins;
			case ReelSpinFreeSpinEnum.NotFreeSpinning:
				return !SlotMachine.instance._inFreeSpinModeOrWonFreeSpins;
			case ReelSpinFreeSpinEnum.WonFreeSpins:
				return SlotMachine.instance.WonFreeSpins(summary);
			case ReelSpinFreeSpinEnum.WonMoreFreeSpins:
				return SlotMachine.instance.WonMoreFreeSpins(summary);
			default:
				return true;
		}
	}

	/// <summary>
	/// Win-type test for a condition. Types not handled pass, and BigWin requires a win ratio
	/// strictly above the list's _bigWinAmount.
	/// </summary>
	private bool CheckWinCondition(ReelSpinConditionBlock.ReelSpinCondition condition, FullSpinData fullSpinData)
	{
		ReelSpinWinTypeEnum type = condition._winType;
		switch (type)
		{
			case ReelSpinWinTypeEnum.Win:
				return fullSpinData._summary._containsAnyWin;
			case ReelSpinWinTypeEnum.TwoOfAKind:
				return fullSpinData.WonXInARow(2, true);
			case ReelSpinWinTypeEnum.FourOfAKind:
				return fullSpinData.WonXInARow(4, true);
			case ReelSpinWinTypeEnum.FiveOfAKind:
				return fullSpinData.WonXInARow(5, true);
			case ReelSpinWinTypeEnum.ThreeOfAKind:
				return fullSpinData.WonXInARow(3, true);
			case ReelSpinWinTypeEnum.WinWithSymbol:
				return fullSpinData.WonWithSymbol(condition._values[0]);
			case ReelSpinWinTypeEnum.WonBonusGame:
				return fullSpinData._summary.WonBonusGame();
			case ReelSpinWinTypeEnum.DontWin:
				return !fullSpinData._summary._containsAnyWin;
			case ReelSpinWinTypeEnum.WonFeature:
				return fullSpinData._summary.WonAnyFeature();
			case ReelSpinWinTypeEnum.BigWin:
				return fullSpinData._summary.GetWinRatio() > _reelSpinList._bigWinAmount;
		}
		return true;
	}

	/// <summary>
	/// Checks each recorded check time by computing the board the reels would show if the spin
	/// stopped there, using positions counted back from the final result. It returns false if any
	/// such board gives an outcome at least as good as the real one. Otherwise it returns true,
	/// including when no time differs from the result. payoutTotal stays -1 unless a hardcore
	/// candidate pays less than a real win.
	/// </summary>
	private bool CheckMidSpinOutcomeCore(ReelSpinSequence sequence, ReelSpinInfoContainer reelSpinInfoContainer, 
		FullSpinData fullSpinData, bool hardcore, int highestOak, out double payoutTotal)
	{
		payoutTotal = -1;
		if (reelSpinInfoContainer._timesToCheck == null || reelSpinInfoContainer._timesToCheck.Count == 0)
		{
			FC.Debug.LogError("Warning! No times to check even though we are supposed to check the entire sequence! " + sequence.name);
			return true;
		}
		List<float> times = reelSpinInfoContainer._timesToCheck;
		int[] actualReelIndexes = new int[_reels.Length];
		for (int i = 0, n = actualReelIndexes.Length; i < n; i++)
		{
			int finalReelIndex = _reels[i].GetFinalReelIndex();
			actualReelIndexes[i] = finalReelIndex;
		}
		List<List<ReelSpinInfo>> infoLists = reelSpinInfoContainer._fullInfoLists;
		int[][] foundIndexes = new int[times.Count][];
		List<SpinResultSummary> summariesFound = new List<SpinResultSummary>();
		SymbolSpriteData[][] foundSymbols = null;
		for (int i = 0, n = times.Count; i < n; i++)
		{
			int[] midSpinFinalReelIndexes = new int[infoLists.Count];
			List<int> indexesWithMatch = new List<int>();
			bool allTheSame = true;
			for (int j = 0, n2 = infoLists.Count; j < n2; j++)
			{
				List<ReelSpinInfo> infoList = infoLists[j];
				int midSpinReelIndex = GetReelPositionAtTimeFromEnd(_reels[j], infoList, times[i]);
				if (midSpinReelIndex != actualReelIndexes[j])
				{
					indexesWithMatch.Add(j);
					allTheSame = false;
				}
				midSpinFinalReelIndexes[j] = midSpinReelIndex;
			}
			// A time where every reel already shows its final index is not a distinct outcome, so
			// it is skipped.
			if (allTheSame)
			{
				continue;
			}
			foundIndexes[i] = midSpinFinalReelIndexes;
			SpinResultSummary newMidSpinSummary =
				_symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(midSpinFinalReelIndexes, out foundSymbols);
			if (hardcore && _reelSpinList._powerfulSymbolOverride == false)
			{
				bool skip = false;
				for (int j = 0, n2 = indexesWithMatch.Count; j < n2; j++)
				{
					int reelId = indexesWithMatch[j];
					if (SymbolCollectionManagerModel.NumSymbolOnFinalReel(reelId, _powerfulSymbols, foundSymbols) > 0)
					{
						skip = true;
						break;
					}
				}
				if (skip)
				{
					continue;
				}
			}
			summariesFound.Add(newMidSpinSummary);
			if (_midSpinLogging)
			{
				FC.Debug.LogError("Check indexes: " +
				foundIndexes[i][0] + " " +
				foundIndexes[i][1] + " " +
				foundIndexes[i][2] + " " +
				foundIndexes[i][3] + " " +
				foundIndexes[i][4] +
				" Total win: " + newMidSpinSummary._totalPayout + " Free spins: " + newMidSpinSummary._freeSpins);
			}
		}
		SpinResultSummary realSummary = fullSpinData._summary;
		if (summariesFound.Count == 0)
		{
			return true;
		}
		if (_midSpinLogging)
		{
			FC.Debug.LogError("Final indexes: " +
				actualReelIndexes[0] + " " +
				actualReelIndexes[1] + " " +
				actualReelIndexes[2] + " " +
				actualReelIndexes[3] + " " +
				actualReelIndexes[4] +
				" Total win: " + realSummary._totalPayout + " Free spins: " + realSummary._freeSpins);
		}
		// if there are any particular indexes that are problematic, return false
		for (int i = 0, n = summariesFound.Count; i < n; i++)
		{
			SpinResultSummary currSummary = summariesFound[i];
			// Rejection rules, applied to each candidate in order. Any minigame candidate rejects
			// if it has at least as many plays as the real result. A free-spin candidate rejects
			// if it matches or beats the real count, or the first free-spin payline count.
			if (currSummary._minigamePlays > 0 && currSummary._minigamePlays >= realSummary._minigamePlays)
			{
				return false;
			}
			if (currSummary._freeSpins > 0)
			{
				if (currSummary._freeSpins >= realSummary._freeSpins || currSummary._freeSpinsPaylines[0]._count >= realSummary._freeSpinsPaylines[0]._count)
				{
					return false;
				}
			}
			else if (realSummary._freeSpins == 0)
			{
				// In hardcore mode, any positive expected payout rejects. The payout is kept only
				// when it is below a positive real win; for example, a real win of 10 with a
				// candidate of 4 keeps 4, while a real win of 0 or a candidate of 12 gives -1.
				if(hardcore)
				{
					payoutTotal = currSummary.GetExpectedTotalPayout(_slotMachineModel, _slotMachineModel.GetBetAmount(false));
					if(payoutTotal > 0)
					{
						if((realSummary._totalPayout == 0 && payoutTotal > 0)
							|| (realSummary._totalPayout > 0 && payoutTotal >= realSummary._totalPayout))
						{
							payoutTotal = -1;
						}
						return false;
					}
				}
				else
				{
					if ((realSummary._totalPayout > 0 && currSummary._totalPayout >= realSummary._totalPayout)
						|| (realSummary._totalPayout == 0 && currSummary._totalPayout > 0))
					{
						return false;
					}
					// Outside hardcore, a highestOak above 0 also rejects candidates whose best
					// of-a-kind count reaches it.
					if (highestOak > 0 && currSummary._highestOak >= highestOak)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Copies each random cut's current time, or its lowest-payout time, into the sequence's
	/// _cutTimes. A repeated cut name is logged and the first value is kept.
	/// </summary>
	private void SetCutTimes(List<RandomCutInfo> cutInfos, ReelSpinSequence sequence, bool useLowestCutTime = false)
	{
		for (int i = 0, n = cutInfos.Count; i < n; i++)
		{
			if(!sequence._cutTimes.ContainsKey(cutInfos[i]._name))
			{
				sequence._cutTimes.Add(cutInfos[i]._name, useLowestCutTime ? cutInfos[i]._lowestPayoutCutTime : cutInfos[i]._currentCutTime);
			}
			else
			{
				FC.Debug.LogError("THIS SHOULD NOT HAPPEN!");
			}
		}
	}

	/// <summary>
	/// Remembers the current cut times as the best fallback found so far.
	/// </summary>
	private void SetLowestPayoutCutTimes(List<RandomCutInfo> cutInfos)
	{
		for (int i = 0, n = cutInfos.Count; i < n; i++)
		{
			cutInfos[i]._lowestPayoutCutTime = cutInfos[i]._currentCutTime;
		}
	}

	/// <summary>
	/// Decides whether a sequence avoids better-looking mid-spin outcomes. Without random cuts it
	/// is a single check. With random cuts it rebuilds and rechecks while any cut still has
	/// options. It stores the first passing cut times, or falls back to the lowest-payout times
	/// unless strict mode is on. SetupSpin builds with these stored times and then clears them.
	/// </summary>
	private bool CheckMidSpinOutcomes(ReelSpinSequence sequence, bool hardcore,
		int highestOak, FullSpinData fullSpinData)
	{
		if (sequence == null)
		{
			FC.Debug.LogError("Sequence is null in CheckSpinForMidSpinOutcomes!");
			return false;
		}
		ReelSpinInfoContainer container = CreateReelSpinInfo(sequence, fullSpinData);
		double lowestPayout = 0;
		bool valid = CheckMidSpinOutcomeCore(sequence, container, fullSpinData, hardcore, highestOak, out lowestPayout);
		if (container._randomCutInfos != null && container._randomCutInfos.Count > 0)
		{
			double originalLowestPayout = lowestPayout;
			sequence._cutTimes = new Dictionary<string, float>();
			List<RandomCutInfo> cutInfos = container._randomCutInfos;
			if (valid)
			{
				SetCutTimes(cutInfos, sequence);
				return true;
			}
			// find the lowest payouts from our cut settings, and set all cut times to that if not in strict mode
			SetLowestPayoutCutTimes(cutInfos);
			bool canSpinAgain;
			do
			{
				canSpinAgain = false;
				for (int i = 0, n = cutInfos.Count; i < n; i++)
				{
					if (cutInfos[i].HasMoreCuts())
					{
						canSpinAgain = true;
						break;
					}
				}
				if (canSpinAgain)
				{
					container.Reset(_reels.Length);
					CreateReelSpinInfo(sequence, fullSpinData, container);
					valid = CheckMidSpinOutcomeCore(sequence, container, fullSpinData, hardcore, highestOak, out lowestPayout);
					if (valid)
					{
						SetCutTimes(cutInfos, sequence);
						return true;
					}
					else if (lowestPayout != -1)
					{
						// A new fallback is taken only when this try produced a usable payout that
						// is lower than any kept so far.
						if (originalLowestPayout == -1 || lowestPayout < originalLowestPayout)
						{
							originalLowestPayout = lowestPayout;
							SetLowestPayoutCutTimes(cutInfos);
						}
					}
				}
			} while (canSpinAgain);

			// The cut options are exhausted. A positive fallback payout is accepted unless strict
			// mode is on; -1 means no try produced a usable payout, so the sequence is rejected in
			// any mode.
			if (originalLowestPayout > 0)
			{
				if (!_reelSpinList._strictMidSpinOutcomes)
				{
					SetCutTimes(cutInfos, sequence, true);
					return true;
				}
				else
				{
					FC.Debug.Log("COULD NOT FIND ANY ACCEPTABLE MID SPIN OUTCOME FOR " + sequence._statsName);
					return false;
				}
			}
			else if (originalLowestPayout == 0)
			{
				FC.Debug.LogError("THIS SHOULD NOT HAPPEN");
			}
			else if(originalLowestPayout == -1)
			{
				// cancel because no better lands could be found for this cut randomization, regardless of strict mode
				return false;
			}
		}
		return valid;
	}

	/// <summary>
	/// Evaluates one condition as a chain of ANDed tests, each skipped when its settings are off,
	/// and flips the result at the end if _negate is set. Because of &amp;&amp; short-circuiting,
	/// the costly mid-spin check, mechanic and anticipation tests run only while the result is
	/// still true. The random draw for _percentChance happens regardless.
	/// </summary>
	public bool CheckSingleCondition(ReelSpinConditionBlock.ReelSpinCondition condition, FullSpinData fullSpinData, ReelSpinSequence sequence = null, int reelId = -1)
	{
		SymbolSpriteData[][] board = condition._checkInitialBoard ? _symbolCollectionManagerModel._initialBoard : fullSpinData._board;
		bool result = true;
		// Symbol counting is skipped for WinWithSymbol, where _values name the winning symbol
		// instead. Counts come from the whole board, from this reel, or from the listed reels,
		// which are 1-based.
		if (condition._values != null && condition._values.Length > 0 && condition._winType != ReelSpinWinTypeEnum.WinWithSymbol)
		{
			int amount = 0;
			SymbolCollectionManagerModel smm = SlotMachine.instance._model._symbolCollectionManagerModel;
			SymbolValue[] values = condition._values;
			if(_reelSpinList._useOverride)
			{
				values = _reelSpinList.GetConvertedSymbolValues(condition._values);
			}
			for (int i = 0; i < values.Length; i++)
			{							
				SymbolValue value = values[i];
				if (condition._anyReel)
				{
					amount += smm.NumFinalBoardSymbols(value, board);
				}
				else if (condition._thisReel)
				{
					if (reelId >= 0)
					{
						amount += SymbolCollectionManagerModel.NumSymbolOnFinalReel(reelId, new SymbolValue[] { value }, board);
					}
					else
					{
						FC.Debug.LogError("THIS REEL SPECIFIED AS CONDITION BUT THERE'S NO REEL ID TO CHECK!");
					}
				}
				else if (condition._reelIds != null && condition._reelIds.Length > 0)
				{
					for (int j = 0; j < condition._reelIds.Length; j++)
					{
						amount += SymbolCollectionManagerModel.NumSymbolOnFinalReel(condition._reelIds[j] - 1, new SymbolValue[] { value }, board);
					}
				}
			}
			// A limit of 0 means no limit on that side. For example, min 2 and max 0 pass with 3
			// symbols, and _none additionally requires zero.
			bool local = (amount >= condition._min || condition._min == 0) && (amount <= condition._max || condition._max == 0)
			&& (!condition._none || amount == 0);
			result = result && local;
		}
		// Each listed reel must show a tall symbol. With _bigSymbolMatch, that tall symbol must
		// share a big-symbol id with a tall symbol on this reel, so reelId must be valid here.
		if (condition._tallSymbol)
		{
			List<int> tallIds = new List<int>();
			if (condition._bigSymbolMatch)
			{
				for (int j = 0; j < board[reelId].Length; j++)
				{
					var symbol = board[reelId][j];
					if (symbol._tallSymbolPosition >= 0 && symbol._bigSymbolId >= 0)
					{
						tallIds.Add(symbol._bigSymbolId);
					}
				}
			}
			for (int i = 0; i < condition._reelIds.Length; i++)
			{
				int reelIndex = condition._reelIds[i] - 1;
				bool allTall = false;
				for (int j = 0, n = board[reelIndex].Length; j < n; j++)
				{
					var symbol = board[reelIndex][j];
					if (symbol._tallSymbolPosition > -1)
					{
						if (!condition._bigSymbolMatch || tallIds.Contains(symbol._bigSymbolId))
						{
							allTall = true;
							break;
						}
					}
				}
				result = result && allTall;
			}
		}

		// Each listed reel passes only if every position shows the same symbol value.
		if (condition._allSymbolsMatch)
		{
			// by reel
			for (int i = 0; i < condition._reelIds.Length; i++)
			{
				int reelIndex = condition._reelIds[i] - 1;
				SymbolValue currentSymbolValue = SymbolValue.None;
				for (int j = 0, n = board[reelIndex].Length; j < n; j++)
				{
					var symbol = board[reelIndex][j];
					if(currentSymbolValue == SymbolValue.None)
					{
						currentSymbolValue = symbol._symbolValue;
					}
					if (symbol._symbolValue != currentSymbolValue)
					{
						currentSymbolValue = SymbolValue.None;
						break;
					}
				}
				result = result && (currentSymbolValue != SymbolValue.None);
			}
		}

		if (condition._matchesReelId)
		{
			bool isTargetReel = false;
			for (int i = 0; i < condition._reelIds.Length; i++)
			{
				if(reelId == condition._reelIds[i] - 1)
				{
					isTargetReel = true;
					break;
				}
			}
			result = result && isTargetReel;
		}

		result = result && CheckFreeSpinCondition(condition._freeSpinLogic, fullSpinData._summary);
		result = result && CheckWinCondition(condition, fullSpinData);
		if (condition._numSpinsTriggerScatter > 0)
		{
			result = result && SlotMachine.instance._themeConfig._scatterWinCount == condition._numSpinsTriggerScatter;
		}
		if (condition._numSpinsTriggerScatterDuringFreeSpins > 0)
		{
			result = result && SlotMachine.instance._themeConfig._scatterWinCount == condition._numSpinsTriggerScatterDuringFreeSpins;
		}
		if (condition._percentChance > 0f)
		{
			// A draw from 0 to 9999, divided by 100, gives 0 to 99.99. A 25 percent chance passes
			// on 2500 of the 10000 values.
			float percent = Brain.instance._secureRnd._rand.Next(0, 10000);
			float rand = percent / 100f;
			result = result && rand < condition._percentChance;
		}
		// Hardcore runs even without a sequence, and CheckMidSpinOutcomes then reports the null
		// sequence and returns false. The first listed reel id doubles as the of-a-kind limit.
		if ((sequence != null && condition._cancelSpinBasedOnMidSpinOutcomes) || condition._cancelSpinHardcore)
		{
			int highestSymbolOak = 0;
			if (condition._reelIds != null && condition._reelIds.Length > 0)
			{
				highestSymbolOak = condition._reelIds[0];
			}
			result = result && CheckMidSpinOutcomes(sequence, condition._cancelSpinHardcore, highestSymbolOak, fullSpinData);
		}

		// Feature anticipation
		if(condition._willFeatureAnticipate)
		{
			result = result && AreConditionsMet(_reelSpinList._scatterAnticipateConditions, fullSpinData);
		}

		if(condition._triggeredMechanic.IsNotEmpty())
		{
			result = result && condition.MechanicTriggered();
		}

		// Global flags
		for (int i = 0; i < condition._globalFlags.Length; i++)
		{
			if (condition._globalFlags[i] > 0)
			{
				result = result && _globalFlags[i] == condition._globalFlags[i];
			}
		}
		if (condition._negate)
		{
			result = !result;
		}
		return result;
	}

	public bool AreConditionsForSequenceMet(ReelSpinSequence sequence, FullSpinData fullSpinData)
	{
		return AreConditionsMet(sequence._conditions, fullSpinData, sequence);
	}

	/// <summary>
	/// Combines a block's conditions with AND, or with OR when _or is set, stopping at the first
	/// deciding result. Nested blocks are then evaluated under the same rule. With no conditions,
	/// an AND block starts true and an OR block false. The final result is flipped when _negate is
	/// set.
	/// </summary>
	public bool CheckSingleConditionBlock(ReelSpinConditionBlock conditionBlock, FullSpinData fullSpinData, ReelSpinSequence sequence = null, int reelId = -1)
	{
		bool met = !conditionBlock._or;
		for (int i = 0; i < conditionBlock._conditions.Length; i++)
		{
			bool curr = CheckSingleCondition(conditionBlock._conditions[i], fullSpinData, sequence, reelId);
			if (conditionBlock._or)
			{
				if (curr)
				{
					met = true;
					break;
				}
			}
			else
			{
				if (!curr)
				{
					met = false;
					break;
				}
			}
		}
		if (conditionBlock._nestedConditions != null && conditionBlock._nestedConditions.Length > 0)
		{
			for (int i = 0, n = conditionBlock._nestedConditions.Length; i < n; i++)
			{
				bool curr = CheckSingleConditionBlock(conditionBlock._nestedConditions[i], fullSpinData, sequence, reelId);
				if (conditionBlock._or)
				{
					if (curr)
					{
						met = true;
						break;
					}
				}
				else
				{
					if (!curr)
					{
						met = false;
						break;
					}
				}
			}
		}
		return met != conditionBlock._negate;
	}

	/// <summary>
	/// Every non-null block must pass. A null or empty array passes, null entries are skipped, and
	/// evaluation stops at the first failing block.
	/// </summary>
	public bool AreConditionsMet(ReelSpinConditionBlock[] conditions, FullSpinData fullSpinData, ReelSpinSequence sequence = null, int reelId = -1)
	{
		if (conditions == null || conditions.Length == 0)
		{
			// no conditions, it is valid
			return true;
		}
		for (int i = 0; i < conditions.Length; i++)
		{
			if (conditions[i] == null)
			{
				continue;
			}
			ReelSpinConditionBlock block = conditions[i];
			bool conditionMet = CheckSingleConditionBlock(block, fullSpinData, sequence, reelId);
			if (!conditionMet)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The log call does not stop evaluation.
	/// </summary>
	private bool IsSingleSequenceValid(ReelSpinSequence sequence, FullSpinData fullSpinData)
	{
		if (sequence == null || sequence._conditions == null)
		{
			FC.Debug.LogError("WUT");
		}
		return AreConditionsForSequenceMet(sequence, fullSpinData);
	}

	/// <summary>
	/// Returns 0 to 0.9999 in steps of 0.0001, compared against fractional percentages such as
	/// 0.25.
	/// </summary>
	public double GetRandomPercent()
	{
		return _rand._rand.Next(0, 10000) / 10000.0;
	}

	/// <summary>
	/// Tries each sequence at most once, in shuffled order. It returns the first valid single
	/// sequence, or recurses into the first multi-sequence whose conditions pass, returning that
	/// result even if it is null. It returns null when nothing qualifies.
	/// </summary>
	private ReelSpinSequence GetRandomSubSequence(List<ReelSpinSequence> sequences, FullSpinData fullSpinData)
	{
		// if contains nested sequences, call this method again
		// while iterating through this array, exclude entires that are invalid, or have a 0 probability of being selected
		URandom.ShuffleBagCollection<int> sequenceBag = new URandom.ShuffleBagCollection<int>(Brain.instance._rnd._rand);
		int n = sequences.Count;
		for (int i = 0; i < n; i++)
		{
			sequenceBag.Add(i);
		}
		for (int i = 0; i < n; i++)
		{
			int index = sequenceBag.Next();
			if (sequences[index]._multiSequence)
			{
				if (AreConditionsMet(sequences[index]._conditions, fullSpinData))
				{
					return GetRandomSubSequence(sequences[index]._subSequences, fullSpinData);
				}
			}
			else if (IsSingleSequenceValid(sequences[index], fullSpinData))
			{
				return sequences[index];
			}
		}
		return null;
	}

	/// <summary>
	/// Collects the valid sequences into a weighted shuffle bag and draws one. Entries with
	/// probability below 1 are left out. Unless win ratios are ignored, the ratio must lie strictly
	/// between the entry's bounds. Weights are truncated, so 2.7 counts as 2. An empty bag returns
	/// the no-suspense spin on the last call, and null otherwise.
	/// </summary>
	private ReelSpinSequence GetReelSpinSequenceFromList(List<ReelSpinSequenceWithProbability> weightedList, FullSpinData fullSpinData, bool ignoreWinRatios = true, double ratio = 0, bool lastCall = true)
	{
		URandom.ShuffleBagCollection<ReelSpinSequence> weightedBag = new URandom.ShuffleBagCollection<ReelSpinSequence>(Brain.instance._rnd._rand);
		for (int i = 0, n = weightedList.Count; i < n; i++)
		{
			ReelSpinSequenceWithProbability weightedSequence = weightedList[i];
			if (weightedSequence.probability < 1.0f)
			{
				continue;
			}
			if (ignoreWinRatios || (weightedSequence.minWinRatio < ratio && ratio < weightedSequence.maxWinRatio))
			{
				if (IsSingleSequenceValid(weightedSequence.sequence, fullSpinData))
				{
					ReelSpinSequence attachedSequence = weightedSequence.sequence;
					bool isValid = true;
					if (isValid && weightedSequence.sequence._multiSequence)
					{
						attachedSequence = GetRandomSubSequence(weightedSequence.sequence._subSequences, fullSpinData);
					}
					if (attachedSequence != null)
					{
						// Even a valid entry may be dropped at random by its percentNoSuspense.
						if (weightedSequence.percentNoSuspense > 0f && GetRandomPercent() < weightedSequence.percentNoSuspense)
						{
							continue;
						}
						// The chosen subsequence takes its parent's stats name and type, so stats
						// and the returned spin type follow the list entry.
						attachedSequence._statsName = weightedSequence.sequence._statsName;
						attachedSequence._type = weightedSequence.sequence._type;
						weightedBag.Add(attachedSequence, (int)weightedSequence.probability);
					}
				}
			}
		}
		if (weightedBag.Size > 0)
		{
			return weightedBag.Next();
		}
		if (lastCall)
		{
			return _reelSpinList._normalSpinNoSuspense;
		}
		return null;
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||: true when free spins were won but not more of them, or
	/// when a bonus game was won without free spins.
	/// </summary>
	private bool ShouldUseFeatureWinSequence(SpinResultSummary summary)
	{
		return ((SlotMachine.instance.WonFreeSpins(summary) && !SlotMachine.instance.WonMoreFreeSpins(summary)) || summary.WonBonusGame() 
			&& !SlotMachine.instance.WonFreeSpins(summary));
	}

	public bool AreFeatureAnticipateConditionsMet(FullSpinData fullSpinData)
	{
		return AreConditionsMet(_reelSpinList._scatterAnticipateConditions, fullSpinData);
	}

	/// <summary>
	/// Chooses in priority order. First feature-win suspense, when the feature is won, anticipation
	/// holds and a roll passes. Then the special or free-spin sequence. Then scatter-miss suspense,
	/// then win suspense above _suspenseWinLevel. Then miss and backup-miss suspense for a zero
	/// win. The fallback is the no-suspense spin.
	/// </summary>
	private ReelSpinSequence GetReelSpinSequenceFromFullList(FullSpinData fullSpinData)
	{
		if (ShouldUseFeatureWinSequence(fullSpinData._summary) 
			&& AreFeatureAnticipateConditionsMet(fullSpinData)
			&& (GetRandomPercent() < _reelSpinList._suspenseOnScatterHitPercent))
		{
			ReelSpinSequence sequence = GetReelSpinSequenceFromList(_reelSpinList._scatterSequences, fullSpinData, true);
			if (sequence == null)
			{
				FC.Debug.LogError("Didn't find any valid feature win sequences!");
				return _reelSpinList._normalSpinNoSuspense;
			}
			return sequence;
		}
		ReelSpinSequence optionalSequence = TryGetSpecialOrFreeSpinSequence();
		if (optionalSequence != null)
		{
			return optionalSequence;
		}
		if (AreFeatureAnticipateConditionsMet(fullSpinData) && (GetRandomPercent() < _reelSpinList._suspenseOnScatterMissPercent))
		{
			ReelSpinSequence sequence = GetReelSpinSequenceFromList(_reelSpinList._scatterMissSequences, fullSpinData, true);
			if (sequence != null)
			{
				return sequence;
			}
			FC.Debug.LogError("Could not find any suspense that match miss conditions!");
			return _reelSpinList._normalSpinNoSuspense;
		}
		double ratio = fullSpinData._summary.GetWinRatio();
		if (ratio > _reelSpinList._suspenseWinLevel)
		{
			ReelSpinSequence sequence = GetReelSpinSequenceFromList(_reelSpinList._genericSequences, fullSpinData, false, ratio, false);
			if (sequence == null)
			{
				// The second generic list is tried only when it has entries and a roll passes; a
				// roll is skipped when its chance is exactly 1. Its result, including null, is
				// returned directly.
				if (_reelSpinList._genericSequences2.Count > 0)
				{
					if (_reelSpinList._percentTryGenericSequences2 == 1f || GetRandomPercent() < _reelSpinList._percentTryGenericSequences2)
					{
						sequence = GetReelSpinSequenceFromList(_reelSpinList._genericSequences2, fullSpinData, false, ratio);
						return sequence;
					}
				}
				_noSequenceFound++;
				return _reelSpinList._normalSpinNoSuspense;
			}
			return sequence;
		}
		if (ratio == 0)
		{
			if (GetRandomPercent() < _reelSpinList._suspenseOnMissPercent)
			{
				ReelSpinSequence sequence = GetReelSpinSequenceFromList(_reelSpinList._normalMissSequences, fullSpinData, true);
				if (sequence != null)
				{
					return sequence;
				}
				FC.Debug.LogError("Couldn't find any normal miss sequences");
			}
			if (GetRandomPercent() < _reelSpinList._suspenseOnBackupMissPercent)
			{
				ReelSpinSequence sequence = GetReelSpinSequenceFromList(_reelSpinList._backupMissSequences, fullSpinData, true);
				if (sequence != null)
				{
					return sequence;
				}
				FC.Debug.LogError("Couldn't find any backup miss sequences");
			}
		}
		return _reelSpinList._normalSpinNoSuspense;
	}

	/// <summary>
	/// Special-spin sequence first when set, then the free-spin sequence while free spinning, which
	/// may be null. A null tells the caller to keep looking.
	/// </summary>
	private ReelSpinSequence TryGetSpecialOrFreeSpinSequence()
	{
		if (SlotMachine.instance.IsSpecialSpinning() && _reelSpinList._specialSpinSequence != null)
		{
			return _reelSpinList._specialSpinSequence;
		}
		if (SlotMachine.instance._inFreeSpinModeOrWonFreeSpins)
		{
			return _reelSpinList._freeSpinSequence;
		}
		return null;
	}

	/// <summary>
	/// The simulator always gets _defaultSpin, and a forced sequence is used next. Then the mode
	/// decides. Global test sequences return the first in list order whose conditions pass,
	/// skipping multi-sequences without a valid subsequence. Modes with no case here fall back to
	/// _defaultSpin.
	/// </summary>
	public ReelSpinSequence GetReelSpinSequence(ReelSpinManagerMode mode, FullSpinData fullSpinData)
	{
		if(SlotMachine.instance._gameplaySimulator)
		{
			return _defaultSpin;
		}
		if(_forcedReelSpinSequence != null)
		{
			ReelSpinSequence seq = _forcedReelSpinSequence;
			_forcedReelSpinSequence = null;
			return seq;
		}
		
		switch (mode)
		{
			case ReelSpinManagerMode.UseServerSpins:
				ReelSpinSequence sequence = ServerSpinsManager.GetSpinSequence(_reelSpinList);
				if (sequence != null)
				{
					return sequence;
				}
				ReelSpinSequence optionalSequence = TryGetSpecialOrFreeSpinSequence();
				if (optionalSequence != null)
				{
					return optionalSequence;
				}
				return _reelSpinList._normalSpinNoSuspense;
			case ReelSpinManagerMode.UseNewListTech:
				return GetReelSpinSequenceFromFullList(fullSpinData);
			case ReelSpinManagerMode.UseDefaultTestSequence:
				if (_defaultTestSequence._multiSequence)
				{
					ReelSpinSequence sub = GetRandomSubSequence(_defaultTestSequence._subSequences, fullSpinData);
					if (sub == null)
					{
						FC.Debug.LogError("Couldn't find a valid subsequence: " + _defaultTestSequence.gameObject.name);
						return _defaultSpin;
					}
					return sub;
				}
				return _defaultTestSequence;
			case ReelSpinManagerMode.UseGlobalTestSequences:
				for (int i = 0; i < _globalTestSequences.Count; i++)
				{
					if (_globalTestSequences[i] != null)
					{
						ReelSpinSequence seq = _globalTestSequences[i];
						if (AreConditionsForSequenceMet(seq, fullSpinData))
						{
							if (seq._multiSequence)
							{
								ReelSpinSequence sub = GetRandomSubSequence(seq._subSequences, fullSpinData);
								if (sub == null)
								{
									FC.Debug.LogError("Couldn't find a valid subsequence: " + seq.gameObject.name);
									continue;
								}
								else
								{
									return sub;
								}
							}
							return _globalTestSequences[i];
						}
					}
				}
				break;
		}
		// default fall back to old basic spin
		return _defaultSpin;
	}

	/// <summary>
	/// Must run before SetupSpin, which writes into these arrays. The last indexes start as all
	/// zeros.
	/// </summary>
	public void SetReels(ReelController[] reels)
	{
		_reels = reels;
		_scatterCount = new int[2];
		_currentReelIndexes = new int[_reels.Length];
		_lastReelIndexes = new int[_reels.Length];
	}

	// on the spin sequence, make sure to make a copy of it. That way it can be changed safely
	// and not affect the overall list if we randomize, for example, the cut position
	public ReelSpinSequence.ReelSpinSequenceType SetupSpin(bool normalSpinPress, FullSpinData fullSpinData)
	{
		// The reels' final indexes for the coming result are captured before sequence choice,
		// since the cutting and mid-spin checks depend on where each reel must stop.
		int n = _reels.Length;
		for (int i = 0; i < n; i++)
		{
			_currentReelIndexes[i] = _reels[i].GetFinalReelIndex();
		}
		// Flags start at 2 for every spin, so a condition asking for 2 passes until a block writes
		// another value.
		_globalFlags = new int[] {2, 2, 2, 2, 2};
		_scatterCount[0] = 0;
		_scatterCount[1] = 0;
		_lastLandingSoundTime = -1f;
		ReelSpinSequence sequence = null;
		// The same final indexes as the previous spin reuse the current sequence, skipping
		// selection and its random rolls. The block lists are still rebuilt below.
		if (CollectionExtensions.IsSame(_currentReelIndexes, _lastReelIndexes) && _currentSequence != null)
		{
			// might as well use the same sequence with different win amounts
			FC.Debug.Log("Same indexes passed to reel spin manager. Will not change spin. " + CollectionExtensions.ToFancyString(_currentReelIndexes, " "));
			sequence = _currentSequence;
		}
		else
		{
			sequence = GetReelSpinSequence(_ReelSpinManagerMode, fullSpinData);
			if (normalSpinPress && !SlotMachine.instance._simulatorSkipLogs)
			{
				if(SlotMachine.instance._editReelMode)
				{
					FC.Debug.Log("REEL EDIT MODE SPIN");
				}
				if(ServerSpinsManager.UseServerSpins)
				{
					FC.Debug.Log(string.Format("RSM: spinSequence={0} serverSpin={1}",
					sequence.gameObject.name, ServerSpinsManager.GetCurrentSpinIdxDescription()));
				}
				else
				{
					FC.Debug.Log(string.Format("RSM: spinSequence={0} winRatio={2} endReelIndexes={1}",
					sequence.gameObject.name, CollectionExtensions.ToFancyString(_currentReelIndexes, " "),
					fullSpinData._summary.GetWinRatio().ToString("N2")));
				}
				
			}
		}
		for (int i = 0, n2 = _reels.Length; i < n2; ++i)
		{
			_lastReelIndexes[i] = _currentReelIndexes[i];
		}
		_currentSequence = sequence;
		_reelSpinInfos = null;
		// The lists are built after _currentSequence is set, and cut times chosen during sequence
		// checks are used here. They are then cleared so the next spin picks its own.
		_reelSpinInfos = CreateReelSpinInfo(sequence, fullSpinData)._fullInfoLists;
		sequence._cutTimes = null;
		return sequence._type;
	}
	/// <summary>
	/// The sequence being played. QuickStop, sound playback and the same-index reuse in SetupSpin
	/// read it.
	/// </summary>
	private ReelSpinSequence _currentSequence { get; set; }

	private bool _forceOverride;

	public int[] _currentReelIndexes;
	public int[] _lastReelIndexes;
	private double _currentWin;
	private double _scatterAmount;
	private double _normalWinAmount;
	/// <summary>
	/// Adds a win to the running total and to either the scatter or the normal subtotal.
	/// </summary>
	public void AddSimulatorInfo(double winAmount, bool scatterWin)
	{
		_currentWin += winAmount;
		if(scatterWin)
		{
			_scatterAmount += winAmount;
		}
		else
		{
			_normalWinAmount += winAmount;
		}
	}

	public void ResetWin()
	{
	}

	public void UpdateConditionStats()
	{
	}
	
	/// <summary>
	/// Starts playback of the lists built by SetupSpin and makes quick stop possible again. In
	/// stats runs, or in the simulator without reel updates, every reel is reported stopped at once
	/// and nothing animates.
	/// </summary>
	public void Spin()
	{
		_spinning = true;
		_bounceStopCounter = 0;
		if (DebugGameplayTracker.StatsRun(false) 
			||(SlotMachine.instance._gameplaySimulator 
				&& !DebugGameplayTracker.instance._updateReels))
		{
			for (int i = 0, n = _reelSpinInfos.Count; i < n; i++)
			{
				_reels[i].ReelHasStopped();
			}
			_spinning = false;
		}
	}
}
