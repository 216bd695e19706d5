/*
 * Sells the gold pass and grants its effects. Showing the dialog registers purchase callbacks with
 * the IAP manager, fills in the price and quest bonus text, and records when the dialog appeared;
 * hiding it removes the callbacks. The buy button blocks input and starts the purchase. The
 * completion callback lifts the block, adds VIP points, sets the persisted gold pass flag and
 * resets the card collect timer.
 */
using UnityEngine;
using System;

public class GoldPassDialog : WindowV2 {
	private const string GP_SKU = "goldpass1";

	public GameObject _spinner;
	public TextBoxProxy _priceText;
	public TextBoxProxy _questPercent;
	public Transform _bg;
	
	private DateTime _showTime;
	private bool _doingPurchase = false;
	private IAPPackageData _purchasePackage;
	
	/// <summary>
	/// As written, this always returns false, whatever the persisted gold pass flag holds.
	/// </summary>
	public static bool _goldPassOn {
		get {
			return false;
		}
	}
	
	public void BuyButtonPressed() {
		_doingPurchase = true;
		_spinner.SetActive(true);
		AddButtonBlock("Start Purchase");
		IAPManager.instance.Purchase(_purchasePackage, GetTrackingEvent(_purchasePackage));
	}
	
	protected override void OnBeforeShow() {
		IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
		_showTime = DateTime.UtcNow;
		_priceText.text = "BUY " + IAPManager.instance.GetPriceForSku(GP_SKU);
		if (!Brain._widescreen) {
			// On non-widescreen displays the background shrinks by the tablet adjustment; for
			// example, an adjustment of 1.25 gives a scale of 0.8.
			_bg.localScale = Vector3.one / _tabletSizeAdjustment;
		}
		// A returned percent of 0.25 is shown as +25%.
		_questPercent.text = string.Format("+{0}%", QuestManager.instance.GetGoldPassPercent() * 100f);
	}
	
	protected override void OnBeforeHide() {
		IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
	}

	public TrackingEvent GetTrackingEvent(IAPPackageData packageToPurchase) {
		TrackingEvent tData = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo);
		tData.store = "goldpass";
		tData.segment = "goldpass";
		tData.refer = "goldpass_window";
		tData.interaction = "purchase";
		tData.sku = packageToPurchase.baseSku;
		tData.usd = packageToPurchase.dollarPrice;
		tData.coin_source = (ulong)packageToPurchase.finalCreditAmount;
		tData.gem_source = (ulong)packageToPurchase.gemAmount;
		tData.vip_exp_source = (ulong)packageToPurchase.vipPoints;
		// This is the number of seconds between showing the dialog and building this event.
		tData.secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds;
		tData.val = 1;
		tData.mmpName = "IAP";
		return tData;
	}

	private void PurchaseComplete(IAPManager.GenericStoreProduct product) {
		// The callbacks are registered with the shared IAP manager, so a completion that arrives
		// when this dialog started no purchase is ignored.
		if(!_doingPurchase) {
			return;
		}
		RemoveButtonBlock("Purchase Complete");
		IAPManager.instance.AddPurchasedSkuUnverified(product);
		Brain.instance._vipManagerModel.AddPointsNoMult(_purchasePackage.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(false), true);
		DataPersister.instance._data._goldPass = true;
		LobbyBottomBar.instance._goldPassRoot.SetActive(false);
		// Reset the timer so they can collect again immediately
		DataPersister.instance._data.cardCollectStartTime = 0;
		DailyGiftController.instance.ResetCollectTime();
		_doingPurchase = false;
		_spinner.SetActive(false);
		TryHide(false);
	}
	
	private void PurchaseError(string msg) {
		_doingPurchase = false;
		_spinner.SetActive(false);
		RemoveButtonBlock("Purchase Error");
		if(gameObject == null) {
			return;
		}
		FC.Debug.Log("GoldPassDialog.PurchaseError: " + msg);
	}
	
	private void RefreshPurchaseDataCallback() {
		string sku = GP_SKU;
		// A pending owed or unconsumed purchase of the pass restarts the buy flow through
		// BuyButtonPressed.
		if(IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku)) {
			FC.Debug.Log("GoldPassDialog: found owed or unconsumed sku: " + sku);
			Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your gold pass.");
			BuyButtonPressed();
		}
	}
}
