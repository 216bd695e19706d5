/*
 * Offers a tournament coin pack when the player enters a tournament holding fewer coins than the
 * pack grants, and runs its purchase. Start loads the active TournamentPack promo, titles it with
 * the max bet and pops the panel in. BuyButtonPressed blocks windows and registers IAP callbacks,
 * which PurchaseComplete or PurchaseError release. Hide also removes the callbacks and is hooked
 * to the next spin start, so spinning dismisses the offer.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class TournamentPromoPack : MonoBehaviour
{
    public RectTransform _root;
    public TextBoxProxy _title;
    public TextBoxProxy _coinAmount;
    public TextBoxProxy _price;
    public GameObject _spinner;

    private PromoInfo _promoInfo;
    private DateTime _showTime;
    private bool _doingPurchase;
    private IAPPackageData _packageData;
    private bool _shown;
    private double _packageCoins;

    public void BuyButtonPressed()
    {
        // Ignored while a purchase is running, or before the pop-in tween finishes and sets
        // _shown.
        if (_doingPurchase || !_shown)
            return;

        if (_packageData == null)
            return;

        _doingPurchase = true;
        // The window block and spinner stay in place until one of the purchase callbacks removes
        // them.
        WindowManager.instance.AddWindowBlock("tournament pack purchase flow");
        IAPManager.instance.AddCallbacks(PurchaseComplete, PurchaseError, null);
        _spinner.SetActive(true);

        IAPManager.instance.Purchase(_packageData, GetTrackingEvent(_packageData));
    }

    public void CloseButtonPressed()
    {
        Hide();
    }

    public TrackingEvent GetTrackingEvent(IAPPackageData packageToPurchase)
    {
        TrackingEvent packagetTracking = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.promo);
        packagetTracking.store = StorePopupOpenTypes.tournament_pack.ToString();
        packagetTracking.segment = StorePopupOpenTypes.tournament_pack.ToString();
        packagetTracking.refer = StorePopupOpenTypes.tournament_pack.ToString();
        packagetTracking.interaction = TrackingEventInteractionType.purchase.ToString();
        packagetTracking.sku = packageToPurchase.baseSku;
        packagetTracking.usd = packageToPurchase.dollarPrice;
        packagetTracking.coin_source = (ulong)packageToPurchase.finalCreditAmount;
        packagetTracking.gem_source = (ulong)packageToPurchase.gemAmount;
        packagetTracking.vip_exp_source = (ulong)packageToPurchase.vipPoints;
        // Seconds the offer was on screen before the buy press, measured from Show.
        packagetTracking.secs = (float)DateTime.UtcNow.Subtract(_showTime).TotalSeconds;
        packagetTracking.val = 1;
        packagetTracking.mmpName = "IAP";
        return packagetTracking;
    }

    void PurchaseComplete(IAPManager.GenericStoreProduct product)
    {
        // Callbacks that arrive when this panel has not started a purchase are ignored.
        if (!_doingPurchase)
            return;

        IAPPackageData purchPackage = _packageData;

        double mainCoins = purchPackage.FinalCoinAmount();
        // Coins are set on the product before it is recorded as an unverified purchase.
        product.coins = mainCoins;
        IAPManager.instance.AddPurchasedSkuUnverified(product);

        Brain.instance._credits.AddCredits(mainCoins, false, CreditBalanceModel.Giver.Other, 0, false);
        Brain.instance._gems.AddCredits(purchPackage.gemAmount, false, CreditBalanceModel.Giver.Other, 0, false);

        VipManagerModel.AddPointsResult vipResult = Brain.instance._vipManagerModel.AddPointsNoMult(purchPackage.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);

        PersistedData data = DataPersister.instance._data;
        // Loyalty stars are added through the anti-cheat ObscuredInt type.
        data.loyaltyStars = (ObscuredInt)data.loyaltyStars + purchPackage.loyaltyStars;

        _doingPurchase = false;
        _spinner.SetActive(false);

        WindowManager.instance.RemoveWindowBlock("tournament pack purchase flow success");
        PurchaseResult result = new PurchaseResult();
        result._vipPoints = vipResult;
        result._coinsAmount = mainCoins;
        result._package = purchPackage;

        UiManager.instance.ShowIAPPostPurchase(result);

        // Hide also unregisters the IAP callbacks, so later store results no longer reach this
        // panel.
        Hide();
    }


    void PurchaseError(string msg)
    {
        _doingPurchase = false;
        _spinner.SetActive(false);
        WindowManager.instance.RemoveWindowBlock("tournament pack purchase flow error");

        if (gameObject == null)
            return;

        Debug.Log("TournamentPromoPack.PurchaseError: " + msg);
    }

    void Start()
    {
        _root.gameObject.SetActive(false);

        if(UiManager.instance._enterTournament)
        {
        LoadPromoData();

        if (_promoInfo != null)
        {
            // The offer appears only when the player's coins are below what the pack grants, for
            // example 40,000 coins against a 50,000-coin pack.
            if (DataPersister.instance._data.numCoins < _packageCoins)
            {
                var slotModel = SlotMachine.instance._model;
                Double maxBetAmount = slotModel.GetBetAmountForIndex(slotModel._maxBetIndex);
                _title.text = HelperMethods.ConvertToShortNumberNotation3(maxBetAmount, true) + " Max Bet";
                Show();
            }
        }
        }
    }

    void LoadPromoData()
    {
        PromoInfo promoInfo = PromoManager.GetActivePromoOfType(PromoInfo.TriggerType.Active, PromoInfo.PromoType.TournamentPack);
        if (promoInfo != null)
        {
            _promoInfo = promoInfo;
            // Only the first combo entry of the promo supplies the package, the coin text and the
            // price.
            PromoInfo.ComboInfo comboInfo = _promoInfo._comboInfo[0];

            IAPPackageData package = comboInfo.GetIAPPackageData();
            _packageData = package;

            _packageCoins = package.FinalCoinAmount();
            _coinAmount.text = "<sprite=0>" + _packageCoins.ToString("N0");

            _price.text = IAPManager.instance.GetPriceForSku(comboInfo.GetFullSku());
        }

    }

    void Show()
    {
        _showTime = DateTime.UtcNow;
        // Starts at 1% scale and grows to full size over 0.25 seconds. Buying is possible only
        // once this finishes.
        _root.localScale = new Vector3(0.01f, 0.01f, 1f);
        _root.gameObject.SetActive(true);

        _root.DOScale(Vector3.one, 0.25f).OnComplete(()=>
        {
            _shown = true;
        });

        SlotMachine.instance.OnSpinStart += Hide;
    }

    void Hide()
    {
        // Unsubscribing before the shown check detaches the spin hook even when the panel is
        // already hidden.
        SlotMachine.instance.OnSpinStart -= Hide;
        if (_shown == false)
            return;

        _shown = false;
        IAPManager.instance.RemoveCallbacks(PurchaseComplete, PurchaseError, null);

        _root.DOScale(new Vector3(0.01f, 0.01f, 1f), 0.25f).OnComplete(()=>
        {
            _root.gameObject.SetActive(false);
        });
    }
}
