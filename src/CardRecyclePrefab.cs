/*
 * Drives one row of a card-recycling screen. Init spawns the card display and records how many
 * duplicates may be recycled and how many stars each is worth. The plus, minus and add-all methods
 * move a selection counter between 0 and that count, and report each change as a signed star
 * amount through the callback. ConsumeCards then deducts the selection from the persisted
 * collection and hides the row once nothing remains.
 */
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;

using FC;
using DG.Tweening;
using UnityEngine.SceneManagement;


public class CardRecyclePrefab : MonoBehaviour {

	[Header("Linked Prefabs")]
	public Transform _cardPrefab;

	[Header("UI")]
	public Transform _cardRoot;
	public TextBoxProxy _countText;
	public Button _plusButton;
	public Button _minusButton;

	System.Action<int> _onCardAmountChanged;

	int _count;
	int _currentCount;
	int _starsPerCard;
	string _cardId;


	CollectableCardPrefab _card;

	/// <summary>
	/// Call once before the buttons are used; a second call would spawn another card and add the
	/// callback a second time.
	/// </summary>
	public void Init(CollectableCard card, int count, System.Action<int> amountChangeCb) {
		Transform cardTransform = FCUtils.InstantiateAsChild(_cardPrefab, _cardRoot);

		_card = cardTransform.GetComponent<CollectableCardPrefab>();
		_card.Set(card, count, false, false);

		if( amountChangeCb != null) {
			_onCardAmountChanged += amountChangeCb;
		}
		_count = count;
		_cardId = card._number;
		_starsPerCard = card._stars;
		// The selection starts empty, so minus is disabled and plus is enabled whenever count is
		// above zero.
		_currentCount = 0;
		UpdateButtonStatus();
	}


	public void IncreaseCount() {
		if(_currentCount <_count) {
			_currentCount++;
			_countText.text = _currentCount.ToString();
			_onCardAmountChanged?.Invoke(_starsPerCard);
			UpdateButtonStatus();
		}
	}

	public void DecreaseCount() {
		if(_currentCount != 0) {
			_currentCount--;
			_countText.text = _currentCount.ToString();
			_onCardAmountChanged?.Invoke(-_starsPerCard);
			UpdateButtonStatus();
		}
	}

	public void AddAll() {
		if( _currentCount < _count ) {
			int diff = _count - _currentCount;
			_currentCount = _count;

			_countText.text = _currentCount.ToString();
			// For example, with 3 stars per card, a count of 4 and 1 already selected, diff is 3
			// and the callback gets 9.
			_onCardAmountChanged?.Invoke( _starsPerCard *diff);
			UpdateButtonStatus();
		}
	}

	void UpdateButtonStatus() {
		_plusButton.interactable = _currentCount < _count;
		_minusButton.interactable = _currentCount > 0;
	}

	public void ConsumeCards() {
		if(_currentCount > 0) {
			// _count becomes the duplicates left; 5 with 2 selected leaves 3.
			_count -= _currentCount;
			FC.Debug.Log($"ConsumeCards: cardId={_cardId}, consumed={_currentCount}, haveTotal={DataPersister.instance._data._collectedCards[_cardId]}, remainingDupes={_count}");
			DataPersister.instance._data._collectedCards[_cardId] -= _currentCount;
			_currentCount = 0;

			// With nothing left the row is hidden, so its counter text and buttons are left as
			// they are.
			if(_count == 0) {
				gameObject.SetActive(false);
			} else  {
				_card.SetCountText(_count);
				_countText.text = _currentCount.ToString();
				UpdateButtonStatus();
			}
		}
	}
}
