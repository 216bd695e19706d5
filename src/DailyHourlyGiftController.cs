/*
 * Drives the hourly bonus and the daily gift each frame and handles their UI clicks, doing nothing
 * in Update until tuning data has downloaded. Each controller is skipped while it is
 * mid-collection. Click handlers check readiness before granting or opening a window loaded from
 * the footprint's dailyBonus resource. Opening the daily bonus splits its reward into base,
 * returning and VIP parts and shows them in that window. Start publishes a static instance, and
 * OnDestroy clears it only if it still points here.
 */
using System;
using UnityEngine;

public class DailyHourlyGiftController : MonoBehaviour
{
    public static DailyHourlyGiftController _instance;

    [SerializeField] private Bonus _bonus;            // hourly
    [SerializeField] private DailyGiftController _dailyGiftController; // daily   

    private void Start()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void Update()
    {
        if (TuningDataManager.instance == null ||TuningDataManager.instance._tuningDataDownloaded == false)
        {
            return;
        }

        if (_bonus != null)
        {
            // The hourly bonus keeps updating while its window is showing, even during collection.
            if (_bonus._CollectingBonus == false || _bonus._showingBonus == true)
            {
                _bonus.BUpdate();
            }
        }

        if (_dailyGiftController != null)
        {
            if (_dailyGiftController._CollectingGift == false)
            {
                _dailyGiftController.BUpdate();
            }
        }
    }

    // CLICKS

    public void CollectBonuses()
    {
        // The click sound plays even when no bonus is ready.
        if (AudioPlayer.instance != null)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
        }

        if (_bonus != null)
        {
            if (_bonus._IsBonusReady == true)
            {
                _bonus.GetBonus(this.transform, CoinSpewType.Normal);
            }
        }
    }

    public void OpenDailyWheel()
    {
        if (_dailyGiftController == null || _dailyGiftController._IsGiftReady == false || TuningDataManager.instance._tuningDataDownloaded == false)
        {
            return;
        }

        // The wheel data and prize are set up before the window is created, and Init runs on the
        // new window.
        _dailyGiftController.SetUpWheelDataAndGrantPrize();
        GameObject chestWindowInstance = Instantiate(Resources.Load(GameSettings.instance._footprint.dailyBonus)) as GameObject;
        if (chestWindowInstance != null)
        {
            DailyWheelWindow dailyWheelWindow = chestWindowInstance.GetComponent<DailyWheelWindow>();
            dailyWheelWindow.transform.localScale = Vector3.one;
            dailyWheelWindow.Init();
        }
    }

    public void SpawnBonusWindow(float baseAmt,float bonusAmt, float returnAmt, bool isHourly)
    {

        GameObject chestWindowInstance = Instantiate(Resources.Load(GameSettings.instance._footprint.dailyBonus)) as GameObject;
        chestWindowInstance.transform.localScale = Vector3.one;
        // SetValues only runs if the loaded prefab carries a DailyHourlyWindow.
        DailyHourlyWindow dailyHourlyWindow = chestWindowInstance.GetComponent<DailyHourlyWindow>();
        if (dailyHourlyWindow != null)
        {
            dailyHourlyWindow.SetValues(baseAmt, bonusAmt, returnAmt, isHourly);
        }
    }

    //DAILY

    public void OpenDailyBonus()
    {
        if (_dailyGiftController == null)
        {
            return;
        }

        if (_dailyGiftController._IsGiftReady == false)
        {
            return;
        }

        if (TuningDataManager.instance._tuningDataDownloaded == false)
        {
            FC.Debug.Log("GetGift - trying to open chest but tuning data not downloaded yet.");
            return;
        }

        float baseCurrency = (float)TuningDataManager._data.dailyBase;
        float returningBonus = 0;
        float vipBonus = 0;
        DateTime now = ServerTimeManager.instance.GetServerTimeLocal().Date;
        DateTime yesterday = now.AddDays(-1).Date;

        // Only a last-played date of exactly yesterday, by server local date, earns the returning
        // bonus; the same day or a longer gap gets none.
        if (DataPersister.instance._data.lastDayPlayed.Date == yesterday.Date)
        {
            // Only the part above base is kept: base 100 with multiplier 1.5 gives 50.
            returningBonus = baseCurrency * ((float)TuningDataManager._data.dailyReturningMultiplier - 1f);
        }

        if (Brain.instance._vipManagerModel.GetCurrentLevel() > 0)
        {
            // Only the VIP part is kept: base 100, returning 50 and VIP multiplier 2 give 300
            // minus 150, which is 150.
            vipBonus = (baseCurrency + returningBonus) * Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier();
            vipBonus -= baseCurrency;
            vipBonus -= returningBonus;
        }        
        // The VIP part goes in as bonusAmt and the returning part as returnAmt, and isHourly false
        // marks this as the daily window.
        SpawnBonusWindow(baseCurrency, vipBonus, returningBonus, false);
    }

    //HOURLY

    public void OpenHourlyBonus()
    {
        if (_bonus == null || _bonus._IsBonusReady == false)
        {
            return;
        }

        if (TuningDataManager.instance._tuningDataDownloaded == false)
        {
            FC.Debug.Log("GetGift - trying to open chest but tuning data not downloaded yet.");
            return;
        }

        // The hourly bonus is granted directly, with no window spawned here.
        _bonus.GetBonus(this.transform, CoinSpewType.Normal, null);
    }
}
