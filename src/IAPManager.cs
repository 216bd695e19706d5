using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using Prime31;
using UnityEngine;

public class IAPManager
{
	public const string REAL_SKU_PREFIX = "sga.";
	public const string SKU_PREFIX = "";
	public const string OTHER_PLATFORM_SKU_PREFIX = "sga.";

    public const int IAP_RECEIPT_LIST_SIZE = 100;

	// public
	public IAPPackageData[] _packageData;
	public bool _billingPreSupported;
	public bool _billingSupported;
	public float _USDSpendToday;
	public string _currencyCode;

	public bool _gotTuningData { get; private set; }

	#region events
	event Action _queryInventoryCb;
	event Action<string> _failCb;
	event Action<GenericStoreProduct> _successCb;

	public event Action _afterSuccessCbUnverified;
	public event Action _afterSuccessCbVerified;
	#endregion

	#region private vars
    IapStoreState _iapStoreState;
    bool _dontConsumeNext;

    IapStoreState _pendingIapCommand;
    string _pendingIapSku;
    bool _pendingIapForceQueryInventory;
    TrackingEvent _pendingTrackingEvent;

    int _expectedQueryInventorySkuCount;

    bool _restorePurchasesAttempt;

	public string[] _masterSkuList;
	Dictionary<string, float> _skuUsdPrices;

	float _nextQueryInventoryTime;
	float _pendingSkuMessageNextTime;
	int _queryInventoryRetries;

    string _purchaseError;
    string _purchaseSku;
    string _billingInitError;

    public Dictionary<string, string> _skuPrices = new Dictionary<string, string>();
    public HashSet<string> _unconsumedPurchases = new HashSet<string>();
	TrackingEvent _trackingEvent;

    IapSignatureCheck _currentIapCheck;
    IapSignatureCheck _pendingIapCheck;

public static Action<int> _onCoinSkuBought;
public static Action<int> _onPromoSkuBought;

	#endregion private vars
	#region static vars

	public static IAPManager instance;

	#endregion static vars
	#region constructors

	public IAPManager()
	{
		instance = this;

		_billingPreSupported = false;
		_billingSupported = false;
		_USDSpendToday = 0f;

		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);

		Prime31.GoogleIABManager.billingSupportedEvent += BillingSupportedEvent;
		Prime31.GoogleIABManager.billingNotSupportedEvent += BillingNotSupportedEvent;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += QueryInventoryEventAndroid;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedEvent;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationEvent;
		Prime31.GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededEvent;
		Prime31.GoogleIABManager.purchaseFailedEvent += PurchaseFailedEvent;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchasedEventAndroid;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchasedFailEvent;

		_queryInventoryRetries = 0;

		if (_billingSupported)
		{
			FC.Debug.Log("IAPManager: init but _billingSupported, so not doing anything");
			return;
		}
		else if (_billingPreSupported)
		{
			FC.Debug.Log("IAPManager: init but _billingPreSupported, so calling BillingSupportedEvent()");
			BillingSupportedEvent();
			return;
		}
		
