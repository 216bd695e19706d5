/*
 * Holds tuning values received from the server. Most fields are plain values, strings or arrays.
 * Several coin and timer values use ObscuredFloat from the anti-cheat library, which keeps them
 * obscured in memory. Two methods derive results from the fields: GetLoyaltyStarsAmount scales
 * _lsr by the VIP coin multiplier, and HasFlag searches _flags.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TuningData
{
    public const string FTUE_FORCED_WINS = "FTUE_FWs";
    public const string AGE_GATE_RANGES = "ageGateRanges";
    public const string GEO_GATE = "WA_BLOCKED";

    public string deviceId;
    public string xpLevels;
    public string forceResults;
    public string[] localNotifs;
    public string[] localBonusChestNotifs;
    public int rateAppVersion = 0;
    public ObscuredFloat incentReviewCoinAmount;
    public int incentReviewMinLevel;
    public string[] localTournamentNotifs;

    public Dictionary<string, string> slotDesignerTunings;

    public int levelCap;
    public int baseSkuValueForLevelCap;
    public int multiplierForLevelCap; // percentage. 100 is 100% , 300 is 300%
    public DateTime serverTime;

    public bool vip;

    public string hourlyBonus;
    public string jackpotPrizesPick2;

    public float xpPowerMod;
    public string betAmounts;
    public string dynamicLevelCapSpike;
    public string xpPerBet;

    public DynamicTuning[] _dynamicTuningInfo;

    public ObscuredFloat hourlyBase;
    public ObscuredFloat hourlyReturningMultiplier;
    public ObscuredFloat dailyBase;
    public ObscuredFloat dailyReturningMultiplier;
    public ObscuredFloat hourlyCollectTime;
    public ObscuredFloat hourlyCollectTimePayer;

    public int rng;

    public int tournaments; //default tournament level

    public bool showTourneyBetInterstitial = false;
    public Dictionary<string, string> tourneyBetInterstitialValues;

    public Dictionary<string, ThemeTagData> _overrideThemeTags;

    public Dictionary<string, BetSetting> _betRangeOverrides;

    public List<string> _piggyBankSkus;

    public int[] aNumbers;

    public string _mysteryGift;
    public string _winnerBonusData;
    public string _dailyWheelData;
    public string _masteryStarsData;

    public double _tournamentPointMod;

    public int _ls = 10;
    /// <summary>
    /// These defaults stay in place when the received data does not overwrite them; _lsr is the
    /// base amount that GetLoyaltyStarsAmount scales.
    /// </summary>
    public double _lsr = 60000000;

    public SocialSlotsPlayer[] fssp;
    public int[] fst; // social login credits amount 

    /// <summary>
    /// Works in fixed point: (1 + multiplier) * 1000 is truncated, multiplied by _lsr, divided by
    /// 1000 and truncated again. For example, 0.25 gives 1250, and 60000000 * 1250 / 1000 =
    /// 75000000. A multiplier of 0.3333 truncates to 1333. Without a VIP model, _lsr is returned
    /// unchanged.
    /// </summary>
    public double GetLoyaltyStarsAmount()
    {
        var vipModel = Brain.instance._vipManagerModel;
        double baseLsr = _lsr;
        if (vipModel != null)
        {
            float mult = (1f + vipModel.GetCurrentCoinPackageMultiplier()) * 1000f;
            ulong realMulti = (ulong)mult;
            double val = baseLsr * realMulti;
            val = (ulong)(val / 1000d);
            return val;
        }
        return baseLsr;
    }

    public string _vipRawData;

    public string cl;
    public string cca;
    public string clu;
    public string cdw;
    public string cdd;
    public string chl;
    public string ci;
    public string skus;

    public string _gameSettingsThemeData;

    public string[] _it;

    /// <summary>
    /// A null value means no flags, so HasFlag returns false.
    /// </summary>
    public string[] _flags = null;

    /// <summary>
    /// Linear search with exact, case-sensitive string equality.
    /// </summary>
    public bool HasFlag(string key)
    {
        if(_flags != null)
        {
            for(int i = 0, n = _flags.Length; i < n; i++)
            {
                if(_flags[i] == key)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public string _pud;
    public string _pupd;
    public string _pld;
    public string _pvc;

    public int _hbu;
    public int _gpu;
    public int _sc;
    public int _uf;
    public int _uo;
    public string _lt;
    public string _dc;
    public string _cc;
    public string _ct;
    public string _dcd;
    public string _tsd;

    public string _cgc;
    public string _scgc;
    public string _scd;

    public List<ObscuredFloat> _w2e;

    public ObscuredFloat _fbcr;
    public ObscuredFloat _ner;
    public string _teq;
    public string _dcq;

    public List<ObscuredFloat> _pp;

    public string[] _subs;
    public string _bpl;

    public string _dtf;

    public bool strictPdcv = true;
}
