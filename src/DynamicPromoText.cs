/*
 * Fills one promo combo's text boxes at runtime from PromoInfo data and forwards purchase, gift
 * and action buttons to the owning PromoV2. Each Init overload narrows down to the combo picked by
 * _comboId. It then writes amounts, prices, strike-through, bonus percent, loyalty stars and
 * double-XP time, and a zero value hides its text box instead of showing 0. After each Init the
 * component subscribes to PromoManager._onPromosUpdated, so Refresh can run Init again with the
 * latest active PromoInfo; OnDestroy unsubscribes.
 */
using UnityEngine;
using System;

/*
 * Textbox that is populated at runtime with Combo info
 */
public class DynamicPromoText : MonoBehaviour
{
    /// <summary>
    /// Index passed to PromoInfo.GetCombo to choose which of the promo's combos this block
    /// displays.
    /// </summary>
    public int _comboId;

    public CustomFont _coinAmount;
    public CustomFont _expAmount;
    public CustomFont _keysAmount;
    public CustomFont _vipAmount;
    public CustomFont _price;
    public CustomFont _strikeThrough;
    public CustomFont _bonusPercent;
    public CustomFont _cardAmount;
    public CustomFont _loyaltyStarText;
    public TextBoxProxy _doubleXpTime;
    public LoyaltyStar[] _loyaltyStars;
    public Transform _spinnerRoot;

    /// <summary>
    /// Set only by the PromoV2 overload of Init; DoPurchase, GiveComboGift, TriggerActions and
    /// ShowTournaments all read it, so it stays unset when Init starts from a PromoInfo or
    /// ComboInfo.
    /// </summary>
    PromoV2 _promo;
    PromoInfo.ComboInfo _comboInfo; // data ref used by inspector functions
    IAPPackageData _packageData; // data ref used by inspector functions

    public void Init(PromoV2 promo)
    {
        _promo = promo;
        Init(promo._info);
    }

    public void Init(PromoInfo info)
    {
        // get combo data from promo
        Init(info.GetCombo(_comboId));
    }

    /// <summary>
    /// A null combo, for example when no combo exists at _comboId, leaves every text untouched and
    /// skips the refresh subscription.
    /// </summary>
    public void Init(PromoInfo.ComboInfo combo)
    {
        _comboInfo = combo;
        if (_comboInfo == null) {
            return;
        }

        // replace text
        if (!string.IsNullOrEmpty(_comboInfo._sku)) {
            // Coin and VIP amounts come from the package's final amounts; combos without a sku
            // skip both and keep whatever text the prefab holds.
            _packageData = _comboInfo.GetIAPPackageData();
            UpdateText(_coinAmount, _packageData.FinalCoinAmount());
            UpdateText(_vipAmount, _packageData.GetFinalVIPPointsAmount());
        }

        UpdateText(_expAmount, _comboInfo._expAmount);
        UpdateText(_keysAmount, _comboInfo._keyAmount);
        UpdateText(_cardAmount, _comboInfo._numCards);
        UpdateText(_loyaltyStarText, _comboInfo._stamps);

        if (string.IsNullOrEmpty(_comboInfo._sku)) {
            // we set this to 0 to hide the text if its a free bonus combo
            UpdateText(_price, 0);
        } else if (_price != null) {
            // Paid combos show the store's price string looked up by the combo's full sku.
            _price.SetPriceText(IAPManager.instance.GetPriceForSku(_comboInfo.GetFullSku()));
        }

        if (!string.IsNullOrEmpty(_comboInfo._strikeThrough)) {
            double strikeThroughValue = 0;
            // The strike-through field holds either a number, parsed with invariant culture so
            // "1,234.5" reads as 1234.5 and is shown directly, or a sku whose store price is shown
            // instead.
            if (double.TryParse(_comboInfo._strikeThrough, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out strikeThroughValue)) {
                UpdateText(_strikeThrough, strikeThroughValue);
            } else {
                string strikeThroughString = IAPManager.instance.GetPriceForSku(_comboInfo.GetFullStrikeThrough());
                // A price lookup that returns "???" is treated as unknown, and the strike-through
                // is hidden.
                if (strikeThroughString == "???") {
                    UpdateText(_strikeThrough, 0);
                } else if (_strikeThrough != null) {
                    _strikeThrough.SetPriceText(strikeThroughString);
                }
            }
        }

        // The VIP multiplier is scaled by 100, so a multiplier of 0.25 adds 25 and a combo
        // _bonusPercent of 10 shows 35; a rounded total of 0 hides the text.
        float vipBonusPercent = Brain.instance._vipManagerModel.GetCurrentCoinPackageMultiplier() * 100;
        int roundedBonusPercent = Mathf.RoundToInt(_comboInfo._bonusPercent + vipBonusPercent);
        UpdateText(_bonusPercent, roundedBonusPercent);

        ShowStars(_comboInfo._stamps);

        if (_doubleXpTime != null) {
            double exp = _comboInfo.GetBuffMinutes(PromoAction.GiftType.QuestExp);
            if (exp > 0) {
                // Buff minutes are truncated to whole minutes, so 90.7 becomes a 90-minute
                // TimeSpan.
                _doubleXpTime.text = HelperMethods.GetTimerTextSmall(new TimeSpan(0, (int)exp, 0));
                _doubleXpTime.gameObject.SetActive(true);
            } else {
                _doubleXpTime.gameObject.SetActive(false);
            }
        }

        // listen for pings to refresh
        PromoManager._onPromosUpdated -= Refresh;
        // Because of the removal just above, there is still exactly one subscription even though
        // Refresh runs Init again on every update.
        PromoManager._onPromosUpdated += Refresh;
    }

