/*
 * Models a collectable card parsed from a catalog line: its id, resource name, rarity and the
 * saved counts of applied and pending cards. The saved counts live in DataPersister's cardData
 * list at the card's id. The level is derived from applied cards using per-rarity unlock
 * thresholds from CardManagerOLD. AddCards only adds pending cards, and ApplyPendingCards moves
 * them into the count and recomputes the level; both save. Front sprites come from Resources when
 * present, otherwise from a download that reports back through an event.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A model (class) for cards. Container for shared static data.
/// Cards state is serialised as far as needed for this game.
/// </summary>
public class CollectableCardOLD
{
	/// <summary>
	/// Each value's integer is used as an index into CardManagerOLD's per-rarity arrays, so the
	/// order of values matters.
	/// </summary>
	public enum Rarity
	{
		Common,
		Rare,
		Epic,
		Legendary,
	}
	
	public int _id { get; private set; }
	public string _resourceName { get; private set; }
	public Rarity _rarity { get; private set; }

	public bool _isStarter { get; private set; }

	[Serializable]
	public class SaveData
	{
		public SaveData(){}
		/// <summary>
		/// Expects the layout written by Serialized, [applied, pending]; an array with fewer than
		/// two entries throws.
		/// </summary>
		public SaveData(int[] data)
		{
			_numCards = data[0];
			_pendingCards = data[1];
		}
		public ObscuredInt _numCards;
		public ObscuredInt _pendingCards;
		/// <summary>
		/// These derived fields are not serialized; SyncLevel recomputes them.
		/// </summary>
		public ObscuredInt _upgradeLevel { get; private set; }
		public int _maxLevel { get; private set; }
		public int _levelProgress;
		public int _levelCards;

		public int[] Serialized()
		{
			return new int[]
			{
				_numCards,
				_pendingCards
			};
		}

		public void ApplyPendingCards(int[] tuning)
		{
			//Apply pending cards to card count
			_numCards += _pendingCards;
			_pendingCards = 0;
			SyncLevel(tuning);
		}

		/// <summary>
		/// Walks the thresholds in order. Each threshold that the remaining cards meet adds a level
		/// and uses up its cards, and later thresholds are still checked after one is missed.
		/// Example with tuning {2,4,8} and 4 cards: level 1, progress 2, and 4 cards needed for the
		/// next level. With 14 cards the result is level 3, progress 0, and levelCards clamped to
		/// tuning[2], which is 8.
		/// </summary>
		public void SyncLevel(int[] tuning)
		{
			//Count level
			ObscuredInt numCards = _numCards;
			int currLevel = 0;
			for (int i = 0; i < tuning.Length; i++)
			{
				int cardsForNextLevel = tuning[i];
				if (numCards >= cardsForNextLevel)
				{
					currLevel++;
					numCards -= cardsForNextLevel;
				}
			}

			_upgradeLevel = currLevel;
			_levelProgress = numCards;
			_levelCards = tuning[Mathf.Min(currLevel, tuning.Length - 1)];
			_maxLevel = tuning.Length;
		}

		public SaveData Clone()
		{
			return new SaveData
			{
				_numCards = _numCards,
				_pendingCards = _pendingCards,
				_upgradeLevel = _upgradeLevel,
				_maxLevel = _maxLevel,
				_levelProgress = _levelProgress,
				_levelCards = _levelCards
			};
		}
	}

	private SaveData _saveData;
	private GameObject _view;

	private CollectableCardOLD()
	{
	}

	/// <summary>
	/// Initializes a persistent card from the given serialized data.
	/// Data is provided by catalog as tab separated fields:
	/// id, an ignored field, resource name, rarity and an optional starter card count
	/// </summary>
	public static CollectableCardOLD Parse(string data)
	{
		// Any failure, such as missing fields or bad numbers, is logged with the raw line and
		// gives null.
		try
		{
			CollectableCardOLD card = new CollectableCardOLD();
			string[] parts = data.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
			int index = 0;
			card._id = int.Parse(parts[index++]);
			// Skips the second field.
			index++;
			card._resourceName = parts[index++];
			//Parse enum;
			card._rarity = (Rarity) Enum.Parse(typeof(Rarity), parts[index++]);

			int startCardCount = 0;
			if (index < parts.Length)
			{
				startCardCount = int.Parse(parts[index++]);
			}

			if (startCardCount > 0)
			{
				card._isStarter = true;
			}

			// Pads the persisted list with nulls so the card's id can be used as an index, here
			// and in Save.
			List<int[]> cardsSaveData = DataPersister.instance._data.cardData;
			while (cardsSaveData.Count <= card._id)
			{
				cardsSaveData.Add(null);
			}

			int[] serializeData = cardsSaveData[card._id];

			if (serializeData == null || serializeData.Length == 0)
			{
				card._saveData = new SaveData();
			}
			else
			{
				card._saveData = new SaveData(serializeData);
			}

			int[][] unlockLevels = CardManagerOLD.instance._unlockLevels;
			card._saveData.SyncLevel(unlockLevels[(int) card._rarity]);

			// The starter count is granted only while no cards have been applied; it is added and
			// applied at once, which saves twice.
			if (startCardCount > 0 && card._saveData._numCards == 0)
			{
				card.AddCards(startCardCount);
				card.ApplyPendingCards();
			}

			return card;
		}
		catch (Exception e)
		{
			ZENLANIX.Debug.LogError("CollectableCardOLD: Error parsing: " + e.Message + ", data: " + data);
		}

		return null;
	}

	public CardView CreateInstance(Transform parent, bool showFront = false)
	{
		CardView cardView = CardManagerOLD.instance.CreateInstance();
		cardView.Init(this, showFront);
		cardView.transform.SetParent(parent);
		cardView.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		return cardView;
	}

	/// <summary>
	/// Holds callbacks waiting on a download; SpriteDownloadSuccess clears it.
	/// </summary>
	private event Action<Sprite> _onSpriteLoaded;

	/// <summary>
	/// Requests to load sprite from Unity Resources and return it via callback,
	/// downloading it when it is not found there.
	/// </summary>
	public void RequestFrontSprite(GameObject view, Action<Sprite> cb)
	{
		Sprite resource = Resources.Load<Sprite>(_resourceName);
		if (resource == null)
		{
			_onSpriteLoaded += cb;
			RequestFrontSprite(view);
		}
		else
		{
			cb.Invoke(resource);
		}
	}

	public bool IsCardDownloaded()
	{
		return DownloadManager.instance.IsFileDownloaded($"cards/{_resourceName}.png");
	}
	
	/// <summary>
	/// Requests to download the card sprite and return it via async callback.
	/// </summary>
	public void RequestFrontSprite(GameObject view)
	{
		//download and call event or do nothing

		DownloadRequestCallbackGroup cb = null;
		DownloadRequestSource source = DownloadRequestSource.CollectibleCards;
		DownloadFlags flags = DownloadFlags.Texture | DownloadFlags.CacheToDisk;
		// With a view, the download reports to SpriteDownloadSuccess. Without one, it only caches
		// the file, in the background, with no callback.
		if (view != null)
		{
			_view = view;
			cb = new DownloadRequestCallbackGroup();
			cb._successCb = SpriteDownloadSuccess;
		}
		else
		{
			flags |= DownloadFlags.Background;
			source = DownloadRequestSource.Dummy;
		}


		DownloadManager.instance.DownloadFile($"cards/{_resourceName}.png", source, cb, flags);
	}

	/// <summary>
	/// Builds a sprite with a centred pivot at 100 pixels per unit, then clears subscribers even
	/// when none were invoked.
	/// </summary>
	private bool SpriteDownloadSuccess(DownloadRequest downloadRequest)
	{
		if (_view != null && _onSpriteLoaded != null)
		{
			Texture2D tex = downloadRequest._texture;
			Sprite spr = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f), 100);
			_onSpriteLoaded.Invoke(spr);
		}

		_onSpriteLoaded = null;
		return true;
	}

	public double GetWinnings()
	{
		double[][] coins = CardManagerOLD.instance._coinAmounts; 
		double[] rarityCoins = coins[(int) _rarity];
		// Level 0 and level 1 both pay the first entry, and levels past the array's end pay the
		// last one.
		int upgradeLevel = Mathf.Clamp((int) _saveData._upgradeLevel - 1, 0, rarityCoins.Length-1);
		int coinsIndex = upgradeLevel;
		return rarityCoins[coinsIndex];
	}

	/// <summary>
	/// Only increases pending cards, so the level stays the same until ApplyPendingCards runs.
	/// </summary>
	public void AddCards(int amount = 1)
	{
		_saveData._pendingCards += amount;
		Save();
	}

	public void ApplyPendingCards()
	{
		int[] tuning = CardManagerOLD.instance._unlockLevels[(int) _rarity];
		_saveData.ApplyPendingCards(tuning);
		Save();
	}

	public int GetMaxLevel()
	{
		return _saveData._maxLevel;
	}

	public Sprite GetFrontBackground()
	{
		return CardManagerOLD.instance._cardFrontBgs[(int) _rarity];
	}

	public int GetLevel()
	{
		return _saveData._upgradeLevel;
	}

	private void Save()
	{
		DataPersister.instance._data.cardData[_id] = _saveData.Serialized();
	}

	public string GetInfoText()
	{
		return string.Format("Level: {0}/{1}\nNext Level: {2}/{3}\nPending Cards: {4}\nApplied Cards: {5}",
			GetLevel(), GetMaxLevel(), _saveData._levelProgress, _saveData._levelCards, _saveData._pendingCards, _saveData._numCards);
	}

	public SaveData GetSaveData()
	{
		return _saveData;
	}
}
