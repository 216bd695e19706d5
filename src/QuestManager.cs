/*
 * Runs the player's per-level quest for the slot theme in play, from setup through progress,
 * completion and level-up. GotTuningData sets the feature flags, the bonus progress rows and the
 * chest rows. GotQuestData then parses the quest list into one theme-keyed table per level and
 * hooks the slot machine and lobby events, so tuning data must arrive first. StartNewQuest picks
 * the progress events to listen to from the quest type. CheckForComplete or
 * CheckForCompleteBankroll level the player up, pay rewards and start the next level's quest, all
 * through the shared _currentQuest, _levelIndex and _starIndex.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZENLANIX;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class QuestManager : MonoBehaviour
{
	public const string QUEST_3_DAVY		= "quest3pat";
	public const string QUEST_3_IAN			= "quest3sam";
	public const string QUEST_4_DAVY		= "quest4pat";
	public const string QUEST_4_IAN			= "quest4sam";
	public const string QUEST_5_IAN			= "quest5sam";
	public const string QUEST_5_SCATTER		= "quest5scatter";
	public const string QUEST_ROUND_8		= "questRound8";
	public const string QUEST_ROUND_9		= "questRound9";
	public const string QUEST_ROUND_10		= "questRound10";

	/// <summary>
	/// Becomes _firstMultiThemeLevel when _scatterFlow is on; otherwise that level is -1.
	/// </summary>
	public const int SCATTER_TOOLTOP_LEVEL		= 8;
	/// <summary>
	/// Chest row 1 serves several roles: its unlock level is _unlockLevel2, it is the star index
	/// forced in single difficulty, and the chest unlock scan in CheckForComplete starts at it.
	/// </summary>
	public const int SINGLE_DIFFICULTY_CHEST_INDEX = 1;

	/// <summary>
	/// Set in Awake to the QuestManager that woke last; the rest of the game reaches quest state
	/// through it.
	/// </summary>
	public static QuestManager instance;
		
	//data structured as a list and dictionary to make operations fast
	Dictionary<string, Quest>[] _data;
		
	/// <summary>
	/// Null before the first start and between EndCurrentQuest and the next start; StartNewQuest
	/// turns a null quest into Quest.Empty.
	/// </summary>
	Quest _currentQuest;
	/// <summary>
	/// Zero-based level that GetQuest(themeId) looks up; StartNewQuest realigns it to the running
	/// quest's level.
	/// </summary>
	int _levelIndex;
	/// <summary>
	/// Stamped onto every quest that GetQuest returns, and it picks the chest row whose gems and
	/// pinata points LevelUp pays.
	/// </summary>
	int _starIndex;
	QuestChestInfo[] _chestInfo;
	/// <summary>
	/// Holds one-based levels read from '*' lines, which is why IsBossNode adds one to its
	/// zero-based node index.
	/// </summary>
	List<int> _bossQuestLevels;
	int _firstMultiThemeLevel;

	/// <summary>
	/// Rows of bet-offset thresholds; the lookups scan from the last row down and take the first
	/// row whose threshold is met.
	/// </summary>
	public BonusProgressLevel[] _progressLevels { get; private set; }
	/// <summary>
	/// Zero-based level indexes whose quest is a FreeMaxBet quest.
	/// </summary>
	public List<int> _treasureQuestLevels { get; private set; }
	/// <summary>
	/// Reads chest rows 1 and 2, so these need at least three parsed chest rows.
	/// </summary>
	public int _unlockLevel2 { get { return _chestInfo[SINGLE_DIFFICULTY_CHEST_INDEX]._unlockLevel; } }
	public int _unlockLevel3 { get { return _chestInfo[2]._unlockLevel; } }
	public int _bonusProgressLevelIndex { get; private set; }

	/// <summary>
	/// GotTuningData fixes _singleDifficulty, _scatterFlow and _round5Ian to constants and takes
	/// _round9 and _round10 from tuning flags.
	/// </summary>
	public bool _singleDifficulty { get; private set; }
	public bool _scatterFlow { get; private set; }
	public bool _round5Ian { get; private set; }
	public bool _round9	{ get; private set; }
	public bool _round10 { get; private set; }
	/// <summary>
	/// Set once tuning data has been handled; OnDataLoaded uses it to decide whether to rerun
	/// GotTuningData.
	/// </summary>
	public bool _setup { get; private set; }
	public event Action<Quest> OnQuestStart;
	public event Action<Quest> OnQuestEnd;
	public event Action<Quest> OnQuestUpdate;
	public event Action<int> OnQuestCompleteLevelUp;

	/// <summary>
	/// Static, so it is shared across instances; true means the next save should also fetch the
	/// quest list. GotQuestData clears it and LevelUp and OnDataLoaded set it again.
	/// </summary>
	private static bool _needQuestData = true;

	float _showDelay = 0.5f;
	/// <summary>
	/// -1 means no bet is saved. Otherwise it holds the bet index that was in use before a
	/// FreeMaxBet quest forced max bet, and CheckForComplete restores it.
	/// </summary>
	int _savedBetIndex = -1;
	/// <summary>
	/// Kept so OnBeforeSlotMachineDisable can stop the timer loop when the machine turns off.
	/// </summary>
	Coroutine _timedQuestCor;
		
	void Awake()
	{
		instance = this;
		// Both singletons must already exist when this component wakes, because Awake registers
		// with them directly.
		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	/// <summary>
	/// A listener that subscribes late is still told about the quest already running, which
	/// includes Quest.Empty because that is non-null.
	/// </summary>
	public void AddStartCallback(Action<Quest> cb)
	{
		OnQuestStart += cb;
		if(_currentQuest != null) //also notify them of the quest if it is already in progress
		{
			cb(_currentQuest);
		}
	}
	
	/// <summary>
	/// Rebuilds the per-run settings from tuning data. It also empties the treasure and boss lists,
	/// so after a rerun those stay empty until GotQuestData refills them.
	/// </summary>
	public void GotTuningData(TuningData tuningData)
	{
		ZENLANIX.Debug.Log("QuestManager.GotTuningData");
		_setup = true;
		_treasureQuestLevels = new List<int>();
		_bossQuestLevels = new List<int>();

		_round5Ian = true;
		_scatterFlow = false;
		_singleDifficulty = true;
		// Example: with only the round 10 flag set, both _round10 and _round9 become true.
		_round10 = tuningData.HasFlag(QUEST_ROUND_10);
		_round9 = _round10 || tuningData.HasFlag(QUEST_ROUND_9);

		// _scatterFlow was set false just above, so the -1 branch is the one taken.
		if(_scatterFlow)
		{
			_firstMultiThemeLevel = SCATTER_TOOLTOP_LEVEL;
		}
		else
		{
			_firstMultiThemeLevel = -1;
		}

		///Bonus Progress level tuning data
		ParseBonusProgressLevels(tuningData._bpl);

		// If the chest text is empty, _chestInfo keeps its previous value.
		string chestText = tuningData.ci;
		if(StringExtensions.IsNotEmpty(chestText))
		{
			string[] chestLines = chestText.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
			List<QuestChestInfo> chestInfos = new List<QuestChestInfo>();
			int chestIndex = 0;
			for(int i = 0; i < chestLines.Length; ++i)
			{
				string line = chestLines[i];
				//skip empty lines or comments
				if(string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#"))
				{
					continue;
				}

				// chestIndex advances for each line handed to Parse, whether or not Parse returns
				// a row.
				QuestChestInfo info = QuestChestInfo.Parse(line, chestIndex++);
				if(info != null)
				{
					chestInfos.Add(info);
				}
			}
			_chestInfo = chestInfos.ToArray();
		}
		ZENLANIX.Debug.Log("QuestManager.GotTuningData - done parsing chest info");
	}

	/// <summary>
	/// Each line has the form "baseBetIndex,basePercent,addPercent"; for example "2,1.1,0.05" gives
	/// threshold 2, base 1.1 and step 0.05. Invariant culture keeps '.' as the decimal mark on
	/// every device locale. A line with fewer than three fields throws IndexOutOfRangeException,
	/// and a field that is not a number throws FormatException.
	/// </summary>
	void ParseBonusProgressLevels(string tuningData)
	{
		List<BonusProgressLevel> levels = new List<BonusProgressLevel>();
		string[] lines = tuningData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < lines.Length; i++)
		{
			string[] parts = lines[i].Split(HelperMethods.SPLIT_COMMA, StringSplitOptions.RemoveEmptyEntries);
			levels.Add(new BonusProgressLevel 
			{
			  _baseBetIndex = int.Parse(parts[0]),
			  _basePercent = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
			  _addPercent = float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture)
			});
		}
		_progressLevels = levels.ToArray();
	}

	/// <summary>
	/// Builds _data from the quest list and then wires up the game events. Lines that start with
	/// '#' are comments, lines that start with '*' list boss levels, and every other line is one
	/// quest.
	/// </summary>
	public void GotQuestData(string questListText)
	{
		string[] lines = questListText.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		List<Dictionary<string, Quest>> data = new List<Dictionary<string, Quest>>();
		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];

			//skip empty lines or comments
			if(string.IsNullOrEmpty(line.Trim()) || line.StartsWith("#"))
			{
				continue;
			}

			if(line.StartsWith("*"))
			{
				ParseBossLevels(line);
				continue;
			}

			Quest quest = Quest.ParseQuest(line);
			if(quest != null)
			{
				// Quest levels are one-based, so level 1 is stored at index 0.
				int levelIndex = quest._level - 1; 
				if(quest._type == Quest.Type.FreeMaxBet)
				{
					_treasureQuestLevels.Add(levelIndex);
				}
				// Grows the table with empty dictionaries to reach this index; for example, a
				// first quest at level 3 creates indexes 0, 1 and 2.
				while(data.Count <= levelIndex)
				{
					data.Add(new Dictionary<string, Quest>());
				}
				// When a theme has two quests for the same level, an error is logged and the later
				// line replaces the earlier one.
				if(data[levelIndex].ContainsKey(quest._themeId))
				{
					ZENLANIX.Debug.LogError("multiplie quests for theme(" + quest._themeId + ") levelIndex(" + levelIndex + ")");
				}
				data[levelIndex][quest._themeId] = quest;
			}
		}
		_data = data.ToArray();
		_needQuestData = false;
	
		ZENLANIX.Debug.Log("QuestManager.GotTuningData - done parsing quest list");
		// Each handler is removed before it is added, so calling this again leaves exactly one
		// subscription per event.
		SlotMachine.instance.OnBetAmountChange -= OnBetAmountChange;
		SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;
		SlotMachine.instance.OnIntroComplete -= OnSlotMachineIntroComplete;
		SlotMachine.instance.OnIntroComplete += OnSlotMachineIntroComplete;
		SlotMachine.instance.OnSpinStart -= OnSpinStart;
		SlotMachine.instance.OnSpinStart += OnSpinStart;
		UiManager.instance._onLobbyShow -= StartQuestForLevel;
		UiManager.instance._onLobbyShow += StartQuestForLevel;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
		
		// A new quest starts only if no real quest is already running, so an active quest survives
		// a refresh of the quest list.
		if(_currentQuest == null || _currentQuest._type == Quest.Type.None)
		{
			StartQuestForLevel();
		}
	}

	public static void GetDataNextSave()
	{
		_needQuestData = true;
	}

	public static bool ShouldGetQuestsWithSave()
	{
		return _needQuestData;
	}

	/// <summary>
	/// Every load marks quest data as needed for the next save. Tuning is reapplied only after
	/// setup and when the saved level has moved away from the tracked one; for example, _levelIndex
	/// 4 with xpLevel 6 gives 4 != 5, so it reruns.
	/// </summary>
	void OnDataLoaded(PersistedData pd)
	{
		//force a refresh every save to update level
		GetDataNextSave();

		if(_setup && _levelIndex != pd.xpLevel - 1) 
		{
			GotTuningData(TuningDataManager._data);
		}
	}
	
	/// <summary>
	/// "*3,7,12" adds levels 3, 7 and 12. The split keeps empty entries, so a trailing comma makes
	/// int.Parse throw.
	/// </summary>
	void ParseBossLevels(string bossLevels)
	{
		string levelString = bossLevels.TrimStart('*');
		string[] levelStrings = levelString.Split(',');
		for(int i = 0, length = levelStrings.Length; i < length; ++i)
		{
			_bossQuestLevels.Add(int.Parse(levelStrings[i]));
		}
	}

	/// <summary>
	/// Adds two debug buttons shown on the slot machine page: one forces the quest to complete, the
	/// other brings it close to complete.
	/// </summary>
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		buttons.Add(debug.AddButton("Complete Quest", () =>
		{
			if(_currentQuest != null && _currentQuest._type != Quest.Type.None)
			{
				// Completing from the lobby is refused.
				if(UiManager.instance._parentState == UiState.Lobby)
				{
					ZENLANIX.Debug.Log("Can't complete quest -- we are in the lobby");
					return;
				}
				_currentQuest.DebugComplete();
				UpdateProgress();
				// The full reward flow runs here only when the gameplay tracker asks to show the
				// quest flow.
				if(DebugGameplayTracker.instance != null 
					&& DebugGameplayTracker.instance._showQuestFlow)
				{
					StartCoroutine(CheckForComplete());
				}
			}
		}, true, OptionsScreenDebugButtons.Visiblity.SlotMachine));

		buttons.Add(debug.AddButton("Almost Complete Quest", () =>
		{
			if(_currentQuest != null)
			{
				_currentQuest.DebugAlmostComplete();
				UpdateProgress();
			}
		}, true, OptionsScreenDebugButtons.Visiblity.SlotMachine));
	}

	/// <summary>
	/// Returns null for an index outside the parsed rows; LevelUp dereferences the result without a
	/// check.
	/// </summary>
	public QuestChestInfo GetChestInfo(int chestIndex)
	{
		if(chestIndex < 0 || chestIndex >= _chestInfo.Length)
		{
			return null;
		}
		return _chestInfo[chestIndex];
	}

	/// <summary>
	/// Removes every handler that StartNewQuest can add, whichever ones were actually added, and
	/// clears the machine's completion callbacks. OnQuestEnd is raised before _currentQuest is
	/// cleared, so listeners still receive the ending quest.
	/// </summary>
	void EndCurrentQuest()
	{
		SlotMachine.instance.OnSpinStarted -= UpdateProgress;
		SlotMachine.instance._bigWin.OnHide -= UpdateProgress;
		SlotMachine.instance.OnPayout -= OnPayout;
		SlotMachine.instance.OnEndMinigame -= OnAfterBonusGame;
		SlotMachine.instance.CheckQuestCompleteBlocking = null;
		SlotMachine.instance.CheckQuestCompleteBankroll = null;

		if(OnQuestEnd != null)
		{
			OnQuestEnd(_currentQuest);
		}
		_currentQuest = null;		
	}

	/// <summary>
	/// Starts the machine theme's quest at the current _levelIndex, then shows the overview or
	/// re-enables the machine buttons. A FreeMaxBet quest also opens the timed-quest start screen.
	/// </summary>
	void OnSlotMachineIntroComplete()
	{
		SlotMachineThemeConfig config = SlotMachine.instance._themeConfig;
		StartNewQuest(GetQuest(config._id));

		if(ShouldShowOverviewScreen(_currentQuest, true))
		{
			ShowQuestOverview();
		}
		else
		{
			UiManager.instance.SetSlotMachineButtonStatus(true);
		}

		if(_currentQuest._type == Quest.Type.FreeMaxBet)
		{
			ShowTimedQuestScreen();
		}
	}

	public void ShowQuestOverview()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questOverviewScreen, (WindowV2 window) => 
		{
			QuestOverviewScreen overviewScreen = (QuestOverviewScreen)window;
			overviewScreen.Init(_currentQuest, false);
		});
	}

	public void ShowTimedQuestScreen()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.timedQuestStartScreen, null);
	}

	/// <summary>
	/// Turning timed mode on hides the quest bar and ends the level quest by starting an empty one.
	/// Turning it off restores the bar and restarts the quest from saved progress.
	/// </summary>
	public void TimedEventQuestModeToggle(bool active)
	{
		if(active)
		{
			///kinda a hack to speed things up. probably shoud have a timed quest manager
			QuestBar.instance.gameObject.SetActive(false);
			StartNewQuest(null);
		}
		else
		{
			QuestBar.instance.gameObject.SetActive(true);
			StartQuestForLevel();
		}
	}

	/// <summary>
	/// GetQuest(themeId) reads _levelIndex, so the index has to be set before the lookup.
	/// </summary>
	public void StartNewQuest(string themeId, int levelIndex)
	{
		//just assuring the level index is set like we expect
		SetLevelIndex(levelIndex);
		StartNewQuest(GetQuest(themeId));
	}

	/// <summary>
	/// Ends any running quest, installs the new one or Quest.Empty, and notifies listeners even for
	/// the empty one. A real quest then saves its theme and star, realigns _levelIndex, and hooks
	/// the progress events for its type.
	/// </summary>
	public void StartNewQuest(Quest quest)
	{
		if(_currentQuest != null)
		{
			EndCurrentQuest();
		}

		_currentQuest = quest ?? Quest.Empty;
		if(_currentQuest._type == Quest.Type.None)
		{
			ZENLANIX.Debug.Log("QuestManager: StartNewQuest: quest type is None, using an empty quest");
		}
		
		// The bonus level depends on the machine's bet model, so it is only computed while inside
		// a slot machine.
		if(UiManager.instance.InSlotMachine)
		{
			SetBonusProgressLevel();
		}
		
		if(OnQuestStart != null)
		{
			OnQuestStart(_currentQuest);
		}

		//A null quest is valid for the empty quest, but to have the callback we will do an empty quest sub in 
		if(_currentQuest != null && _currentQuest._type != Quest.Type.None)
		{
			//save these for slot machine startup
			PersistedData persistedData = DataPersister.instance._data;
			persistedData.lastPlayedQuestTheme = quest._themeId;
			persistedData.lastPlayedQuestStarIndex = quest._starIndex;

			//small hack for instances where quest level doesn't sync up most notably timed quests
			SetLevelIndex(_currentQuest._level - 1);

			SlotMachine slotMachine = SlotMachine.instance;
			if(slotMachine != null && slotMachine.isActiveAndEnabled)
			{
				// Exactly one update route is chosen. Spin-start quests update on each spin start,
				// BigWinX updates when the big win hides, and WinXBonusGame updates on payout when
				// the model has the custom random-symbol mechanic, otherwise after the minigame.
				// Every other type updates on payout, and WinX also after the minigame.
				// EndCurrentQuest removes each of these.
				if(_currentQuest.UpdateAtSpinStart())
				{
					slotMachine.OnSpinStarted += UpdateProgress;
				}
				else if(_currentQuest._type == Quest.Type.BigWinX)
				{
					slotMachine._bigWin.OnHide += UpdateProgress;
				}
				else if(_currentQuest._type == Quest.Type.WinXBonusGame)
				{
					CustomRandomSymbolsWithConditions customRandom = slotMachine._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
					if(customRandom != null) //this provider is wanted in both states
					{
						slotMachine.OnPayout += OnPayout;
					}
					else
					{
						slotMachine.OnEndMinigame += OnAfterBonusGame;
					}
				}
				else
				{
					slotMachine.OnPayout += OnPayout;
					if(_currentQuest._type == Quest.Type.WinX)
					{
						slotMachine.OnEndMinigame += OnAfterBonusGame;
					}
				}

				if(_currentQuest._type == Quest.Type.FreeMaxBet
					|| _currentQuest._type == Quest.Type.MaxBet)
				{
					//store the original bet amount index so we can set it back after a timed quest
					if(_currentQuest._type == Quest.Type.FreeMaxBet && _savedBetIndex == -1)
					{
						_savedBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
					}
					slotMachine.BetMax();
				}

				slotMachine.CheckQuestCompleteBlocking = CheckForComplete; //for Cleopatra at least because she locks it sometimes
				slotMachine.CheckQuestCompleteBankroll = CheckForCompleteBankroll;
			}

			// Sends the first progress update so the UI shows the new quest's starting state.
			UpdateProgress();

			ZENLANIX.Debug.Log("QuestManager: StartNewQuest: theme: " + _currentQuest._themeId + ", type:" + _currentQuest._type);
		}
	}

	private void OnBetAmountChange(double d)
	{
		SetBonusProgressLevel();
	}

	void SetBonusProgressLevel()
	{
		if(_currentQuest != null && _currentQuest._type != Quest.Type.None)
		{
			_bonusProgressLevelIndex = GetBonusProgressLevelForQuest(_currentQuest);
		}
	}

	/// <summary>
	/// Counts the progress rows the bet list can still reach above the quest's minimum bet.
	/// Example: 10 bet amounts and minimum index 6 give an offset of 4; with thresholds 0, 2 and 5,
	/// row 1 is the highest passed strictly, so the result is 2. The result is 0 when _round5Ian is
	/// off.
	/// </summary>
	public int NumBonusLevelsAvailable(Quest quest)
	{
		if(_round5Ian)
		{
			int minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(quest.GetMinBet());
			int totalBetIndexes = SlotMachine.instance._model._betAmounts.Length;
			int baseIndex = totalBetIndexes - minBetIndex;
			for(int i = _progressLevels.Length - 1; i >= 0; --i)
			{
				if(baseIndex > _progressLevels[i]._baseBetIndex)
				{
					return i + 1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Picks the highest row whose threshold the current bet offset meets or exceeds. Example:
	/// current index 8 and minimum index 6 give an offset of 2; with thresholds 0, 2 and 5 the
	/// result is row 1. If no row matches, it falls back to row 0.
	/// </summary>
	public int GetBonusProgressLevelForQuest(Quest quest)
	{
		if(_round5Ian)
		{
			int minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(quest.GetMinBet());
			int currentBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
			int baseIndex = currentBetIndex - minBetIndex;
			for(int i = _progressLevels.Length - 1; i >= 0; --i)
			{
				if(baseIndex >= _progressLevels[i]._baseBetIndex)
				{
					return i;
				}
			}
		}
		return 0;
	}

	public BonusProgressLevel GetBonusProgressLevel()
	{
		if(_round5Ian)
		{
			// _progressLevels must be non-empty, and _bonusProgressLevelIndex must be inside it.
			return _progressLevels[_bonusProgressLevelIndex];
		}
		return _progressLevels[0];
	}
	
	public void UpdateProgress()
	{
		if(OnQuestUpdate!= null)
		{
			OnQuestUpdate(_currentQuest);
		}
	}

	/// <summary>
	/// A completion path with no windows: it levels up, credits the quest's winnings, starts the
	/// next level's quest, updates the bet amounts and raises the bet to the new quest's minimum.
	/// </summary>
	public void CheckForCompleteBankroll()
	{
		if(_currentQuest.IsComplete())
		{
			//level up
			SlotMachineLobbyConfig themeConfig;
			int pinataRank;
			int spinsThisLevel;

			LevelUp(out themeConfig, out pinataRank, out spinsThisLevel);
			
			//credits for quest
			double winnings = _currentQuest.GetCoinWinnings();
			CreditBalance.instanceTotalCredits.AddCredits(winnings, true, false, CreditBalanceModel.Giver.SlotMachineWin);
			
			//new quest
			StartNewQuest(GetQuest(_currentQuest._themeId, _levelIndex + 1));
			SlotMachine slotMachine = SlotMachine.instance;
			slotMachine._model.UpdateBetAmounts(false, false);
			NextRewardSliderManager.instance.CheckForNextReward();

			//test bankroll should be comp'ed, so we don't need to increase the bet just started justifying their next reward
			if(!DebugGameplayTracker.StatsRun()
				|| DebugGameplayTracker.instance._bankrollConfig._increaseMinBetForQuest)
			{
				//ensure that they are betting the min bet amount for this quest
				if(_currentQuest != null && _currentQuest._type != Quest.Type.None 
					&& slotMachine._model._currentBetAmount < _currentQuest.GetMinBet())
				{
					slotMachine.SetBetIndexByAmount(_currentQuest.GetMinBet());
				}
			}
		}
	}

	/// <summary>
	/// A coroutine that does nothing unless the quest is complete. When it is, it levels up, shows
	/// the countup and reward windows in order, waits for the reward screen to release, and starts
	/// the next level's quest.
	/// </summary>
	IEnumerator CheckForComplete()
	{
		if(_currentQuest.IsComplete())
		{
			UiManager.instance.SetSlotMachineButtonStatus(false);

			//Show map vfx
			UILobbyMap._showLevelUp = true;

			ZENLANIX.Debug.Log("QuestManager.CheckForComplete: Running quest complete flow");
			// The final wait loop holds the flow until QuestRewardScreen._blocking becomes false.
			QuestRewardScreen._blocking = true;

			//level up
			SlotMachineLobbyConfig theme;
			int pinataRank;
			int spinsThisLevel;
			LevelUp(out theme, out pinataRank, out spinsThisLevel);

			//countup screen for timed quests
			if(_currentQuest._type == Quest.Type.FreeMaxBet && _currentQuest._coinsWonDuringQuest > 0)
			{
				yield return new WaitForSeconds(0.5f);
				ZENLANIX.Debug.Log("QuestManager.CheckForComplete: Showing countup for FreeMaxBet quest");
				WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.freeMaxBetCountUpScreen, 
					(WindowV2 v2) => 
				{
					FreeMaxBetCountUpScreen countUpScreen = v2.GetComponent<FreeMaxBetCountUpScreen>();
					countUpScreen.SetCoinTotal(_currentQuest._coinsWonDuringQuest);
				}, BusyBehaviour.Queue);
				// Waits until every window has closed before the reward flow continues.
				while(WindowManager.instance.IsShowingWindow())
				{
					yield return 1;
				}
			}	
			//show reward flow
			yield return new WaitForSeconds(_showDelay);


			bool pinataUnlock = false;
			bool tournamentUnlock = false;
			QuestChestInfo chestUnlockInfo = null;
			bool gotCards = false;
			// LevelUp reports -1 when no pinata unlocked, and only rank 0 counts as an unlock
			// here.
			if(pinataRank == 0)
			{
				pinataUnlock = true;
			}

			// LevelUp has already raised xpLevel, so this matches when the new level is the
			// tournament unlock level.
			if(TournamentDataManager.instance != null 
				&& TournamentDataManager.instance._tournamentsOnTuning 
				&& TournamentDataManager.instance._tournaments != null 
				&& TournamentDataManager.instance._tournaments.Length > 0
				&& DataPersister.instance._data.xpLevel == TournamentDataManager.instance.GetUnlockLevel())
			{
				tournamentUnlock = true;
			}

			// With single difficulty on, no chest unlock is ever reported.
			if(!_singleDifficulty)
			{
				for(int i = SINGLE_DIFFICULTY_CHEST_INDEX; i < _chestInfo.Length; ++i)
				{
					QuestChestInfo info = _chestInfo[i];
					if(info._unlockLevel == DataPersister.instance._data.xpLevel)
					{
						chestUnlockInfo = info;
						break;
					}
				}
			}
			
			if(CardManagerModel.GotCardsFromLevelUp)
			{
				gotCards = true;
			}
			
			//dismiss quest popup
			if(QuestPopup.instance != null)
			{
				QuestPopup.instance.OnClick();
			}

			// The short level-up popup is used only in round 9, under 100 spins and with no unlock
			// of any kind. The first level-up reports 999 spins, so it always gets the full
			// screen.
			if(_round9 && spinsThisLevel < 100 && theme == null && !pinataUnlock && !tournamentUnlock && chestUnlockInfo == null && !gotCards)
			{
				ZENLANIX.Debug.Log("QuestManager.CheckForComplete: Showing level up popup");
				UiManager.instance.ShowQuestRewardScreen(_currentQuest, true);
			}
			else
			{
				ZENLANIX.Debug.Log("QuestManager.CheckForComplete: Showing quest reward screen.");
				UiManager.instance.ShowQuestRewardScreen(_currentQuest, false);
			}

			if(gotCards)
			{
				UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.LevelUp);
			}

			if(theme != null)
			{
				UiManager.instance.ShowNewGameUnlocked(theme, _scatterFlow);
			}

			if(pinataUnlock)
			{
				UiManager.instance.ShowNewPinataUnlocked(pinataRank);
			}

			if(tournamentUnlock)
			{
				UiManager.instance.ShowTournamentsUnlocked(_scatterFlow);
			}
			
			if(chestUnlockInfo != null)
			{
				UiManager.instance.ShowChestUnlocked(chestUnlockInfo);
			}

			// A reached mystery gift opens once the level-up's windows have all closed, once.
			WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowMysteryGift;
			WindowManager.instance._onWindowCloseAndQueueEmpty += ShowMysteryGift;

			// _level is one-based, so used as an index it names the next level; for example,
			// completing level 4 looks up index 4, which holds level 5's quest.
			Quest nextQuest = GetQuest(_currentQuest._themeId, _currentQuest._level);
			// The follow-up depends on the case: free max bet earned now, a new bet unlocked once
			// the windows close, or otherwise the reward slider. Each deferred handler removes
			// itself after it runs.
			if(_scatterFlow || (nextQuest != null && nextQuest._type == Quest.Type.FreeMaxBet))
			{
				NextRewardSliderManager.instance.UpdateRewardIndex();
				UiManager.instance.ShowFreeMaxBetEarned();
			}
			else if(SlotMachine.instance._model.UpdateBetAmounts(false, false))
			{
				NextRewardSliderManager.instance.UpdateRewardIndex();
				WindowManager.instance._onWindowCloseAndQueueEmpty += ShowNewBetUnlocked;
			}
			else
			{
				WindowManager.instance._onWindowCloseAndQueueEmpty += ShowRewardSlider;
			}
				
			while(QuestRewardScreen._blocking)
			{
				yield return 1;
			}

			// Restores the bet from before the FreeMaxBet quest and marks the slot as free again.
			if(_savedBetIndex >= 0)
			{
				SlotMachine.instance.SetBetIndex(_savedBetIndex);
				_savedBetIndex = -1;
			}
			// The next level's quest starts, as CheckForCompleteBankroll starts it, so the completed
			// one is not paid again; a timed one shows its start screen, as after the machine's intro.
			StartNewQuest(GetQuest(_currentQuest._themeId, _levelIndex + 1));
			if(_currentQuest._type == Quest.Type.FreeMaxBet)
			{
				ShowTimedQuestScreen();
			}
			SlotMachine.instance._triedToSpin = false;
			ZENLANIX.Debug.Log("QuestManager.CheckForComplete: done");
		}
	}

	/// <summary>
	/// Applies level-up state and rewards, then saves. newTheme and pinataRank report unlocks, and
	/// spinsThisLevel feeds the hard-mode check and CheckForComplete's popup choice.
	/// </summary>
	void LevelUp(out SlotMachineLobbyConfig newTheme, out int pinataRank, out int spinsThisLevel)
	{
		PersistedData persistedData = DataPersister.instance._data;
		PersistedDataLog persitedDataLog = PersistedDataLog.GetLog();

		//save spins this level for hard mode quests
		//temp client hack to get it to not activate after each level
		if(persitedDataLog.levelUp142)
		{
			spinsThisLevel = persistedData._spinsThisLevel;
		}
		else
		{
			spinsThisLevel = 999;
			persitedDataLog.levelUp142 = true;
		}

		// Example: a level-25 quest that is not itself hard mode, done in 15 spins with the old
		// xpLevel at least 20 and round 9 on, sets hard mode for level 26. A quest that is already
		// hard mode uses a 40-spin limit.
		int maxSpinsThisLevel = persistedData._questHardMode == _currentQuest._level ? 40 : 20;
		if(_round9 && persistedData.xpLevel >= 20 && spinsThisLevel < maxSpinsThisLevel)
		{
			persistedData._questHardMode = _currentQuest._level + 1;
		}
		persistedData._spinsThisLevel = 0;
			
		persistedData.currentQuestPercent = 0;
		// The new level comes from the quest's level, not from xpLevel + 1.
		persistedData.xpLevel = _currentQuest._level + 1;

		if(_scatterFlow)
		{
			CleanProgressForLevel();
		}
		Brain.instance._keyManager.UnlockThemesOnLevelUp(out newTheme);

		if(!PinataUpgradeManager.DidPinataUnlock(out pinataRank))
		{
			pinataRank = -1;
		}
			
		//credits for quest
		double winnings = _currentQuest.GetCoinWinnings();
		Brain.instance._credits.AddCredits(winnings, false, CreditBalanceModel.Giver.SlotMachineWin);
		
		//gem for quest
		int gems = GetChestInfo(_currentQuest._starIndex)._gemReward;
		Brain.instance._gems.AddCredits(gems, false, CreditBalanceModel.Giver.Other);
			
		//pinata points for quest
		int points = GetChestInfo(_currentQuest._starIndex)._pinataPoints;
		PinataUpgradeManager.AddUpgradePoints(points);

		//trophy cards
		CardManagerModel.CheckForLevelUpCards((int)persistedData.xpLevel);
		Brain.instance._xp.OnLevelIncreased((int)persistedData.xpLevel);

		if(OnQuestCompleteLevelUp != null)
		{
			OnQuestCompleteLevelUp((int)persistedData.xpLevel);
		}

		// Marks the quest list as needed for this save and writes the save immediately.
		GetDataNextSave();
		DataPersister.instance.SaveData(true);
	}

	/// <summary>
	/// Rebuilds the quest from saved state: the level comes from xpLevel, the theme and star from
	/// the last played quest. The star is set first so GetQuest stamps it onto the quest.
	/// </summary>
	public void StartQuestForLevel()
	{
		int levelIndex = DataPersister.instance._data.xpLevel - 1;
		PersistedData persistedData = DataPersister.instance._data;
		SetStarIndex((int)persistedData.lastPlayedQuestStarIndex);
		StartNewQuest(persistedData.lastPlayedQuestTheme, levelIndex);
	}

	void CleanProgressForLevel()
	{
		DataPersister.instance._data.questProgress.Clear();
	}

	public bool ShouldShowOverviewScreen(Quest quest)
	{
		return ShouldShowOverviewScreen(quest, false); 
	}

	/// <summary>
	/// Checks run in this order: null, empty, level 1 without scatter flow, existing progress with
	/// _round5Ian, then, only on machine entry, a bet already at the minimum. Any of these
	/// suppresses the overview.
	/// </summary>
	private bool ShouldShowOverviewScreen(Quest quest, bool onMachineEnter)
	{
		if(quest == null)
		{
			ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: false, quest is null");
			return false;
		}
		if(quest._type == Quest.Type.None)
		{
			ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: false, quest type is None");
			return false;
		}
		if(quest._level == 1 && !_scatterFlow)
		{
			ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: false, not scatter flow and level 1");
			return false;
		}
		if(quest._progress > 0 && _round5Ian)
		{
			ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: false, has quest progress and Sam variant");
			return false;
		}
		if(onMachineEnter && SlotMachine.instance._model._currentBetAmount >= quest.GetMinBet())
		{
			ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: false, current bet > quest min bet");
			return false;
		}
		ZENLANIX.Debug.Log("QuestManager: ShouldShowOverviewScreen: true");
		return true;
	}
	
	/// <summary>
	/// Active timed event quests always deny betting under the quest minimum, and small bets always
	/// allow it. Otherwise it follows the flags, which with the constants from GotTuningData give
	/// false.
	/// </summary>
	public bool CanBetUnderQuestMin()
	{
		if(TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests())
		{
			return false;
		}

		if(BetAmountManager._smallBetsEnabled)
		{
			return true;
		}

		return _singleDifficulty && !_round5Ian;
	}

	void ReturnToLobby()
	{
		ZENLANIX.Debug.Log("QuestManager.ReturnToLobby: Returning to lobby.");
		UiManager.instance.ShowLobby(true, false);
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ReturnToLobby;
	}

	void ShowNewBetUnlocked()
	{
		if(UiManager.instance._parentState == UiState.SlotMachine)
		{
			SlotMachine.instance._uiManagerSlotMachine.ShowNewBetUnlocked();
		}
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowNewBetUnlocked;
	}

	/// <summary>
	/// It unsubscribes before showing, so the gift window closing later does not trigger it again.
	/// </summary>
	void ShowMysteryGift()
	{
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowMysteryGift;
		MysteryGiftWindow.TryShowForCollecting();
	}

	void ShowRewardSlider()
	{
		if(UiManager.instance._parentState == UiState.SlotMachine)
		{
			NextRewardSliderManager.instance.ShowReward();	
		}
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowRewardSlider;
	}

	void OnSpinStart()
	{
		if(_currentQuest == null)
		{
			return;
		}

		_currentQuest.CheckSpinStartProgress(true);
	}
	
	/// <summary>
	/// FreeMaxBet quests add up the spin's total payout for the completion countup; other types
	/// only refresh the progress display.
	/// </summary>
	void OnPayout()
	{
		//special wheel of fire only pays out at the end of bonus instead of a countup, so we need this little hack
		if(_currentQuest._type == Quest.Type.FreeMaxBet)
		{
			_currentQuest.AddWinningsDuringQuest(SlotMachine.instance._model._currentSpinResultSummary._totalPayout);
		}
		else
		{
			UpdateProgress();
		}
	}

	/// <summary>
	/// Starts the timer loop and stops it if the machine is disabled before the quest completes.
	/// </summary>
	public void StartTimerForTimedQuest()
	{
		_timedQuestCor = StartCoroutine(UpdateTimerQuestProgressCor());
		SlotMachine.instance.OnBeforeDisable += OnBeforeSlotMachineDisable;
	}

	/// <summary>
	/// The bet is read once at the start, and progress grows by frame time in seconds while outside
	/// bonus games. When no spin or special state is active, it starts CheckForComplete each frame,
	/// which returns at once while the quest is still incomplete.
	/// </summary>
	IEnumerator UpdateTimerQuestProgressCor()
	{
		double bet = SlotMachine.instance._model.GetBetAmount();
		while(!_currentQuest.IsComplete())
		{
			if(!SlotMachine.instance._inBonusGame)
			{
				_currentQuest.AddProgress(Time.deltaTime, bet);

				//make sure we aren't on a big win or some other random thing
				//would love to do this a better way, but its real hard to with the state machine right now
				if(!SlotMachine.instance.IsSpinningOrEndOfSpin 
					&& !SlotMachine.instance._inFreeSpinModeVfx
					&& !SlotMachine.instance.IsSpecialSpinningOrWonSpecialSpins())
				{
					//need to do special bunny check or just fix bunny win amount lock messup
					StartCoroutine(CheckForComplete());
				}

				if(OnQuestUpdate != null)
				{
					OnQuestUpdate(_currentQuest);
				}
			}
			yield return null; //karma tool said a waitforseconds 0 would do this, but doesn't look like it
		}

		SlotMachine.instance.OnBeforeDisable -= OnBeforeSlotMachineDisable;
		SlotMachine.instance.SetBetButtonsNormal();
	}

	void OnBeforeSlotMachineDisable()
	{
		if(_timedQuestCor != null)
		{
			StopCoroutine(_timedQuestCor);
			_timedQuestCor = null;
			SlotMachine.instance.OnBeforeDisable -= OnBeforeSlotMachineDisable;
		}
	}

	/// <summary>
	/// Adds the prize quantity only for WinX and WinXBonusGame quests, but refreshes the display
	/// for every quest.
	/// </summary>
	void OnAfterBonusGame(MiniGameBase miniGame, TreasurePrize genericCoinPrize, bool showCongrats)
	{
		if(_currentQuest == null)
		{
			return;
		}

		SlotMachineModel model = SlotMachine.instance._model;
		double bet = model.GetBetAmount();
		if(_currentQuest._type == Quest.Type.WinX || _currentQuest._type == Quest.Type.WinXBonusGame)
		{
			_currentQuest.AddProgress(genericCoinPrize._quantity, bet, true);
		}

		UpdateProgress();
	}

	/// <summary>
	/// TriggerXBonusGames counts one for each idle bonus. WinTimes counts one only when the current
	/// spin's summary holds no win.
	/// </summary>
	public void QuestUpdateForIdleBonus()
	{
		if(_currentQuest == null)
		{
			return;
		}

		SlotMachineModel model = SlotMachine.instance._model;
		double bet = model.GetBetAmount();
		
		//caller only gets called when there is an idle bonus so its easy from here.
		if(_currentQuest._type == Quest.Type.TriggerXBonusGames)
		{
			_currentQuest.AddProgress(1, bet, true);
		}
		else if(_currentQuest._type == Quest.Type.WinTimes
		  && !model._currentSpinResultSummary._containsAnyWin)
		{
			_currentQuest.AddProgress(1, bet, true);
		}

		UpdateProgress();
	}
		
	/// <summary>
	/// Takes a zero-based level; an index at or past the end gives an empty array.
	/// </summary>
	public Quest[] GetQuestsForLevel(int level)
	{
		if(_data != null && level < _data.Length)
		{
			return _data[level].Values.ToArray();
		}
		return new Quest[]{};
	}

	public Quest GetCurrentQuest()
	{
		return _currentQuest;
	}

	public Quest GetQuest(string themeId)
	{
		return GetQuest(themeId, _levelIndex);
	}
	
	/// <summary>
	/// Takes a zero-based level. It returns Quest.Empty when quests are disabled or the level or
	/// theme is missing. The stored quest itself gets the current star index.
	/// </summary>
	public Quest GetQuest(string themeId, int level)
	{
		if (GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.Quests))
		{
			return Quest.Empty;
		}

		if(_data != null && level >= 0  && level < _data.Length)
		{
			Quest quest = null;
			if(_data[level].TryGetValue(themeId, out quest))
			{
				quest.SetStarIndex(_starIndex);
				return quest;
			}
		}

		return Quest.Empty;
	}

	/// <summary>
	/// Returns the theme's quests in level order and skips levels where the theme has none; unlike
	/// GetQuest, it does not stamp a star index.
	/// </summary>
	public Quest[] GetQuestsForTheme(string themeId)
	{
		List<Quest> quests = new List<Quest>();
		if(_data != null)
		{
			for(int i = 0; i < _data.Length; ++i)
			{
				Quest quest;
				if(_data[i].TryGetValue(themeId, out quest))
				{
					quests.Add(quest);
				}
			}
		}
		return quests.ToArray();
	}

	/// <summary>
	/// Returns null rather than Quest.Empty when the theme is missing or the player is past the
	/// last level.
	/// </summary>
	public Quest GetQuestForThemeAtCurrentLevel(string themeId)
	{
		Quest quest = null;
		if(_data != null && !IsMaxLevel())
		{
			if(_data[DataPersister.instance._data.xpLevel - 1].TryGetValue(themeId, out quest))
			{
				return quest;
			}
		}
		return quest;
	}

	/// <summary>
	/// The current quest must be non-null; an empty quest gives a minimum of 0.
	/// </summary>
	public double GetMinBet()
	{
		if(TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests())
		{
			return TimedEventQuestsManager.instance.GetMinBet();
		}

		//some early debug code allowed for the empty quest thing to get Start called
		double minBet = 0;
		if(_currentQuest._type != Quest.Type.None)
		{
			minBet = _currentQuest.GetMinBet();
		}
		return minBet;
	}

	public float GetGoldPassPercent()
	{
		return _round5Ian ? 1f : 0.1f;
	}

	/// <summary>
	/// Starts at 1, meaning no bonus, and applies the progress row's formula when the quest allows
	/// it. A gold pass adds GetGoldPassPercent on top. Example: base 1.1, step 0.05, threshold 2,
	/// minimum index 6 and current index 9 give 1.15, or 2.15 with a gold pass under _round5Ian.
	/// </summary>
	public double GetBonusPercent()
	{
		BonusProgressLevel level = GetBonusProgressLevel();
		double bonusPercent = 1;
		if(_currentQuest.ShouldApplyBonusPercent())
		{
			int minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(_currentQuest.GetMinBet());
			int currentIndex = SlotMachine.instance._model._currentBetAmountIndex;
			bonusPercent = level.GetBonusPercent(minBetIndex, currentIndex);
		}

		//for round 6, standard bonus percent will be the bonus percent for gold pass holders
		if(DataPersister.instance._data.HasGoldPass())
		{
			bonusPercent += GetGoldPassPercent();
		}
		return bonusPercent;
	}

	/// <summary>
	/// Example: with 30 levels of quests, xpLevel 31 is past the end and counts as max level.
	/// </summary>
	public bool IsMaxLevel()
	{
		if(_data == null)
		{
			return true;
		}
			
		return DataPersister.instance._data.xpLevel > _data.Length;
	}

	public int GetMaxLevel()
	{
		if(_data == null)
		{
			return -1;
		}
		return _data.Length;
	}

	public bool IsFreeMaxBetQuest()
	{
		return _currentQuest != null && _currentQuest._type == Quest.Type.FreeMaxBet;
	}

	public bool IsTreasureNode(int nodeIndex)
	{
		return _treasureQuestLevels != null && _treasureQuestLevels.Count > 0 
					&& _treasureQuestLevels.Contains(nodeIndex);
	}

	public bool IsBossNode(int nodeIndex)
	{
		return _bossQuestLevels != null && _bossQuestLevels.Count > 0
					&& _bossQuestLevels.Contains(nodeIndex + 1);
	}

	public int GetFirstMultiThemeLevel()
	{
		if(_data == null)
		{
			return -1;
		}

		return _firstMultiThemeLevel;
	}

	public int GetFirstBossNode()
	{
		if(_bossQuestLevels != null && _bossQuestLevels.Count > 0)
		{
			return _bossQuestLevels[0];
		}
		return -1;
	}

	public bool ShowQuestsInLobby()
	{
		return _scatterFlow && !IsMaxLevel();
	}

	public void SetLevelIndex(int levelIndex)
	{
		_levelIndex = levelIndex;
	}

	/// <summary>
	/// Example: with unlock levels 10 and 20, level 15 allows 2 stars and level 20 allows 3.
	/// </summary>
	public int GetMaxStarsForLevel(int level)
	{
		if(level >= _unlockLevel3)
		{
			return 3;
		}
		if(level >= _unlockLevel2)
		{
			return 2;
		}
		return 1;
	}

	public int GetStarIndex()
	{
		return _starIndex;
	}

	/// <summary>
	/// Single difficulty always forces star index 1. The new index reaches the running quest, and
	/// reset also clears that quest's progress and refreshes the display.
	/// </summary>
	public void SetStarIndex(int starIndex, bool reset = false)
	{
		if(_singleDifficulty)
		{
			starIndex = SINGLE_DIFFICULTY_CHEST_INDEX;
		}

		_starIndex = starIndex;
		if(_currentQuest != null && _currentQuest._type != Quest.Type.None)
		{
			_currentQuest.SetStarIndex(starIndex);
			if(reset)
			{
				_currentQuest.Reset();
		        UpdateProgress();
			}
		}
	}

	public class BonusProgressLevel
	{
		public int _baseBetIndex;
		public float _basePercent;
		public float _addPercent;
		
		/// <summary>
		/// Example: minimum index 6, threshold 0, base 1.0 and step 0.1 at current index 4 give
		/// 0.8. With small bets on, the index is clamped to 6 and the result is 1.0.
		/// </summary>
		public float GetBonusPercent(int minBetIndex, int currentIndex)
		{
			if(BetAmountManager._smallBetsEnabled && currentIndex < minBetIndex)
			{
				currentIndex = minBetIndex;
			}
			return _basePercent + ((currentIndex - minBetIndex - _baseBetIndex) * _addPercent);
		}
	}
}