        GoogleIAB.enableLogging( false );
        GoogleIAB.setAutoVerifySignatures(true);
        GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");
    }

	#endregion constructor

	#region data persister callbacks

	void OnDataLoaded(PersistedData persistedData)
	{
		_unconsumedPurchases.Clear();
	}

	public void AfterLoaded()
	{
		// Register for tuning data. We won't do anything until we have it.
		TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
	}

	void GotTuningData(TuningData obj)
	{
		_gotTuningData = true;
		
		_skuUsdPrices = new Dictionary<string, float>();
		HashSet<string> rawSkuList = new HashSet<string>();
		var split = obj.skus.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < split.Length; i++)
		{
			var split2 = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
			var usd = float.Parse(split2[1], System.Globalization.CultureInfo.InvariantCulture);
			var sku = SKU_PREFIX + split2[0];
			bool skip = false;
#if UNITY_IOS
			if (usd > 100f)
			{
				FC.Debug.Log("IAPManager: throwing out sku over $100 for ios: " + sku);
				skip = true;
			}
#endif
			if (!skip)
			{
				if (rawSkuList.Add(sku))
				{
					_skuUsdPrices.Add(sku, usd);
				}
				else
				{
					FC.Debug.LogError("IAPManager error: duplicate skus found, throwing out extra " + sku);
				}
			}
		}
		_masterSkuList = rawSkuList.ToArray();
		
		if (_billingPreSupported)
		{
			BillingSupportedEvent();
		}
	}

	#endregion


	#region public funcs

    public static bool IsFreeIap()
    {
        return
#if UNITY_EDITOR
            false
#elif UNITY_ANDROID
            false
#else
            true
#endif
            ;

    }

	public bool IsValidSku(string sku)
	{
        if (string.IsNullOrEmpty(sku))
        {
            return false;
        }
        if ((_skuPrices != null) && (_skuPrices.ContainsKey(sku) || (!string.IsNullOrEmpty(SKU_PREFIX) && _skuPrices.ContainsKey(SKU_PREFIX + sku))))
        {
            return true;
        }
        return false;
	}

	public void RestorePurchases()
	{
        string sku = HasOwedOrUnconsumedSku();
        if (!string.IsNullOrEmpty(sku))
        {
            ShowPendingSkuDialog(sku, true, true);
            return;
        }

        if (!_billingPreSupported || !_billingSupported)
		{
            UiManager.instance.ShowGenericDialog("Restore Purchases Failed", "Restore Purchases failed: billing is not supported. \nRestarting the app or your phone might fix this.", null, "Ok", "No", true);
		}
		else
		{
			_restorePurchasesAttempt = true;

			RefreshPurchaseData(null, true);
		}
	}

	public void RefreshPurchaseData(string sku = null, bool force = true)
	{
        if (!string.IsNullOrEmpty(sku) && HasUnconsumedSku(sku))
        {
            RunQueryInventoryCb();
        }
        else if (!string.IsNullOrEmpty(sku) && HasOwedSku(sku))
        {
            RunQueryInventoryCb();
        }
		else if (_billingPreSupported)
		{
            _billingInitError = null;
            _queryInventoryRetries = 0;
			QueryInventory(force);
		}
	}
	#endregion
	#region private funcs

	void BillingSupportedEvent()
	{
		_billingPreSupported = true;
		FC.Debug.Log("IAPManager: BillingSupportedEvent, got tuning data = " + _gotTuningData);

		QueryInventory();
	}

	void QueryInventory(bool force = true)
	{
		// This will be called again when we get the tuning data.
		if (_gotTuningData)
		{
			Brain.instance.StartCoroutine(QueryInventoryCor(force));
		}
	}

    IEnumerator QueryInventoryCor(bool force)
    {
        if (_iapStoreState != IapStoreState.nothing)
        {
            FC.Debug.Log("IAPManager: QueryInventoryCor: not querying inventory because we're already doing something: " + _iapStoreState.ToString());
            if (_iapStoreState != IapStoreState.doingQueryInventory)
            {
                _pendingIapCommand = IapStoreState.doingQueryInventory;
                _pendingIapForceQueryInventory = force;
            }
            yield break;
        }
        if (!_billingPreSupported)
        {
            FC.Debug.Log("IAPManager: QueryInventoryCor: not querying inventory because _billingPreSupported = false");
            yield break;
        }

        if (force && Time.realtimeSinceStartup <= 120f)
        {
            force = false;
        }

        if (force || Time.time >= _nextQueryInventoryTime)
        {
            // 30 sec cooldown on auto QI.
            _nextQueryInventoryTime = Time.time + 30f;

            QueryInventoryInternal();
        }
        else
        {
            FC.Debug.Log("IAPManager: QueryInventoryCor: not querying inventory because time. " + Time.time + " vs " + _nextQueryInventoryTime);
        }
    }

    void QueryInventoryInternal()
    {
        if (!_gotTuningData)
        {
            return;
        }

        if (_iapStoreState != IapStoreState.nothing)
        {
            FC.Debug.Log("IAPManager: QueryInventoryInternal: not querying inventory because we're already doing something: " + _iapStoreState);
            _pendingIapCommand = IapStoreState.doingQueryInventory;
            _pendingIapForceQueryInventory = true;
            return;
        }

        Brain.instance.RunIapQueryInventoryWaiter();

        _iapStoreState = IapStoreState.doingQueryInventory;

        _expectedQueryInventorySkuCount = _masterSkuList.Length;
        FC.Debug.Log("IAPManager: QueryInventoryInternal: querying inventory with " + _expectedQueryInventorySkuCount.ToString("N0") + " skus");
        Prime31.GoogleIAB.queryInventory(_masterSkuList);
    }

    public static string GetOverrideSku(string sku)
    {
        string retVal = sku;
        return retVal;
    }
    public static string GetNormalSku(string sku)
    {
        string retVal = sku;
        return retVal;
    }

	#region Prime31 calllbacks

	void BillingNotSupportedEvent(string error)
	{
		_billingSupported = false;
		_iapStoreState = IapStoreState.nothing;

		FC.Debug.Log("IAPManager: BillingNotSupportedEvent");
		FC.Debug.Log(error);
	}

	void BillingNotSupportedEvent()
	{
		BillingNotSupportedEvent("Can not get items from Amazon Store.");
	}

	void QueryInventoryEventAndroid(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		List<GenericStoreProduct> skus2 = new List<GenericStoreProduct>();
		foreach (var sku in skus)
		{

			skus2.Add(new GenericStoreProduct(GetNormalSku(sku.productId), sku.price));
			if (_currencyCode == null)
			{
				_currencyCode = sku.priceCurrencyCode.ToLower();
			}
		}

		List<GenericStoreProduct> purchases2 = new List<GenericStoreProduct>();
		List<GooglePurchase> subPurchases = new List<GooglePurchase>();
		foreach (var purchase in purchases)
		{
			if (purchase.productId.Contains("sub"))
			{
				subPurchases.Add(purchase);
			}
			else
			{
				purchases2.Add(new GenericStoreProduct(GetNormalSku(purchase.productId), purchase.purchaseState));
			}			
		}
		SubscriptionManager.GotSubscriptions(subPurchases);
		
		QueryInventoryEvent(skus2, purchases2);
	}

	void QueryInventoryEvent(List<GenericStoreProduct> skus, List<GenericStoreProduct> purchases)
	{
        int numSkusReturned = skus.Count;

		FC.Debug.Log(string.Format("IAPManager: QueryInventoryEvent success. got {0} skus. currency={1}", numSkusReturned, _currencyCode));
        if (skus.Count != _expectedQueryInventorySkuCount)
        {
            string err = "ERROR! Expected sku count did not match returned sku count! " + _expectedQueryInventorySkuCount + " vs " + numSkusReturned;
            FC.Debug.LogError(err);
            var logBuilder = new StringBuilder();
            logBuilder.Append("Skus received:");
            foreach(var sku in skus)
            {
                logBuilder.AppendFormat(" {0}:{1}", sku.productId, sku.price);
            }
            _nextQueryInventoryTime = 0;
            FC.Debug.LogError(logBuilder);
        }

        if (numSkusReturned == 0) {
            FC.Debug.LogError("IAPManager.QueryInventoryEvent: 0 skus found");
            ConsoleLog.instance.SendLogDump(true, RemoteSaves.LogDumpType.GenericError);
            _billingPreSupported = false;
        }
        else {
            _billingPreSupported = true;
        }

        _queryInventoryRetries = 0;

        _billingSupported = true;
        _iapStoreState = IapStoreState.nothing;

		var logStr = new StringBuilder();
		logStr.Append("IAPManager: got products:");
		foreach (var s in skus)
		{
			if (!_skuPrices.ContainsKey(s.productId))
            {
                _skuPrices.Add(s.productId, s.price);
            }
			logStr.AppendFormat(" {0}:{1}", s.productId, s.price);
		}
		FC.Debug.Log(logStr.ToString());

        bool needCoinAdd = false;

        // Anything still in the purchased skus list after we are done here must 
        // never have been consumed by us, meaning someone bought it via Play or 
        // scratch card or something, and we haven't given them their coins. They bought 
        // it, so give those coins :)
        _unconsumedPurchases.Clear();
        
        string promoSku = null;
        foreach (var purchase in purchases)
        {
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
            {
                FC.Debug.Log("got unconsumed purchase. saving it. sku("+purchase.productId+") status(" + purchase.purchaseState + ")");
                _unconsumedPurchases.Add(purchase.productId);
                if (purchase.productId.Contains("promo"))
                {
                    promoSku = purchase.productId;
                }
                else
                {
                    ShowPendingSkuDialog(purchase.productId, _restorePurchasesAttempt);
                    promoSku = null;
                }
                needCoinAdd = true;
            }
        }
        if (!string.IsNullOrEmpty(promoSku))
        {
            // If promo is the last sku we have "unconsumed," we still want to show purchases restored.
            ShowPendingSkuDialog(promoSku, _restorePurchasesAttempt);
        }


        if (DataPersister.instance._data.owedSkus != null)
        {
            foreach (var sku in DataPersister.instance._data.owedSkus)
            {
                if (!sku.Contains("sub"))
                {
                    ShowPendingSkuDialog(sku);
                    needCoinAdd = true;
                    break;
                }
            }
        }

        if (_restorePurchasesAttempt)
        {
            _restorePurchasesAttempt = false;

            if (!needCoinAdd)
            {
                ShowNoPurchasesToRestoreDialog();
            }
        }

        RunQueryInventoryCb();
	}

    public void ShowNoPurchasesToRestoreDialog()
    {
        UiManager.instance.ShowGenericDialog("Restore Purchases Failed", "We couldn't find any purchases to be restored.", null, "OK", string.Empty, true);
    }

	public void ShowPendingSkuDialog(string sku, bool force=false, bool showNoPurchasesToRestoreForPromo=false)
	{
        bool show = false;
		if (force || Time.time >= _pendingSkuMessageNextTime)
		{
			show = true;
            _pendingSkuMessageNextTime = Time.time + 300f;
			
            string adviceMessage = null;
			if (sku.Contains("promo"))
			{
				// Just skip this case because promo doesn't give you run silver anymore.
                adviceMessage = "To get your on-sale purchase, open up the sale window again.\n";
                show = false;
			}
			else if (sku.Contains("unlock"))
			{
				adviceMessage = "To claim your unlock, enter any locked machine.\n";
			}
            else if (sku.Contains("bank"))
            {
                adviceMessage = "To get your piggy bank coins, click the piggy bank.\n";
            }
            else
            {
                adviceMessage = "To get your coins, open up the Coin Store.\n";
            }

			if (show)
			{
				string message = string.Format("You have a purchase waiting for you: {0}.\n{1}  If you need additional help, contact us from the Options screen.", sku, adviceMessage);

                if (UiManager.instance._currentFullScreenWindow == null || !UiManager.instance._currentFullScreenWindow.HasCustomPendingSkuMessage())
                {
                    UiManager.instance.ShowGenericDialog("Found Pending Purchase!", message, null, "OK", string.Empty, true);
                }
			}
		}
	}

	public void QueryInventoryFailedEvent(string error)
	{
		FC.Debug.Log("IAPManager: QueryInventoryFailedEvent, retries=" + _queryInventoryRetries);
        FC.Debug.Log(error);
		FC.Debug.Log("Skus: " + String.Join(", ", _masterSkuList));

		_billingInitError = error;
		_iapStoreState = IapStoreState.nothing;
        _billingSupported = false;

		if (_restorePurchasesAttempt)
		{
			_restorePurchasesAttempt = false;

            UiManager.instance.ShowGenericDialog("Restore Purchases Failed", "Restore Purchases failed: could not query the store. " + error, null, "OK", string.Empty, true);
		}

        _queryInventoryRetries++;
        HelperMethods.CallAfterDelay(QueryInventoryInternal, _queryInventoryRetries);
	}

    void QueryInventoryFailedEvent()
    {
        QueryInventoryFailedEvent("Can't get list of Amazon items.");
    }

	#endregion

	#endregion

	#region public purchase data
	
	public string GetPriceForSku(string sku)
	{
        if (!string.IsNullOrEmpty(sku) && _skuPrices != null && _skuPrices.ContainsKey(sku))
        {
            return _skuPrices[sku];
        }
        return "???";
	}

    public float GetVipPointsForSku(Brain brain, string sku)
    {
        float usd = GetUsdPriceForSku(sku);

        // figure exchange rate sku->vip
        IAPPackageData chosenPackage = null;
        for (int i = 0; i < _packageData.Length; ++i)
        {
            if (_packageData[i].dollarPrice < usd)
            {
                if (i == 0)
                {
                    chosenPackage = _packageData[0];
                    break;
                }
                else
                {
                    chosenPackage = _packageData[i - 1];
                    break;
                }
            }
        }
        if (chosenPackage == null)
        {
            chosenPackage = _packageData[5];
        }

        float rate = chosenPackage.vipPoints / chosenPackage.dollarPrice;

        return rate * usd;
    }
	
	public float GetUsdPriceForSku(string sku) // doesn't calc taxes
	{
        if (string.IsNullOrEmpty(sku))
        {
			RemoteSaves.instance.UploadUserError("MAT", "GetUsdPriceForSku: sku is null or empty");
            return 12.34f;
        }
		// The master sheet skus may lack the prefix, so check both strings
		string SkuNoPrefix = sku.Replace(REAL_SKU_PREFIX, "");
		string SkuPrefix = REAL_SKU_PREFIX + SkuNoPrefix;
		if (_skuUsdPrices.ContainsKey(SkuNoPrefix))
        {
            return _skuUsdPrices[SkuNoPrefix];
        }
		if (_skuUsdPrices.ContainsKey(SkuPrefix))
		{
			return _skuUsdPrices[SkuPrefix];
		}
			
		RemoteSaves.instance.UploadUserError("IAP", string.Format("GetUsdPriceForSku: missing sku: {0}", sku));
        return 0f;
	}

	public string GetSkuForPrice(string skuContains, float price)
	{
		if (skuContains.IsEmpty())
		{
			FC.Debug.LogError("IAPManager.GetSkuForPrice: Need a string to know which sku type to return.");
			return null;
		}
		foreach (var pair in _skuUsdPrices)
		{
			if (pair.Key.Contains(skuContains) && pair.Value == price)
			{
				return pair.Key;
			}
		}
		FC.Debug.LogError("IAPManager.GetSkuForPrice: no sku containing " + skuContains + " for price: " + price);
		return null;
	}

    public void PurchaseWithoutConsume(string sku)
    {
        AddCallbacks(null, PurchaseWithoutConsumeFailCallback, null);
       
        Purchase(new PurchaseRequest(sku, TreasurePrizeType.None, 0), new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.None));

        _dontConsumeNext = true;
    }

    void PurchaseWithoutConsumeFailCallback(string errorMsg)
    {
        RemoveCallbacks(null, PurchaseWithoutConsumeFailCallback, null);
        FC.Debug.Log("IAPManager: PurchaseWithoutConsume error: " + errorMsg);
    }

	public void Purchase(IAPPackageData package, TrackingEvent trackingEvent)
	{        
		var modifiedCoinTotal = package.FinalCoinAmount();
		trackingEvent.coin_source = (ulong)modifiedCoinTotal;
		trackingEvent.vip_bonus = (ulong)package.GetVipAddCoinAmount();
		trackingEvent.gem_source = (ulong)package.gemAmount;
		Purchase(new PurchaseRequest(package.sku, TreasurePrizeType.None, modifiedCoinTotal), trackingEvent);
	}

	public void Purchase(PurchaseRequest pr, TrackingEvent trackingEvent)
	{
        string sku = GetNormalSku(pr._sku);
        FC.Debug.Log("IAPManager: Purchase: " + sku);

        if (GetPriceForSku(sku) == "???")
        {
            FC.Debug.LogError("Error! this sku price is not found! " + sku);
            RunFailCb("Price not found.");
            return;
        }
        if (DataPersister.instance == null || DataPersister.instance._data == null || string.IsNullOrEmpty(DataPersister.instance._data.guid))
        {
            FC.Debug.Log("IAPManager: Purchase: guid is not set yet.");
            RunFailCb("We're still setting up your game. Please try your purchase in a couple of minutes.");
            return;
        }

        if (HasOwedSku(sku))
        {
            FC.Debug.Log("IAPManager: Purchase: already own sku. " + sku);
            _trackingEvent = trackingEvent;
            RunSuccessCb(new GenericStoreProduct(sku, null, trackingEvent));
            return;
        }
        if (HasUnconsumedSku(sku))
        {
            FC.Debug.Log("IAPManager: Purchase: already own sku, but need to consume it. " + sku);
            _trackingEvent = trackingEvent;
            ConsumeSku(sku, trackingEvent);
            return;
        }

        _dontConsumeNext = false;

        if (UiManager.instance._getNewestSave)
        {
            RunFailCb("Error: you have a newer save available. Please return to the lobby.");
            return;
        }

        if (_iapStoreState != IapStoreState.nothing)
        {
            if (_iapStoreState != IapStoreState.doingQueryInventory)
            {
                RunFailCb("Error: invalid state for purchase: " + _iapStoreState.ToString());
            }
            _pendingIapCommand = IapStoreState.doingPurchase;
            _pendingIapSku = sku;
            _pendingTrackingEvent = trackingEvent;
            return;
        }

		if (!_billingSupported)
		{
			if (string.IsNullOrEmpty(_billingInitError))
			{
				RunFailCb("Error: Store initialization failed.");
			}
			else
			{
				RunFailCb("Store error: " + _billingInitError);
			}
			RefreshPurchaseData();
			return;
		}
        
        _iapStoreState = IapStoreState.doingPurchase;
        _purchaseSku = sku;

        _trackingEvent = trackingEvent;
        
		Brain.instance.RunIapStoreWaiter();
        SocialNetworkFacebook.SetPortraitEnabled();
        _currentIapCheck = new IapSignatureCheck(trackingEvent);
		GoogleIAB.purchaseProduct( GetOverrideSku(_purchaseSku), DataPersister.instance._data.guid );
	}

    public void ConsumeSku(string sku, TrackingEvent trackingEvent)
    {
        sku = GetNormalSku(sku);

        if (trackingEvent != null)
        {
            _trackingEvent = trackingEvent;
        }

        if (UiManager.instance._getNewestSave)
        {
            RunFailCb("Error: you have a newer save available. Please return to the lobby.");
            return;
        }

        FC.Debug.Log("IAPManager: ConsumeSku: " + sku);
        if (!_billingSupported)
        {
            if (string.IsNullOrEmpty(_billingInitError))
            {
                RunFailCb("Error: Store initialization failed.");
            }
            else
            {
                RunFailCb("Store error: " + _billingInitError);
            }
            RefreshPurchaseData();
            return;
        }

        if (_iapStoreState != IapStoreState.nothing)
        {
            if (_iapStoreState != IapStoreState.doingQueryInventory)
            {
                if ((_iapStoreState != IapStoreState.doingConsume) || (_pendingIapSku != sku))
                {
                    RunFailCb("Error: invalid state for consume: " + _iapStoreState);
                }
            }
            _pendingIapCommand = IapStoreState.doingConsume;
            _pendingIapSku = sku;
            return;
        }

        _iapStoreState = IapStoreState.doingConsume;

        _purchaseSku = sku;

        Brain.instance.RunIapStoreWaiter();
        if ((_currentIapCheck == null) && (_trackingEvent != null))
        {
            _currentIapCheck = new IapSignatureCheck(_trackingEvent);
        }
        GoogleIAB.consumeProduct(GetOverrideSku(_purchaseSku));
    }

	void PurchaseSucceededEvent(GooglePurchase purchase)
	{
        SocialNetworkFacebook.SetPortraitDisabled();

        if ((purchase == null) || string.IsNullOrEmpty(purchase.productId))
        {
			RemoteSaves.instance.UploadUserError("IAP", "error: GooglePurchase or productId is null");

            DataPersister.instance._data.shady = true;

            PurchaseFailedEvent("Store error. Please try again.", 0);
            return;
        } 

		GenericStoreProduct product = new GenericStoreProduct(GetNormalSku(purchase.productId), null);
		if (purchase.productId.Contains("sub"))
		{
			product.googlePurchase = purchase;
		}		
		PurchaseSucceededAndReceiptVerifiedEvent(product);
	}

    void PurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        if (_currentIapCheck == null)
        {
            _currentIapCheck = new IapSignatureCheck(_trackingEvent);
        }
        _currentIapCheck.AddSignature(purchaseData, signature);
        FC.Debug.Log(string.Format("Purchase complete. awaiting verification. {0}", _currentIapCheck));

        if (_currentIapCheck.Verify())
        {
            // it verified on-the-spot, so we can release it
            _currentIapCheck = null;
        }
    }

    public bool IsUniqueReceipt(string receipt)
    {
        if (DataPersister.instance._data.iapReceipts.Contains(receipt))
        {
            DataPersister.instance._data.shady = true;
            return false;
        }
        return true;
    }

    public void AddReceipt(string receipt, string sku, TrackingEvent te)
    {
        // Receipt must be globally unique.
        List<string> lst = DataPersister.instance._data.iapReceipts;
        if (lst.Count < IAP_RECEIPT_LIST_SIZE)
        {
            lst.Add(receipt);
        }
        else
        {
            lst[DataPersister.instance._data.iapRIdx % IAP_RECEIPT_LIST_SIZE] = receipt;
            ++DataPersister.instance._data.iapRIdx;
        }

        // Convert.
        var dollarPrice = GetUsdPriceForSku(sku);

		AddPurchasedSkuVerified(sku, dollarPrice, receipt, te != null && te.dev);

        DataPersister.instance.SaveData(true, false, true);

        if (te != null && !te.dev)
        {
            AppsFlyer.setCurrencyCode("USD");
            AppsFlyerExtension.AppsFlyerTrackingEvent afte = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_purchase");
            afte.Add("af_content_id", sku);
            if (te != null)
            {
                afte.Add("af_content_type", te.store);
            }
            afte.Add("af_currency", "USD");
            afte.Add("af_revenue", dollarPrice.ToString("N2"));
            afte.Add("af_price", dollarPrice.ToString("N2"));
            afte.Add("af_validated", "1");
            afte.Add("af_quantity", "1"); // only allow for 1 quantity for all purchases at this moment
            afte.Add("af_receipt_id", receipt);
            afte.Send();
        }
    }

    void NewOrderTracking(string orderId)
    {
        if (_trackingEvent != null)
        {
            _trackingEvent.success = true;
            _trackingEvent.txt_val = orderId;

            if (_trackingEvent.sku.IsNotEmpty())
            {
                _trackingEvent.sku = GetNormalSku(_trackingEvent.sku);
            }
        }

        PurchaseTrackingEventStorageManager.PurchaseTracking_NewOrder(orderId, _trackingEvent);
    }

	void PurchaseSucceededAndReceiptVerifiedEvent(GenericStoreProduct purchase)
	{
        FC.Debug.Log("IAPManager: Purchase success. Now consuming product: " + purchase.productId);

        Brain.instance.CancelIapQueryInventoryWaiter();
        Brain.instance.CancelIapStoreWaiter();
        Brain.instance.CancelIapFailWaiter();
        _purchaseError = null;

        if (_dontConsumeNext)
        {
            _dontConsumeNext = false;
            _iapStoreState = IapStoreState.nothing;
        }
        else
        {
            _iapStoreState = IapStoreState.doingConsume;
            Brain.instance.RunIapStoreWaiter();
			if (purchase.IsSubscription())
			{
				ConsumePurchasedEventAndroid(purchase.googlePurchase);
			}
			else
			{
				GoogleIAB.consumeProduct(GetOverrideSku(purchase.productId));
			}            
        }
	}

	public void PurchaseFailedEvent(string error)
	{
        PurchaseFailedEvent(error, -1);
    }

	public void PurchaseFailedEvent(string error, int responseCode)
	{
		FC.Debug.Log("IAPManager: PurchaseFailedEvent: " + responseCode + ", " + error);

        bool waitForQueryInv = false;

        if (responseCode == -1002 || error.Contains("-1002:Bad response received"))
        {
            // Android is still connecting: query inventory to let android think about it, and then consume
            _pendingIapCommand = _iapStoreState;
            waitForQueryInv = true;
        }

        if (responseCode == 7 || error.Contains("7:Item Already Owned"))
        {
            // N3 bug: may already be there for us, try consuming it.
            _pendingIapCommand = IapStoreState.doingConsume;
            waitForQueryInv = true;
        }

        if (waitForQueryInv)
        {
            _pendingIapSku = _purchaseSku;
            _pendingTrackingEvent = _trackingEvent;
            _pendingIapCheck = _currentIapCheck;
            return;
        }

        SocialNetworkFacebook.SetPortraitDisabled();

        _trackingEvent = null;
        _purchaseError = error;
        _iapStoreState = IapStoreState.nothing;
        
        RunFailCb(error);
	}

    public void OnResumePause()
    {
        Brain.instance.RunIapFailWaiter("Purchase cancelled.");
    }

    public void AfterFailWait(string error)
    {
        FC.Debug.Log("IAPManager: PurchaseFailedEvent - AfterFailWait: " + error);

        SocialNetworkFacebook.SetPortraitDisabled();

        _purchaseError = error;
        _iapStoreState = IapStoreState.nothing;

        // This will also cancel the 30sec waiter.
        RunFailCb(error);
    }

    void ConsumePurchasedEventAndroid(GooglePurchase purchase)
	{
        if (purchase == null || string.IsNullOrEmpty(purchase.productId))
        {
			RemoteSaves.instance.UploadUserError("IAP", "error: GooglePurchase or productId is null");

            DataPersister.instance._data.shady = true;

            PurchaseFailedEvent("Store error. Please try again.", 0);
            return;
        }
        
        // Order ids are always unique, so the order id is used as the receipt.
        
        purchase.productId = GetNormalSku(purchase.productId);

        if (_unconsumedPurchases != null)
        {
            _unconsumedPurchases.Remove(purchase.productId);
        }

        if (purchase.orderId.IsNotEmpty() && !IsUniqueReceipt(purchase.orderId))
		{
			PurchaseFailedEvent("Not a unique receipt: purchase.orderId", 0);
			DataPersister.instance._data.shady = true;
			return;
		}

        if (_currentIapCheck == null)
        {
			FC.Debug.LogError("IAP CHECK NULL!");
			ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
        }
        else
        {
			_currentIapCheck.AddGooglePurchase(purchase);
			NewOrderTracking(_currentIapCheck.orderId);
        }

        if (DataPersister.instance._data.shady)
        {
            FC.Debug.Log(string.Format("IAPManager: shady. verifying receipt first. check: {0}", _currentIapCheck));

            if (_currentIapCheck != null)
            {
                bool verified = _currentIapCheck.Verify(ReceiptVerified, PurchaseFailedEvent);

                if (verified)
                {
                    // it verified on-the-spot, so we can release it
                    _currentIapCheck = null;
                }
            }
        }
        else
        {
            FC.Debug.Log(string.Format("IAPManager: not shady. verifying receipt after. check: {0}", _currentIapCheck));

            if (_currentIapCheck != null)
            {
                ReceiptVerified(_currentIapCheck);

                bool verified = _currentIapCheck.Verify(null, null);

                if (verified)
                {
                    // it verified on-the-spot, so we can release it
                    _currentIapCheck = null;
                }
            }
        }
			
	}

    void ReceiptVerified(IapSignatureCheck check)
    {
		ConsumePurchasedEvent(new GenericStoreProduct(check.sku, check.orderId, check.tracking));
    }

    void ConsumePurchasedEvent(GenericStoreProduct purchase)
    {
        FC.Debug.Log(string.Format("IAPManager: Consume product success. trackingNull={0}", purchase.tracking == null));

        _iapStoreState = IapStoreState.nothing;

        RunSuccessCb(purchase);
    }

    void ConsumePurchasedFailEvent(string error)
    {
        _iapStoreState = IapStoreState.nothing;

        FC.Debug.Log("IAPManager: ConsumePurchasedFailEvent: " + error);

        if (error.Contains("you cannot consume a project that has not been purchased or if you have not first queried your inventory to retreive the purchases."))
        {
            // Android is still connecting: query inventory to let android think about it, and then consume
            QueryInventoryInternal();
            _pendingIapSku = _purchaseSku;
            _pendingIapCommand = IapStoreState.doingConsume;
            return;
        }

        if (string.IsNullOrEmpty(_purchaseError))
        {
            RunFailCb(error);
        }
        else
        {
            RunFailCb(_purchaseError);
        }
    }
    
    void RunPendingIapCommand()
    {
        if (_pendingIapCommand != IapStoreState.nothing)
        {
            if (_iapStoreState != IapStoreState.nothing)
            {
                FC.Debug.LogError(string.Format("IAPManager: RunPendingIapCommand: ({0}) iap store state is still doing something: {1}", _pendingIapCommand, _iapStoreState));
                return;
            }

            FC.Debug.Log(string.Format("IAPManager: RunPendingIapCommand: running it. command({0})", _pendingIapCommand));    

            IapStoreState command = _pendingIapCommand;
            string sku = _pendingIapSku;
            bool forceQueryInventory = _pendingIapForceQueryInventory;
            TrackingEvent te = _pendingTrackingEvent;
            _currentIapCheck = _pendingIapCheck;
            _pendingIapCheck = null;

            _pendingIapCommand = IapStoreState.nothing;
            _pendingIapSku = null;
            _pendingIapForceQueryInventory = false;
            _pendingTrackingEvent = null;

            switch (command)
            {
                case IapStoreState.doingQueryInventory:
                    RefreshPurchaseData(sku, forceQueryInventory);
                    break;
                case IapStoreState.doingPurchase:
                    Purchase(new PurchaseRequest(sku, TreasurePrizeType.None, 0), te);
                    break;
                case IapStoreState.doingConsume:
                    ConsumeSku(sku, te);
                    break;
            }
            
            FC.Debug.Log(string.Format("IAPManager: RunPendingIapCommand: finished. command({0}) newPendingCommand({1})", command, _pendingIapCommand));  
        }
    }

    public void ForcePurchaseError(string msg)
    {
        RunFailCb(msg);
    }

	void RunFailCb(string msg)
	{
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.iap, TrackingEventType.purchase_failed) { sku = _purchaseSku, txt_val = msg, cnt = 1 }, true);
        _trackingEvent = null;
        _currentIapCheck = null;

        Brain.instance.CancelIapQueryInventoryWaiter();
        Brain.instance.CancelIapStoreWaiter();
        Brain.instance.CancelIapFailWaiter();

		if (_failCb != null)
		{
            if (msg == null) msg = string.Empty;
            else if (msg.ToLower().Contains("user cancelled") ||
                msg.Contains("-1005") ||
                msg.ToLower().Contains("user cancelled"))
            {
                msg = string.Empty;
            }

			_failCb(msg);
		}

        RunPendingIapCommand();
	}

	void RunSuccessCb(GenericStoreProduct product)
	{
		Brain.instance.StartCoroutine(RunSuccessCbCor(product));
	}

    IEnumerator RunSuccessCbCor(GenericStoreProduct product)
    {
        Brain.instance.CancelIapQueryInventoryWaiter();
        Brain.instance.CancelIapStoreWaiter();
        Brain.instance.CancelIapFailWaiter();

		string sku = product.productId;

        if (!string.IsNullOrEmpty(sku))
        {
            AddOwedSku(sku);
        }

        yield return new WaitForSeconds(0.5f);

        if (_successCb != null)
        {
            _successCb(product);
        }
        else
        {
            FC.Debug.LogError("IAPManager: Success callback is null!");
        }

        if (_afterSuccessCbUnverified != null)
        {
            _afterSuccessCbUnverified();
        }
        
        if (IsFreeIap())
        {
            AddPurchasedSkuVerified(sku, 0, product.orderId, true);
        }

        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, product.IsSubscription(), true);

        RunPendingIapCommand();
    }

	void RunQueryInventoryCb()
	{
        Brain.instance.CancelIapQueryInventoryWaiter();
        
		if (_queryInventoryCb != null)
		{
			_queryInventoryCb();
		}

        if (_pendingIapCommand == IapStoreState.doingConsume)
        {
            if (!HasUnconsumedSku(_pendingIapSku))
            {
                _pendingIapCommand = IapStoreState.nothing;
                _pendingIapSku = null;
            }
        }

        RunPendingIapCommand();
	}

	#endregion

	#region public callbacks

	public void AddCallbacks(Action<GenericStoreProduct> purchaseSuccessCb, Action<string> purchaseFailCb, Action queryInventoryCb)
	{
		RemoveCallbacks(purchaseSuccessCb, purchaseFailCb, queryInventoryCb);

		if (purchaseSuccessCb != null)
		{
			_successCb += purchaseSuccessCb;
		}
		if (purchaseFailCb != null)
		{
			_failCb += purchaseFailCb;
		}
		if (queryInventoryCb != null)
		{
			_queryInventoryCb += queryInventoryCb;
		}
	}

	public void RemoveCallbacks(Action<GenericStoreProduct> purchaseSuccessCb, Action<string> purchaseFailCb, Action queryInventoryCb)
	{
		if (purchaseSuccessCb != null)
		{
			_successCb -= purchaseSuccessCb;
		}
		if (purchaseFailCb != null)
		{
			_failCb -= purchaseFailCb;
		}
		if (queryInventoryCb != null)
		{
			_queryInventoryCb -= queryInventoryCb;
		}
	}

    public string HasOwedOrUnconsumedSku()
    {
        string lastSku = null;

        if (_unconsumedPurchases != null)
        {
            foreach (var sku in _unconsumedPurchases)
            {
                if (sku.Contains("promo"))
                {
                    lastSku = sku;
                }
                else
                {
                    return sku;
                }
            }
        }

        if (DataPersister.instance != null &&
            DataPersister.instance._data != null && 
            DataPersister.instance._data.owedSkus != null)
        {
            foreach (var sku in DataPersister.instance._data.owedSkus)
            {
                if (sku.Contains("promo"))
                {
                    lastSku = sku;
                }
                else
                {
                    return sku;
                }
            }
        }

        if (!string.IsNullOrEmpty(lastSku))
        {
            return lastSku;
        }

        return null;
    }

    public bool HasUnconsumedSku(string sku)
    {
        if (_unconsumedPurchases != null && _unconsumedPurchases.Contains(sku))
        {
            return true;
        }
        return false;
    }

    public bool HasOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            return false;
        }
        return DataPersister.instance._data.owedSkus.Contains(sku);
    }

    public void AddOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            DataPersister.instance._data.owedSkus = new HashSet<string>();
        }
        DataPersister.instance._data.owedSkus.Add(sku);
    }

    void RemoveOwedSku(string sku)
    {
        if (DataPersister.instance._data.owedSkus == null)
        {
            DataPersister.instance._data.owedSkus = new HashSet<string>();
        }
        DataPersister.instance._data.owedSkus.Remove(sku);
    }
	
	public void GotSubscriptionSku(string sku)
	{
		var skuWithPrefix = SKU_PREFIX + sku;
		RemoveOwedSku(skuWithPrefix);
    }

    public void AddPurchasedSkuUnverified(GenericStoreProduct product)
    {
        string sku = product.productId;

        RemoveOwedSku(sku);

        ++DataPersister.instance._data.numPurchases;
        DataPersister.instance._data.lastPurchaseDate = ServerTimeManager.instance.GetServerTimeUtcNow(false);
        DataPersister.instance._data.lastSku = sku;
        DataPersister.instance._data.lastPurchaseCoinAmt = product.coins;
        DataPersister.instance._data.lastPurchaseSpinCnt = DataPersister.instance._data.numSpins;

        Dictionary<string, int> dict = DataPersister.instance._data.purchasedSkus;
        if (dict == null)
        {
            dict = new Dictionary<string, int>();
            DataPersister.instance._data.purchasedSkus = dict;
        }

        if (!dict.ContainsKey(sku))
        {
            dict.Add(sku, 1); // start with a count of 1
        }
        else
        {
            ++dict[sku];
        }

        PurchaseTrackingEventStorageManager.PurchaseTracking_OrderProcessed(product.orderId, product.tracking);

        DynamicTuningFeatureManager.instance.GotPurchase();

        FireOnSkuBoughtCallback("coin", sku, _onCoinSkuBought, DataPersister.instance._data.purchasedSkus);
        FireOnSkuBoughtCallback("promo", sku, _onPromoSkuBought, DataPersister.instance._data.purchasedSkus);
    }

    public void AddPurchasedSkuVerified(string sku, double USD, string orderIdOrToken, bool isSandbox)
    {
        FC.Debug.Log(string.Format("IAPManager.AddPurchasedSkuVerified: sku({0}) usd({1}) orderId({2})", sku, USD, orderIdOrToken));

        if (string.IsNullOrEmpty(sku))
        {
            string err = "Null sku in AddPurchasedSkuVerified! WHAT WHAT BIG PROBLEM! " + USD + " " + orderIdOrToken;
            FC.Debug.LogError(err);
            return;
        }
        
        PurchaseTrackingEventStorageManager.PurchaseTracking_ReceiptVerified(orderIdOrToken, isSandbox);

        DataPersister.instance._data.lifetimeUsdSpendVerified += USD;
        ++DataPersister.instance._data.numPurchasesVerified;
        _USDSpendToday += (float)USD;

        if (DynamicTuningManager.instance != null)
        {
            DynamicTuningManager.instance._spinsSincePurchase = 0;
        }

        if (_afterSuccessCbVerified != null)
        {
            _afterSuccessCbVerified();
        }
    }

	void FireOnSkuBoughtCallback(string skuPrefixWeWant, string skuBought, Action<int> cb, Dictionary<string, int> dict)
    {
        if (dict != null && cb != null)
        {
            if (skuBought.StartsWith(skuPrefixWeWant))
            {
                cb(GetSkuPurchaseCountForSkuPrefix(skuPrefixWeWant, dict));
            }
        }
    }

    int GetSkuPurchaseCountForSkuPrefix(string skuPrefix, Dictionary<string, int> dict)
    {
        int cnt = 0;
        foreach (var kv in dict)
        {
            string sku = kv.Key;
            int purchaseCnt = kv.Value;
            if (sku.StartsWith(skuPrefix))
            {
                cnt += purchaseCnt;
            }
        }
        return cnt;
    }
    #endregion

    #region structs

	public class GenericStoreProduct
	{
		public string productId;
        public string price;
        [NonSerialized]
        public GooglePurchase.GooglePurchaseState purchaseState;

		public string orderId;
		public TrackingEvent tracking;
        public double coins;
		public GooglePurchase googlePurchase;

		public GenericStoreProduct(string sku, GooglePurchase.GooglePurchaseState purchaseState)
		{
			productId = sku;
			this.purchaseState = purchaseState;
		}

		public GenericStoreProduct(string sku, string price)
		{
			productId = sku;
			this.price = price;
		}

		public GenericStoreProduct(string sku, string orderId, TrackingEvent tracking)
		{
			productId = sku;
			this.orderId = orderId;
			this.tracking = tracking;
		}

		public bool IsSubscription()
		{
			return productId.Contains("sub");
		}
	}

	#endregion struct
	#region enums

	enum IapStoreState
	{
		nothing,
		doingPurchase,
		doingConsume,
		doingQueryInventory
	};

	#endregion enums
}
