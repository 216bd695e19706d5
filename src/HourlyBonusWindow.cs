/*
 * Runs the hourly bonus window, which has a timed pick of one card out of three for coins and a
 * row of chest slots where at most one chest is collected at a time. OnBeforeShow parses the chest
 * list from tuning data, seeds the persisted slot assignments, initialises the slots and restores
 * the active chest. It then either offers the pick at once or starts a countdown coroutine that
 * offers it when time runs out. SelectCard pays out, stamps a new start time and restarts the
 * countdown. Persisted timestamps and ids, plus the _timerReset flag that ends a running countdown
 * early, tie these steps together.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;
using FC;
using DG.Tweening;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using static AppsFlyerExtension;

public class HourlyBonusWindow : WindowV2
{
	/// <summary>
	/// Flat gem price for the play-now button, whatever time is left, unlike GetActiveGemsCost,
	/// which scales with the time remaining.
	/// </summary>
	const int GEMS_FOR_TIMER = 500;

	// Layout
	public HourlyBonusCollectionSlot[] _cardSlots;
	public GameObject _pick3Disabled;
	public Button _playNowButton;
	public TextBoxProxy _gemsCountText;
	public GameObject _pick3Enabled;
	public RectTransform[] _pick3CardRoots;
	public GameObject[] _cardPickText;
	public GameObject _pick3HideButton;
	public GameObject _collectionOverlay;
	public Transform _collectionCardRoot;
	public TextBoxProxy _cardCollectTimer;
	public ProgressBarSimple _timerProgressBar;
	public GameObject[] _debugButtons;
	public HourlyBonusPopup _popup;
	public GameObject _backgroundPickFx;
	[SerializeField]
	FCSoundClip _pickSound;

	// Logic
	bool _setup;
	/// <summary>
	/// Chest indexes parsed from tuning; persisted chestActiveIds hold positions in this array, not
	/// chest indexes.
	/// </summary>
	int[] _chestList;
	/// <summary>
	/// One-based slot number of the chest being collected; 0 means no chest is active.
	/// </summary>
	int _activeChest;
	/// <summary>
	/// Set to make the running StartTimer loop exit early; the coroutine clears it after the loop.
	/// </summary>
	bool _timerReset;
	/// <summary>
	/// Parallel to _pick3CardRoots and _cardPickText, one view per root.
	/// </summary>
	CardView[] _pick3Cards;
	CardPrize[] _cardPrizes;

	protected override void OnBeforeShow()
	{
        if (TuningDataManager.instance == null || !TuningDataManager.instance._tuningDataDownloaded)
        {
            FC.Debug.LogError("HourlyBonusWindow.OnBeforeShow: no tuning! this won't go well");
        }

		// SetActiveChest ignores calls while this is false, so the slot initialisation below
		// cannot change the active chest.
		_setup = false;
		_collectionOverlay.SetActive(false);
		_pick3Enabled.SetActive(false);
		var showDebugButtons = OptionsScreenDebugButtons._showAdminUI;
		for (int i = 0; i < _debugButtons.Length; ++i)
		{
			_debugButtons[i].SetActive(showDebugButtons);
		}

		PersistedData persist = DataPersister.instance._data;
		TuningData tuningData = TuningDataManager._data;
		// Each non-empty line is split on tabs and its second field is mapped to a chest index, so
		// every line needs at least two fields. Entries whose index is negative are dropped, which
		// means array positions need not match line numbers.
		_chestList = tuningData.chl.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries)
			.Select(s => Quest.GetChestIndex(s.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries)[1])).Where(i => i >= 0).ToArray();

		if (persist.chestActiveIds == null)
		{
			// The first run fills three slots with list positions 0 to 2 and marks 2 as last used,
			// so ShowChestPrizes continues with position 3.
			persist.chestActiveIds = new int[] { 0, 1, 2 };
			persist.chestLastUsedId = 2;
		}

		for (int i = 0; i < _cardSlots.Length; i++)
		{
			HourlyBonusCollectionSlot slot = _cardSlots[i];
			slot.Init(this, i + 1);
		}
		_setup = true;

		// set up timer
		SetActiveChest(persist.chestCollectId);
		// Slot arrays are zero-based while chest numbers are one-based, so chest 1 is
		// _cardSlots[0].
		if (_activeChest > 0)
			_cardSlots[_activeChest - 1].StartTimer();
		ApplyPendingCards();

		DateTime startTime = HelperMethods.ConvertFromUnixTimestamp((long)persist.cardCollectStartTime);
		// hourlyCollectTime is in seconds here, whereas chest collect times are treated as hours
		// in GetActiveEndTime.
		DateTime endTime = startTime.AddSeconds(tuningData.hourlyCollectTime);

		if (DateTime.UtcNow >= endTime)
		{
			ShowPick3();
		}
		else
			StartCoroutine(StartTimer(startTime, endTime));

		// Removing the listener first keeps repeated shows from stacking duplicate handlers.
		_playNowButton.onClick.RemoveListener(CompleteTimerForGems);
		_playNowButton.onClick.AddListener(CompleteTimerForGems);
		_gemsCountText.text = GEMS_FOR_TIMER.ToString();
	}

	void ApplyPendingCards()
	{
		CollectableCardOLD[] cards = CardManagerOLD.instance.GetAllCards();
		for (int i = 0; i < cards.Length; i++)
		{
			CollectableCardOLD card = cards[i];
			card.ApplyPendingCards();
		}
	}

	/// <summary>
	/// Each frame it shows the remaining time and the elapsed fraction; for example, 900 of 3600
	/// seconds left gives progress 0.75. It calls ShowPick3 once time runs out or _timerReset is
	/// set. If no time is left at the start, it skips straight to ShowPick3.
	/// </summary>
	IEnumerator StartTimer(DateTime startTime, DateTime endTime)
	{
		TimeSpan timeLeft = endTime - DateTime.UtcNow;
		double totalSeconds = (endTime - startTime).TotalSeconds;
		if (timeLeft.TotalSeconds > 0.0)
		{
			while (timeLeft.TotalSeconds > 0.0)
			{
				_cardCollectTimer.text = timeLeft.ToStringMinutesSeconds();
				_timerProgressBar.SetProgress((float)(1.0 - timeLeft.TotalSeconds / totalSeconds));
				yield return 1;
				timeLeft = endTime - DateTime.UtcNow;

				// debug
				if (_timerReset)
					break;
			}
		}
		_timerReset = false;

		ShowPick3();
	}

	/// <summary>
	/// Persists the choice. With 0, every slot becomes pickable; otherwise every slot except the
	/// active one is disabled, and the active slot is left as it is.
	/// </summary>
	public void SetActiveChest(int chest)
	{
		if (!_setup)
			return;

		_activeChest = chest;
		DataPersister.instance._data.chestCollectId = _activeChest;

		for (int i = 0; i < _cardSlots.Length; i++)
		{
			HourlyBonusCollectionSlot slot = _cardSlots[i];
			if (_activeChest == 0)
			{
				slot.SetPickable();
			}
			else
			{
				// disable other chests while this one is being collected
				if (i != _activeChest - 1)
					slot.SetDisabled();
			}
		}
	}

	public void DebugResetTimer()
	{
		DataPersister.instance._data.cardCollectStartTime = 0;
		_timerReset = true;
	}

	public bool HasActiveCard()
	{
		return _activeChest > 0;
	}

	public float GetCollectTimeForSlot(int slotId)
	{
		return QuestManager.instance.GetChestInfo(GetChestIdForSlot(slotId))._collectTime;
	}

	public float GetActiveCollectTime()
	{
		return GetCollectTimeForSlot(_activeChest);
	}

	/// <summary>
	/// A stored start of 0 means collection has not begun, so the first call stamps the current
	/// time and the active chest. GetActiveEndTime and GetActiveGemsCost depend on this.
	/// </summary>
	public DateTime GetActiveStartTime()
	{
		PersistedData data = DataPersister.instance._data;
		DateTime startTime;
		
		if ((long)data.chestCollectStartTime == 0)
		{
			startTime = DateTime.UtcNow;
			data.chestCollectStartTime = HelperMethods.ConvertToUnixTimestamp(startTime);
			data.chestCollectId = _activeChest;
		}
		else
		{
			startTime = HelperMethods.ConvertFromUnixTimestamp((long)data.chestCollectStartTime);
		}

		return startTime;
	}

	public DateTime GetActiveEndTime()
	{
		return GetActiveStartTime().AddHours(GetActiveCollectTime());
	}

	public void CompleteActiveSlotForGems()
	{
		_cardSlots[_activeChest - 1].CompleteTimerForGems();
	}

	public HourlyBonusCollectionSlot.State GetActiveState()
	{
		if (_activeChest == 0)
			return HourlyBonusCollectionSlot.State.Pickable;

		return _cardSlots[_activeChest - 1]._currentState;
	}

	/// <summary>
	/// Gets how many gems the player would be charged by skip collection timer now. 
	/// This assumes that the active chest exists and is active
	/// Returns 0 if player has collected already.
	/// </summary>
	public int GetActiveGemsCost()
	{
		// The end time is read first because it may stamp the start time; the next call then reads
		// that same stored value.
		DateTime endTime = GetActiveEndTime();
		DateTime startTime = GetActiveStartTime();

		TimeSpan timeLeft = endTime - DateTime.UtcNow;
		double totalSeconds = (endTime - startTime).TotalSeconds;
		if (timeLeft.TotalSeconds <= 0.0)
		{
            // collection is done
            return 0;
		}
		
		QuestChestInfo chestInfo = QuestManager.instance.GetChestInfo(GetChestIdForSlot(_activeChest));
		// This is the fraction still remaining. For example, with 30 minutes left of 2 hours and a
		// gem cost of 40, the fraction is 0.25 and the cost is 10. Rounding up means any remaining
		// fraction costs at least one gem when the cost is positive.
		float completion = (float)(timeLeft.TotalSeconds / totalSeconds);
		int gemsCost = (int)Mathf.Ceil(completion * chestInfo._gemCost);
		return gemsCost;
    }

	public int GetChestIdForSlot(int slotId)
	{
		int[] activeIds = DataPersister.instance._data.chestActiveIds;
		// The one-based slot maps to a slot assignment, which maps to a position in _chestList,
		// which gives the chest index.
		return _chestList[activeIds[slotId-1]];
	}

	public void ShowCollectionOverlay()
	{
		CollectableCardOLD[] cards = CardManagerOLD.instance.GetAllCards();
		for (int i = 0; i < cards.Length; i++)
		{
			CardView view = cards[i].CreateInstance(_collectionCardRoot, true);
			view.FillForCollection();
		}
		_collectionOverlay.SetActive(true);
	}

	public void HideCollectionOverlay()
	{
		_collectionOverlay.gameObject.SetActive(false);

		// delete cards so we don't have a bunch of cards stuck to mouse
		for (int i = _collectionCardRoot.childCount - 1; i >= 0; i--)
		{
			Destroy(_collectionCardRoot.GetChild(i).gameObject);
		}
	}

	public void ShowPick3()
	{
		_pick3HideButton.SetActive(false);
		// A fresh array is built on every call; the previous views are destroyed only by
		// HidePick3.
		_pick3Cards = new CardView[_pick3CardRoots.Length];

		List<CollectableCardOLD> availableCards = CardManagerOLD.instance.GetAvailableCards().ToList();

		for (int i = 0; i < _pick3CardRoots.Length; i++)
		{
			// Cards are drawn without replacement, so the picks are distinct; there must be at
			// least as many available cards as roots.
			CollectableCardOLD card = availableCards[UnityEngine.Random.Range(0, availableCards.Count)];
			availableCards.Remove(card);

			CardView cardView = card.CreateInstance(_pick3CardRoots[i], false);
			_pick3Cards[i] = cardView;
			RectTransform _cardRectParent = cardView.GetComponent<RectTransform>();

			_cardRectParent.anchoredPosition = Vector2.zero;
			// Each card is recentred on its root and sized to match it.
			_cardRectParent.sizeDelta = _pick3CardRoots[i].sizeDelta;
			_cardRectParent.localScale = Vector3.one;
			_cardPickText[i].SetActive(true);
		}

		_pick3Enabled.SetActive(true);
		_pick3Disabled.SetActive(false);
	}

	public void SelectCard(int index)
	{
		CollectableCardOLD card = _pick3Cards[index].GetCard();

		for (int i = 0; i < _pick3Cards.Length; i++)
		{
			CardView cardView = _pick3Cards[i];
			// The chosen card stays white and flips in 1.2 seconds; the others are greyed, flip in
			// 1.5 seconds and get true as the third argument.
			cardView.SetFrontColor(i == index ? Color.white : Color.grey);
			cardView.Flip(true, i == index ? 1.2f : 1.5f, i != index);
			_cardPickText[i].SetActive(false);
		}

		if (_backgroundPickFx != null)
		{
			_backgroundPickFx.SetActive(true);
		}

		double coinPrize = card.GetWinnings();
		// The same amount is credited to both balances, with different giver tags.
		Brain.instance._credits.AddCredits(coinPrize, false, CreditBalanceModel.Giver.Other);
		CreditBalance.instanceTotalCredits.AddCredits(coinPrize, false, false, CreditBalanceModel.Giver.SlotMachineWin);

		FC.Debug.Log("HourlyBonus.SelectCard: idx=" + index + ", coins=" + coinPrize.ToString("N0"));

		// Firebase & AF
		TrackingEvent te = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.hourly_bonus)
		{
			coin_source = (ulong)coinPrize,
			sub3 = card._id.ToString(),
			sub4 = card._rarity.ToString(),
			sub5 = card.GetLevel().ToString(),
			sub6 = card._resourceName
		};
		TrackingEngine.UploadEvent(te);

		AppsFlyerTrackingEvent afEvt = new AppsFlyerTrackingEvent("af_collect_hourly");
		afEvt.Add("coins", te.coin_source.ToString());
		afEvt.Add("card_id", te.sub3);
		afEvt.Add("card_rarity", te.sub4);
		afEvt.Add("card_level", te.sub5);
		afEvt.Add("card_name", te.sub6);
		afEvt.Send();

		PersistedData persist = DataPersister.instance._data;
		DateTime serverTime = ServerTimeManager.instance.GetServerTimeUtcNow();
		// The new pick timer is stamped with server time, and the countdown below starts from that
		// same value.
		persist.cardCollectStartTime = HelperMethods.ConvertToUnixTimestamp(serverTime);
		_pick3HideButton.SetActive(true);

		if (FCSoundClip.IsValid(_pickSound))
		{
			AudioPlayer.instance.PlaySoundEffect(_pickSound);
		}

		// Animate coins
		Vector3 spewPos = _pick3Cards[index].transform.position;
		CoinPileController pile = SpewManager.instance._pile;
		pile.SetTarget(spewPos);
		pile.Explode(1f, spewPos, "FSW", 106);

		// The restarted countdown offers a new pick after hourlyCollectTime seconds.
		StartCoroutine(StartTimer(serverTime, serverTime.AddSeconds(TuningDataManager._data.hourlyCollectTime)));
	}

	public void HidePick3()
	{
		if (_backgroundPickFx != null)
		{
			_backgroundPickFx.SetActive(false);
		}
		// The card views are destroyed afterwards, so ShowPick3 must have run before this.
		_pick3Enabled.SetActive(false);
		_pick3Disabled.SetActive(true);

		// delete cards so we don't have a bunch of cards stuck to mouse
		for (int i = _pick3Cards.Length - 1; i >= 0; i--)
		{
			Destroy(_pick3Cards[i].gameObject);
		}
	}

	public void ShowChestPrizes()
	{
		PersistedData persist = DataPersister.instance._data;
		int[] activeIds = persist.chestActiveIds;
		// Read before the slot is reassigned, so it refers to the chest just collected.
		int chestId = GetChestIdForSlot(_activeChest);

		// set next chest id for this slot
		persist.chestLastUsedId++;
		// Round-robin wrap: with five chests and 4 last used, the next chest is 0.
		if (persist.chestLastUsedId >= _chestList.Length)
			persist.chestLastUsedId = 0;
		activeIds[_activeChest - 1] = persist.chestLastUsedId;

		// The window fades out and ignores input while the reward screen is shown. The hide
		// callback restores it, applies pending cards and resets every slot.
		_rootCg.DOFade(0f, 0.2f);
		_rootCg.interactable = false;
		_rootCg.blocksRaycasts = false;

		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questRewardScreen, (WindowV2 w) =>
		{
            QuestRewardScreen rewards = w.GetComponent<QuestRewardScreen>();
            rewards.AddOnHideCallback(w2 =>
            {
                ApplyPendingCards();
                _rootCg.DOFade(1f, 0.2f);
                _rootCg.interactable = true;
                _rootCg.blocksRaycasts = true;
                ResetChests();
            });
		}, BusyBehaviour.ForceShow, 0);
	}

	void ResetChests()
	{
		_cardPrizes = null;
		for (int i = 0; i < _cardSlots.Length; i++)
		{
			HourlyBonusCollectionSlot slot = _cardSlots[i];
			slot.ResetState();
			slot.UpdateChestView();
		}
	}

	void CompleteTimerForGems()
	{
		int gems = GEMS_FOR_TIMER;
		ObscuredDouble wallet = CreditBalance.instanceGems._actualCredits;
		// The price is charged only when the gem wallet covers it; otherwise the window hides and
		// the gem purchase screen opens.
		if (gems <= wallet)
		{
			Brain.instance._gems.AddCredits(-gems, true);
			// Zeroing the start time and setting the flag ends the running countdown, which then
			// calls ShowPick3.
			DataPersister.instance._data.cardCollectStartTime = 0;
			_timerReset = true;
			TrackingEvent te = new TrackingEvent(TrackingEventCategory.spend, TrackingEventType.hourly_bonus)
			{
				gem_sink = (ulong)gems
			};
			TrackingEngine.UploadEvent(te);
		}
		else
		{
			TryHide();
			UiManager.instance.ShowIAPScreen();
			IAPScreenV2._showGems = true;
		}
	}
}
