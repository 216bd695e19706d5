using FC;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Debug = FC.Debug;
#if UNITY_EDITOR
using UnityEditor;
#endif // UNITY_EDITOR

public class CardManager : MonoBehaviour
{
    public CardView _cardPrefab;
    public CardPrize _cardPrizePrefab;

    public Sprite[] _cardFrontBgs;

    private CollectableCard[] _allCards;

    // cached/
    private LootTuning[] _lootTuning;

    public int[][] _unlockLevels { get; private set; }
    public double[][] _coinAmounts { get; private set; }

    public int[] _dropWeights {  get; private set; }

    public static CardManager instance;

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("CardManager: error: more than one instance");
        }

        instance = this;

        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
    }

    void OnTuningDataLoaded(TuningData tuningData)
    {
        string[] lines = tuningData.cdw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length != 4)
        {
            Debug.LogError("CollectableCard.SetupTuning: invalid card drop data");
        }

        _dropWeights = lines.Select(s => int.Parse(s)).ToArray();

        lines = tuningData.clu.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length != 4)
        {
            Debug.LogError("CollectableCard.SetupTuning: invalid upgrade data");
        }

        _unlockLevels = lines.Select(line => line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray()).ToArray();

        lines = tuningData.cca.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length != 4)
        {
            Debug.LogError("CollectableCard.SetupTuning: invalid coin data");
        }

        _coinAmounts = lines.Select(line => line.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s)).ToArray()).ToArray();

        _lootTuning = tuningData.cdd.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries).Select(s => LootTuning.Parse(s)).ToArray();

        LoadDeck(tuningData.cl);
    }
    void LoadDeck(string data)
    {
        List<CollectableCard> cardList = new List<CollectableCard>();
        foreach (string line in data.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries))
        {
            if (line.StartsWith("#"))
            {
                continue;
            }
            CollectableCard card = CollectableCard.Parse(line);
            if (card != null)
            {
                cardList.Add(card);
            }
        }

        _allCards = cardList.ToArray();

        if (!Brain._lowMemoryDevice)
        {
            for (int i = 0; i < _allCards.Length; i++)
            {
                CollectableCard card = _allCards[i];
                if (!card._isStarter && !card.IsCardDownloaded())
                {
                    card.RequestFrontSprite(null);
                }
            }
        }
    }

    public CollectableCard[] GetAvailableCards()
    {
        return _allCards.Where(c => c.GetLevel() > 0).ToArray();
    }

    public CollectableCard[] GetAllCards()
    {
        return _allCards;
    }

    public CollectableCard GetRandomAvailableCard()
    {
        CollectableCard[] allCards = GetAvailableCards();
        return allCards[UnityEngine.Random.Range(0, allCards.Length)];
    }

    public CollectableCard[] GetCardsOfRarity(CollectableCard.Rarity rarity)
    {
        return _allCards.Where(c => c._rarity == rarity).ToArray();
    }

    public CardPrize[] CreatePrizes(Transform parent, Quest quest)
    {
        return CreatePrizes(parent, quest._starIndex);
    }

    public CardPrize[] CreatePrizes(Transform parent, int chestIndex)
    {
        List<CardPrize> prizeList = new List<CardPrize>();
        LootTuning.DropData[] dropsData = _lootTuning[chestIndex].GetDrops();
        foreach (LootTuning.DropData data in dropsData)
        {
            CollectableCard[] availableCards = GetCardsOfRarity(data._rarity);
            List<int> selectedCardIndexes = new List<int>();
            for (int i = 0; i < data._numCards.Count && i < availableCards.Length; i++)
            {
                int randIndex = UnityEngine.Random.Range(0, availableCards.Length);
                if (selectedCardIndexes.Contains(randIndex))
                {
                    //try again
                    i--;
                    continue;
                }
                selectedCardIndexes.Add(randIndex);
                CardPrize prize = GameObject.Instantiate(_cardPrizePrefab);
                prize.Init(parent, availableCards[randIndex], data._numCards[i]);
                prizeList.Add(prize);
            }
        }
        return prizeList.ToArray();
    }

    public CardView CreateInstance()
    {
        return GameObject.Instantiate(_cardPrefab);
    }
}
