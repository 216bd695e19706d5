/*
 * Pages through tutorial panels with arrow buttons or swipes, and fills its sample cards from the
 * card model each time it opens. ShowPage is the only place that changes the page, and it ignores
 * out-of-range numbers, so next on the last page and back on the first do nothing. After hiding it
 * can chain into the level-up card grant window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrophyCardTutorialWindow : WindowV2 {
	#region Variables
	public GameObject _leftArrow;
	public GameObject _rightArrow;
	public GameObject[] _pageDots;
	public SwipeListener _swipeListener;
	public GameObject[] _panels;

	public CollectableCardPrefab[] _cards;
	public int[] _cardNums;


	[HideInInspector]
	public bool _onTop;
	[HideInInspector]
	public bool _giveCards;

	private int _currentPage;
	#endregion

	#region Private Methods

	private void Awake() {
		if (_swipeListener != null) {
			_swipeListener.OnSwipe += OnSwipe;
		}
	}

	protected override void OnBeforeShow() {
		base.OnBeforeShow();

		List<CollectableCard> allCards = CardManagerModel.AllCards;
		int totalCards = _cards.Length;

		for (int i = 0; i < totalCards; i++) {
			// _cardNums must hold at least one index per card slot, each a valid position in
			// AllCards.
			_cards[i].Set(allCards[_cardNums[i]], 0, true, false);
		}

		_currentPage = 0;
		ShowPage(_currentPage);
	}

	public void ShowNextPage() {
		ShowPage(_currentPage + 1);
	}

	public void ShowLastPage() {
		ShowPage(_currentPage - 1);
	}

	private void OnSwipe(SwipeListener.Direction direction) {
		// A left swipe moves forward and a right swipe moves back.
		if (direction == SwipeListener.Direction.Left) {
			ShowNextPage();
		} else if (direction == SwipeListener.Direction.Right) {
			ShowLastPage();
		}
	}

	private void ShowPage(int pageNumber) {
		if (pageNumber >= 0 && pageNumber < _panels.Length) {
			int totalPanels = _panels.Length;

			for (int i = 0; i < totalPanels; i++) {
				_panels[i].SetActive(i == pageNumber);
				// _pageDots is indexed by panel, so it needs at least as many entries as _panels.
				_pageDots[i].SetActive(i == pageNumber);
			}

			bool showLeftArrow = false;
			bool showRightArrow = false;

			if (pageNumber > 0)
				showLeftArrow = true;

			if (pageNumber < _panels.Length - 1)
				showRightArrow = true;

			_leftArrow.SetActive(showLeftArrow);
			_rightArrow.SetActive(showRightArrow);

			_currentPage = pageNumber;
		}
	}

	protected override void OnAfterHide() {
		base.OnAfterHide();
		if (_giveCards) {
			UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.LevelUp, false, true);
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (_onTop) {
			UiManager.instance.RestoreBlackLayerOrder();
		}
	}
	#endregion
}
