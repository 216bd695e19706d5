/*
 * Runs a full-screen promo window: it shows a spinner and blocks buttons while a purchase is in
 * flight, and it grants the rewards when the store reports success. Promo creates the window and
 * sets _promo. Promo.PurchaseIAPPackage then calls SetUiToPurchasingState before asking IAPManager
 * to buy. IAPManager reports back through the three callbacks registered in OnBeforeShow:
 * PurchaseComplete checks the sku against _promo._PurchasingSku, credits the player through the
 * static GiveCreditsForPurchase, and hides the window. RefreshPurchaseDataCallback looks for owed
 * or unconsumed skus and restarts their purchase once the window is shown. _doingPurchase is the
 * shared guard that decides whether a store callback belongs to this window.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = FC.Debug;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(uGUICanvasAutoScaler))]
[RequireComponent(typeof(GraphicRaycaster))]
public class FullScreenPromo : WindowV2
{
    /// <summary>
    /// Assigned by Promo when the window request completes; Start, OnDestroy and every purchase
    /// path read it without a null check, except OnDestroy and PurchaseError.
    /// </summary>
    public Promo _promo;
    public Canvas _canvas;
    /// <summary>
    /// True from SetUiToPurchasingState until a completion or error clears it. Promo checks it
    /// through IsPurchasing so that a second click cannot start another purchase.
    /// </summary>
    private bool _doingPurchase;
    private GameObject _spinner;

    public UnityEvent _onClose;

	private static System.Action<WindowV2> apc;
    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }

    private void Start()
    {
        Debug.Log("Promo: showing promo " + _promo._info._id + ", " + _promo._info._segmentName);
        if (_canvas != null)
        {
            // Points the canvas at the UI camera so that the window renders and raycasts in that
            // camera's space.
            _canvas.worldCamera = CameraLocator.instance._ui;
        }
    }

    private void OnDestroy()
    {
        // Releases the promo's asset bundle under the PromoShow source and clears the reference,
        // so a later destroy cannot release it twice.
        if (_promo != null && _promo._downloadRequest != null)
        {
            _promo._downloadRequest.DoneWithAssetBundle(DownloadRequestSource.PromoShow);
            _promo._downloadRequest = null;
        }
    }

    protected override void OnAfterShow()
    {
        // The refresh can end in RefreshPurchaseDataCallback, so it must run after OnBeforeShow
        // has registered the callbacks.
        IAPManager.instance.RefreshPurchaseData();
    }

    protected override void OnBeforeShow()
    {
        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
    }

    protected override void OnBeforeHide()
    {
        // Removes exactly the three callbacks added in OnBeforeShow, so a hidden window no longer
        // reacts to store results. The spinner goes with it.
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, RefreshPurchaseDataCallback);
        DestroySpinner();

		if(_onClose != null)
        {         
            _onClose.Invoke();
        }
    }

    public void OpenCoinStoreFromPromo()
    {
        UiManager.instance.ShowIAPScreen();
    }

    #region IAP
    private void PurchaseComplete(IAPManager.GenericStoreProduct product)
    {
        string sku = product.productId;

        // A completion for a purchase this window did not start is ignored apart from hiding the
        // spinner.
        if(!_doingPurchase)
        {
            HideSpinner();
            return;
        }
            
        RemoveButtonBlock("Purchase Complete");
        // An empty sku, or one differing from the sku Promo recorded when the purchase began, goes
        // down the error path and no credits are given.
        if (sku.IsEmpty() || sku != _promo._PurchasingSku)
        {
            string msg = string.Format("FullScreenPromo: purchased sku ({0}) doesn't match what we expected ({1}).", sku, _promo._PurchasingSku);
            Debug.LogWarning(msg);
            PurchaseError(msg);
            _doingPurchase = false;
            HideSpinner();
            return;
        }

        if (gameObject == null)
        {
            // The store has already charged, so the error is uploaded at once and IAPManager is
            // asked to show its pending-sku dialog for this sku.
            string msg = "FullScreenPromo: purchase success but our window is closed.";
            RemoteSaves.instance.UploadUserError("IAP", msg, true);	// this is IAP related, send it now
            _doingPurchase = false;
            IAPManager.instance.ShowPendingSkuDialog(sku);
            HideSpinner();
            return;
        }

        // Stops any pending PurchaseAfterShow, so an owed sku is not bought again after this
        // purchase succeeds.
        StopAllCoroutines();
        // Built by Promo.StartSKUBundleIAP for the chosen combo; null means no package was created
        // for this purchase.
        IAPPackageData package = _promo._createdPurchasePackage;
        
        if (package == null)
        {
            string msg = "FullScreenPromo: purchase complete but we cant find a package for this sku. " + sku;
            Debug.LogWarning(msg);
            PurchaseError(msg);
            HideSpinner();
            return;
        }

        Debug.LogFormat("FullScreenPromo.PurchaseComplete: Adding unverified sku ({0}) and giving credits. orderId={1}", sku, product.orderId);
        // The sku is recorded as unverified before the credits are granted; the result feeds the
        // post-purchase screen.
        IAPManager.instance.AddPurchasedSkuUnverified(product);
        PurchaseResult result = GiveCreditsForPurchase(package, _promo, null);
        _doingPurchase = false;
        
        // If the coin store was about to open, PromoManager is told to cancel it so it does not
        // appear over the post-purchase screen.
        if (UiManager.instance._tryingToShowCoinStore)
            PromoManager._cancelShowingCoinStore = true;

		UiManager.instance.ShowIAPPostPurchase(result);
		
		HideSpinner();
        TryHide();
    }

    private void PurchaseError(string msg)
    {
        // The flag and the button block are cleared before the gameObject check, so they are reset
        // even when the window is gone.
        _doingPurchase = false;
        RemoveButtonBlock("Purchase Error");

        if (gameObject == null)
            return;

        if (ConsoleLog.instance != null)
            Debug.Log("Promo.PurchaseError: " + msg);

        // Sets _canPurchase back to true, so Promo.StartSKUBundleIAP accepts another attempt.
        if (_promo != null)
            _promo.ResetPurchaseState();

        HideSpinner();
    }

    private void RefreshPurchaseDataCallback()
    {
        if (_promo._info == null || _promo._info._comboInfo == null)
            return;

        // Walks the combos in order and handles only the first owed or unconsumed sku per refresh.
        // For example, with combos A, B and C and only B owed, PurchaseAfterShow runs for index 1.
        for (int i = 0; i < _promo._info._comboInfo.Length; i++)
        {
            PromoInfo.ComboInfo combo = _promo._info._comboInfo[i];
            string sku = combo._sku;
            if (IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku))
            {
                StartCoroutine(PurchaseAfterShow(sku, i));
                break;
            }
        }

    }

    private IEnumerator PurchaseAfterShow(string sku, int index)
    {
        // Waits one frame at a time until the window reports itself shown, so the message and the
        // purchase happen on a visible window.
        while (!_isShown)
            yield return null;

        Debug.Log("Promo: found owed or unconsumed sku: " + sku);
        
        Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your coins.", null, "OK", "DORBETOR Slots", false);
        // Runs the normal purchase flow for that combo index. The completion then goes through
        // PurchaseComplete like any other purchase.
        _promo.StartSKUBundleIAP(index);
    }

    public void GiveComboGift(int index = 0)
    {
        PromoInfo.ComboInfo combo = _promo._info.GetCombo(index);
        if (combo != null)
        {
            // The gift is claimed first. The combo is passed as an override, so the keys,
            // experience and actions come from this index rather than from the promo's purchasing
            // combo.
            combo.ClaimGift();
            GiveCreditsForPurchase(_promo._info.GetIAPPackageData(index), _promo, combo);
        }
    }

    public void OpenTournamentWindow()
    {
        UiManager.instance.ShowTournamentLobbyWindow();
        TryHide();
    }

    // Touch base on some special potential bonus logic for bundles or one off giveaways
    public void FinalizePromo(int index = 0)
    {
        PromoInfo.ComboInfo combo = _promo._info.GetCombo(index);
        if (combo != null)
        {
            // Runs the combo's actions and marks the promo purchased, without granting any coins
            // or gems.
            combo.TriggerActions();
        }
        _promo._info.HandlePurchased();
    }   

    public void HideAndShowCoinStore()
    {
        // The credits button is added only after the window has finished hiding.
        AddOnHideCallback(w =>
        {
            UiManager.instance.AddCreditsButton();
        });

        TryHide();
    }

    /// <summary>
    /// Grants a package's rewards in a fixed order: sound, then coins and gems, then combo extras,
    /// then marking the promo purchased, then the win display and promo block, and finally VIP
    /// points. It returns what was given for the post-purchase screen. Promo and overrideCombo may
    /// both be null; the combo steps are then skipped.
    /// </summary>
    public static PurchaseResult GiveCreditsForPurchase(IAPPackageData package, Promo promo = null, PromoInfo.ComboInfo overrideCombo = null)
    {
        if (GameSettings.instance._isClassic)
            SpewManager.instance.LoopCoinAudio(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * 19);
        else
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.CoinVariableAmount));

		double finalCoinAmount = package.FinalCoinAmount(Brain.instance._vipManagerModel);

        // In classic mode the fourth argument is the coin amount divided by 17 (1700 coins gives
        // 100); otherwise it is 0. The gem grant reuses the same coin-based value.
        Brain.instance._credits.AddCredits(finalCoinAmount, true, CreditBalanceModel.Giver.Other, GameSettings.instance._isClassic ? (finalCoinAmount / 17) : 0);
        Brain.instance._gems.AddCredits(package.gemAmount, true, CreditBalanceModel.Giver.Other, GameSettings.instance._isClassic ? (finalCoinAmount / 17) : 0);

        // Combo choice is the override if given; otherwise the promo's purchasing combo; otherwise
        // none, so keys, experience and actions are skipped.
        PromoInfo.ComboInfo combo = overrideCombo != null ? overrideCombo : (promo != null ? promo._info.GetPurchasingCombo() : null);
        if (combo != null)
        {
            if (combo._keyAmount > 0) 
                Brain.instance._keyManager.AddKeys(combo._keyAmount, true);
            if (combo._expAmount > 0) 
                Brain.instance._xp.AddExperienceRaw(combo._expAmount);

            combo.TriggerActions();
        }

        if (promo != null)
        {
            promo._info.HandlePurchased();
        }

        // The win display and the promo block happen only when coins were actually granted.
        if (finalCoinAmount > 0)
        {
            if (RegularWinMessages.instance != null)
            {
                RegularWinMessages.instance.ShowWinAmount(finalCoinAmount, 1.6f, 1f);
            }
            if (promo != null)
            {
                // piggy ride off whatever promo purchased to try to prevent others from showing directly after
                PersistedDataLog log = PersistedDataLog.GetLog();
                PromoInfo promoInfo = promo._info;
                // The difference is used as minutes: with a trigger time of 30 and a promo time of
                // 10, further promos are blocked for 20 minutes from now.
                var timeElapsed = promoInfo._triggerTime - promoInfo._promoTime; // whatever time is remaining
                log.blockPromoTime = DateTime.UtcNow.AddMinutes(timeElapsed);
            }
        }

        // VIP points are added without a multiplier and stamped with server time rather than
        // device time.
        VipManagerModel.AddPointsResult pointsResult = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);

        PurchaseResult purchaseResult = new PurchaseResult
        {
            _vipPoints = pointsResult,
            _coinsAmount = finalCoinAmount,
            _package = package
        };
        return purchaseResult;
    }
    #endregion

    public bool IsPurchasing()
    {
        // A destroyed window reports itself as busy, so the caller's purchase is aborted instead
        // of starting with no window to finish it.
        if (this == null || gameObject == null || transform == null)
        {
            Debug.LogError("FullScreenPromo.IsPurchasing: we are null? returning true to stop the purchase.");
            return true;
        }

        return _doingPurchase;
    }

    public void SetUiToPurchasingState()
    {
        // Sets the flag, shows the spinner and blocks the buttons. PurchaseComplete and
        // PurchaseError remove the "Starting Purchase" block.
        _doingPurchase = true;
        ShowSpinner();
        AddButtonBlock("Starting Purchase");
    }

    private void CreateSpinner()
    {
        // Without a prefab no spinner is created; ShowSpinner then shows nothing, and the purchase
        // proceeds anyway.
        if (UiManager.instance._spinnerPrefab == null)
        {
            return;
        }

        _spinner = Instantiate(UiManager.instance._spinnerPrefab);
        if (_spinner != null)
        {
            Spinner spinnerObj = _spinner.GetComponent<Spinner>();
            if (spinnerObj != null)
            {
                spinnerObj.SetStyle(GameSettings.instance._spinnerStyle);
            }
            // The spinner is parented without keeping its world position, and its pivot is centred
            // so that the position set below is its middle.
            _spinner.transform.SetParent(transform, false);
            _spinner.GetComponent<RectTransform>().pivot = new Vector2 (0.5f, 0.5f);

            GameObject selectedObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (selectedObject != null)
            {
                // The spinner sits over the clicked object, moved one unit along -z. If that
                // object belongs to a DynamicPromoText with a price, it is placed on the price
                // instead.
                Vector3 objPos = selectedObject.transform.position + new Vector3 (0, 0, -1);
                DynamicPromoText promoText = selectedObject.GetComponentInParent<DynamicPromoText>();
                if ((promoText != null) && (promoText._price != null))
                {
                    objPos = promoText._price.transform.position;
                }
                _spinner.transform.position = objPos;
            }
        }
    }

    private void ShowSpinner()
    {
        // Created lazily on first show and reused for later purchases until OnBeforeHide destroys
        // it.
        if (_spinner == null)
        {
            CreateSpinner();
        }
        if (_spinner != null)
        {
            _spinner.SetActive(true);
        }
    }

    private void HideSpinner()
    {
        if (_spinner != null)
        {
            _spinner.SetActive(false);
        }
    }

    private void DestroySpinner()
    {
        Destroy(_spinner);
    }
}
