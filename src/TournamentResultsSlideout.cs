/*
 * Slides a tournament result panel into view once big-win text and the free-spins start screen
 * stop blocking. It fills the panel from a final TournamentUserScore, claims the coin prize with a
 * coin spew, and offers a coin pack for purchase. Data comes from SetData before the panel appears
 * or from polling TournamentDataManager in SetDataCor. Initialize then fills the panel, picks the
 * offer and starts the claim coroutine, which waits for the slide-in tween to finish. Update
 * closes low ranks automatically after a delay, and Hide slides the panel out, destroys it and
 * clears the manager's showing flag.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class TournamentResultsSlideout : MonoBehaviour
{
    public static TournamentResultsSlideout instance = null;
    
    public TextBoxProxy _coinWinnings;
    public TextBoxProxy _pointsText;    
    
    public string _spritePrefix;
    
    public TextBoxProxy _rankText;
    public TextBoxProxy _debugText;
    
    public GameObject _calculatingResultsText;
    public GameObject _highRankText;
    public GameObject _checkLaterText;
    
    public GameObject _dataLoadedSection;
    public GameObject _dataLoadingSection;
    
    /// <summary>
    /// Static, so a score set before this object starts is already there when AfterShow checks it;
    /// nothing here clears it.
    /// </summary>
    static TournamentUserScore _data = null;
    
    FreeGifts _coinGift;

    public GameObject _youWonText;
    public GameObject _titleLowRank;
    public GameObject _titleMidRank;
    public GameObject _titleHighRank;
    
    public TextMeshProUGUI _rankDetails;
    public float _slideAnimTime;
    public Ease _easeType;
    public RectTransform _slideoutRoot;
    public Button _buyButton;
    public TextMeshProUGUI _titleText;
    public TextMeshProUGUI _buyButtonText;
    public TextMeshProUGUI _bonusText;
    public TextMeshProUGUI _coinPackAmountText;
    public GameObject _bonusArea;
    public int _autoHideRank;
    public float _autoHideTime;
    /// <summary>
    /// A negative value means no auto-hide is pending; ShowCor arms it, and Update disarms it when
    /// it fires.
    /// </summary>
    float _hideTime;
    
    /// <summary>
    /// Resets all three titles and shows the loading section, then starts showing right away, so
    /// setup happens at Start rather than in a separate call.
    /// </summary>
    public void Start()
    {
        instance = this;
        _titleLowRank.SetActive(false);
        _titleMidRank.SetActive(false);
        _titleHighRank.SetActive(false);
        _hideTime = -1f;
        _debugText.gameObject.SetActive(false);
        _dataLoadedSection.gameObject.SetActive(false);
        _dataLoadingSection.gameObject.SetActive(true);
        _buyButton.enabled = true;
        Show();
    }
    
    /// <summary>
    /// Set only by the slide-in tween's completion; ClaimRewardsCor waits on it so coins spew after
    /// the panel is fully in place.
    /// </summary>
    bool _shown;
    public void Show()
    {
        StartCoroutine(ShowCor());
    }

    /// <summary>
    /// Polls every frame while big-win text or the free-spins start screen blocks. The auto-hide
    /// timer starts when the slide begins, not when it ends. The tween moves the root from one
    /// panel height up down to 0.
    /// </summary>
    IEnumerator ShowCor()
    {
        SlotMachine sm = SlotMachine.instance;
        while (Core.Get<BigWinText>()._isBlockingFlow || sm._inFreeSpinsStartScreen) yield return 0;
        _hideTime = Time.time + _autoHideTime;
        DOTween.To(() => _slideoutRoot.sizeDelta.y,
            (y) => _slideoutRoot.anchoredPosition = new Vector2(0, y), 0, _slideAnimTime).SetEase(_easeType).OnComplete(() => _shown = true);
        AfterShow();
    }

    protected void AfterShow()
    {
        // Initializing right away needs both data and a fully loaded Brain; otherwise SetDataCor
        // polls the manager and replaces _data with the manager's final score.
        if (ReadyToCollect())
        {
            Initialize();
            return;
        }

        StartCoroutine(SetDataCor());
    }

    public bool ReadyToCollect()
    {
        return _data != null && Brain.FullyLoaded;
    }
    
    public void Update()
    {
        // Rank is zero-based: with _autoHideRank 10, ranks shown as #11 and lower close on their
        // own after _autoHideTime, while higher ranks stay until closed.
        if (_data != null && _data.rank >= _autoHideRank && _hideTime > 0f && Time.time > _hideTime)
        {
            _hideTime = -1f;
            CloseButtonPressed();
        }

    }
    
    public void SetData(TournamentUserScore data)
    {
        _data = data;
    }

    public void Initialize()
    {
        if (_data == null) {
            ZENLANIX.Debug.LogError("BIG PROBLEM! DATA IS NULL!");
            return;
        }
        
        // A non-final score only shows the check-later message; nothing is claimed and no offer is
        // built.
        if (!_data.final)
        {
            _checkLaterText.gameObject.SetActive(true);
            _calculatingResultsText.gameObject.SetActive(false);
        } else {
            _dataLoadedSection.gameObject.SetActive(true);
            _dataLoadingSection.gameObject.SetActive(false);
            
            _titleText.text = string.Format("{0} Tournament", _data.displayName);
            _coinWinnings.text = _spritePrefix + HelperMethods.ConvertToShortNumberNotation3(_data.coinPrize, false);
            _pointsText.text = _spritePrefix + HelperMethods.ConvertToShortNumberNotation3(_data.score, false);
            _rankText.text = $"{_data.rank + 1}";

            // No coins shows the low-rank title and hides "you won". Coins with rank below 10
            // (shown as #1 to #10) get the high-rank title, and other paid ranks get the mid-rank
            // title.
            if (_data.coinPrize == 0)
            {
                _youWonText.SetActive(false);
                _titleLowRank.SetActive(true);
            }
            else
            {
                if(_data.rank < 10)
                {
                    _titleHighRank.SetActive(true);
                }
                else
                {
                    _titleMidRank.SetActive(true);
                }
            }

            // Rank 0 is the winner; any other rank is told the next payout amount and the level
            // that reaches it.
            _rankDetails.text = _data.rank == 0
                ? "You Won the Tournament!"
                : $"Win {HelperMethods.ConvertToShortNumberNotation3(_data.nextPayoutCoins, false)} coins at rank {_data.nextPayoutLevel:N0}!";

            SetCoinPackData();

            // The claim starts here but only proceeds after the slide-in completes.
            StartCoroutine(ClaimRewardsCor());
        }
    }

    /// <summary>
    /// The package the buy button purchases; while it is null, DoPurchase does nothing.
    /// </summary>
    IAPPackageData _iapData;

    void SetCoinPackData()
    {

        ZENLANIX.Debug.Log("TournamentResultsSlideout: Start SetCoinPackData");
        // The reference price is the USD price of the most expensive sku bought before, or 0 when
        // nothing was bought.
        string skuPurchased = DataPersister.instance._data.GetHighestSkuPurchased();

        float previousMaxUsdPrice = 0;
        if (!string.IsNullOrEmpty(skuPurchased)) {
            previousMaxUsdPrice = IAPManager.instance.GetUsdPriceForSku(skuPurchased);
            
        }

        ZENLANIX.Debug.Log("TournamentResultsSlideout: Checking Promos");
        //first see if there are any active sales that we could use
        PromoInfo promoInfo = PromoManager.GetActivePromoOfType(PromoInfo.TriggerType.Active, PromoInfo.PromoType.Sale);
        if (promoInfo != null) {
            //find promo that is less than the price thats been previously purchased.
            int comboIndex = 0;
            // Scans sale combos from the highest index down and takes the first priced at or below
            // the reference; prices 5, 10, 20 with reference 12 pick index 1, and no match leaves
            // index 0. Without a purchase it takes NumCombos - 2, for example index 2 of 4,
            // clamped to 0.
            if (previousMaxUsdPrice > 0) {
                for (int i = promoInfo.NumCombos - 1; i >= 0; --i) {
                    string sku = promoInfo._comboInfo[i]._sku;
                    if (!string.IsNullOrEmpty(sku)) {
                        float comboPriceUSD = IAPManager.instance.GetUsdPriceForSku(sku);
                        if (comboPriceUSD <= previousMaxUsdPrice) {
                            comboIndex = i;
                            break;
                        }
                    }
                }
            }
            else {
                //no previous purchase, give second highest combo
                comboIndex = Mathf.Max(0, promoInfo.NumCombos - 2);
            }

            var promoInfoCombo = promoInfo._comboInfo[comboIndex];
            // A combo is only offered when it has a positive bonus; otherwise the coin store
            // packages are used instead.
            if (promoInfoCombo != null && promoInfoCombo._bonusPercent > 0) {
                ZENLANIX.Debug.Log("TournamentResultsSlideout: Using promo sku: " + promoInfoCombo.GetFullSku());
                SetPackageText(promoInfoCombo._coinAmount, promoInfoCombo._bonusPercent, promoInfoCombo.GetFullSku());
                _iapData = promoInfo.GetIAPPackageData(comboIndex);
                return;
            }
        }


        ZENLANIX.Debug.Log("TournamentResultsSlideout: Checking coin store packages");
        PromoInfo coinStorePromo = PromoManager.GetCoinStorePromo();
        IAPPackageData[] packageData = coinStorePromo._iapPackageData;
        if (packageData == null) {
            ZENLANIX.Debug.LogError("TournamentResultsSlideout: null package data list");
            return;
        }
        
        //sort descending, return same size array
        packageData = packageData.OrderByDescending(pd => pd.baseCreditAmount).ToArray();

        // Packages are sorted by descending credits, and every one priced strictly below the
        // reference overwrites _iapData, so the last match wins. With credits 1000/500/100 priced
        // 20/10/2 and a reference of 15, both 10 and 2 match and the 2 package is kept.
        if (previousMaxUsdPrice > 0) {
            for (int i = 0; i < packageData.Length; ++i) {
                if (packageData[i] == null) {
                    ZENLANIX.Debug.LogError("TournamentResultsSlideout: null package data");
                    continue;
                }

                if (packageData[i].dollarPrice < previousMaxUsdPrice) {
                    _iapData = packageData[i];
                }

            }
        } else {
            //no previous purchase, show 3rd highest package
            //we dont want to show the highest package (not enough margin)
            ZENLANIX.Debug.Log("TournamentResultsSlideout: no previous purchase data, using 3rd highest coin store package");
            // Index 2 of the descending order is the third-largest package.
            _iapData = packageData[2];
        }

        // If no package qualified, the buy texts keep whatever they held before.
        if (_iapData == null) {
            ZENLANIX.Debug.Log("TournamentResultsSlideout: iapData is null!");
            return;
        }

        ZENLANIX.Debug.Log("TournamentResultsSlideout: Using coin store sku: " + _iapData.sku);
        // percentBonus is a fraction scaled to a percentage, so 0.25 shows as 25.
        SetPackageText(_iapData.finalCreditAmount, (float)_iapData.percentBonus * 100f, _iapData.sku);

    }

    /// <summary>
    /// The bonus area shows only for a positive bonus. Amounts are formatted with N0, and the
    /// button shows the store's price string for the sku.
    /// </summary>
    void SetPackageText(double coinAmount, float bonus, string sku)
    {
        _bonusArea.SetActive(bonus > 0);
        _coinPackAmountText.text = _spritePrefix + coinAmount.ToString("N0");
        _bonusText.text = $"+{bonus.ToString("N0")}% FREE";
        _buyButtonText.text = IAPManager.instance.GetPriceForSku(sku);
    }

    public void DoPurchase()
    {
        if (_iapData != null) {
            ZENLANIX.Debug.Log("TournamentResultsSlideout: PurchaseIAPPackage: " + _iapData.sku);
            // Callbacks are registered just before the purchase, and both handlers remove them, so
            // each purchase attempt gets exactly one success or failure pass.
            IAPManager.instance.AddCallbacks(OnPurchaseSuccess, OnPurchaseFail, null);
            IAPManager.instance.Purchase(_iapData, GetTrackingEvent());
        }
    }

    void OnPurchaseSuccess(IAPManager.GenericStoreProduct product)
    {
        IAPManager.instance.RemoveCallbacks(OnPurchaseSuccess, OnPurchaseFail, null);
        
        string sku = product.productId;

        // A purchase whose product id is empty or differs from the offered sku is handled as a
        // failure, and no coins are given.
        if (StringExtensions.IsEmpty(sku) || sku != _iapData.sku) {
            string failureMessage = string.Format("TournamentResultsSlideout: purchased sku ({0}) doesn't match what we expected ({1}).", sku, _iapData.sku);
            ZENLANIX.Debug.LogWarning(failureMessage);
            OnPurchaseFail(failureMessage);
            return;
        }

        // The coin amount is set on the product before it is recorded as an unverified purchase.
        product.coins = _iapData.FinalCoinAmount();

        IAPManager.instance.AddPurchasedSkuUnverified(product);
        
        PurchaseResult purchaseResult = GiveCreditsForPurchase(_iapData);
        UiManager.instance.ShowIAPPostPurchase(purchaseResult);
    }

    /// <summary>
    /// Plays the coin sound (a looped spew sound in classic mode), adds the package's final coins
    /// and its VIP points, shows the win amount when RegularWinMessages exists, and returns
    /// everything for the post-purchase screen.
    /// </summary>
    private PurchaseResult GiveCreditsForPurchase(IAPPackageData package)
    {
        //play coin audio
        if (GameSettings.instance._isClassic) {
            SpewManager.instance.LoopCoinAudio(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH * 19f);
        } else {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.CoinVariableAmount));
        }

        double amount = package.FinalCoinAmount();
        Brain.instance._credits.AddCredits(amount, true, CreditBalanceModel.Giver.Other, GameSettings.instance._isClassic ? amount / 17f : 0);        
        if (RegularWinMessages.instance != null) {
            RegularWinMessages.instance.ShowWinAmount(amount);
        }

        var vipAddPointsResult = Brain.instance._vipManagerModel.AddPointsNoMult(package.GetFinalVIPPointsAmount(), TrackingEventSub2.purchase, ServerTimeManager.instance.GetServerTimeUtcNow(), true);
        PurchaseResult purchaseResult = new PurchaseResult {
            _vipPoints = vipAddPointsResult,
            _coinsAmount = amount,
            _package = package
        };
        return purchaseResult;
    }

    void OnPurchaseFail(string msg)
    {
        IAPManager.instance.RemoveCallbacks(OnPurchaseSuccess, OnPurchaseFail, null);
        ZENLANIX.Debug.Log("PurchaseError");
        ZENLANIX.Debug.Log(msg);
    }

    TrackingEvent GetTrackingEvent()
    {
        // The event reports the base sku and base credit amount, while VIP points use the final
        // value.
        TrackingEvent te = new TrackingEvent(TrackingEventCategory.purchase, TrackingEventType.tournament);
        te.tournament = "tournament";
        te.interaction = "purchase";
        te.sku = _iapData.baseSku;
        te.usd = _iapData.dollarPrice;
        te.vip_exp_source = (ulong)_iapData.GetFinalVIPPointsAmount();
        te.coin_source = (ulong)_iapData.baseCreditAmount;
        te.refer = "tournament slideout";
        te.mmpName = "IAP";
        return te;

    }

    /// <summary>
    /// Same polling as the results window but with no countdown; once the wait expires it switches
    /// to the high-rank text once and keeps polling.
    /// </summary>
    IEnumerator SetDataCor()
    {
        var startTime = System.DateTime.Now;
        
        bool changedText = false;
        
        while (TournamentDataManager.instance == null || TournamentDataManager.instance._awaitingFinalResponse || TournamentDataManager.instance._finalUserScore == null) {
            yield return 1;

            if (!changedText && startTime.AddSeconds(TournamentDataManager.NUM_SECONDS_WAIT_FOR_DATA) < System.DateTime.Now) {
                _checkLaterText.gameObject.SetActive(false);
                _calculatingResultsText.gameObject.SetActive(false);
                _highRankText.SetActive(true);
                
                changedText = true;
            }
        }

        SetData(TournamentDataManager.instance._finalUserScore);
        Initialize();
    }

    void Hide()
    {
        // Slides from the current position back out to one panel height; only when the tween ends
        // is the object destroyed and the showing flag cleared.
        DOTween.To(() => _slideoutRoot.anchoredPosition.y,
            (y) => _slideoutRoot.anchoredPosition = new Vector2(0, y), _slideoutRoot.sizeDelta.y, _slideAnimTime).SetEase(_easeType).OnComplete(() => {
                Destroy(gameObject);
                TournamentDataManager._showingResults = false;
            });

    }

    public void CloseButtonPressed()
    {
        Hide();
    }

    public void SeeResults()
    {
        TournamentDataManager.instance.ShowRankingScreen(_data.key, true, (int)_data.rank);
    }

    IEnumerator ClaimRewardsCor()
    {
        ZENLANIX.Debug.Log("TournamentResultsScreen.ClaimRewardsCor: start");
        
        // Waits for both data and a finished slide-in; the next check covers the panel being
        // destroyed meanwhile, since Unity reports destroyed objects as null.
        while (_data == null || !_shown)
        {
            yield return 1;
        }


        if (this == null || gameObject == null) yield break;
        ZENLANIX.Debug.LogWarning("TournamentResultsScreen.ClaimRewardsCor: got data, claiming reward");
        
        // A non-empty gifts string is parsed and its first free gift used; otherwise giftList is
        // searched for prizeId 1001, and if several match the last one is kept.
        if (string.IsNullOrEmpty(_data.gifts)) {
            if (_data.giftList != null && _data.giftList.Count > 0) {
                for(int i = 0; i < _data.giftList.Count; ++i)
                {
                    if (_data.giftList[i].prizeId == 1001)
                    {
                        _coinGift = _data.giftList[i];
                    }
                }
            } else {
                ZENLANIX.Debug.Log("TournamentResultsScreen: No gifts in list!");
            }
        } else {
            FreeGiftResponse gifts = _data.ParseGifts();
            _coinGift = gifts.freeGifts[0];
        }

        if (_coinGift != null) {
            
            if (_coinGift != null && FreeGiftManager.instance.IsGiftClaimable(_coinGift, true))
            {
                // Only a positive coinPrize spews coins toward the credits target, adds the gift
                // quantity and marks the gift complete; a zero prize leaves the gift unclaimed.
                if (_data.coinPrize > 0)
                {
                    var pile = SpewManager.instance._pile;
                    var credits = CreditBalance.instanceTotalCredits;
                    var pos = credits._coinTarget != null ? credits._coinTarget.position : credits.transform.position;
                    pile.SetTarget(pos);
                    pile.EmitTop(1.0f, 0.2f);
                    Brain.instance._credits.AddCredits((ulong)_coinGift.quantity, true, CreditBalanceModel.Giver.Other, 0, true);
                    _coinGift.ClaimGiftComplete(true, true);

                    if (RegularWinMessages.instance != null)
                    {
                        RegularWinMessages.instance.ShowWinAmount(_coinGift.quantity);
                    }
                }
            }
            else {
                ZENLANIX.Debug.LogError("GIFTS ARE NOT CLAIMABLE!");
            }
        }

        // Runs after the claim attempt whatever its outcome, so the tournament leaves the checking
        // list and is tracked once per claim.
        TournamentDataManager.instance.RemoveTournamentFromCheckingList(_data.key, _data.final);
        SendTracking();
    }

    void SendTracking()
    {
        if (_data == null)
        {
            return;
        }

        TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.play, TrackingEventType.tournament);
        trackingEvent.tournament = TournamentDataManager.GetTournamentTypeForKey(_data.key);
        trackingEvent.tournament_key = _data.key;
        trackingEvent.coin_source = _data.coinPrize;
        trackingEvent.exp_source = _data.xpPrize;
        trackingEvent.tournament_rank = (ulong)_data.rank;
        trackingEvent.machine = _data.machine;
        trackingEvent.tournament_score = (ulong)_data.score;

        TrackingEngine.UploadEvent(trackingEvent, true);
    }
}
