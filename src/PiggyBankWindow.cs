/*
 * Shows the piggy bank purchase window and grants its coins when the store purchase completes.
 * OnBeforeShow registers the store callbacks and fills the labels from the piggy bank model, and
 * OnBeforeHide removes those callbacks again. PurchaseToBreakPiggyBank runs DoPurchase, which sets
 * _doingPurchase; the flag blocks repeat purchases and hiding until PurchaseSuccess or
 * PurchaseError clears it. The static helpers compare the bank's coin value with its dollar price,
 * and PiggyBankView also uses them to decide when to highlight the bank.
 */
using UnityEngine;
using ZENLANIX;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PiggyBankWindow : WindowV2 {

    [SerializeField]
    public TextBoxProxy _valueText;
    [SerializeField]
    public GameObject _valueRoot;
    [SerializeField]
    public TextBoxProxy _coinText;
    [SerializeField]
    public TextBoxProxy _vipPointsText;
    [SerializeField]
    public bool _useInlineGraphics;
    [SerializeField]
    public TextBoxProxy _breakOpenForSkuText;
    [SerializeField]
    public bool _breakTextIsPriceOnly;

    [SerializeField]
    public Transform _piggyImage;
    [SerializeField]
    public ParticleSystem _coinParticleSystem;
    [SerializeField]
    public float _waitTimeForIdleAnim;
    [SerializeField]
    public float _piggyAnimTime;
    [SerializeField]
    public float _piggyShakeStrength;
    [SerializeField]
    public float _piggyShakeElasticity;
    [SerializeField]
    public int _piggyShakeVibrato;
    [SerializeField]
    public GameObject _purchaseSpinner;

    public static bool _cancelShowingCoinstore;
    public static bool _triedShowingPiggyBankBeforeIapScreen;
    public static PiggyBankWindow instance;

    private PiggyBankModel _model;

    private bool _doingPurchase;
    private string _currentSku;

    private bool _showingValue;

	/// <summary>
	/// The static instance is published in Start, so it stays null until Unity has called Start on
	/// this window.
	/// </summary>
	public void Start () {
        instance = this;
	}

    protected override void OnBeforeShow() {
        base.OnBeforeShow();
        IAPManager.instance.AddCallbacks(PurchaseSuccess, PurchaseError, CheckForUnconsumedPurchases);
        _model = Brain.instance._piggyBankModel;

        SetUpUi();
    }

    protected override void OnAfterHide() {
        base.OnAfterHide();
        // DoneWithPiggyBank runs 0.2 seconds after the hide finishes, not at once.
        HelperMethods.CallAfterDelay(UiManager.instance.DoneWithPiggyBank, 0.2f);
    }

    /// <summary>
    /// Fills every label from the model. Counts use N0 grouping in the current culture; with inline
    /// graphics, 1234567 coins become a sprite tag followed by the grouped number. Without inline
    /// graphics the VIP text reads like "+ 500 VIP POINTS".
    /// </summary>
    public void SetUpUi() {
        _coinText.text = (_useInlineGraphics ? "<sprite=0>" : string.Empty) + _model.PiggyBankCoinTotal.ToString("N0");
        _vipPointsText.text = "+" + (_useInlineGraphics ? " <sprite=0>" : " ") + _model.CurrentVipPointsForPurchase.ToString("N0") + (_useInlineGraphics ? string.Empty : " VIP POINTS");

        _currentSku = _model.CurrentPurchaseSku;

        // The price string from IAPManager is preferred; when it is empty, the model's dollar
        // value is shown after a literal dollar sign.
        string price = IAPManager.instance.GetPriceForSku(_currentSku);

        if (price.IsNotEmpty()) {
            _breakOpenForSkuText.text = (_breakTextIsPriceOnly ? string.Empty : "BREAK NOW FOR ") + price;
        }
        else {
            _breakOpenForSkuText.text = (_breakTextIsPriceOnly ? "$" : "BREAK NOW FOR $") + _model.CurrentDollarValue;
        }

        int val;
            
        // Also sets _showingValue, which OnAfterShow reads to decide whether to run the idle
        // shake.
        _showingValue = IsValueGreaterThanPrice(out val);

        if (_valueText != null) {
            if (_showingValue) {
                _valueText.text = "A $" + val + " value!";
            }
            else {
                //hide just the text if we aren't showing value, or else hide the root in case there is art with it
                if (_valueRoot != null) {
                    _valueRoot.SetActive(false);
                }
                else {
                    _valueText.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Returns false with val 0 when there is no model or tuning data is still needed. Otherwise
    /// val is the model's coin value, and the price is CurrentDollarValue parsed with the invariant
    /// culture, optionally times CurrentOocMultiplier; val must beat the price by more than 1.
    /// Example: a price of 4.99 with multiplier 2 gives 9.98, so val must be at least 11.
    /// </summary>
    public static bool IsValueGreaterThanPrice(out int val, bool checkOOCMultiplier = false) {
        val = 0;

        PiggyBankModel model = Brain.instance._piggyBankModel;

        if (model == null) {
            ZENLANIX.Debug.LogError("Piggy bank model is null.");
            return false;
        }

        if (model.ShouldGetTuningData()) {
            return false;
        }

        val = model.CalculateCoinValue();

        float baseAmount = float.Parse(model.CurrentDollarValue, System.Globalization.CultureInfo.InvariantCulture);

        float amount = checkOOCMultiplier ? baseAmount * model.CurrentOocMultiplier : baseAmount;

        return val > amount + 1f;
    }

    public static bool IsValueGreaterThanPrice(bool checkOOCMultiplier = false) {
        int val;
        return IsValueGreaterThanPrice(out val, checkOOCMultiplier);
    }

    /// <summary>
    /// True only when a machine is loaded, the player cannot pay for a spin and the highlight rules
    /// pass; a GameSettings flag turns it off entirely.
    /// </summary>
    public static bool ShouldShowPiggyBankOnCreditButtonClick() {

        if (GameSettings.instance._isSegaOrAtlanta) {
            return false;
        }

        if (SlotMachine.instance == null || SlotMachine.instance._themeConfig == null) {
            return false;
        }

        if (SlotMachine.instance._model.CanPayForSpin()) {
            return false;
        }

        return ShouldHighlightPiggyBank();
    }

    /// <summary>
    /// Needs ready piggy bank data. fromOoc only enables the payer exclusion below; the value test
    /// always applies the OOC multiplier.
    /// </summary>
    public static bool ShouldHighlightPiggyBank(bool fromOoc = false) {
        PiggyBankModel model = Brain.instance._piggyBankModel;

        if (model == null || !model.IsPiggyBankDataReady) {
            return false;
        }

        //if using OOC logic, make sure the users isn't excepted from it and if the setting to approach it any other way if they are a payer that has already found the piggy bank (so not for whales or vips or lapsed or churner)
        if (model.UseOocLogic && fromOoc && !model.UseOOCLogicForPayers && Brain.instance.IsPayer()) {
            return false;
        }

        if(IsValueGreaterThanPrice(true)) {
            return true;
        }

        return false;
    }


    protected override void OnAfterShow() {
        base.OnAfterShow();
        // The idle shake runs only when the value line is shown. Each opening is tracked and
        // purchase data refreshed.
        if (_showingValue && !GameSettings.instance._isSegaOrAtlanta) {
            StartCoroutine(PlayPiggyIdleAnimation());
        }
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.piggy_bank) { interaction = "view/open", sku = _currentSku });
        IAPManager.instance.RefreshPurchaseData();
    }

    /// <summary>
    /// Loops until StopAllCoroutines in PurchaseSuccess or PurchaseError, or until Unity stops the
    /// object's coroutines when it is disabled.
    /// </summary>
    private IEnumerator PlayPiggyIdleAnimation() {
        while (true) {
            _piggyImage.DOPunchRotation(new Vector3(0, 0, _piggyShakeStrength), _piggyAnimTime, _piggyShakeVibrato, _piggyShakeElasticity);
            _coinParticleSystem.time = 0f;
            _coinParticleSystem.Play();

            yield return new WaitForSeconds(_waitTimeForIdleAnim);
        }
    }

    /// <summary>
    /// Keeps the window open while a purchase is in flight, so the callbacks registered in
    /// OnBeforeShow stay attached until the result arrives.
    /// </summary>
    protected override bool CanHide() {
        return !_doingPurchase;
    }

    public void PurchaseToBreakPiggyBank() {
        StartCoroutine(DoPurchase());
    }

    /// <summary>
    /// Returns at once if a purchase is already in flight. yield return 1 waits one frame before
    /// the click is tracked and the request sent. The purchase spinner appears only after the
    /// request is issued.
    /// </summary>
    private IEnumerator DoPurchase() {
        if (_doingPurchase) {
            yield break;
        }
        _doingPurchase = true;

        yield return 1;

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.piggy_bank) { interaction = "click", sku = _currentSku });
        IAPManager.instance.Purchase(new PurchaseRequest(_currentSku), GetTrackingEvent(_currentSku));

        FCUtils.SafeSetStatus(_purchaseSpinner, true);
    }

    private TrackingEvent GetTrackingEvent(string sku) {
        // Records the offer at purchase time: dollar value, VIP points, coin total and seconds
        // since the window opened.
        return new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.piggy_bank) { interaction = "purchase", sku = _currentSku, usd = float.Parse(_model.CurrentDollarValue, System.Globalization.CultureInfo.InvariantCulture), vip_exp_source = (ulong)_model.CurrentVipPointsForPurchase, coin_source = (ulong)_model.PiggyBankCoinTotal, secs = Time.time - _windowOpenTime };
    }

    /// <summary>
    /// Ignores results for another sku, or when no purchase was started here. If the window closed
    /// in the meantime, it reports a user error, clears the flag and hands the sku to the
    /// pending-sku dialog instead of granting coins.
    /// </summary>
    private void PurchaseSuccess(IAPManager.GenericStoreProduct product) {
        string sku = product.productId;

        if (string.IsNullOrEmpty(_currentSku) || _currentSku != sku) {
            return;
        }

        if (!_doingPurchase) {
            return;
        }

        if (!_isShown) {
            string errorMsg = "PiggyBankWindow: purchase success but our window is closed. " + _isShown;
            RemoteSaves.instance.UploadUserError("IAP", errorMsg);
            _doingPurchase = false;
            IAPManager.instance.ShowPendingSkuDialog(sku, true, false);
            return;
        }

        StopAllCoroutines();
        ZENLANIX.Debug.Log("PiggyBankWindow.PurchaseComplete: granting coins");

        // Coins and VIP points are read before PiggyBankPurchased, so the grant uses the totals as
        // they stood when the purchase completed.
        double coins = (double)_model.PiggyBankCoinTotal;
        float vipPoints = _model.CurrentVipPointsForPurchase;

        _model.PiggyBankPurchased();

        //add to the log for full data about IAP
        product.coins = coins;
        IAPManager.instance.AddPurchasedSkuUnverified(product);

        Brain.instance._vipManagerModel.AddPointsNoMult(vipPoints, TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);

        // Classic settings loop the coin sound; otherwise the prize sound plays only if it has a
        // clip.
        if (GameSettings.instance._isClassic) {
            SpewManager.instance.LoopCoinAudio(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * 19);
        }
        else {
            FCSoundClip coinAudio = AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.CoinVariableAmount);

            if (coinAudio._audioClip != null) {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.CoinVariableAmount), 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
            }
        }
            
        Brain.instance._credits.AddCredits(coins, false, CreditBalanceModel.Giver.Other, GameSettings.instance._isClassic ? ((double)_model.PiggyBankCoinTotal / 17f) : 0D);

        UiManager.instance.ShowIAPPostPurchase(coins, vipPoints, 0, 0, 0, 0);
        // The flag must be cleared before TryHide, because CanHide refuses to close while it is
        // set.
        _doingPurchase = false;
        DataPersister.instance.SaveToServer(true, true, false);
        _cancelShowingCoinstore = true;
        TryHide(false);
    }

    /// <summary>
    /// this == null is Unity's destroyed-object check. The flag is cleared even on a hidden window
    /// so a later purchase can start; only a shown window logs the error and stops its coroutines.
    /// </summary>
    private void PurchaseError(string errorMessage) {
        if (this == null) {
            return; // destoryed
        }

        _doingPurchase = false;

        if (gameObject == null || !_isShown) {
            return;
        }

        if (ConsoleLog.instance != null) {
            ZENLANIX.Debug.Log("PurchaseError");
            ZENLANIX.Debug.Log(errorMessage);
        }
        StopAllCoroutines();
    }

    /// <summary>
    /// Replays the purchase flow for the first tuning sku the store reports as owed or unconsumed.
    /// Setting _currentSku to that sku lets PurchaseSuccess accept it; only the first match is
    /// handled per call.
    /// </summary>
    private void CheckForUnconsumedPurchases() {
        //if our model gave us an active piggybank sku that wasn't done yet, just purchase it to give the user their coins, since we accidentally consumed it.
        List<string> skus = TuningDataManager._data._piggyBankSkus;
        if (skus != null) {
            for (int i = 0, len = skus.Count; i < len; i++) {
                string sku = skus[i];
                if (IAPManager.instance.HasOwedSku(sku) || IAPManager.instance.HasUnconsumedSku(sku)) {
                    ZENLANIX.Debug.Log("PiggyBankWindow: found owed or unconsumed sku: " + sku);
                    Brain.instance.ShowGenericInfoMessage("There was an error with your last purchase. We've given you your Piggy Bank coins.", null, "OK");
                    _currentSku = sku;//set it so we know what sku to use to give the user coins
                    PurchaseToBreakPiggyBank();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes exactly the three callbacks added in OnBeforeShow.
    /// </summary>
    protected override void OnBeforeHide() {
        base.OnBeforeHide();
        IAPManager.instance.RemoveCallbacks(PurchaseSuccess, PurchaseError, CheckForUnconsumedPurchases);
    }
}
