/*
 * Applies a free gift's reward to the player's balances. ProcessGift claims an unclaimed gift with
 * the gift manager. AddGoods then grants coins, experience, VIP points, keys, gems or cards
 * according to the prize type. The outcome is reported back to the gift and returned to the
 * caller.
 */
using FC;

public class GiftBoxModel {
	public class Result {
		public bool _success;
		public string _errorMsg;
	}

	private readonly Brain _brain;
	private readonly FreeGiftManager _freeGiftManager;

	public GiftBoxModel(Brain brain, FreeGiftManager freeGiftManager) {
		_brain = brain;
		_freeGiftManager = freeGiftManager;
	}

	public Result ProcessGift(FreeGifts gift, System.DateTime claimTime) {
		// For an already claimed gift, this default result is returned unchanged, with _success
		// false and _errorMsg null.
		Result result = new Result();
		if (!gift.claimed) {
			_freeGiftManager.ClaimFreeGift(gift);
			result = AddGoods(gift, claimTime);
			gift.ClaimGiftComplete(result._success, true);
		}
		return result;
	}

	private Result AddGoods(FreeGifts gift, System.DateTime claimTime) {
		Result result = new Result();
		result._success = true;

		TreasurePrizeType prizeType = (TreasurePrizeType)gift.prizeId;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredULong amount = gift.quantity;
		string extraData = string.IsNullOrEmpty(gift.extraData) ? string.Empty : gift.extraData;

		// A None prize or a zero amount counts as a success, grants nothing and leaves claimed
		// untouched.
		if (prizeType == TreasurePrizeType.None || amount == 0) {
			return result;
		}

		// This is set before granting so that the gift counts as claimed; the unsupported branch
		// below sets it back to false.
		gift.claimed = true;
		if (prizeType == TreasurePrizeType.CoinVariableAmount) {
			_brain._credits.AddCredits((ulong)amount, false, CreditBalanceModel.Giver.SlotMachineWin);
		} else if (prizeType == TreasurePrizeType.ExperienceVariableAmount) {
			_brain._xp.AddExperienceRaw((ulong)amount);
		} else if (prizeType == TreasurePrizeType.VIPPoints) {
			_brain._vipManagerModel.AddPointsNoMult((ulong)amount, TrackingEventSub2.gift, claimTime, true);
		} else if (prizeType == TreasurePrizeType.Key) {
			_brain._keyManager.AddKeys((int)(ulong)amount);
		} else if (prizeType == TreasurePrizeType.Gems) {
			_brain._gems.AddCredits((ulong)amount, false, CreditBalanceModel.Giver.SlotMachineWin);
		} else if (prizeType == TreasurePrizeType.Cards) {
			CardManagerModel.GetRandomCards((int)(ulong)amount, extraData);
		} else {
			// An unknown prize type grants nothing and returns a failed result carrying a message
			// for the caller to log.
			Debug.LogError("todo: add support for " + prizeType + " in FreeGiftWindow");
			Brain.instance.ShowGenericInfoMessage("Oops, we don't support " + prizeType + " gifts. This is either a bug, or you need to update DORBETOR Slots to the latest version.");
			result._errorMsg = "Error: we don't support " + prizeType + " gifts.";
			result._success = false;
			gift.claimed = false;
		}
		return result;
	}
}
