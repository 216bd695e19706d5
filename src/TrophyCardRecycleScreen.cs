/*
 * Lets the player trade duplicate trophy cards for stars that fill a progress bar toward a star
 * chest. Each card with spare copies gets one row, and the rows report selections back through
 * AddCardCount, which keeps a pending total apart from the saved _data._recycleStarCount. Pressing
 * Add either banks the pending stars or, once the total reaches the chest threshold, runs a
 * coroutine that awards chests, keeps the remainder and rebuilds the window. While that coroutine
 * runs, CanHide keeps the window open.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrophyCardRecycleScreen : WindowV2 {

	#region Variables
	[HeaderAttribute("Linked Prefabs")]
	public Transform _cardRecyclePrefab;

	[HeaderAttribute("UI")]
	public Transform _cardGrid;
	public TextBoxProxy _starCountText;
	public ProgressBarControl _progressBar;
	public TextBoxProxy _progressBarText;
	public string _textPrefix;
	public Button _addButton;
	public Button _addAllButton;
	public Transform _toolTip;
	public GameObject _noDupsText;

	[HeaderAttribute("Anim Config")]
	public float _fullBarAnimWait;
	public float _barResetWait;

	[HideInInspector]
	public bool _onTop;

	private int _addedCardTotal;
	private int _availableStarTotal;
	private PersistedData _data;
	private Action _onAddButtonPressed;
	private bool _givingChest;
	/// <summary>
	/// Keyed by card id; each row is created once per window and reused on later rebuilds.
	/// </summary>
	private Dictionary<int, CardRecyclePrefab> _recyclePrefabs;
	#endregion

	#region Private Methods
	protected override void OnBeforeShow() {
		base.OnBeforeShow();
		_data = DataPersister.instance._data;
		_recyclePrefabs = new Dictionary<int, CardRecyclePrefab>();

		SetUpWindow();

	}

	private void SetUpWindow() {
		UpdateCards();

		_addAllButton.interactable = true;
		if (_availableStarTotal == 0) {
			_noDupsText.SetActive(true);
			_addAllButton.interactable = false;
		}

		_addButton.interactable = false;


		UpdateTextsAndProgress(_data._recycleStarCount, true);
	}

	private void UpdateCards() {
		Dictionary<string, int> collected = _data._collectedCards;
		_availableStarTotal = 0;

		foreach (KeyValuePair<string, int> pair in collected) {
			// Keys are card ids stored as strings; a non-numeric key makes int.Parse throw.
			int cardId = int.Parse(pair.Key);

			if (pair.Value > 1) {
				CollectableCard card = CardManagerModel.AllCards[cardId];
				CardRecyclePrefab cardRecyclePrefab;
				// One copy is always kept, so only count minus one can be recycled: three copies
				// of a 2-star card give 2 duplicates and 4 available stars.
				int duplicates = pair.Value - 1;

				if (!_recyclePrefabs.TryGetValue(cardId, out cardRecyclePrefab)) {
					var prefab = FCUtils.InstantiateAsChild(_cardRecyclePrefab, _cardGrid, true);
					cardRecyclePrefab = prefab.GetComponent<CardRecyclePrefab>();
					// Only a newly created row is subscribed to the Add event and given
					// AddCardCount, so a row reused after a chest is not subscribed twice.
					_onAddButtonPressed += cardRecyclePrefab.ConsumeCards;
					_recyclePrefabs.Add(cardId, cardRecyclePrefab);
					cardRecyclePrefab.Init(card, duplicates, AddCardCount);
				} else {
					cardRecyclePrefab.gameObject.SetActive(true);
					cardRecyclePrefab.Init(card, duplicates, null);
				}

				_availableStarTotal += (duplicates * card._stars);
			}
		}

	}

	protected override bool CanHide() {
		return !_givingChest;
	}

	private void UpdateTextsAndProgress(int starTotal, bool immediate) {
		_starCountText.text = _textPrefix + _availableStarTotal;
		// Only the display is clamped: with 100 stars needed, a total of 130 shows 100/100 and a
		// full bar.
		if (starTotal > CardManagerModel.StarChestStarsNeeded) starTotal = CardManagerModel.StarChestStarsNeeded;
		_progressBarText.text = _textPrefix + starTotal + "/" + CardManagerModel.StarChestStarsNeeded;
		_progressBar.SetValue((float)starTotal / CardManagerModel.StarChestStarsNeeded, immediate, 0f);
	}

	public void AddButtonPressed() {
		_addButton.interactable = false;

		// StartCoroutine runs the chest loop up to its first yield straight away, so chests are
		// awarded and _recycleStarCount is updated before the rows consume their cards below.
		int starTotal = _data._recycleStarCount + _addedCardTotal;
		if (starTotal >= CardManagerModel.StarChestStarsNeeded) {
			_givingChest = true;
			StartCoroutine(IncreaseProgressBarAndGiveChestCor(starTotal));
		} else {
			_data._recycleStarCount += _addedCardTotal;
			UpdateTextsAndProgress(_data._recycleStarCount, false);
		}

		_addedCardTotal = 0;

		//after updating progress bar, let cards do their thing
		_onAddButtonPressed?.Invoke();
	}

	public void AddAllButtonPressed() {
		foreach (KeyValuePair<int, CardRecyclePrefab> pair in _recyclePrefabs) {
			pair.Value.AddAll();
		}

		AddButtonPressed();
	}

	private IEnumerator IncreaseProgressBarAndGiveChestCor(int starTotal) {
		int chestTotal = 0;
		double coinTotal = 0;

		// Each pass pays for one chest: 250 stars with 100 needed gives two chests and leaves 50
		// saved.
		while (starTotal >= CardManagerModel.StarChestStarsNeeded) {
			starTotal -= CardManagerModel.StarChestStarsNeeded;
			chestTotal++;

			if (!CardManagerModel.IsSeasonComplete || CardManagerModel._justCompletedSeason) {
				// Only the first chest passes true as the last argument. When the season is
				// complete and was not just completed, each chest pays coins instead of cards.
				CardManagerModel.GetRandomCards(CardManagerModel.StarChestCardsRecieved, CardManagerModel.StarChestDropTable, chestTotal == 1);
				CardManagerModel.GetRandomCards(CardManagerModel.StarChestSecondCardsRecieved, CardManagerModel.StarChestSecondDropTable, false);
			} else {
				coinTotal += CardManagerModel.StarChestCoins;
				Brain.instance._credits.AddCredits(CardManagerModel.StarChestCoins, true, CreditBalanceModel.Giver.SlotMachineWin);
			}

			CardManagerModel.UpdateStarChestsOpened(1);
		}

		_data._recycleStarCount = starTotal;
		UpdateTextsAndProgress(_data._recycleStarCount, false);

		yield return new WaitForSeconds(_fullBarAnimWait);

		UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.StarChest, true, false, coinTotal);

		SetUpWindow();
		_givingChest = false;
	}

	/// <summary>
	/// The count is treated as stars: it moves from available to pending, and the Add button is
	/// enabled only while something is pending.
	/// </summary>
	public void AddCardCount(int count) {
		_addedCardTotal += count;
		_availableStarTotal -= count;

		_addButton.interactable = _addedCardTotal > 0;

		UpdateTextsAndProgress(_addedCardTotal + _data._recycleStarCount, false);
	}
	#endregion

	#region Public Methods
	protected override void OnDestroy () {
		base.OnDestroy ();

		if (_onTop) {
			UiManager.instance.RestoreBlackLayerOrder ();
		}

		if (CollectableCardTrophyWindow.instance != null) {
			CollectableCardTrophyWindow.instance.UpdateStarText();
			CollectableCardTrophyWindow.instance.UpdateTrophyStatus();
		}
	}

	public void ToggleTooltip() {
		if (_toolTip != null) {
			if (_toolTip.gameObject.activeSelf) {
				Tooltip_OnClick();
				return;
			}
			ShowTooltip();
		}
	}

	private void ShowTooltip() {
		if (_toolTip != null) {
			// Killing tweens by the tooltip's instance id stops a running hide before it can
			// deactivate the tooltip after this show.
			DOTween.Kill(_toolTip.GetInstanceID(), false);
			_toolTip.gameObject.SetActive(true);
			_toolTip.localScale = Vector3.zero;
			_toolTip.DOScale(Vector3.one, 0.3f).SetId(_toolTip.GetInstanceID());
		}
	}

	public void Tooltip_OnClick() {
		if (_toolTip != null) {
			DOTween.Kill(_toolTip.GetInstanceID(), false);
			_toolTip.gameObject.SetActive(true);
			_toolTip.localScale = Vector3.one;
			_toolTip.DOScale(Vector3.zero, 0.3f).SetId(_toolTip.GetInstanceID()).OnComplete(delegate {
				_toolTip.gameObject.SetActive(false);
			});
		}
	}

	#endregion
}
