/*
 * Confirmation pop-up that buys one VIP subscription through IAPManager. Init fills the texts from
 * the level and package, registers PurchaseComplete and PurchaseError with IAPManager, and scales
 * the window from 0.85 to full size over 0.08 seconds; OnDestroy removes those callbacks again.
 * DoPurchase shows the spinner and starts a single purchase. Success records the product and
 * closes the pop-up, and Close tells the callback given to Init whether a purchase succeeded
 * before destroying the object.
 */
using DG.Tweening;
using FC;
using UnityEngine;
using UnityEngine.UI;
using System;

public class VipSubscriptionPurchasePopup : MonoBehaviour
{
    public Transform _windowRoot;

    public Image _subMachineImage;
    public TextBoxProxy _subTitle;
    public TextBoxProxy _machineText;
    public TextBoxProxy _dailyCointsText;
    public TextBoxProxy _monthlyVipText;
    public TextBoxProxy _priceText;

    public GameObject _spinner;

    private PromoInfo.ComboInfo _subData;

    private bool _doingPurchase;

    private TrackingEvent _purchaseEvent;

    public void Init(VipLevelInfo vipLevel, PromoInfo.ComboInfo subData, TrackingEvent purchaseEvent, System.Action<bool> onClosePurchaseStatus)
    {
        _subData = subData;

        _purchaseEvent = purchaseEvent;
        _onClosePurchaseStatus = onClosePurchaseStatus;

        PrefabFootprintConfig.VipLevelSettings settings = vipLevel.GetSettings();
        _subTitle.text = string.Format("VIP {0} Subscription", vipLevel._name);
        _subMachineImage.sprite = settings._unlockedMachineSprite;
        _machineText.text = string.Format("Access EXCLUSIVE\nVIP {0} Machine!", vipLevel._name);
        IAPPackageData packageData = _subData.GetIAPPackageData(); 
        _dailyCointsText.text = packageData.FinalCoinAmount().ToString("N0");
        _monthlyVipText.text = packageData.GetFinalVIPPointsAmount().ToString("N0");
        _priceText.text = IAPManager.instance.GetPriceForSku(packageData.sku) + " per month";

        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, null);

        _windowRoot.localScale = new Vector3(0.85f, 0.85f, 1);
        _windowRoot.DOScale(Vector3.one, 0.08f);
    }

    private void OnDestroy()
    {
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, null);
    }

    public void DoPurchase()
    {
        // The flag blocks a second purchase while the first is in flight; Close checks it too, so
        // the pop-up cannot be dismissed mid-purchase.
        if (_doingPurchase)
        {
            return;
        }

        ShowSpinner();
        _doingPurchase = true;
        IAPManager.instance.Purchase(_subData.GetIAPPackageData(), _purchaseEvent);
    }

    private Action<bool> _onClosePurchaseStatus;
    private bool _purchaseSuccess;
    void PurchaseComplete(IAPManager.GenericStoreProduct product)
    {
        _doingPurchase = false;
        HideSpinner();
        IAPPackageData packageData = _subData.GetIAPPackageData(); 
        // The product's coin amount is overwritten with the package's final amount before the
        // product is recorded as purchased.
        product.coins = packageData.FinalCoinAmount();
        IAPManager.instance.AddPurchasedSkuUnverified(product);

        _purchaseSuccess = true;

        Close();
    }

    void PurchaseError(string msg)
    {
        _doingPurchase = false;
        HideSpinner();

        // Promo's gameobject seems to become null, not sure why.
        if (this.gameObject == null)
        {
            return;
        }

        // The error is only logged, and only when ConsoleLog exists; the pop-up stays open with
        // the purchase flag cleared, so it can be retried or closed.
        if (ConsoleLog.instance != null)
        {
            FC.Debug.Log("Promo.PurchaseError: " + msg);
        }
    }

    public void Close()
    {
        if (_doingPurchase)
        {
            return;
        }

        // _purchaseSuccess stays false unless PurchaseComplete ran, so a plain dismissal reports
        // false.
        _onClosePurchaseStatus?.Invoke(_purchaseSuccess);
        Destroy(gameObject);
    }

    void ShowSpinner()
    {
        if (_spinner != null)
        {
            _spinner.gameObject.SetActive(true);
        }
    }

    void HideSpinner()
    {
        if (_spinner != null)
        {
            _spinner.gameObject.SetActive(false);
        }
    }

    public void OnClickTos()
    {
        Application.OpenURL("http://www.publisher.example/Mobile_EULA");
    }

    public void OnClickPrivacy()
    {

        Application.OpenURL("http://www.publisher.example/mprivacy");
    }
}
