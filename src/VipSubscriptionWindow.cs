/*
 * Builds a window with one purchase node per VIP level and runs in-app subscription purchases from
 * it. OnBeforeShow creates the nodes and registers the purchase callbacks, and OnBeforeHide
 * removes those callbacks and destroys the info pop-up. A node calls DoPurchase, which locks
 * input, shows the spinner and starts the purchase. PurchaseComplete or PurchaseError then clears
 * that state. Tooltips and the info pop-up are shared instances that get moved or reused rather
 * than created per node.
 */
using System;
using FC;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VipSubscriptionWindow : WindowV2 {
    /// <summary>
    /// Visuals for one VIP level, matched by index to the manager's _vipLevels, so _vipAssets needs
    /// at least that many entries.
    /// </summary>
    [Serializable]
    public class VipLevelAssets {
        public Sprite _bgImage;
        public Color _machineTextFaceColor;
        public Color _infoTextFaceColor;
    }

    public VipLevelAssets[] _vipAssets;
    public VipSubscriptionNode _nodePrefab;
    public VipSubscriptionInfoPopUp _popUpPrefab;
    public Transform _nodeRoot;
    public GameObject _spinner;
    public TextBoxProxy _totalDailyCoins;
    public TextBoxProxy _totalMonthlyVip;

    public RectTransform _tooltipRoot;
    public TextBoxProxy _tooltipText;
    
    /// <summary>
    /// Set on show so the tracking event can report how long the player took before buying.
    /// </summary>
    DateTime _showTime;
    bool _doingPurchase;
    private PromoInfo.ComboInfo _purchaseData;
    private VipSubscriptionInfoPopUp _infoPopUp;

    VipSubscriptionNode[] _nodes;
    
    protected override void OnBeforeShow() {
        base.OnBeforeShow();
        _showTime = DateTime.UtcNow;
        // Paired with RemoveCallbacks in OnBeforeHide, so purchase results reach this window only
        // while it is shown.
        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, null);
        var manager = Brain.instance._vipManagerModel;
        _nodes = new VipSubscriptionNode[manager._vipLevels.Length];
        for (var i = 0; i < _nodes.Length; i++) {
            var node = Instantiate<VipSubscriptionNode>(_nodePrefab);
            node.transform.SetParent(_nodeRoot, false);
            node.Init(this, manager._vipLevels[i], _vipAssets[i]);
            _nodes[i] = node;
        }
        // "N0" adds group separators and drops decimals, e.g. 1234567 becomes "1,234,567" under an
        // English culture.
        _totalDailyCoins.text = SubscriptionManager.GetTotalDailyCoins().ToString("N0");
        _totalMonthlyVip.text = SubscriptionManager.GetTotalMonthlyVip().ToString("N0");
    }

    protected override void OnBeforeHide() {
        base.OnBeforeHide();
        if (_infoPopUp != null) {
            Destroy(_infoPopUp.gameObject);
        }
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, null);
    }

    public void DoPurchase(VipSubscriptionNode node, PromoInfo.ComboInfo subData) {
        // Only one purchase may be pending, and a second tap is ignored until either callback
        // clears the flag.
        if (_doingPurchase) return;
        // Stored first because GetTrackingEvent, called below, and PurchaseComplete both read it.
        _purchaseData = subData;
        AddButtonBlock("Start Purchase");
        _doingPurchase = true;
        ShowSpinner(node._spinnerRoot.position);
        IAPManager.instance.Purchase(subData.GetIAPPackageData(), GetTrackingEvent());
    }
    
    /// <summary>
    /// Reads _purchaseData, so it is only valid after DoPurchase has set it.
    /// </summary>
    public TrackingEvent GetTrackingEvent() {
        IAPPackageData iapData = _purchaseData.GetIAPPackageData();
        double coins = iapData.FinalCoinAmount();
        float vip = iapData.GetFinalVIPPointsAmount();
        // secs is the time since the window was shown, e.g. shown at 12:00:00 and bought at
        // 12:00:45 gives 45.
        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo) {
            store = "vip_subscription_window",
            refer = "vip_subscription_window",
            promo = "vip_subscription_window",
            interaction = "purchase",
            sku = iapData.baseSku,
            usd = iapData.dollarPrice,
            coin_source = (ulong)coins,
            vip_exp_source = (ulong)vip,
            secs = (float)(DateTime.UtcNow.Subtract(_showTime).TotalSeconds),
            val = 1,
            mmpName = "IAP",
        };
        return trackingEvent;
    }

    void PurchaseComplete(IAPManager.GenericStoreProduct product) {
        _doingPurchase = false;
        RemoveButtonBlock("Purchase Success");
        HideSpinner();
        IAPPackageData data = _purchaseData.GetIAPPackageData();
        // Replaces the product's coin amount with the package's final amount before the purchase
        // is recorded.
        product.coins = data.FinalCoinAmount();
        IAPManager.instance.AddPurchasedSkuUnverified(product);
        TryHide(false);
    }

    void PurchaseError(string msg) {
        _doingPurchase = false;
        RemoveButtonBlock("Purchase Error");
        HideSpinner();
        if (gameObject == null) {
            return;
        }
        if (ConsoleLog.instance != null) {
            FC.Debug.Log("Promo.PurchaseError: " + msg);
        }
    }

    bool _tooltipAnim;

    public void ShowTooltip(int vipLevelIndex, float yPos, string message) {
        // Ignored while a scale animation runs, so overlapping show and hide tweens never fight.
        if (_tooltipAnim) return;
        // Waits until the window is shown, then calls itself again with the same arguments.
        if (!_isShown) {
            HelperMethods.CallAfterCondition(() => {
                ShowTooltip(vipLevelIndex, yPos, message);
            }, () => _isShown);
            return;
        }
        _tooltipAnim = true;
        
        _tooltipText.text = message;

        // Reparenting under the level's node makes yPos relative to that node.
        _tooltipRoot.SetParent(_nodes[vipLevelIndex].transform);
        _tooltipRoot.anchoredPosition = new Vector2(0, yPos);
        // Starts almost invisible and grows to full size over 0.3 seconds.
        _tooltipRoot.localScale = new Vector3(0.01f, 0.01f, 1);
        _tooltipRoot.DOScale(Vector3.one, 0.3f).OnComplete(() => {
            _tooltipAnim = false;
        });
        _tooltipRoot.gameObject.SetActive(true);
    }

    public void HideTooltip() {
        // Nothing to hide if the tooltip is inactive or still animating.
        if (_tooltipAnim || !_tooltipRoot.gameObject.activeSelf) return;
        
        _tooltipAnim = true;
        _tooltipRoot.DOScale(new Vector3(0.01f, 0.01f, 1), 0.3f).OnComplete(() => {
            _tooltipRoot.gameObject.SetActive(false);
            _tooltipAnim = false;
        });
    }

    public void InfoClick(VipLevelInfo info) {
        // The pop-up is created once and then reactivated and re-initialised for each later click.
        if (_infoPopUp == null) {
            _infoPopUp = Instantiate(_popUpPrefab).GetComponent<VipSubscriptionInfoPopUp>();
        } else {
            _infoPopUp.gameObject.SetActive(true);
        }
        _infoPopUp.Init(info);
    }

    void ShowSpinner(Vector3 pos) {
        if (_spinner != null) {
            _spinner.transform.position = pos;
            _spinner.gameObject.SetActive(true);
        }
    }
    
    void HideSpinner() {
        if (_spinner != null) {
            _spinner.gameObject.SetActive(false);
        }
    }
}
