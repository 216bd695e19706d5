/*
 * Promo window that shows one downloaded promo, tracks views and clicks, and runs the in-app
 * purchase for a chosen combo. Init stores the PromoInfo, fills every DynamicPromoText in the
 * hierarchy and registers IAP callbacks. The show hook records the seen time and sends tracking
 * events; the hide hooks remove the callbacks and release the asset bundle. DoPurchase blocks the
 * buttons, shows a spinner and starts the store purchase. PurchaseComplete checks the returned sku
 * against the pending package, grants coins, gems, keys, experience, cards, stars and VIP points,
 * and hides the window. Owed or unconsumed skus found on refresh are replayed once the window is
 * shown.
 */
using FC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using Random = UnityEngine.Random;

public class PromoV2 : WindowV2
{
    /// <summary>
    /// Keeps its default value until OnAfterShow runs.
    /// </summary>
    public DateTime _showTime { get; private set; }
    public bool _vipFlow = false;
    public TextBoxProxy _eventDuration;
    public LoyaltyPanel _loyaltyPanel;
    public VipPanel _vipPanel;
    public PromoInfo _info { get; private set; }

    string _refer;
    GameObject _spinner;
    /// <summary>
    /// Combo and package of the purchase in progress; DoPurchase sets them, and they are read when
    /// the store reports back.
    /// </summary>
    PromoInfo.ComboInfo _purchaseCombo;
    IAPPackageData _purchaseData;

    DownloadRequest _downloadRequest; // hold this until we close the promo because its bundle assets may be in use
    Transform _spinnerRoot; // where to show the spinner, grabbed from DynamicPromoText

    /// <summary>
    /// Checked and cleared by DoPurchase: when true, the next purchase attempt asks the store to
    /// recover the sku instead of buying again.
    /// </summary>
    internal static bool _unconsumedPurchase = false; // global for use with dev buttons

    public void Init(PromoInfo info, DownloadRequest request, string refer)
    {
        _info = info;
        _refer = refer;
        _downloadRequest = request;

        // setup vars that are always needed for this promo 
        _info.SetPromoActiveTimes();

        // Walks the whole hierarchy from this window, so every DynamicPromoText gets this promo as
        // the owner its buttons forward to.
        SetupDynamicTexts(transform);

        SetEventDurationText();

        bool subscriptionTest = false;
        // dont subscribe to IAP if this is a sub test
        if (!subscriptionTest || !info.HasSubscriptionSku()) {
            IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
            IAPManager.instance.RefreshPurchaseData(null, true);
        }
    }

    /// <summary>
    /// Depth-first recursion: the root's own component is set up before its children, in child
    /// order.
    /// </summary>
    void SetupDynamicTexts(Transform root)
    {
        // setup this tranform's text params based on combo info
        var promoText = root.GetComponent<DynamicPromoText>();
        if (promoText != null) {
            promoText.Init(this);
        }
        
        // setup any children that have text params
        for (int i = 0; i < root.childCount; i++) {
            SetupDynamicTexts(root.GetChild(i));
        }
    }

    void SetEventDurationText()
    {
        if (_eventDuration != null) {
            _eventDuration.text = string.Empty;
            if (_info.HasActionType(PromoAction.ActionType.EventTimer)) {
                // Dates are shown in local time, for example "March 05 (14:30)"; the text stays
                // empty unless the promo has an EventTimer action.
                string startDate = _info._startDateUTC.ToLocalTime().ToString("MMMM dd '('HH':'mm')'");
                string endDate = _info._endDateUTC.ToLocalTime().ToString("MMMM dd '('HH':'mm')'");
                _eventDuration.text = "Event period: " + startDate + " - " + endDate;
            }
        }
    }

    protected override void OnBeforeShow()
    {
        // Uses the global window sounds only when the prefab left its own sound unset.
        if (_showSound == null || _showSound._audioClip == null) {
            _showSound = AudioPlayer.instance._globalAudio._windowOpen;
        }
    }

    protected override void OnAfterShow()
    {
        // Server time is read once here and reused for the seen log and as the base for secs in
        // later click and purchase events.
        _showTime = ServerTimeManager.instance.GetServerTimeUtcNow(true);

        // remember when we've seen this promo so we can parse for it next time != show. 
        var data = PersistedDataLog.GetLog();
        if (data != null) {
            // The dictionary is created on first use, and an existing entry for the same view id
            // is overwritten with the new time.
            if (data.promoSeenTimes == null) {
                data.promoSeenTimes = new Dictionary<string, DateTime>();
            }
            if (_info != null) {
                data.promoSeenTimes[_info.GetViewId()] = _showTime;
            } else {
                FC.Debug.LogError("Promo info is null");
            }
        } else {
            FC.Debug.LogError("PersistedDataLog is null");
        }

        // Every view sends a promo event, and coin store promos also send a coin_store view event.
        TrackingEvent evt = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo);
        evt.promo = _info._id;
        evt.asset_bundle = _info._url;
        evt.segment = _info._segmentName;
        evt.interaction = "view";
        evt.refer = _refer;
        evt.val = 1;
        evt.sub3 = _info._tokenName;
        evt.sub4 = _info._tokenState;
        evt.sub5 = _info._tokenName2;
        evt.sub6 = _info._tokenState2;
        TrackingEngine.UploadEvent(evt);