    void OnDestroy()
    {
        PromoManager._onPromosUpdated -= Refresh;
    }

    /// <summary>
    /// Re-inits from the active promo whose _id equals this combo's promoId; if none matches, for
    /// example an expired or sold-out promo, the texts keep their last values.
    /// </summary>
    void Refresh()
    {
        // let GetActivePromos() validate cases where our promos are invalid because we've ran out of timer or bought the supply
        var activePromos = PromoManager.GetActivePromos();
        foreach (var info in activePromos) {
            if (info._id == _comboInfo.promoId) {
                Init(info);
                return;
            }
        }
    }

    // When value is 0, hide the text.
    // this is useful when a certain value, like strikeThrough, isn't meant to be shown unless its populated
    void UpdateText(CustomFont textbox, double value)
    {
        // A missing text box is ignored. Zero hides the box's root, and any other value is passed
        // to SetTextSpecial.
        if (textbox != null) {
            if (value == 0) {
            	FC.Debug.Log("DynamicPromoText: no value for " + textbox.gameObject.name + ", hiding text");
                textbox.SetActiveRoot(false);
            } else {
                textbox.SetTextSpecial(value);
            }
        }
    }

    public void DoPurchase()
    {
        _promo.DoPurchase(this, _comboInfo);
    }

    public void GiveComboGift()
    {
        // Claims the combo's gift, then grants credits for _packageData through the owning promo;
        // _packageData is set only when the combo has a sku.
        _comboInfo.ClaimGift();
        _promo.GiveCreditsForPurchase(_packageData);
    }

    public void TriggerActions()
    {
        _comboInfo.TriggerActions(_promo, _promo._info, false);
    }

    public void ShowTournaments()
    {
        // Inside a slot machine, hiding the promo returns to the lobby. In the lobby, hiding
        // expands the tournament side bar if it exists. The promo is hidden in every case.
        if (UiManager.instance.InSlotMachine) {
            _promo.AddOnHideCallback((p) => { UiManager.instance.ShowLobby(); });
        } else if (TournamentLobbySideBar.instance != null) {
            _promo.AddOnHideCallback((p) => { TournamentLobbySideBar.instance.ShowExpanded(true); });
        }
        _promo.TryHide(false);
    }

    /// <summary>
    /// Returns the star whose _count equals the combo's stamp count, or null when the combo gives
    /// no stamps or no star matches.
    /// </summary>
    public LoyaltyStar GetStar()
    {
        // init data in loyalty panel
        if (_comboInfo._stamps > 0) {
            foreach (var star in _loyaltyStars) {
                if (star._count == _comboInfo._stamps) {
                    return star;
                }
            }
        }
        return null;
    }

    // show the next empty star
    public void ShowStars(int count)
    {
        // Shows exactly the stars whose _count equals count; for example, count 2 activates only
        // the star with _count 2 and hides the rest.
        foreach (var star in _loyaltyStars) {
            star._root.SetActive(star._count == count);
        }
    }

    public string GetSku()
    {
        return _comboInfo._sku;
    }
}
