/*
 * Runs the store's purchase flow for the open screen. Awake registers PurchaseComplete and
 * PurchaseError with IAPManager, and Close unregisters them. Purchase records the package in
 * _purchaseData, blocks the buttons and shows the spinner before handing off to IAPManager. Either
 * callback ends in EndPurchase, which undoes all three and so lets the next purchase start. The
 * completion handler grants nothing until the returned sku matches the recorded package.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// The coin and gem store. Its pages (IAPScreenPage) build the packages of the store promos; a
/// package's buy button (or the subscription panel) starts a purchase through IAPManager, and a
/// completed purchase credits what the package holds and shows the post-purchase screen. instance
/// is the open store. _refer, _fromOoc and _showGems say where and how it was opened.
/// </summary>
public class IAPScreenV2 : WindowV2
{
	/// <summary>
	/// Set in Awake and cleared in Close only while it still points at this screen, so closing an
	/// older store leaves a newer one registered.
	/// </summary>
	public static IAPScreenV2 instance;
	public static bool _showGems;
	public static bool _fromOoc;
	public static string _refer = string.Empty;

	public IAPPackage _packagePrefab;
	public Transform _coinPackagesRoot;
	public Transform _gemPackagesRoot;
	public GameObject _spinner;

	/// <summary>
	/// Taken when the screen wakes; GetTrackingEvent reports the seconds since then, so a buy 12.5
	/// seconds after opening sends secs = 12.5.
	/// </summary>
	private DateTime _showTime;
	/// <summary>
	/// Not null exactly while a purchase runs; PurchaseComplete checks the returned sku against it.
	/// </summary>
	private IAPPackageData _purchaseData;

	void Awake()
	{
		instance = this;
		_showTime = DateTime.UtcNow;
		IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, null);
	}

	protected override void OnAfterHide()
	{
		base.OnAfterHide();
		// Close runs on hide and again on destroy, so the callbacks are removed even if the screen
		// is destroyed without being hidden.
		Close();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Close();
	}

	void Close()
	{
		IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, null);
		if (instance == this)
		{
			instance = null;
		}
	}

	public void CreateCoinPackages()
	{
		CreatePackages(PromoManager.GetCoinStorePromo(), _coinPackagesRoot);
	}

	public void CreateGemPackages()
	{
		CreatePackages(PromoManager.GetGemStorePromo(), _gemPackagesRoot);
	}

	void CreatePackages(PromoInfo promo, Transform root)
	{
		// A missing promo or package list logs an error and leaves the root empty.
		if (promo == null || promo._iapPackageData == null)
		{
			FC.Debug.LogError("IAPScreenV2: no store promo to build packages from");
			return;
		}
		for (int i = 0; i < promo._iapPackageData.Length; i++)
		{
			IAPPackage package = Instantiate(_packagePrefab);
			package.transform.SetParent(root, false);
			package.gameObject.SetActive(true);
			package.Init(this, promo);
			package.SetPackageData(promo._iapPackageData[i], i);
		}
	}

	public void SelectPackageAndPurchase(IAPPackage package)
	{
		Purchase(package._data);
	}

	public void DoSubcriptionPurchase(IAPPackageData package, Vector3 spinnerPosition)
	{
		if (_spinner != null)
		{
			_spinner.transform.position = spinnerPosition;
		}
		Purchase(package);
	}

	/// <summary>
	/// One purchase at a time: clicks while one runs are ignored.
	/// </summary>
	void Purchase(IAPPackageData package)
	{
		if (package == null || _purchaseData != null)
		{
			return;
		}
		_purchaseData = package;
		AddButtonBlock("Start purchase flow for sku " + package.sku);
		SetSpinner(true);
		IAPManager.instance.Purchase(package, GetTrackingEvent(package));
	}

	TrackingEvent GetTrackingEvent(IAPPackageData package)
	{
		TrackingEvent evt = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.coin_store);
		// Gives "gem_store" when the store was opened on gems, otherwise the enum name
		// "coin_store"; the event's type stays coin_store either way.
		evt.store = _showGems ? "gem_store" : TrackingEventType.coin_store.ToString();
		evt.refer = _refer;
		evt.interaction = TrackingEventInteractionType.purchase.ToString();
		evt.sku = package.baseSku;
		evt.usd = package.dollarPrice;
		evt.coin_source = (ulong)package.FinalCoinAmount();
		evt.gem_source = (ulong)package.gemAmount;
		evt.vip_exp_source = (ulong)package.GetFinalVIPPointsAmount();
		evt.secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds;
		evt.val = 1;
		evt.mmpName = "IAP";
		return evt;
	}

	void PurchaseComplete(IAPManager.GenericStoreProduct product)
	{
		IAPPackageData package = _purchaseData;
		// A completion with no purchase in flight, an empty id or a different sku is turned into
		// an error: nothing is credited, and the message names "none" when no package was
		// recorded.
		if (package == null || string.IsNullOrEmpty(product.productId) || product.productId != package.sku)
		{
			PurchaseError(string.Format("IAPScreenV2: purchased sku ({0}) doesn't match what we expected ({1}).", product.productId, package != null ? package.sku : "none"));
			return;
		}

		double coins = package.FinalCoinAmount();
		// The coin amount is written onto the product before it is stored as an unverified
		// purchased sku.
		product.coins = coins;
		IAPManager.instance.AddPurchasedSkuUnverified(product);

		// Subscriptions are granted by the subscription manager.
		if (!package._isSubscription)
		{
			Brain.instance._credits.AddCredits(coins, false, CreditBalanceModel.Giver.Other, 0, false);
			Brain.instance._gems.AddCredits(package.gemAmount, false, CreditBalanceModel.Giver.Other, 0, false);
			package.GrantCards();
			PersistedData data = DataPersister.instance._data;
			// The ObscuredInt is read as an int, increased by the package's stars and cast back
			// into the saved data.
			data.loyaltyStars = (ObscuredInt)((int)data.loyaltyStars + package.loyaltyStars);

			PurchaseResult result = new PurchaseResult();
			result._package = package;
			result._coinsAmount = coins;
			// The VIP points shown are what AddPointsNoMult returns, not the package's raw amount.
			result._vipPoints = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(false), true);
			UiManager.instance.ShowIAPPostPurchase(result);
		}

		// Subscriptions skip the grants above but still end the flow here.
		EndPurchase("Purchase Complete");
	}

	void PurchaseError(string msg)
	{
		FC.Debug.Log("IAPScreenV2.PurchaseError: " + msg);
		EndPurchase("Purchase Error");
	}

	void EndPurchase(string reason)
	{
		_purchaseData = null;
		SetSpinner(false);
		RemoveButtonBlock(reason);
	}

	void SetSpinner(bool show)
	{
		if (_spinner != null)
		{
			_spinner.SetActive(show);
		}
	}
}
