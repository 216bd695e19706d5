/*
 * Loads card tuning and the card list from tuning data once it arrives, then builds card prizes
 * and card views from prefabs. Awake registers OnTuningDataLoaded. That callback parses the
 * per-rarity drop weights, unlock levels and coin amounts, then the loot tables, and last the deck
 * through LoadDeck. The card queries and CreatePrizes read the _allCards and _lootTuning arrays
 * filled there, so that callback must run before they are used. The static field exposes one
 * shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CardManagerOLD : MonoBehaviour
{
	public CardView _cardPrefab;
	public CardPrize _cardPrizePrefab;
	public Sprite[] _cardFrontBgs;

	/// <summary>
	/// Filled by LoadDeck in file order, skipping lines that start with "#" and lines whose parse
	/// returns null.
	/// </summary>
	CollectableCardOLD[] _allCards;
	/// <summary>
	/// One row per rarity line of the clu data, with one column per tab-separated value on that
	/// line.
	/// </summary>
	public int[][] _unlockLevels { get; private set; }
	public double[][] _coinAmounts { get; private set; }
	public int[] _dropWeights { get; private set; }

	LootTuning[] _lootTuning;

	public static CardManagerOLD instance;

	const int NumRarities = 4;

	void Awake()
	{
		// A second instance only logs an error; it still replaces the static reference.
		if (instance != null)
		{
			FC.Debug.LogError("CardManagerOLD: error: more than one instance");
		}
		instance = this;

		TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
	}

	void OnTuningDataLoaded(TuningData tuningData)
	{
		// DROP DATA:                  cdw
		{
			string[] lines = tuningData.cdw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
			// A wrong line count is only logged, and parsing goes on with however many lines there
			// are.
			if (lines.Length != NumRarities)
			{
				FC.Debug.LogError("CollectableCardOLD.SetupTuning: invalid card drop data");
			}
			// Each line holds one weight, so four lines reading 50, 30, 15 and 5 give {50, 30, 15,
			// 5}.
			_dropWeights = lines
				.Select(s => int.Parse(s))
				.ToArray();
		}

		// UPGRADE DATA:               clu
		{
			string[] lines = tuningData.clu.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length != NumRarities)
			{
				FC.Debug.LogError("CollectableCardOLD.SetupTuning: invalid upgrade data");
			}
			_unlockLevels = lines
				.Select(line => line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries)
					.Select(s => int.Parse(s))
					.ToArray())
				.ToArray();
		}

		// COIN TUNING:                cca
		{
			string[] lines = tuningData.cca.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
			if (lines.Length != NumRarities)
			{
				FC.Debug.LogError("CollectableCardOLD.SetupTuning: invalid coin data");
			}
			_coinAmounts = lines
				.Select(line => line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries)
					.Select(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture))
					.ToArray())
				.ToArray();
		}

		// LOOT TUNING:                cdd
		_lootTuning = tuningData.cdd.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries)
			.Select(s => LootTuning.Parse(s)).ToArray();

		// CARD LIST:                  cl
		LoadDeck(tuningData.cl);
	}

	void LoadDeck(string data)
	{
		List<CollectableCardOLD> cards = new List<CollectableCardOLD>();
		string[] lines = data.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i];
			if (line.StartsWith("#"))
				continue;

			var card = CollectableCardOLD.Parse(line);
			if (card != null)
			{
				cards.Add(card);
			}
		}

		_allCards = cards.ToArray();

		// On devices not flagged slow, the front sprite of each non-starter card not yet
		// downloaded is requested with no callback.
		if (!Brain._slowDevice)
		{
			for (int i = 0; i < _allCards.Length; i++)
			{
				var card = _allCards[i];
				if (!card._isStarter && !card.IsCardDownloaded())
				{
					card.RequestFrontSprite(null); // Predownload all that are not downloaded already - this will be faster if player finds all cards
				}
			}
		}
	}

	public CollectableCardOLD[] GetAvailableCards()
	{
		return _allCards
		.Where(c => c.GetLevel() > 0)
		.ToArray();
	}

	public CollectableCardOLD[] GetAllCards()
	{
		return _allCards;
	}

	public CollectableCardOLD GetRandomAvailableCard()
	{
		var cards = GetAvailableCards();
		return cards[UnityEngine.Random.Range(0, cards.Length)];
	}

	public CollectableCardOLD[] GetCardsOfRarity(CollectableCardOLD.Rarity rarity)
	{
		return _allCards
			.Where(c => c._rarity == rarity)
			.ToArray();
	}

	public CardPrize[] CreatePrizes(Transform parent, Quest quest)
	{
		return CreatePrizes(parent, quest._starIndex);
	}

	/// <summary>
	/// chestIndex selects the loot table. Each drop names a rarity and a list: its length is how
	/// many distinct cards of that rarity to give, and each entry goes to Init along with its card.
	/// </summary>
	public CardPrize[] CreatePrizes(Transform parent, int chestIndex)
	{
		List<CardPrize> prizes = new List<CardPrize>();

		var drops = _lootTuning[chestIndex].GetDrops();
		foreach (var drop in drops)
		{
			var pic = GetCardsOfRarity(drop._rarity);
			List<int> usedIndices = new List<int>();
			for (int i = 0; i < drop._numCards.Count && i < pic.Length; i++)
			{
				int index = UnityEngine.Random.Range(0, pic.Length);
				// This redraws until it finds an unused index; a rarity with fewer cards than
				// _numCards.Count gives each of its cards once.
				if (usedIndices.Contains(index))
				{
					// This index has already been used, need to re-randomise
					i--;
				}
				else
				{
					usedIndices.Add(index);
					CardPrize card = UnityEngine.Object.Instantiate(_cardPrizePrefab);
					card.Init(parent, pic[index], drop._numCards[i]);
					prizes.Add(card);
				}
			}
		}

		return prizes.ToArray();
	}

	public CardView CreateInstance()
	{
		CardView c = UnityEngine.Object.Instantiate(_cardPrefab);
		return c;
	}


}
