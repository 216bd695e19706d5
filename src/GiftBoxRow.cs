/*
 * Shows one gift in the gift box list and collects it when clicked. SetGift fills in the title, a
 * formatted amount and a sprite chosen by prize type. CollectOnClick hands the gift to the
 * window's model. On success it updates the matching balance display or opens the card window,
 * then destroys the row.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using FC;
using CodeStage.AntiCheat.ObscuredTypes;

public class GiftBoxRow : MonoBehaviour {
	[Serializable]
	private struct PrizeTypeSprite {
		public TreasurePrizeType _prizeType;
		public Sprite _prizeSprite;
	}

	public Image _prizeImage;
	public TextBoxProxy _title;
	public TextBoxProxy _description;
	[SerializeField]
	private PrizeTypeSprite[] _prizeSprites;

	public FreeGifts _gift { get; private set; }

	private bool isCollecting = false;

	private DateTime _now { get { return DateTime.UtcNow; } }

	public void SetGift(FreeGifts gift) {
		_gift = gift;
		TreasurePrizeType type = (TreasurePrizeType)_gift.prizeId;

		_title.text = _gift.giftDescription;
		// A zero quantity leaves the description empty; otherwise, for example, 1500 coins reads
		// as 1,500 with group separators, followed by the lowercased prize name.
		if (gift.quantity > 0UL) {
			_description.text = string.Format("{0:N0} {1}", gift.quantity, TreasurePrize.GetNameForPrize(type, (ulong)_gift.quantity).ToLower());
		} else {
			_description.text = string.Empty;
		}
		if (_prizeImage != null) {
			// The loop has no break, so if several entries share a type the last one wins; with no
			// match the image keeps its current sprite.
			for (int i = 0; i < _prizeSprites.Length; i++) {
				if (_prizeSprites[i]._prizeType == type) {
					_prizeImage.sprite = _prizeSprites[i]._prizeSprite;
				}
			}
		}
	}

	public void CollectOnClick() {
		// This flag is never cleared in this class, so each row processes at most one click.
		if (isCollecting) {
			return;
		}
		isCollecting = true;
		DateTime claimTime = _now;
		PDCVVerify(_gift, claimTime);
		GiftBoxModel.Result result = GiftBoxWindow.instance._model.ProcessGift(_gift, claimTime);
		if (result._success) {
			// ProcessGift has already granted the reward at this point; experience and key prizes
			// reach the default case, which logs an error and leaves the row in place.
			switch ((TreasurePrizeType)_gift.prizeId) {
				case TreasurePrizeType.CoinVariableAmount:
					CreditBalance.instanceTotalCredits.AddCredits((ulong)_gift.quantity, false, true, CreditBalanceModel.Giver.Other);
					Destroy(gameObject);
					break;
				case TreasurePrizeType.VIPPoints:
					Destroy(gameObject);
					break;
				case TreasurePrizeType.Gems:
					CreditBalance.instanceGems.AddCredits((ulong)_gift.quantity, false, false, CreditBalanceModel.Giver.Other);
					Destroy(gameObject);
					break;
				case TreasurePrizeType.Cards:
					UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.Event);
					Destroy(gameObject);
					break;
				default:
					FC.Debug.LogError("Not supported gift type: " + _gift.prizeId);
					break;
			}
		} else {
			FC.Debug.LogError("Error Collecting Gift: " + result._errorMsg);
		}
	}

	private void PDCVVerify(FreeGifts gift, DateTime claimTime) {
	}
}
