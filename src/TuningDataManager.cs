/*
 * Receives tuning data, applies it once the game has loaded, then notifies subscribers.
 * GotTuningData starts a coroutine that waits for loading and stores the data in the static _data
 * and on Brain. It then sets the server time, waits for any spin and IAP screen to finish, runs
 * startup calls, updates the daily play tracking and raises _onGotTuningDataEvent. Because _data
 * is static, Awake on a new instance applies it again. ShouldDownloadTuningData limits downloads
 * to once an hour unless forced.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

public class TuningDataManager : MonoBehaviour
{
	public TextAsset _jackpotPrizeData;
	public TextAsset _jackpotPrizeDataPick2;



    public static TuningData _cachedData = null;
    public static TuningDataManager instance;
    public bool _tuningDataDownloaded;
    /// <summary>
    /// The realtimeSinceStartup value before which non-forced downloads are refused; 0 means no
    /// wait.
    /// </summary>
    public static float _nextTuningDataCheck;

    public static TuningData _data = null;
	
	private event Action<TuningData> _onGotTuningDataEvent;
	
	void Awake()
	{
		instance = this;
		_tuningDataDownloaded = false;
		// Static _data outlives this component, so a new instance applies data received before it
		// was created.
		if(_data != null)
		{
			GotTuningData(_data);
		}
	}

    public void GotTuningData(TuningData data)
    {
        StartCoroutine(GotTuningDataCor(data));
    }

    /// <summary>
    /// This waits until a spin has finished and the IAP screen is closed before applying any
    /// settings that can change the UI. Data that comes while the game is still loading waits for
    /// the loading chain (GameLoadingManager) to have made the lobby and the machine.
    /// </summary>
    IEnumerator GotTuningDataCor(TuningData data)
    {
        while (!GameLoadingManager._loaded)
        {
            yield return 1;
        }
        // From this point on, AddOnGotTuningDataCallback calls new callbacks at once. A callback
        // added while this coroutine still waits on a spin or IAP screen therefore runs now, and
        // again when the event fires.
        _tuningDataDownloaded = true;
        Brain.instance._tuningData = data;
        _data = data;

        PersistedData pd = DataPersister.instance._data;

		if(DataPersister.instance != null && DataPersister.instance._log != null)
		{
			DataPersister.instance._log.defaultTournamentLevel = _data.tournaments;
		}

        ServerTimeManager.instance.SetServerTime(_data.serverTime);

        if (!HelperMethods.IsSet(pd.startedDate))
        {
            pd.FixStartedPlayingDate();
        }

        if (SlotMachine.instance != null)
        {
            while (SlotMachine.instance._isSpinning || SlotMachine.instance._isHandlingEndOfSpin)
            {
                yield return 1;
            }
        }

        while (IAPScreenV2.instance != null)
        {
            yield return 1;
        }

        Application.targetFrameRate = 60;
        Brain.CURRENT_TARGET_FPS = 60;



        UaTrackerWrapper.TuningDataLoaded();
        RemoteSaves.instance.CheckVersion();

        if (!SocialNetworkFacebook._init)
        {
            SocialNetworkFacebook.FacebookInit();
            IronSourceIncentVideo.Init();
        }

        DateTime today = ServerTimeManager.instance.GetServerTimeLocal(false).Date;
        DateTime lpd = DataPersister.instance._data.lpd;
        bool lpdIsSet = HelperMethods.IsSet(lpd);
        // lpds keeps one bit per play day. It is shifted left by the days since the last play,
        // then the low bit is set for today. For example, 0b101 with a last play two days ago
        // becomes 0b10100 and then 0b10101. A gap of 32 or more days clears it. A second run on
        // the same day skips this block.
        int daysElapsed = lpdIsSet ? today.Subtract(lpd.Date).Days : 0;
        if (daysElapsed > 0 || !lpdIsSet)
        {
            DataPersister.instance._data.lpds = daysElapsed >= 32 ? 0 : DataPersister.instance._data.lpds << daysElapsed;
            DataPersister.instance._data.lpds++;
            DataPersister.instance._data.lpd = today;

            if (!lpdIsSet)
            {
                // On the first recorded play day, dtfLtb is set to yesterday.
                DataPersister.instance._data.dtfLtb = today.AddDays(-1);
            }
        }

        if (_onGotTuningDataEvent != null)
        {
            _onGotTuningDataEvent(_data);
        }

        UiManager.instance.UnloadAssets(0, true);
    }

    /// <summary>
    /// Returns false within an hour of the last true result. A force call, or a stored check time
    /// of 0, returns true and starts a new hour.
    /// </summary>
    public static bool ShouldDownloadTuningData(bool force = false)
    {
        if (force == false)
        {
            if (_nextTuningDataCheck > 0 && Time.realtimeSinceStartup < _nextTuningDataCheck)
            {
                return false;
            }
        }

        _nextTuningDataCheck = Time.realtimeSinceStartup + (3600);
        return true;
    }

    static int _safetyCounter;

    void Update()
    {
        // The counter is reset every frame, so it only counts AddOnGotTuningDataCallback calls
        // within a single frame.
        _safetyCounter = 0;
    }

    public void AddOnGotTuningDataCallback(System.Action<TuningData> cb)
    {
		// Removing the callback first keeps one subscription per delegate however often it is
		// added.
		_onGotTuningDataEvent -= cb;
        _onGotTuningDataEvent += cb;

        _safetyCounter++;

        // The 50th add within one frame throws.
        if (_safetyCounter >= 50)
        {
            _safetyCounter = 0;
            throw new System.Exception("AddOnGotTuningDataCallback infinite loop detected.");
        }

        if (_tuningDataDownloaded)
        {
            if (_data != null)
            {
                cb(_data);
            }
        }
    }
    
    

    public void RemoveOnGotTuningDataCallback(System.Action<TuningData> cb)
    {
        _onGotTuningDataEvent -= cb;
    }

    public static void ResetCheckTime()
    {
        // Makes the next ShouldDownloadTuningData call return true.
        _nextTuningDataCheck = 0;
    }
}
