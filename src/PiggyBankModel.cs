/*
 * Tracks a piggy-bank coin total stored in the persisted data. Each bet adds a percentage set by
 * the current tier of the level info. Bets placed before tuning data arrives are queued and
 * replayed once GotTuningData supplies level info. Loading persisted data and buying the bank both
 * clear the level info and require new tuning data, and the purchase also resets the total to
 * zero. CalculateCoinValue prices the current total against the coin store promo packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Fields are read as follows: s as a price string for SKU lookup, v scaled by the VIP multiplier,
/// b as a minimum total, r as ordered tiers, and c to choose the pricing mode in
/// CalculateCoinValue.
/// </summary>
public class PiggyBankInfo
{
    public string s;
    public int v;
    public double b;
    public bool o;
    public bool c;
    public float m;
    public bool p;
    public List<CapBetPercentPair> r;
}

public class CapBetPercentPair
{
    public double c;
    public float bP;
}
public class PiggyBankModel
{
    /// <summary>
    /// Static, so level info survives across instances, and the constructor reapplies it if it is
    /// already present.
    /// </summary>
    public static PiggyBankInfo _currentLevelInfo;
    private PersistedData _pd;
    private bool _needsTuningData = true;
    private float _currentBetPercent;
    private int _currentCapLevel;
    private double _nextLevelCap;
    /// <summary>
    /// Bet amounts received while tuning data is pending are held here and replayed in order by
    /// GotTuningData.
    /// </summary>
    private List<double> _missedBets;

    public PiggyBankModel()
    {
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        _missedBets = new List<double>();
        if (_needsTuningData && _currentLevelInfo != null)
        {
            GotTuningData(_currentLevelInfo);
        }
    }

    public double PiggyBankCoinTotal
    {
        get
        {
            return _pd.piggyBankTotal;
        }
    }

    private const string SKU_PREFIX = "bank";
    /// <summary>
    /// With the settings flag, the SKU is looked up by parsing s as an invariant-culture price.
    /// Otherwise dots become underscores, so "4.99" gives "bank4_99".
    /// </summary>
    public string CurrentPurchaseSku
    {
        get
        {
            if (GameSettings.instance._isSegaOrAtlanta)
            {
                return IAPManager.instance.GetSkuForPrice("coin", float.Parse(_currentLevelInfo.s, System.Globalization.CultureInfo.InvariantCulture));
            }

            return SKU_PREFIX + _currentLevelInfo.s.Replace(".", "_");

        }
    }

    public string CurrentDollarValue
    {
        get
        {
            return _currentLevelInfo.s;
        }
    }

    public float CurrentVipPointsForPurchase
    {
        get
        {
            return _currentLevelInfo.v * Brain.instance._vipManagerModel.GetCurrentVipPointMultiplier();
        }
    }

    public bool UseOocLogic
    {
        get
        {
            return _currentLevelInfo.o;
        }
    }

    public bool UseOOCLogicForPayers
    {
        get
        {
            return _currentLevelInfo.p;
        }
    }

    public float CurrentOocMultiplier
    {
        get
        {
            return _currentLevelInfo.m;
        }
    }

    /// <summary>
    /// True only once level info is set and the tuning data manager reports its download finished.
    /// </summary>
    public bool IsPiggyBankDataReady
    {
        get
        {
            return _currentLevelInfo != null && TuningDataManager.instance != null && TuningDataManager.instance._tuningDataDownloaded;
        }
    }

    private void OnDataLoaded(PersistedData pd)
    {
        _pd = pd;
        _needsTuningData = true;
        _currentLevelInfo = null;
    }

    private void OnTuningDataLoaded(TuningData data)
    {
        if (data != null && data._piggyBankSkus != null)
        {
            for (int i = 0; i < data._piggyBankSkus.Count; i++)
            {
                if (!data._piggyBankSkus[i].Contains(string.Empty))
                {
                    data._piggyBankSkus[i] = string.Empty + data._piggyBankSkus[i];
                }
            }
        }
    }

    /// <summary>
    /// Counts a break and empties the bank. The next level info must come through GotTuningData
    /// before bets add coins again.
    /// </summary>
    public void PiggyBankPurchased()
    {
        _pd.piggyBankBreaks++;
        _pd.piggyBankTotal = 0;
        _needsTuningData = true;
        _currentLevelInfo = null;
    }

    /// <summary>
    /// Raises the total to at least b, picks the tier, and then replays the queued bets.
    /// </summary>
    public void GotTuningData(PiggyBankInfo info)
    {
        _currentLevelInfo = info;

        if (_pd.piggyBankTotal < _currentLevelInfo.b)
        {
            _pd.piggyBankTotal = _currentLevelInfo.b;
        }

        CalculateBetPercent();

        // The flag must be cleared before the replay, or each replayed bet would be queued again
        // instead of added.
        _needsTuningData = false;
        if (_missedBets != null && _missedBets.Count > 0)
        {
            for (int i = 0, n = _missedBets.Count; i < n; i++)
            {
                GivePiggyBankCoinsForBet(_missedBets[i]);
            }
            _missedBets.Clear();
        }

        if (PiggyBankWindow.instance != null)
        {
            PiggyBankWindow.instance.SetUpUi();
        }
    }

    public bool ShouldGetTuningData()
    {
        return _needsTuningData;
    }

    /// <summary>
    /// With 10% as the current percent, a bet of 100 adds 10. Crossing the tier cap recalculates
    /// the percent unless the last tier is already active.
    /// </summary>
    public void GivePiggyBankCoinsForBet(double betAmount)
    {
        if (_needsTuningData)
        {
            _missedBets.Add(betAmount);
            return;
        }

        _pd.piggyBankTotal += betAmount * _currentBetPercent;
        if (_pd.piggyBankTotal > _nextLevelCap && _currentCapLevel != _currentLevelInfo.r.Count - 1)
        {
            CalculateBetPercent();
        }
    }

    /// <summary>
    /// Picks the first tier whose cap exceeds the total. With tiers (1000, 0.1) and (5000, 0.05)
    /// and a total of 1200, tier 1 gives 0.05 and a cap of 5000. A total above every cap stays on
    /// the last tier.
    /// </summary>
    private void CalculateBetPercent()
    {
        for (int i = 0, n = _currentLevelInfo.r.Count; i < n; i++)
        {
            if (_currentLevelInfo.r[i].c > _pd.piggyBankTotal)
            {
                _currentCapLevel = i;
                _currentBetPercent = _currentLevelInfo.r[i].bP;
                _nextLevelCap = _currentLevelInfo.r[i].c;
                return;
            }
        }
        _currentCapLevel = _currentLevelInfo.r.Count - 1;
        _currentBetPercent = _currentLevelInfo.r[_currentLevelInfo.r.Count - 1].bP;
        _nextLevelCap = _currentLevelInfo.r[_currentLevelInfo.r.Count - 1].c;
    }

    /// <summary>
    /// Returns 0 when no coin store promo exists yet. Packages are sorted by descending base
    /// credits, so index 0 is the largest and the last is the smallest.
    /// </summary>
    public int CalculateCoinValue()
    {
        List<IAPPackageData> coinPackages = new List<IAPPackageData>();
        PromoInfo promo = PromoManager.GetCoinStorePromo();
        if (promo == null)
        {
            if (SlotMachine.instance == null || !SlotMachine.instance._gameplaySimulator)
            {
                FC.Debug.Log("PiggyBankModel.CalculateCoinValue : No promo data yet, returning value as 0");
            }
            return 0;
        }
        coinPackages = promo._comboInfo.Select(ci => ci.GetIAPPackageData()).OrderByDescending(p => p.baseCreditAmount).ToList();

        IAPPackageData bestCoinPackage = coinPackages[coinPackages.Count - 1];
        if (_currentLevelInfo.c)
        {
            VipManagerModel vipModel = Brain.instance._vipManagerModel;
            float price = IAPManager.instance.GetUsdPriceForSku(bestCoinPackage.sku);
            double coinAmount = bestCoinPackage.FinalCoinAmount();
            int priceIndex = coinPackages.Count - 1;
            // Scans from the largest package down for the first one whose final coin amount does
            // not exceed the total.
            if (coinAmount < _pd.piggyBankTotal)
            {
                for (int i = 0, n = coinPackages.Count; i < n; i++)
                {
                    var currentCoinAmount = coinPackages[i].FinalCoinAmount();
                    if (currentCoinAmount <= _pd.piggyBankTotal)
                    {
                        price = IAPManager.instance.GetUsdPriceForSku(coinPackages[i].sku);
                        coinAmount = currentCoinAmount;
                        priceIndex = i;
                        break;
                    }
                }
            }

            // Uses a flat price-per-coin ratio when the smallest package already exceeds the total
            // or the chosen price equals the largest package's price. The latter also avoids
            // reading index -1 below.
            if (coinAmount > _pd.piggyBankTotal || price == IAPManager.instance.GetUsdPriceForSku(coinPackages[0].sku))
            {
                var ratio = price / coinAmount;
                return Mathf.FloorToInt((float)(ratio * _pd.piggyBankTotal));
            }
            double previousCoinAmount = coinPackages[priceIndex - 1].FinalCoinAmount();
            double amountDifference = previousCoinAmount - coinAmount;
            // Interpolates between the chosen package and the next larger one. With 10000 coins at
            // 10 and 20000 at 20, a total of 15000 gives percent 0.5 and a value of
            // floor(0.5*10+10) = 15.
            var percent = (_pd.piggyBankTotal - coinAmount) / amountDifference;
            double priceDifference = IAPManager.instance.GetUsdPriceForSku(coinPackages[priceIndex - 1].sku) - price;
            return Mathf.FloorToInt((float)((percent * priceDifference) + price));
        }

        // Without c, the value is the smallest package's price divided by its base credits, times
        // the total.
        double noVIPRatio = IAPManager.instance.GetUsdPriceForSku(bestCoinPackage.sku) / bestCoinPackage.baseCreditAmount;

        return Mathf.FloorToInt((float)(noVIPRatio * _pd.piggyBankTotal));
    }
}
