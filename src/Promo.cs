/*
 * Holds one promo's data and drives its full-screen window and in-app purchase. SetDataFromInfo
 * and InitializePromo load the promo and register it with PromoManager. TryShowFullScreenWindow
 * checks the cooldown and asks UiManager to show it, while CreateFullScreenPromo queues the window
 * and links it back to this promo. StartSKUBundleIAP and PurchaseIAPPackage begin a purchase: they
 * record the combo index, package and sku that FullScreenPromo later checks and credits.
 * _canPurchase gates new purchases; it is set when the window opens, cleared when a purchase
 * starts, and restored by ResetPurchaseState after an error.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using UnityEngine.UI;
using Debug = FC.Debug;

public class Promo : MonoBehaviour
{
    [SerializeField]
    public GameObject _fullScreenPromoWindowPrefab;
    [HideInInspector]
    public GameObject _fullScreenPromoWindow;
    
    [HideInInspector]
    public string _id = string.Empty;
    public DownloadRequest _downloadRequest;
    [HideInInspector]
    public int _minutesBetweenShows;
    
    public PromoInfo _info;
    public PromoTimer _timer;
    /// <summary>
    /// MinValue makes the first cooldown check pass, because the minutes since it are far above any
    /// show interval.
    /// </summary>
    public DateTime _lastShowTime = DateTime.MinValue;
    [HideInInspector]
    public IAPPackageData _createdPurchasePackage;

    protected bool _initialized;
    private bool _canPurchase;
    
    private string _purchasingSku;
    /// <summary>
    /// Compared by FullScreenPromo.PurchaseComplete against the sku the store reports.
    /// </summary>
    public string _PurchasingSku { get { return _purchasingSku; } }
    [HideInInspector]
    public string _refer;	// track this for debugging
    /// <summary>
    /// Shared by all promos; when set, the next StartSKUBundleIAP on any promo takes the no-consume
    /// path and clears it.
    /// </summary>
    internal static bool _unconsumedPurchase;
    
    private WindowRequest _windowRequest;

    // returns true if this promo is active, allowed to show AND it's time to show the promo again (cooldown)
    public bool ReadyToShow
    {
        get
        {
            // A coin-store promo counts only when it has a non-default sale type, and tournament
            // packs never show here. With _minutesBetweenShows at 5 and a last show 3 minutes ago,
            // this is false.
            return _info.IsCurrentlyActivePromo() && (!_info.IsCoinStorePromo() || _info._saleType != default(PromoInfo.SaleType)) && _info._promoType != PromoInfo.PromoType.TournamentPack && (DateTime.UtcNow - _lastShowTime).TotalMinutes > _minutesBetweenShows;
        }
    }

    public void PotentiallyDeletePromo()
    {
        if(!_info.IsCurrentlyActivePromo())
    	{
            DestroyPromo();
        }
    }
    public void DestroyPromo()
    {
        Debug.Log("Destroying promo!!! " + _id);
        PromoManager.instance.ProcessDeletedPromo(this);
    }

    public void SetDataFromInfo(PromoInfo info)
    {
        // The show interval comes from the info and is clamped later in InitializePromo.
        _id = info._id;
        _info = info;
        _minutesBetweenShows = info._showTime;
    }

    public void InitializePromo(bool resetShowPromo = false)
    {
        // safety clamp
        if (_minutesBetweenShows < 5) _minutesBetweenShows = 5;
        _timer = new PromoTimer(_id, true);

        _timer._endTIme = PromoManager.instance.GetAndSetEndTimeForPromoId(_info);

        Debug.Log(string.Format("Initializing promo Id({0}) Segment({1}) Url({2})", _id, _info._segmentName, _info._url));
        // Repeated calls refresh the timer but register the promo with PromoManager only once.
        if (!_initialized)
        {
            PromoManager.instance.ProcessNewPromo(this);
            _initialized = true;
        }

        if (UiManager.instance._state == UiState.SlotMachine)
        {
            return;
        }
    }

    public bool TryShowFullScreenWindow(Action<WindowV2> onClose = null)
    {
        if (PromoManager.ShouldShowPromo() && ReadyToShow)
        {

            bool showedPromoWindow = UiManager.instance.ShowPromoPopup(this, onClose);
            if (showedPromoWindow)
            {
                // The cooldown restarts only when UiManager actually showed the popup.
                this._lastShowTime = DateTime.UtcNow;
                return true;
            }
        }

        return false;
    }

    public void CreateFullScreenPromo(string reference, Action<WindowV2> onCompleteCb)
    {
        // Nothing happens until a download request exists. While a window request is still queued,
        // further calls are ignored; the completion callback clears the request.
        if(_downloadRequest == null || _windowRequest != null)
            return;

        _windowRequest = new WindowRequest(_fullScreenPromoWindowPrefab, "promo_" + _info._id, -100
            , (window) =>
            {
                // Opening the window is what first allows StartSKUBundleIAP to purchase.
                _canPurchase = true;
                _fullScreenPromoWindow = window.gameObject;

                FullScreenPromo fullScreen = window.GetComponent<FullScreenPromo>();
                // Links the window to this promo; the window's purchase handlers and Start all
                // depend on _promo.
                fullScreen._promo = this;
                fullScreen.AddOnHideCallback(OnPromoWindowClosed);

                // Add debug info if admin
                if (DataPersister.IsAdmin)
                {
                    // CREATE DEBUG INFO CLICKABLE BUTTON
                    GameObject debugInfoBtnObj = new GameObject("Show Debug Info Button");
                    RectTransform debugInfoBtnRect = debugInfoBtnObj.AddComponent<RectTransform>();
                    // Anchor and pivot at (0, 1) place the 50x50 half-transparent green button at
                    // the top-left corner.
                    debugInfoBtnRect.anchorMin = Vector2.up;
                    debugInfoBtnRect.anchorMax = Vector2.up;
                    debugInfoBtnRect.pivot = Vector2.up;
                    debugInfoBtnRect.sizeDelta = new Vector2(50, 50);
                    debugInfoBtnRect.anchoredPosition = Vector2.zero;

                    Image debugInfoBtnImage = debugInfoBtnObj.AddComponent<Image>();
                    Color a = Color.green;
                    a.a = 0.5f;
                    debugInfoBtnImage.color = a;

                    Button debugInfoButton = debugInfoBtnObj.AddComponent<Button>();

                    // CREATE DEBUG INFO GROUP PARENTER
                    GameObject debugInfo = new GameObject("Debug Info");
                    RectTransform debugInfoRect = debugInfo.AddComponent<RectTransform>();
                    debugInfoRect.SetParent(fullScreen.transform, true);
                    debugInfoRect.anchorMin = Vector2.zero;
                    debugInfoRect.anchorMax = Vector2.one;
                    debugInfoRect.pivot = new Vector2(0.5f, 0.5f);
                    debugInfoRect.anchoredPosition = Vector2.zero;
                    // With full-stretch anchors, a size delta of -100 leaves a 50-pixel margin on
                    // every side.
                    debugInfoRect.sizeDelta = new Vector2(-100, -100);

                    debugInfoBtnRect.SetParent(fullScreen.transform, false);

                    TextMeshProUGUI debugTextComponent = debugInfo.AddComponent<TextMeshProUGUI>();
                    debugTextComponent.enableWordWrapping = true;
                    debugTextComponent.color = Color.red;
                    debugTextComponent.fontStyle = TMPro.FontStyles.Bold;
                    debugTextComponent.outlineColor = Color.black;
                    debugTextComponent.outlineWidth = 0.2f;
                    debugTextComponent.fontSize = 30f;
                    
                    // Compile all the different combo info.
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("Promo ID: " + _info._id);
                    builder.AppendLine("Promo Trigger: " + _info._triggerType);
                    builder.AppendLine("AssetBundle: " + _info._url);
                    for(int i = 0; i < _info._comboInfo.Length; i++)
                    {
                        builder.AppendLine("\nCombo " +i);
                        builder.AppendLine(_info._comboInfo[i].ToString());
                    }
                    debugTextComponent.text = builder.ToString();
                    // The text starts hidden, and the button toggles it on each click.
                    debugInfo.SetActive(false);

                    debugInfoButton.onClick.AddListener(() => { 
                        bool debugInfoIsActive = !debugInfo.activeSelf; 
                        debugInfo.SetActive(debugInfoIsActive);
                    });
                }
                
                TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo)
                {
                    promo = _id, segment = _info._segmentName, interaction = "view", refer = _refer, val = 1
                }, true);

                onCompleteCb.Invoke(fullScreen);

                // Cleared after the callback runs, so a later CreateFullScreenPromo can queue a
                // new window.
                _windowRequest = null;

            }
        );
        // If the window manager is busy, the request waits in its queue rather than being dropped.
        WindowManager.instance.TryShowWindow(_windowRequest, BusyBehaviour.Queue);
    }

    private void OnPromoWindowClosed(WindowV2 window)
    {
        // Every hide of the window is reported to PromoManager.
        PromoManager.instance.OnPromoWindowClosed(this);
    }

    // this can be called via onClick event from any button
    public void OpenFullScreenPromoWindow()
    {
    }
    public void CloseFullScreenPromoWindow()
    {
        if (_fullScreenPromoWindowPrefab != null && _fullScreenPromoWindow != null)
        {
            // The reference is dropped only when the window agreed to hide.
            if(_fullScreenPromoWindow.GetComponent<FullScreenPromo>().TryHide())
                _fullScreenPromoWindow = null;
        }
    }

    public void StartSKUBundleIAP(int index = 0)
    {
        Debug.Log("Promo.StartSKUBundleIAP: " + index);
        if (_canPurchase && _info != null)
        {
            PromoInfo.ComboInfo combo = _info.GetCombo(index);
            // A combo with no sku or with no coins cannot be bought.
            if (combo == null || combo._sku == null || combo._coinAmount <= 0)
                return;

            if (_unconsumedPurchase)
            {
                // Only the store purchase is made on this path. No combo index or package is
                // recorded, so FullScreenPromo is not prepared to credit it.
                IAPManager.instance.PurchaseWithoutConsume(combo._sku);
                Debug.Log("added sku as unconsumed: " + combo._sku);
                _unconsumedPurchase = false;
            }
            else
            {
                // The index and package must be set before purchasing. GetTrackingEvent and
                // GiveCreditsForPurchase read the purchasing combo, and PurchaseComplete reads
                // _createdPurchasePackage.
                _info._purchasingCombo = index;
                _createdPurchasePackage = _info.GetIAPPackageData(index);
                PurchaseIAPPackage(_createdPurchasePackage);
            }
        }
    }
    public void ResetPurchaseState()
    {
        _canPurchase = true;
    }
    private void PurchaseIAPPackage(IAPPackageData packageToPurchase)
    {
        if (_fullScreenPromoWindow == null)
        {
            Debug.LogError("Promo.PurchaseIAPPackage: _fullScreenPromoWindow window is null! not purchasing.");
            return;
        }

        FullScreenPromo fullScreen = _fullScreenPromoWindow.GetComponent<FullScreenPromo>();
        if (fullScreen == null)
        {
            Debug.LogError("Promo.PurchaseIAPPackage: _fullScreenPromoWindow<FullScreenPromo> is null! not purchasing.");
            return;
        }

        // Guards against a second click while a purchase is in flight; _canPurchase and the sku
        // stay untouched.
        if (fullScreen.IsPurchasing())
        {
            Debug.Log("ALREADY PURCHASING!");
            return;
        }


        _canPurchase = false;
        // Recorded before the store call, so a completion can be matched against it.
        _purchasingSku = packageToPurchase.sku;
        fullScreen.SetUiToPurchasingState();

        if (packageToPurchase.vipPoints == 0)
        	packageToPurchase.vipPoints = IAPManager.instance.GetVipPointsForSku(Brain.instance, packageToPurchase.sku);

        Debug.Log("Promo: PurchaseIAPPackage: " + packageToPurchase.sku);
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.promo)
        {
            store = _info._promoType.ToString(),
            promo = _id,
            segment = _info._segmentName,
            refer = _refer,
            sku = packageToPurchase.baseSku,
            discount = packageToPurchase.percentDiscount,
            secs = (float)_lastShowTime.Subtract(DateTime.UtcNow).TotalSeconds,
            interaction = "click",
            val = 1
        }, true);

        IAPManager.instance.Purchase(packageToPurchase, GetTrackingEvent(packageToPurchase));
    }

    public TrackingEvent GetTrackingEvent(IAPPackageData packageToPurchase)
    {
        PromoInfo.ComboInfo combo = _info.GetPurchasingCombo();
        // Amounts come from the purchasing combo set in StartSKUBundleIAP. The ulong casts drop
        // any fraction, so 1500.7 coins is reported as 1500.
        double credit = combo._coinAmount;
        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo)
        {
            promo = _id,
            store = _info._promoType.ToString(),
            segment = _info._segmentName,
            refer = _refer,
            interaction = "purchase",
            sku = packageToPurchase.baseSku,
            usd = packageToPurchase.dollarPrice,
            discount = packageToPurchase.percentDiscount,
            coin_source = (ulong)credit,
            gem_source = (ulong)combo._gemAmount,
            key_source = (ulong)combo._keyAmount,
            exp_source = (ulong)combo._expAmount,
            vip_exp_source = (ulong)packageToPurchase.vipPoints,
            secs = (float)_lastShowTime.Subtract(DateTime.UtcNow).TotalSeconds,
            val = 1,
			mmpName = "IAP"
        };
        return trackingEvent;
    }

    public override string ToString()
    {
        return string.Format("{0} {1}", _refer, _info);
    }
}
