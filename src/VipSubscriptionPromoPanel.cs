/*
 * Shows the subscription offer for one VIP level inside a WindowV2 and starts its purchase. Awake
 * picks the level itself: it scans from the highest level down for the first one whose
 * subscription the player already has, then shows the level just above it, or level 0 when none is
 * owned. Init fills the banner, texts and price, or shows the coming-soon root when the level has
 * no subscription data. SubscribeClicked hands the purchase to the host window when that is a
 * store or promo window and otherwise opens the purchase pop-up. InfoClick shows a reusable info
 * pop-up that OnDestroy removes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class VipSubscriptionPromoPanel : MonoBehaviour
{
    [Header("Subscription Data")]
    public Image _bannerImage;
    public Image _subMachineImage;
    public TextBoxProxy _subTitle;
    public TextBoxProxy _machineText;
    public TextBoxProxy _dailyCoinsText;
    public TextBoxProxy _monthlyVipText;
    public TextBoxProxy _bonusAmountText;
    public TextBoxProxy _priceText;
    public GameObject _availableRoot;
    public GameObject _comingSoonRoot;

    public Transform _spinnerPos;

    public VipSubscriptionInfoPopUp _popUpPrefab;

    private PromoInfo.ComboInfo _subData;

    private VipLevelInfo _vipInfo;

    private WindowV2 _window;

    VipSubscriptionInfoPopUp _infoPopUp;

    private void Awake()
    {
        VipLevelInfo[] vipLevelInfos = Brain.instance._vipManagerModel._vipLevels;
        int vipOverriden = -1;

        // With subscriptions owned for levels 1 and 3, the loop stops at i = 3 and the panel
        // offers level 4.
        for(int i = vipLevelInfos.Length-1; i >= 0;i--)
        {
            // Levels without a subscription SKU cannot be owned and are skipped.
            if (!vipLevelInfos[i]._subscriptionSku.IsNotEmpty()) continue;
            if(SubscriptionManager.HasSubscriptionForSku(vipLevelInfos[i]._subscriptionSku))
            {
                vipOverriden = i;
                break;
            }
        }

        WindowV2 window = GetComponentInParent<WindowV2>();
        Init(window,vipLevelInfos[vipOverriden+1]);
    }

    public void Init(WindowV2 window, VipLevelInfo vipLevel)
    {
        _vipInfo = vipLevel;
        PrefabFootprintConfig.VipLevelSettings settings = vipLevel.GetSettings();
        _window = window;

        // Optional fields are null-checked, so prefab variants may leave them unassigned.
        if (_subMachineImage != null)
        {
            _subMachineImage.sprite = settings._unlockedMachineSprite;
        }

        if (_subTitle != null)
        {
            _subTitle.text = string.Format(" VIP {0} Subscription", vipLevel._name);
        }
        if (_bannerImage != null)
        {
            _bannerImage.sprite = settings._bannerLarge;
        }

        // _subData is assigned only for a non-empty SKU; otherwise it keeps its previous value,
        // null on first use, which selects the coming-soon view below.
        if (vipLevel._subscriptionSku.IsNotEmpty())
        {
            _subData = SubscriptionManager.GetDataForSku(vipLevel._subscriptionSku);
        }

        if (_subData == null)
        {
            _availableRoot.SetActive(false);
            _comingSoonRoot.SetActive(true);
        }
        else
        {
            _availableRoot.SetActive(true);
            _comingSoonRoot.SetActive(false);

            IAPPackageData packageData = _subData.GetIAPPackageData(); 

            if (_machineText != null)
            {
                _machineText.text = string.Format("VIP {0} Machine!", vipLevel._name);
            }
            if (_dailyCoinsText != null)
            {
                _dailyCoinsText.text = packageData.FinalCoinAmount().ToString("N0");
            }
            if (_monthlyVipText != null)
            {
                _monthlyVipText.text = packageData.GetFinalVIPPointsAmount().ToString("N0");
            }
            if (_bonusAmountText != null)
            {
                // The bonus is shown as a plain percentage, so 20 becomes "20%".
                _bonusAmountText.text = string.Format("{0}%", _subData._bonusPercent);
            }
            if (_priceText != null)
            {
                _priceText.text = string.Format("Only {0} per month", IAPManager.instance.GetPriceForSku(packageData.sku));
            }
        }
    }

    public void SubscribeClicked()
    {
        var iapWindow = _window as IAPScreenV2;
        if (iapWindow != null)
        {
            // A store screen host runs the purchase itself and is given the spinner anchor's world
            // position.
            iapWindow.DoSubcriptionPurchase(_subData.GetIAPPackageData(), _spinnerPos.position);
            return;
        }

        var promoWindow = _window as PromoV2;
        if(promoWindow != null)
        {
            promoWindow.DoPurchase(null, _subData);
            return;
        }

        IAPPackageData packageData = _subData.GetIAPPackageData();

        // When the host is neither window type, a tracking event is built for the store
        // subscription panel from the package SKU and dollar price. It goes to the purchase
        // pop-up, whose callback hides the host window only after a successful purchase.
        TrackingEvent purchaseEvent = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.coin_store)
        {
            store = nameof(ALocationSignalisableView.Location.StoreSubscriptionPanel),
            promo = nameof(ALocationSignalisableView.Location.StoreSubscriptionPanel),
            interaction = nameof(TrackingEventInteractionType.purchase),
            sku = packageData.baseSku,
            usd = packageData.dollarPrice,
            mmpName = "IAP",
        };

        UiManager.instance.ShowVipPurchasePopup(_vipInfo, _subData, purchaseEvent, (bool purchaseSuccess) =>
        {
            if (purchaseSuccess)
            {
                _window.TryHide(false);
            }
        });
    }

    public void InfoClick()
    {
        // The pop-up is created once and afterwards only reactivated. It is instantiated without a
        // parent, so it does not go away with this panel, and OnDestroy destroys it explicitly.
        if(_infoPopUp == null)
        {
            _infoPopUp = Instantiate(_popUpPrefab).GetComponent<VipSubscriptionInfoPopUp>();
            _infoPopUp.Init(_vipInfo);
        }
        else
        {
            _infoPopUp.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        if (_infoPopUp != null)
        {
            Destroy(_infoPopUp.gameObject);
        }
    }
}
