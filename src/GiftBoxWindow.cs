/*
 * Lists unclaimed free gifts as rows while the window is open, and reopens the window later if
 * rows were left uncollected. Showing the window builds the model and subscribes to the gift
 * manager's events. _gifts holds the guids that already have a row, so repeated list updates never
 * create a duplicate.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class GiftBoxWindow : WindowV2 {
	public static GiftBoxWindow instance;

	public RectTransform _viewContent;
	public GiftBoxRow _rowPrefab;

	public GiftBoxModel _model;

	private HashSet<string> _gifts = new HashSet<string>();

	protected override void OnBeforeShow() {
		instance = this;
		_model = new GiftBoxModel(Brain.instance, FreeGiftManager.instance);
		FreeGiftManager.instance._onFreeGiftsListUpdated += OnGiftListUpdated;
		FreeGiftManager.instance._onFreeGiftRemoved += OnFreeGiftRemoved;
		OnGiftListUpdated();
	}

	private void OnFreeGiftRemoved(string giftGuid) {
		// Only the guid is dropped; any existing row stays, and a later list update may add that
		// gift again.
		if (_gifts.Contains(giftGuid)) {
			_gifts.Remove(giftGuid);
		}
	}

	private void OnGiftListUpdated() {
		foreach (KeyValuePair<string, FreeGifts> giftEntry in FreeGiftManager.instance._freeGifts) {
			if (!giftEntry.Value.claimed) {
				AddGift(giftEntry.Value);
			}
		}
	}

	protected override void OnBeforeHide() {
		instance = null;
		FreeGiftManager.instance._onFreeGiftsListUpdated -= OnGiftListUpdated;
		FreeGiftManager.instance._onFreeGiftRemoved -= OnFreeGiftRemoved;
		// Rows that are still present mean gifts were left uncollected, so the window reopens once
		// no other window is queued.
		if (_viewContent.childCount > 0) {
			WindowManager.instance._onWindowCloseAndQueueEmpty += ShowGiftboxAgain;
		}
	}

	private void ShowGiftboxAgain() {
		// Unsubscribing first makes this reopen happen only once.
		WindowManager.instance._onWindowCloseAndQueueEmpty -= ShowGiftboxAgain;
		UiManager.instance.ShowGiftBoxWindow();
	}

	public void AddGift(FreeGifts gift) {
		if (_gifts.Contains(gift.giftGuid)) {
			return;
		}
		_gifts.Add(gift.giftGuid);
		GiftBoxRow row = Instantiate(_rowPrefab);
		row.SetGift(gift);
		row.transform.SetParent(_viewContent, false);
	}
}