        if (_info._promoType == PromoInfo.PromoType.CoinStore) {
            evt = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.coin_store);
            evt.promo = _info._id;
            evt.asset_bundle = _info._url;
            evt.store = _info._coinStoreName;
            evt.segment = _info._segmentName;
            evt.interaction = "view";
            evt.val = 1;
            evt.refer = _refer;
            TrackingEngine.UploadEvent(evt);
        }
    }

    protected override void OnBeforeHide()
    {
        if (_hideSound == null || _hideSound._audioClip == null) {
            _hideSound = AudioPlayer.instance._globalAudio._windowClose;
        }

        // Callbacks are removed as hiding begins, so store results arriving after this point no
        // longer reach this window.
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
    }

    protected override void OnAfterHide()
    {
        // The bundle is released only after hiding, because the window's assets may come from it
        // until then.
        if (_downloadRequest != null) {
            _downloadRequest.DoneWithAssetBundle(DownloadRequestSource.PromoShow);
        }
    }

    // link me to actual IAP button using string for sku ... connect me to a TextBoxProxy in the prefab to show the dynamic price
    public void DoPurchase(DynamicPromoText dpt, PromoInfo.ComboInfo combo)
    {
        if (combo == null) {
            FC.Debug.LogError("PromoV2.DoPurchase Error: null combo info");
            return;
        }

        _purchaseCombo = combo;
        _purchaseData = combo.GetIAPPackageData();
        // With no DynamicPromoText, as when a replayed sku matched no text, the package gets no
        // loyalty star and the previous spinner root stays in place.
        if (dpt != null) { // loyalty check needs DynamicPromoText component root
            _purchaseData._loyaltyStar = dpt.GetStar();
            _spinnerRoot = dpt._spinnerRoot;
        }

        var evt = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo);
        evt.store = _info._promoType.ToString();
        evt.promo = _info._id;
        evt.asset_bundle = _info._url;
        evt.segment = _info._segmentName;
        evt.refer = _refer;
        evt.sku = combo._sku;
        evt.secs = (float) _showTime.Subtract(DateTime.UtcNow).TotalSeconds;
        evt.interaction = "click";
        evt.val = 1;
        evt.sub3 = _info._tokenName;
        evt.sub4 = _info._tokenState;
        evt.sub5 = _info._tokenName2;
        evt.sub6 = _info._tokenState2;
        TrackingEngine.UploadEvent(evt);

        // this is a hold on the purchase button so we dont re-purchase if the user clicks more than once while the purchase flow is active
        AddButtonBlock("Start purchase flow for sku " + _purchaseData.sku);

        // if we thought we had a pending purchase, tell the vending machine to try to recover it before purchasing another
        if (_unconsumedPurchase) {
            // The buttons were blocked just above and are unblocked by PurchaseCompleteCor or
            // PurchaseError. This recovery path shows no spinner and sends no second event, and it
            // resets the flag so recovery is tried only once.
            IAPManager.instance.PurchaseWithoutConsume(_purchaseData.sku);
            FC.Debug.Log("added sku as unconsumed: " + _purchaseData.sku);
            _unconsumedPurchase = false;
        } else {
            FC.Debug.Log("Promo: PurchaseIAPPackage: " + _purchaseData.sku);

            evt = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo);
            evt.store = _info._promoType.ToString();
            evt.promo = _info._id;
            evt.asset_bundle = _info._url;
            evt.segment = _info._segmentName;
            evt.refer = _refer;
            evt.sku = _purchaseData.baseSku;
            evt.secs = (float) _showTime.Subtract(DateTime.UtcNow).TotalSeconds;
            evt.interaction = "click";
            evt.val = 1;
            evt.sub3 = _info._tokenName;
            evt.sub4 = _info._tokenState;
            evt.sub5 = _info._tokenName2;
            evt.sub6 = _info._tokenState2;
            TrackingEngine.UploadEvent(evt);

            ShowSpinner();

            // The purchase tracking event is built now from the combo and package amounts and
            // passed to the IAP manager along with the purchase.
            IAPManager.instance.Purchase(_purchaseData, GetTrackingEvent(combo, _purchaseData));
        }
    }

    public void AddPurchaseCallbacks()
    {
        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
    }

    public void RemovePurchaseCallbacks()
    {
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
    }

    public TrackingEvent GetTrackingEvent(PromoInfo.ComboInfo combo, IAPPackageData packageData)
    {
        // Amounts are truncated by the ulong casts below, so 1500.9 coins are reported as 1500.
        double coinAmount = packageData.FinalCoinAmount();
        float vipPointsAmount = packageData.GetFinalVIPPointsAmount();

        TrackingEvent evt = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo) {
            promo = _info._id,
            asset_bundle = _info._url,
            store = _info._promoType.ToString(),
            segment = _info._segmentName,
            refer = _refer,
            interaction = "purchase",
            sku = packageData.baseSku,
            usd = packageData.dollarPrice,
            coin_source = (ulong) coinAmount,
            gem_source = (ulong) combo._gemAmount,
            key_source = (ulong) combo._keyAmount,
            exp_source = (ulong) combo._expAmount,
            vip_exp_source = (ulong) vipPointsAmount,
            secs = (float) _showTime.Subtract(DateTime.UtcNow).TotalSeconds,
            val = 1,
            sub3 = _info._tokenName,
            sub4 = _info._tokenState,
            sub5 = _info._tokenName2,
            sub6 = _info._tokenState2,
            mmpName = "IAP"
        };
        return evt;
    }

    void PurchaseComplete(IAPManager.GenericStoreProduct product)
    {
        string sku = product.productId;
        // A result with no pending package, an empty sku or a sku other than the pending one goes
        // to PurchaseError, which unblocks the buttons and hides the spinner.
        if (_purchaseData == null) {
            string error = "PromoV2: purchase complete but we cant find a package for this sku. " + sku;
            FC.Debug.LogError(error);
            PurchaseError(error);
            return;
        } else if (sku.IsEmpty() || sku != _purchaseData.sku) {
            string error = string.Format("PromoV2: purchased sku ({0}) doesn't match what we expected ({1}).", sku, _purchaseData.sku);
            FC.Debug.LogWarning(error);
            PurchaseError(error);
            return;
        }

        FC.Debug.LogFormat("PromoV2.PurchaseComplete: Adding unverified sku ({0}) and giving credits. orderId={1}", sku, product.orderId);
        // The final coin amount is written onto the product before it is recorded as an unverified
        // purchase.
        product.coins = _purchaseData.FinalCoinAmount();
        IAPManager.instance.AddPurchasedSkuUnverified(product);

        StartCoroutine(PurchaseCompleteCor());
    }

    IEnumerator PurchaseCompleteCor()
    {
        // Any sku containing "sub" skips granting here, and the VIP flow hands off to the VIP
        // model and its reward screen.
        if (_purchaseCombo._sku.Contains("sub")) {
            // handled elsewhere
        } else if (_vipFlow) {
            // handle VIP honey drop flow
            Brain.instance._vipManagerModel.PromoPurchase();
            UiManager.instance.ShowVipPromoReward();
        } else {
            // handle normal flow
            var result = GiveCreditsForPurchase(_purchaseData);

            if (_vipPanel != null) {
                _vipPanel.SetUpVipArea(true);
            }
            if (_purchaseData._loyaltyStar != null) {
                _loyaltyPanel.Animate(_purchaseData._loyaltyStar);
                // Polls once per frame until the loyalty panel reports that its animation has
                // finished.
                while (_loyaltyPanel._animating) {
                    yield return null;
                }
            }

            UiManager.instance.ShowIAPPostPurchase(result);
        }
        // Every branch, subscriptions included, unblocks the buttons and then hides the window.
        RemoveButtonBlock("Purchase Complete");

        TryHide(false);
    }

    /// <summary>
    /// Grants everything in the package and the pending combo, and returns the coins and VIP points
    /// given, for the post-purchase screen.
    /// </summary>
    public PurchaseResult GiveCreditsForPurchase(IAPPackageData package)
    {
        var result = new PurchaseResult();
        result._package = package;

        double coinAmount = package.FinalCoinAmount();
        Brain.instance._credits.AddCredits(coinAmount, false, CreditBalanceModel.Giver.Other, 0, false);
        Brain.instance._gems.AddCredits(package.gemAmount, false, CreditBalanceModel.Giver.Other, 0, false);

        // Keys, experience and combo actions come from _purchaseCombo, the combo stored by the
        // last DoPurchase, and are skipped while it is null.
        PromoInfo.ComboInfo combo = _purchaseCombo;
        if (combo != null) {
            if (combo._keyAmount > 0) {
                Brain.instance._keyManager.AddKeys(combo._keyAmount, true);
            }
            if (combo._expAmount > 0) {
                Brain.instance._xp.AddExperienceRaw(combo._expAmount, true);
            }
            combo.TriggerActions(this, _info, false);
        }

        package.GrantCards();

        _info.HandlePurchased();

        result._coinsAmount = coinAmount;
        if (coinAmount > 0 && RegularWinMessages.instance != null) {
            RegularWinMessages.instance.ShowWinAmount(coinAmount);
        }

        if (package.loyaltyStars > 0) {
            var data = DataPersister.instance._data;
            // Stars are stored as an ObscuredInt, so the sum is done on plain ints and wrapped
            // back; 3 stored plus 1 from the package gives 4.
            data.loyaltyStars = (ObscuredInt)((int) data.loyaltyStars + package.loyaltyStars);
        }

        // Adds the package's final VIP amount through AddPointsNoMult, and the same returned value
        // goes into the result.
        result._vipPoints = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(false), true);
        return result;
    }

    void PurchaseError(string msg)
    {
        // Unblocks first, even when the window object is already gone.
        RemoveButtonBlock("Purchase Error");

        if (gameObject == null) {
            return;
        }
        if (ConsoleLog.instance != null) {
            FC.Debug.Log("Promo.PurchaseError: " + msg);
        }

        HideSpinner();
    }

    void RefreshPurchaseDataCallback()
    {
        // Scans the combos in order and replays only the first whose sku is owed or unconsumed;
        // combos without a sku are skipped.
        if (gameObject == null || _info == null || _info._comboInfo == null) {
            return;
        }

        for (int i = 0; i < _info._comboInfo.Length; i++) {
            PromoInfo.ComboInfo combo = _info._comboInfo[i];
            if (combo == null || string.IsNullOrEmpty(combo._sku)) {
                continue;
            }

            string checkSku = combo._sku;
            if (IAPManager.instance.HasOwedSku(checkSku) || IAPManager.instance.HasUnconsumedSku(checkSku)) {
                StartCoroutine(PurchaseAfterShow(checkSku, combo));
                break;
            }
        }
    }

    IEnumerator PurchaseAfterShow(string sku, PromoInfo.ComboInfo combo)
    {
        AddButtonBlock("Start PurchaseAfterShow");
        // Buttons stay blocked while this waits for the window to be fully shown, so the notice
        // and the replayed purchase appear in front of the player.
        while (!_isShown) {
            yield return null;
        }

        FC.Debug.Log("Promo: found owed or unconsumed sku: " + sku);
        Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your coins.", null, "OK", customTitle: "DORBETOR Slots");

        DynamicPromoText dpt = null;
        // Includes inactive children when looking for the DynamicPromoText with this sku; if none
        // matches, DoPurchase receives null.
        foreach (var child in GetComponentsInChildren<DynamicPromoText>(true)) {
            if (sku == child.GetSku()) {
                dpt = child;
                break;
            }
        }

        // DoPurchase adds its own block, so removing this coroutine's block right after does not
        // unblock the replayed purchase.
        DoPurchase(dpt, combo);

        RemoveButtonBlock("PurchaseAfterShow Complete");
    }

    void ShowSpinner()
    {
        // One spinner instance is reused between purchases; HideSpinner destroys it and clears the
        // field.
        if (UiManager.instance._spinnerPrefab == null) {
            return;
        }
        if (_spinner == null) {
            _spinner = Instantiate(UiManager.instance._spinnerPrefab);
        }
        if (_spinner != null) {
            var spinner = _spinner.GetComponent<Spinner>();
            if (spinner != null) {
                spinner.SetStyle(GameSettings.instance._spinnerStyle);
            }
            // Parented without keeping world position, then placed at the spinner root, at the
            // selected button's price text, or at the button itself moved -1 in z.
            _spinner.transform.SetParent(transform, false);
            _spinner.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

            // use spinner root if its populated in inspector (set by purchase button)
            if (_spinnerRoot != null) {
                _spinner.transform.position = _spinnerRoot.position;
            } else {
                // or try to use the selected game object
                var selected = EventSystem.current.currentSelectedGameObject;
                // When nothing is selected, the spinner stays where parenting put it.
                if (selected != null) {
                    // first put it where the purchase / chest / button was clicked
                    Vector3 pos = selected.transform.position + new Vector3(0f, 0f, -1f);
                    // if possible, put it where the price is
                    var promoText = selected.GetComponentInParent<DynamicPromoText>();
                    if (promoText != null && promoText._price != null) {
                        pos = promoText._price.transform.position;
                    }
                    _spinner.transform.position = pos;
                }
            }
        }
    }

    void HideSpinner()
    {
        if (_spinner != null) {
            Destroy(_spinner.gameObject);
            _spinner = null;
        }
    }
}
