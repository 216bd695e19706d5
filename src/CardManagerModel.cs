/*
 * Keeps the state of a trophy-card collection game that runs alongside a slot machine. It parses
 * tuning text into drop tables, cards, trophies, a season and grant rules, then hands out weighted
 * random cards on level-ups, on non-winning spins and on request. The static constructor registers
 * for tuning data, for persisted player data and, once the machine exists, for the slot machine's
 * reel-stop event. Every grant goes through GetRandomCards, which draws from a cached weighted bag
 * per drop table, records the cards in the persisted collection, and then has CheckForNewTrophies
 * pay out any trophy or season just completed. The last grant, its new cards and the source flags
 * stay in static fields until ClearLastCardGrant resets them.
 */
using FC;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class CardManagerModel
{
	/// <summary>
	/// Level-based grant rules, filled from one tab-separated row by ParseLevelCardGrantConfig.
	/// </summary>
	public class LevelCardGrantConfig
	{
		public int _tutorialLevel;
		public int _tutorialCards;

		public string _tutorialDropTable;

		/// <summary>
		/// Used as an index into _allCards, so it picks the card at that position in the list
		/// sorted by number.
		/// </summary>
		public int _forcedTutorialCard;

		/// <summary>
		/// Level-up grants come on levels that are multiples of this value, once the level is at
		/// least the tutorial level. For example, a value of 5 grants at levels 5, 10 and 15.
		/// </summary>
		public int _levelMod;

		public int _levelUpCardTotal;

		public string _levelUpDropTable;

		/// <summary>
		/// Optional eighth config field. It is only used when the forced card has drop rarity 0 and
		/// so cannot come out of any bag.
		/// </summary>
		public string _forcedTutorialDropTable;
	}

	/// <summary>
	/// Per-bet spin drop rules. The two chances are thresholds on a single roll, so
	/// _extraSpinCardChance is cumulative: 0.1 and 0.15 give the base count 10% of the time and the
	/// extra count 5% of the time.
	/// </summary>
	public class SpinCardDropConfig
	{
		public float _spinCardChance;

		public float _extraSpinCardChance;

		public int _spinCardCount;

		public int _extraSpinCardCount;

		public string _spinCardsDropTable;
	}

	/// <summary>
	/// One tier of star chest rewards. _chestsOpened is the number of opened chests at which this
	/// tier begins.
	/// </summary>
	public class StarChestConfigLevel
	{
		public int _chestsOpened;

		public int _starsNeeded;

		public int _cardsRecieved;

		public string _dropTable;

		public int _cardsRecievedSecond;

		public string _dropTableSecond;

		public double _coinAmount;
	}

	public const string S3_PARENT_FOLDER = "trophy-cards";

	/// <summary>
	/// Grants of at least this many cards allow repeats within the grant. Smaller grants draw
	/// distinct cards while the bag still has unused ones.
	/// </summary>
	private const int MAX_CARD_NO_DUPES = 20;

	private static TrophyCardSeason _currentSeason;

	private static List<Trophy> _trophies;

	private static List<CollectableCard> _allCards;

	/// <summary>
	/// Cards from the most recent grant in grant order, with forced cards first. A card drawn twice
	/// appears twice.
	/// </summary>
	private static List<CollectableCard> _lastCardGrant;

	/// <summary>
	/// Card numbers collected for the first time during the last grant.
	/// </summary>
	private static HashSet<int> _newCardsInLastGrant;

	private static List<Trophy> _lastTrophiesCompleted;

	/// <summary>
	/// Maps a drop table name to a map from drop rarity to weight, as read by ParseDropTable.
	/// </summary>
	private static Dictionary<string, Dictionary<int, int>> _dropTables;

	/// <summary>
	/// Weighted bags are built lazily per drop table name and then reused. The cache is only
	/// emptied when ParseDropTable replaces the tables.
	/// </summary>
	private static Dictionary<string, WeightedItems<int>> _shuffleBags;

	/// <summary>
	/// Keyed by exact bet amount. A bet with no entry never yields spin cards.
	/// </summary>
	private static Dictionary<double, SpinCardDropConfig> _spinCardGrantConfigsPerBet;

	private static List<StarChestConfigLevel> _starChestConfigLevels;

	/// <summary>
	/// The tier in force before the latest UpdateStarChestsOpened call, so the UI can show what the
	/// chest just opened required.
	/// </summary>
	private static int _lastStarChestConfigLevel;

	private static int _currentStarChestConfigLevel;

	private static LevelCardGrantConfig _levelGrantConfig;

	private static bool _gotCardsFromLevelUp;

	private static bool _showTutorial;

	private static bool _gotRandomSpinCards;

	/// <summary>
	/// Snapshot of completed trophy numbers taken before each GetRandomCards draw loop and read by
	/// IsCardFromCompletedSet.
	/// </summary>
	private static List<int> _completedTrophiesList;

	/// <summary>
	/// Set by other code to make the next qualifying spin drop cards. OnReelsStop clears it after
	/// one use.
	/// </summary>
	public static bool _forceRandomSpinCards;

	/// <summary>
	/// Caps how many times one draw may be redrawn because it landed in a completed trophy. The
	/// default is 3.
	/// </summary>
	private static int _cardRerollCount;

	private static PersistedData _data;

	/// <summary>
	/// Set when CheckForNewTrophies completes the season. It is cleared only by a later call that
	/// clears the last grant.
	/// </summary>
	public static bool _justCompletedSeason;

	public static List<Trophy> AllTrophies
	{
		get
		{
			return _trophies;
		}
	}

	public static List<CollectableCard> AllCards
	{
		get
		{
			return _allCards;
		}
	}

	public static List<CollectableCard> LastCardGrant
	{
		get
		{
			return _lastCardGrant;
		}
	}

	public static HashSet<int> NewCards
	{
		get
		{
			return _newCardsInLastGrant;
		}
	}

	public static List<Trophy> LastTrophiesCompleted
	{
		get
		{
			return _lastTrophiesCompleted;
		}
	}

	/// <summary>
	/// Each of the three Got* properties reports a grant only while its flag is set and the last
	/// grant is non-empty. So a grant that aborted on a bad drop table reads as no cards.
	/// </summary>
	public static bool GotCardsFromLevelUp
	{
		get
		{
			if (_gotCardsFromLevelUp)
			{
				return _lastCardGrant.Count > 0;
			}
			return false;
		}
	}

	public static bool GotTutorialCards
	{
		get
		{
			if (_showTutorial)
			{
				return _lastCardGrant.Count > 0;
			}
			return false;
		}
	}

	public static bool GotRandomSpinCards
	{
		get
		{
			if (_gotRandomSpinCards)
			{
				return _lastCardGrant.Count > 0;
			}
			return false;
		}
	}

	public static bool IsSeasonComplete
	{
		get
		{
			return _data._completedSeasons.Contains(_currentSeason._seasonNumber);
		}
	}

	public static List<int> SeasonTrophies
	{
		get
		{
			return _currentSeason._requiredTrophies;
		}
	}

	/// <summary>
	/// Reads the tier saved before the last chest update; StarChestStarsNeeded and the getters
	/// below read the current tier.
	/// </summary>
	public static int LastStarChestStarsNeeded
	{
		get
		{
			return _starChestConfigLevels[_lastStarChestConfigLevel]._starsNeeded;
		}
	}

	public static int StarChestStarsNeeded
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._starsNeeded;
		}
	}

	public static int StarChestCardsRecieved
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._cardsRecieved;
		}
	}

	public static string StarChestDropTable
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._dropTable;
		}
	}

	public static int StarChestSecondCardsRecieved
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._cardsRecievedSecond;
		}
	}

	public static string StarChestSecondDropTable
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._dropTableSecond;
		}
	}

	public static double StarChestCoins
	{
		get
		{
			return _starChestConfigLevels[_currentStarChestConfigLevel]._coinAmount;
		}
	}

	/// <summary>
	/// Locked until both persisted data and grant rules have arrived, and after that until the
	/// player's level reaches the tutorial level.
	/// </summary>
	public static bool IsLocked
	{
		get
		{
			if (_data == null || _levelGrantConfig == null)
			{
				return true;
			}
			return (int)_data.xpLevel < _levelGrantConfig._tutorialLevel;
		}
	}

	public static int UnlockLevel
	{
		get
		{
			return _levelGrantConfig._tutorialLevel;
		}
	}

	/// <summary>
	/// Only the reel-stop subscription has to wait, because the slot machine may not exist yet. The
	/// tuning and save callbacks fire whenever their data arrives.
	/// </summary>
	static CardManagerModel()
	{
		_cardRerollCount = 3;
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
		DataPersister.instance.AddOnDataLoadedCallback(GotPersistedData);
		Brain.instance.StartCoroutine(WaitForSlotMachine());
	}

	/// <summary>
	/// Empty. Calling it touches the class, which makes the runtime run the static constructor and
	/// so register the callbacks.
	/// </summary>
	public static void Init()
	{
	}

	private static IEnumerator WaitForSlotMachine()
	{
		// Checks once per frame until the machine exists.
		while (SlotMachine.instance == null)
		{
			yield return null;
		}
		SlotMachine.instance.OnReelsStopped += OnReelsStop;
	}

	private static void GotTuningData(TuningData data)
	{
		FC.Debug.Log("CardManagerModel.GotTuningData");
		// Parse order matters. Cards must be parsed before the level config, which indexes
		// _allCards and may build a bag from the drop tables. The star chest config reads _data,
		// so persisted data must already be loaded. Without drop data, spin drops are switched off
		// by unsubscribing from reel stops.
		if (data._dcd != null)
		{
			ParseDropTable(data._dcd);
			ParseTrophyData(data._ct);
			ParseCardData(data._cc);
			ParseSeasonData(data._tsd);
			ParseLevelCardGrantConfig(data._cgc);
			ParseSpinCardGrantConfig(data._scgc);
			ParseStarChestConfig(data._scd);
		}
		else
		{
			SlotMachine.instance.OnReelsStopped -= OnReelsStop;
		}
		LobbyBottomBar.instance.ToggleCardCollectionLock(IsLocked);
	}

	private static void GotPersistedData(PersistedData data)
	{
		// Missing collections in the loaded save are replaced with empty ones, so later lookups
		// and Adds need no null checks.
		_data = data;
		if (_data._collectedCards == null)
		{
			_data._collectedCards = new Dictionary<string, int>();
		}
		if (_data._collectedTrophies == null)
		{
			_data._collectedTrophies = new HashSet<int>();
		}
		if (_data._completedSeasons == null)
		{
			_data._completedSeasons = new HashSet<int>();
		}
	}

	public static void SetCardRerollCount(int count)
	{
		_cardRerollCount = count;
	}

	/// <summary>
	/// Runs after every spin. Cards are granted only on spins that win nothing and are outside free
	/// spins, and not while a quest of nonzero type is already complete.
	/// </summary>
	private static void OnReelsStop()
	{
		Quest currentQuest = QuestManager.instance.GetCurrentQuest();
		if (currentQuest != null && currentQuest._type != 0 && currentQuest.IsComplete())
		{
			return;
		}
		if (SlotMachine.instance._model._currentSpinResultSummary._containsAnyWin || SlotMachine.instance._inFreeSpinModeOrWonFreeSpins)
		{
			return;
		}
		SpinCardDropConfig dropConfig;
		if (_spinCardGrantConfigsPerBet.TryGetValue(SlotMachine.instance._model._lastBetAmount, out dropConfig))
		{
			if (_forceRandomSpinCards)
			{
				// Integer Random.Range excludes its maximum, hence the +1: counts 1 and 3 give 1,
				// 2 or 3 cards.
				GetRandomCards(UnityEngine.Random.Range(dropConfig._spinCardCount, dropConfig._extraSpinCardCount + 1), dropConfig._spinCardsDropTable);
				_gotRandomSpinCards = true;
				_forceRandomSpinCards = false;
			}
			else
			{
				// One roll decides both tiers. With chances 0.1 and 0.15, a roll of 0.12 fails the
				// first test and passes the second, so it grants the extra count.
				float roll = UnityEngine.Random.value;
				if (roll < dropConfig._spinCardChance)
				{
					GetRandomCards(dropConfig._spinCardCount, dropConfig._spinCardsDropTable);
					_gotRandomSpinCards = true;
				}
				else if (roll < dropConfig._extraSpinCardChance)
				{
					GetRandomCards(dropConfig._extraSpinCardCount, dropConfig._spinCardsDropTable);
					_gotRandomSpinCards = true;
				}
			}
		}
	}

	/// <summary>
	/// Called with the new level. The first grant happens whenever the level is at or above the
	/// tutorial level while the collection is empty, so a player past that level still gets it.
	/// Later grants come on multiples of _levelMod.
	/// </summary>
	public static void CheckForLevelUpCards(int level)
	{
		if (level >= _levelGrantConfig._tutorialLevel && _data._collectedCards.Count == 0)
		{
			List<int> forcedCards = new List<int>();
			// A forced card with drop rarity 0 is replaced by a card drawn from the forced
			// tutorial table. If that table fails, the tutorial grant goes ahead with random cards
			// only.
			if (_allCards[_levelGrantConfig._forcedTutorialCard]._dropRarity == 0)
			{
				int randomTutorialCard = GetRandomTutorialCard(_levelGrantConfig._forcedTutorialDropTable);
				if (randomTutorialCard != -1)
				{
					forcedCards.Add(randomTutorialCard);
				}
			}
			else
			{
				forcedCards.Add(_levelGrantConfig._forcedTutorialCard);
			}
			// Forced cards come on top of the count, so 5 tutorial cards plus one forced card give
			// 6 cards.
			GetRandomCards(_levelGrantConfig._tutorialCards, _levelGrantConfig._tutorialDropTable, true, forcedCards);
			_showTutorial = true;
			LobbyBottomBar.instance.ToggleCardCollectionLock(IsLocked);
			DailyChallengeManager.ShowTrophyCardBar();
		}
		else if (level >= _levelGrantConfig._tutorialLevel && level % _levelGrantConfig._levelMod == 0)
		{
			GetRandomCards(_levelGrantConfig._levelUpCardTotal, _levelGrantConfig._levelUpDropTable);
			_gotCardsFromLevelUp = true;
		}
	}

	/// <summary>
	/// Returns -1 when the named table cannot be turned into a bag.
	/// </summary>
	private static int GetRandomTutorialCard(string dropTable)
	{
		WeightedItems<int> shuffleBag;
		if (!_shuffleBags.TryGetValue(dropTable, out shuffleBag))
		{
			shuffleBag = CreateDropTableShuffleBag(dropTable);
			if (shuffleBag == null)
			{
				FC.Debug.LogError("CardManagerModel.GetRandomTutorialCard: Something is wrong with drop table: " + dropTable + ", cannot get cards.");
				return -1;
			}
		}
		return shuffleBag.GetRandomItem();
	}

	/// <summary>
	/// Expects a header row that starts with DropRarity and names the tables, then rows that each
	/// hold a rarity followed by one weight per table. For example, a tab-separated header
	/// DropRarity, default, gold and row 3, 10, 40 give default[3]=10 and gold[3]=40.
	/// </summary>
	private static void ParseDropTable(string dropTable)
	{
		_dropTables = new Dictionary<string, Dictionary<int, int>>();
		// Bags are built from the tables, so they are dropped whenever the tables are replaced.
		_shuffleBags = new Dictionary<string, WeightedItems<int>>();
		List<string> tableNames = new List<string>();
		string[] rows = dropTable.Split('\n');
		for (int i = 0; i < rows.Length; i++)
		{
			string[] cells = rows[i].Split('\t');
			if (cells[0] == "DropRarity")
			{
				for (int j = 1; j < cells.Length; j++)
				{
					string item = cells[j];
					// Dictionary.Add throws on a repeated table name here, and on a repeated
					// rarity within a table below.
					_dropTables.Add(item, new Dictionary<int, int>());
					tableNames.Add(item);
				}
				continue;
			}
			// Data rows must come after the header, since each weight is placed by the header's
			// column order.
			int key = int.Parse(cells[0]);
			for (int k = 1; k < cells.Length; k++)
			{
				_dropTables[tableNames[k - 1]].Add(key, int.Parse(cells[k]));
			}
		}
	}

	/// <summary>
	/// Builds a weighted bag of card numbers for the named table, where each card's weight is the
	/// table's weight for its drop rarity. Cards with rarity 0 and rarities weighted 0 are left
	/// out. A rarity missing from the table aborts with null. The bag is registered under the name
	/// before any check runs.
	/// </summary>
	private static WeightedItems<int> CreateDropTableShuffleBag(string dropTableName)
	{
		WeightedItems<int> weightedItems = new WeightedItems<int>();
		_shuffleBags.Add(dropTableName, weightedItems);
		Dictionary<int, int> dropTable;
		if (!_dropTables.TryGetValue(dropTableName, out dropTable))
		{
			FC.Debug.LogError("CardManagerModel.CreateDropTableShuffleBag: No drop table for name: " + dropTableName);
			return null;
		}
		for (int i = 0; i < _allCards.Count; i++)
		{
			CollectableCard collectableCard = _allCards[i];
			if (collectableCard._dropRarity != 0)
			{
				int weight;
				if (!dropTable.TryGetValue(collectableCard._dropRarity, out weight))
				{
					FC.Debug.LogError("CardManagerModel.CreateDropTableShuffleBag: Can't get drop rate for rarity: " + collectableCard._dropRarity + ", card: " + collectableCard._name);
					return null;
				}
				if (weight > 0)
				{
					// Card numbers are parsed back to ints, so bag items can be used as _allCards
					// indexes.
					weightedItems.Add(int.Parse(collectableCard._number), weight);
				}
			}
		}
		return weightedItems;
	}

	/// <summary>
	/// Other methods index _trophies by trophy number. That only matches when, after the sort at
	/// the end, the numbers run from 0 without gaps.
	/// </summary>
	private static void ParseTrophyData(string tuning)
	{
		_trophies = new List<Trophy>();
		//                    (number) \t (filename) \t  (x coord) \t (y coord) \t  (reroll) \t (chips) \t (required cards)         \t (name)
		foreach (Match item in Regex.Matches(tuning, "(\\d+)\\t(\\w+)\\t([-+]?[0-9]*\\.?[0-9]+)\\t([-+]?[0-9]*\\.?[0-9]+)\\t([-+]?[0-9]*\\.?[0-9]+)\\t(\\d+)\\t((\\d,?)+)\\t(.+)"))
		{
			Trophy trophy = new Trophy();
			int groupIndex = 1;
			trophy._number = int.Parse(item.Groups[groupIndex++].Value);
			trophy._fileName = item.Groups[groupIndex++].Value;
			trophy._artPosition = new Vector2(float.Parse(item.Groups[groupIndex++].Value, CultureInfo.InvariantCulture), float.Parse(item.Groups[groupIndex++].Value, CultureInfo.InvariantCulture));
			// Invariant culture keeps the decimal point a period whatever the device locale.
			trophy._rerollChance = float.Parse(item.Groups[groupIndex++].Value, CultureInfo.InvariantCulture);
			trophy._completionReward = double.Parse(item.Groups[groupIndex++].Value);
			// The card list is comma-separated numbers; for example, "4,7,12" gives [4, 7, 12].
			string[] requiredCards = item.Groups[groupIndex++].Value.Split(',');
			trophy._requiredCards = new List<int>();
			for (int i = 0; i < requiredCards.Length; i++)
			{
				trophy._requiredCards.Add(int.Parse(requiredCards[i]));
			}
			// The name is read from the last group, not groupIndex, because the nested repeat in the card
			// list adds an extra group before it.
			trophy._trophyName = item.Groups[item.Groups.Count - 1].Value;
			_trophies.Add(trophy);
		}
		_trophies = _trophies.OrderBy((Trophy trophy) => trophy._number).ToList();
	}

	/// <summary>
	/// Cards are sorted by numeric value rather than as strings, so "10" follows "9". The rest of
	/// the class indexes _allCards by card number.
	/// </summary>
	private static void ParseCardData(string tuning)
	{
		_allCards = new List<CollectableCard>();
		//                       (number) \t (filename) \t (stars) \t  (show rarity) \t (drop rarity) \t (name)
		foreach (Match item in Regex.Matches(tuning, "(\\d+)\\t(\\w+)\\t(\\d+)\\t(\\d+)\\t(\\d+)\\t(.+)"))
		{
			CollectableCard collectableCard = new CollectableCard();
			int groupIndex = 1;
			collectableCard._number = item.Groups[groupIndex++].Value;
			collectableCard._fileName = item.Groups[groupIndex++].Value;
			collectableCard._stars = int.Parse(item.Groups[groupIndex++].Value);
			collectableCard._displayRarity = int.Parse(item.Groups[groupIndex++].Value);
			collectableCard._dropRarity = int.Parse(item.Groups[groupIndex++].Value);
			collectableCard._name = item.Groups[groupIndex++].Value;
			_allCards.Add(collectableCard);
		}
		_allCards = _allCards.OrderBy((CollectableCard card) => int.Parse(card._number)).ToList();
	}

	/// <summary>
	/// Reads a single tab-separated record in this order: season number, a comma list of trophy
	/// numbers, coin reward, a true/false flag for the end timer, and the end time.
	/// </summary>
	private static void ParseSeasonData(string data)
	{
		string[] fields = data.Split('\t');
		int fieldIndex = 0;
		_currentSeason = new TrophyCardSeason();
		_currentSeason._seasonNumber = int.Parse(fields[fieldIndex++]);
		string[] trophyNumbers = fields[fieldIndex++].Split(',');
		_currentSeason._requiredTrophies = new List<int>();
		for (int i = 0; i < trophyNumbers.Length; i++)
		{
			_currentSeason._requiredTrophies.Add(int.Parse(trophyNumbers[i]));
		}
		_currentSeason._completionReward = double.Parse(fields[fieldIndex++]);
		_currentSeason._showDate = bool.Parse(fields[fieldIndex++]);
		_currentSeason._endTime = DateTime.Parse(fields[fieldIndex]);
	}

	/// <summary>
	/// Reads seven tab-separated fields in fixed order, plus an optional eighth field naming the
	/// replacement table for the forced tutorial card.
	/// </summary>
	private static void ParseLevelCardGrantConfig(string data)
	{
		_levelGrantConfig = new LevelCardGrantConfig();
		string[] fields = data.Split('\t');
		int fieldIndex = 0;
		_levelGrantConfig._tutorialLevel = int.Parse(fields[fieldIndex++]);
		_levelGrantConfig._tutorialCards = int.Parse(fields[fieldIndex++]);
		_levelGrantConfig._tutorialDropTable = fields[fieldIndex++];
		_levelGrantConfig._forcedTutorialCard = int.Parse(fields[fieldIndex++]);
		_levelGrantConfig._levelMod = int.Parse(fields[fieldIndex++]);
		_levelGrantConfig._levelUpCardTotal = int.Parse(fields[fieldIndex++]);
		_levelGrantConfig._levelUpDropTable = fields[fieldIndex++];
		if (fieldIndex < fields.Length)
		{
			_levelGrantConfig._forcedTutorialDropTable = fields[fieldIndex++];
		}
		// Validates the forced card now. With drop rarity 0 it needs a replacement table holding
		// at least one card, and a failure is logged and sent as a log dump rather than thrown.
		// Building the bag here also caches it for GetRandomTutorialCard.
		CollectableCard collectableCard = _allCards[_levelGrantConfig._forcedTutorialCard];
		if (collectableCard._dropRarity == 0)
		{
			if (_levelGrantConfig._forcedTutorialDropTable.IsEmpty())
			{
				FC.Debug.LogError("CardManagerModel.ParseLevelCardGrantConfig: Forced tutorial card is not in season but we have no replacement drop table!");
				ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
			}
			else
			{
				WeightedItems<int> weightedItems = CreateDropTableShuffleBag(_levelGrantConfig._forcedTutorialDropTable);
				if (weightedItems == null || weightedItems._items.Count == 0)
				{
					FC.Debug.LogError("CardManagerModel.ParseLevelCardGrantConfig: Forced tutorial card drop table has no cards!");
					ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
				}
			}
		}
	}

	/// <summary>
	/// Each matching row holds an integer bet, two chance thresholds, two card counts and a drop
	/// table name. Rows that do not match the pattern are skipped, and a repeated bet makes Add
	/// throw.
	/// </summary>
	private static void ParseSpinCardGrantConfig(string data)
	{
		_spinCardGrantConfigsPerBet = new Dictionary<double, SpinCardDropConfig>();
		//                       (bet) \t (chance for card 1) \t (chance for card 2) \t (total 1) \t (total 2) \t (drop table)
		foreach (Match item in Regex.Matches(data, "(\\d+)\\t([-+]?[0-9]*\\.?[0-9]+)\\t([-+]?[0-9]*\\.?[0-9]+)\\t(\\d+)\\t(\\d+)\\t(\\w+)"))
		{
			SpinCardDropConfig spinCardDropConfig = new SpinCardDropConfig();
			int groupIndex = 1;
			double key = double.Parse(item.Groups[groupIndex++].Value);
			spinCardDropConfig._spinCardChance = float.Parse(item.Groups[groupIndex++].Value, CultureInfo.InvariantCulture);
			spinCardDropConfig._extraSpinCardChance = float.Parse(item.Groups[groupIndex++].Value, CultureInfo.InvariantCulture);
			spinCardDropConfig._spinCardCount = int.Parse(item.Groups[groupIndex++].Value);
			spinCardDropConfig._extraSpinCardCount = int.Parse(item.Groups[groupIndex++].Value);
			spinCardDropConfig._spinCardsDropTable = item.Groups[groupIndex++].Value;
			_spinCardGrantConfigsPerBet.Add(key, spinCardDropConfig);
		}
	}

	/// <summary>
	/// Each row is a tier together with the chest count at which it starts. The current tier
	/// becomes the last row whose threshold is at or below the saved count, which assumes ascending
	/// thresholds: with thresholds 0, 5 and 20 and 7 chests opened, that is tier 1. If no row
	/// matches, the last tier is used.
	/// </summary>
	private static void ParseStarChestConfig(string data)
	{
		_starChestConfigLevels = new List<StarChestConfigLevel>();
		_currentStarChestConfigLevel = -1;
		int levelIndex = 0;
		//                        (chests opened for level) \t (stars needed) \t (common cards per chest) \t (first card drop table) \t (second cards per chest) \t (second card drop table) \t (base coin bonus per chest)
		foreach (Match item in Regex.Matches(data, "(\\d+)\\t(\\d+)\\t(\\d+)\\t(\\w+)\\t(\\d+)\\t(\\w+)\\t(\\d+)"))
		{
			StarChestConfigLevel starChestConfigLevel = new StarChestConfigLevel();
			int groupIndex = 1;
			starChestConfigLevel._chestsOpened = int.Parse(item.Groups[groupIndex++].Value);
			starChestConfigLevel._starsNeeded = int.Parse(item.Groups[groupIndex++].Value);
			starChestConfigLevel._cardsRecieved = int.Parse(item.Groups[groupIndex++].Value);
			starChestConfigLevel._dropTable = item.Groups[groupIndex++].Value;
			starChestConfigLevel._cardsRecievedSecond = int.Parse(item.Groups[groupIndex++].Value);
			starChestConfigLevel._dropTableSecond = item.Groups[groupIndex++].Value;
			starChestConfigLevel._coinAmount = double.Parse(item.Groups[groupIndex++].Value);
			if (_data._starChestsOpened >= starChestConfigLevel._chestsOpened)
			{
				_currentStarChestConfigLevel = levelIndex;
			}
			levelIndex++;
			_starChestConfigLevels.Add(starChestConfigLevel);
		}
		if (_currentStarChestConfigLevel == -1)
		{
			_currentStarChestConfigLevel = _starChestConfigLevels.Count - 1;
		}
		_lastStarChestConfigLevel = _currentStarChestConfigLevel;
	}

	/// <summary>
	/// Splits "|"-separated entries of the form number-text into pairs, skipping empty entries and
	/// any entry whose number is zero or negative. For example, "3-gold||0-basic" gives one pair,
	/// (3, "gold"). Only the text before a second dash is kept.
	/// </summary>
	public static KeyValuePair<int, string>[] ParseDropData(string dropData)
	{
		List<KeyValuePair<int, string>> drops = new List<KeyValuePair<int, string>>();
		string[] entries = dropData.Split(new char[1]
		{
			'|'
		}, StringSplitOptions.RemoveEmptyEntries);
		foreach (string entry in entries)
		{
			string[] parts = entry.Split('-');
			KeyValuePair<int, string> item = new KeyValuePair<int, string>(int.Parse(parts[0]), parts[1]);
			if (item.Key > 0)
			{
				drops.Add(item);
			}
		}
		return drops.ToArray();
	}

	/// <summary>
	/// Saves the tier first so LastStarChestStarsNeeded shows the one just used. At the top tier
	/// the chest counter stops increasing. Otherwise the new tier is the one before the first
	/// threshold above the new total: with thresholds 0, 5 and 20, tier 0 and 4 chests opened,
	/// adding 3 gives 7, and 20 is the first threshold above 7, so the tier becomes 1.
	/// </summary>
	public static void UpdateStarChestsOpened(int newChests)
	{
		_lastStarChestConfigLevel = _currentStarChestConfigLevel;
		if (_currentStarChestConfigLevel == _starChestConfigLevels.Count - 1)
		{
			return;
		}
		_data._starChestsOpened += newChests;
		for (int i = _currentStarChestConfigLevel + 1; i < _starChestConfigLevels.Count; i++)
		{
			if (_starChestConfigLevels[i]._chestsOpened > _data._starChestsOpened)
			{
				_currentStarChestConfigLevel = i - 1;
				return;
			}
		}
		_currentStarChestConfigLevel = _starChestConfigLevels.Count - 1;
	}

	public static void DebugIncreaseStarChestLevel()
	{
		if (_currentStarChestConfigLevel != _starChestConfigLevels.Count - 1)
		{
			// Adds exactly the chests needed to reach the next tier's threshold.
			int chestsOpened = _starChestConfigLevels[_currentStarChestConfigLevel + 1]._chestsOpened;
			UpdateStarChestsOpened(chestsOpened - _data._starChestsOpened);
		}
	}

	/// <summary>
	/// Starts a background texture download only when the file is not already downloaded. The
	/// success callback only logs.
	/// </summary>
	private static void BackgroundDownloadSprite(string fileName)
	{
		if (!DownloadManager.instance.IsFileDownloaded(fileName))
		{
			DownloadRequestCallbackGroup downloadRequestCallbackGroup = new DownloadRequestCallbackGroup();
			downloadRequestCallbackGroup._successCb = BackgroundDownloadSuccess;
			DownloadManager.instance.DownloadFile(fileName, DownloadRequestSource.CollectibleCards, downloadRequestCallbackGroup, DownloadFlags.Texture | DownloadFlags.Background);
		}
	}

	private static bool BackgroundDownloadSuccess(DownloadRequest request)
	{
		FC.Debug.Log("CardManagerModel.BackgroundDownloadSuccess: Finished downloading " + request._filename);
		return true;
	}

	/// <summary>
	/// With clearLastGrant false, newly completed trophies add to the previous list, and a season
	/// that the previous list completed stays to be shown. Coins are paid once per trophy, since
	/// the trophy is recorded before payment.
	/// </summary>
	private static void CheckForNewTrophies(bool clearLastGrant = true)
	{
		if (_lastTrophiesCompleted == null)
		{
			_lastTrophiesCompleted = new List<Trophy>();
		}
		else if (clearLastGrant)
		{
			_lastTrophiesCompleted.Clear();
			_justCompletedSeason = false;
		}
		bool trophyCompleted = false;
		for (int i = 0; i < _trophies.Count; i++)
		{
			if (!_data._collectedTrophies.Contains(_trophies[i]._number) && _trophies[i].IsComplete(_data._collectedCards))
			{
				_data._collectedTrophies.Add(_trophies[i]._number);
				Brain.instance._credits.AddCredits(_trophies[i]._completionReward, false, CreditBalanceModel.Giver.SlotMachineWin);
				_lastTrophiesCompleted.Add(_trophies[i]);
				FC.Debug.Log("CardManagerModel.CheckForNewTrophies: new! " + _trophies[i]._trophyName);
				trophyCompleted = true;
				TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
				{
					action = "trophy_completed",
					coin_source = (ulong)_trophies[i]._completionReward,
					sub4 = _trophies[i]._trophyName,
					cnt = 1.0
				});
			}
		}
		// The season is checked only in a call that completed a trophy. It is paid at most once,
		// since its number is recorded before payment.
		if (trophyCompleted && !_data._completedSeasons.Contains(_currentSeason._seasonNumber) && _currentSeason.IsSeasonComplete(_data._collectedTrophies))
		{
			_data._completedSeasons.Add(_currentSeason._seasonNumber);
			Brain.instance._credits.AddCredits(_currentSeason._completionReward, false, CreditBalanceModel.Giver.SlotMachineWin);
			_justCompletedSeason = true;
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
			{
				action = "season_completed",
				coin_source = (ulong)_currentSeason._completionReward,
				cnt = 1.0
			});
		}
	}

	public static bool HasDropTable(string dropTable)
	{
		if (_dropTables != null)
		{
			return _dropTables.ContainsKey(dropTable);
		}
		return false;
	}

	/// <summary>
	/// Adds forced cards first and then draws count cards, each weighted by the table. Draws can be
	/// redrawn to avoid repeats within the grant or cards in already-completed trophies. Trophies
	/// are checked at the end. With clearLastGrant false, the cards append to the previous grant.
	/// </summary>
	public static void GetRandomCards(int count, string dropTable = "default", bool clearLastGrant = true, List<int> forcedCards = null)
	{
		if (string.IsNullOrEmpty(dropTable))
		{
			dropTable = "default";
		}

		if (_lastCardGrant == null)
		{
			_lastCardGrant = new List<CollectableCard>();
			_newCardsInLastGrant = new HashSet<int>();
		}
		else if (clearLastGrant)
		{
			_lastCardGrant.Clear();
			_newCardsInLastGrant.Clear();
		}
		// A table that cannot be built logs an error and returns, leaving the last grant cleared.
		if (!_shuffleBags.TryGetValue(dropTable, out WeightedItems<int> shuffleBag))
		{
			shuffleBag = CreateDropTableShuffleBag(dropTable);
			if (shuffleBag == null)
			{
				FC.Debug.LogError("CardManagerModel.GetRandomCards: Something is wrong with drop table: " + dropTable + ", cannot get cards.");
				return;
			}
		}
		HashSet<int> drawnCards = new HashSet<int>();
		if (forcedCards != null)
		{
			// Forced cards go into the grant first and into drawnCards, so random draws skip them.
			for (int i = 0; i < forcedCards.Count; i++)
			{
				AddCardToCollection(forcedCards[i]);
				drawnCards.Add(forcedCards[i]);
				_lastCardGrant.Add(_allCards[forcedCards[i]]);
			}
		}
		// All draws in this grant use this one snapshot, so trophies completed by this grant's own
		// cards do not cause rerolls until the next grant.
		_completedTrophiesList = _data._collectedTrophies.ToList();
		// Once every distinct card in the bag has been drawn, repeats are allowed so the inner
		// loop cannot run forever.
		int distinctCardCount = shuffleBag._items.Distinct().Count();
		for (int j = 0; j < count; j++)
		{
			int rerollCount = 0;
			bool fromCompletedSet = false;
			int randomItem;
			float rerollChance;
			// The outer loop redraws a card from a completed trophy with that trophy's reroll
			// chance. The inner loop redraws cards already taken in this grant.
			do
			{
				do
				{
					if (fromCompletedSet)
					{
						// Counts a redraw only when the previous draw came from a completed
						// trophy. The outer loop stops rerolling once this reaches
						// _cardRerollCount.
						rerollCount++;
					}
					randomItem = shuffleBag.GetRandomItem();
					fromCompletedSet = IsCardFromCompletedSet(randomItem, out rerollChance);
					// Cards with display rarity above 0 are never redrawn for being in a completed
					// trophy.
					if (fromCompletedSet && _allCards[randomItem]._displayRarity > 0)
					{
						fromCompletedSet = false;
					}
				}
				while (count < MAX_CARD_NO_DUPES && drawnCards.Count < distinctCardCount && drawnCards.Contains(randomItem));
			}
			while (fromCompletedSet && UnityEngine.Random.value < rerollChance && rerollCount < _cardRerollCount);
			AddCardToCollection(randomItem);
			drawnCards.Add(randomItem);
			_lastCardGrant.Add(_allCards[randomItem]);
		}
		CheckForNewTrophies(clearLastGrant);
	}

	/// <summary>
	/// Returns the reroll chance of the first completed trophy in the snapshot whose required cards
	/// include the card, or 0 when none does. Trophy numbers are used as indexes into AllTrophies.
	/// </summary>
	private static bool IsCardFromCompletedSet(int card, out float rerollChance)
	{
		for (int i = 0; i < _completedTrophiesList.Count; i++)
		{
			if (AllTrophies[_completedTrophiesList[i]]._requiredCards.Contains(card))
			{
				rerollChance = AllTrophies[_completedTrophiesList[i]]._rerollChance;
				return true;
			}
		}
		rerollChance = 0f;
		return false;
	}

	/// <summary>
	/// A first copy marks the card as new in the last grant. Every copy sends a tracking event.
	/// </summary>
	private static void AddCardToCollection(int cardNumber)
	{
		string cardNumber2 = cardNumber.ToString();
		if (_data._collectedCards.ContainsKey(cardNumber2))
		{
			_data._collectedCards[cardNumber2]++;
		}
		else
		{
			_data._collectedCards.Add(cardNumber2, 1);
			_newCardsInLastGrant.Add(cardNumber);
		}
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.trophy_cards)
		{
			action = "got_card",
			sub3 = cardNumber2,
			cnt = 1.0
		});
	}

	/// <summary>
	/// Also resets the source flags, so the three Got* properties read false until the next grant
	/// sets them.
	/// </summary>
	public static void ClearLastCardGrant()
	{
		_lastCardGrant.Clear();
		_newCardsInLastGrant.Clear();
		_gotCardsFromLevelUp = false;
		_gotRandomSpinCards = false;
		_showTutorial = false;
	}

	public static HashSet<int> GetCompletedTrophies()
	{
		return _data._collectedTrophies;
	}

	public static bool IsTrophyCompleted(int trophyNumber)
	{
		return _data._collectedTrophies.Contains(trophyNumber);
	}

	public static int GetTrophyProgress(Trophy trophy)
	{
		return trophy.GetTrophyProgress(_data._collectedCards);
	}

	/// <summary>
	/// Takes one copy of each required card, or two for a card listed twice. The trophy stays in
	/// the completed set. A card that was never collected makes the indexer throw
	/// KeyNotFoundException.
	/// </summary>
	public static void ConsumeCardsForTrophy(Trophy trophy)
	{
		for (int i = 0; i < trophy._requiredCards.Count; i++)
		{
			Dictionary<string, int> collectedCards;
			Dictionary<string, int> dictionary = (collectedCards = _data._collectedCards);
			int num = trophy._requiredCards[i];
			string key;
			string text = (key = num.ToString());
			num = dictionary[key];
			collectedCards[text] = num - 1;
		}
	}

	public static int GetCardCount(int cardNumber)
	{
		return GetCardCount(cardNumber.ToString());
	}

	/// <summary>
	/// Cards that were never collected count as 0.
	/// </summary>
	public static int GetCardCount(string cardNumber)
	{
		if (_data._collectedCards.ContainsKey(cardNumber))
		{
			return _data._collectedCards[cardNumber];
		}
		return 0;
	}

	public static double GetSeasonPrizeAmount()
	{
		return _currentSeason._completionReward;
	}

	public static bool ShowSeasonEndTimer()
	{
		return _currentSeason._showDate;
	}

	public static List<int> GetTrophiesForSeason()
	{
		return _currentSeason._requiredTrophies;
	}

	/// <summary>
	/// Negative once the end time has passed.
	/// </summary>
	public static TimeSpan GetTimeRemainingInSeason()
	{
		return _currentSeason._endTime - ServerTimeManager.instance.GetServerTimeUtcNow();
	}

	/// <summary>
	/// Does the same bookkeeping as AddCardToCollection but sends no tracking events. It always
	/// replaces the last grant before checking trophies.
	/// </summary>
	public static void DebugGiveSpecificCard(List<int> cardNumbers)
	{
		if (_lastCardGrant == null)
		{
			_lastCardGrant = new List<CollectableCard>();
			_newCardsInLastGrant = new HashSet<int>();
		}
		else
		{
			_lastCardGrant.Clear();
			_newCardsInLastGrant.Clear();
		}

		for (int i = 0; i < cardNumbers.Count; i++)
		{
			string cardNumber = cardNumbers[i].ToString();
			if (_data._collectedCards.ContainsKey(cardNumber))
			{
				_data._collectedCards[cardNumber]++;
			}
			else
			{
				_data._collectedCards.Add(cardNumber, 1);
				_newCardsInLastGrant.Add(cardNumbers[i]);
			}
			_lastCardGrant.Add(_allCards[cardNumbers[i]]);
		}
		CheckForNewTrophies();
	}

	/// <summary>
	/// Trophy numbers index _trophies directly.
	/// </summary>
	public static void DebugGiveAllCardsForTrophy(List<int> trophyNumbers)
	{
		List<int> cards = new List<int>();
		for (int i = 0; i < trophyNumbers.Count; i++)
		{
			Trophy trophy = _trophies[trophyNumbers[i]];
			cards.AddRange(trophy._requiredCards);
		}
		DebugGiveSpecificCard(cards);
	}

	/// <summary>
	/// Gives every required card except the one with the lowest drop rarity value, so each trophy
	/// stays one card short. OrderBy is stable, so ties go to the card listed first.
	/// </summary>
	public static void DebugGiveAllButOneForTrophy(List<int> trophyNumbers)
	{
		List<int> cards = new List<int>();
		for (int i = 0; i < trophyNumbers.Count; i++)
		{
			Trophy trophy = _trophies[trophyNumbers[i]];
			IEnumerable<CollectableCard> enumerable = from card in trophy._requiredCards.Select((int x) => AllCards[x]).OrderBy((CollectableCard card) => card._dropRarity).Skip(1)
				select card;
			cards.AddRange(from card in enumerable
				select int.Parse(card._number));
		}
		DebugGiveSpecificCard(cards);
	}
}
