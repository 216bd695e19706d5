/*
 * Downloads content one item at a time in the background, and checks again what to fetch whenever
 * the download queue empties, promos update or tuning data arrives. Each check waits for tuning
 * data. It then fetches the "piggy-bank" theme, then each queued promo, then the downloadable
 * themes of unlocked machines, and starts at most one download per check. When nothing is left, or
 * more than three machines are unlocked, it detaches from the queue and tuning events; the
 * promo-update handler stays attached.
 */
using UnityEngine;

public static class BackgroundThemeDownloader
{
    /// <summary>
    /// Makes Start attach the handlers only once; nothing resets it.
    /// </summary>
    private static bool _started;

    public static void Start()
    {
        if (_started)
            return;

        // Slow devices skip background downloads, and _started stays false, so a later Start call
        // checks again.
        if (Brain._slowDevice)
            return;

        _started = true;

        DownloadManager.instance._onEmptyQueue += OnEmptyQueue;
        PromoManager._onPromosUpdated += OnEmptyQueue;

        TuningDataManager.instance.AddOnGotTuningDataCallback(OnGotTuningData);
    }

    private static void OnGotTuningData(TuningData tuning)
    {
        OnEmptyQueue();
    }

    private static void OnEmptyQueue()
    {
        if (!TuningDataManager.instance._tuningDataDownloaded)
        {
            return;
        }

        if (!DownloadManager.instance.IsThemeDownloaded("piggy-bank"))
        {
            DownloadManager.instance.DownloadThemeInBackground("piggy-bank", 0);
            return;
        }

        // Promos already downloaded are removed from the shared queue, and i is stepped back so
        // the item that moves into the same index is not skipped.
        for (int i = 0; i < PromoManager._bgDownloadQueue.Count; ++i)
        {
            string promoId = PromoManager._bgDownloadQueue[i];
            if (DownloadManager.instance.IsPromoDownloaded(promoId))
            {
                PromoManager._bgDownloadQueue.RemoveAt(i);
                --i;
                continue;
            }

            // Removing the handler before adding it leaves exactly one subscription, and
            // reattaches it if AllBackgroundThemesDownloaded detached it earlier.
            DownloadManager.instance._onEmptyQueue -= OnEmptyQueue;
            DownloadManager.instance._onEmptyQueue += OnEmptyQueue;
            DownloadManager.instance.DownloadPromoInBackground(promoId);
            return;
        }

		// With more than three unlocked machines, the per-machine theme downloads are skipped and
		// the handlers are detached.
		if(DataPersister.instance._data.unlockedMachines.Count > 3)
		{
			AllBackgroundThemesDownloaded();
			return;
		}

        // Theme downloads wait while any other download is running or queued.
        if (DownloadManager.instance._currentDownload != null || DownloadManager.instance._queue.Count > 0)
        {
            return;
        }

        foreach (var shortName in DataPersister.instance._data.unlockedMachines)
        {
            SlotMachineLobbyConfig cfg = UiManager.instance.GetThemeConfig(shortName);
            if (cfg != null && cfg._DlSlot)
            {
                if (!DownloadManager.instance.IsThemeDownloaded(shortName))
                {
                    DownloadManager.instance.DownloadThemeInBackground(shortName, 0);
                    return;
                }
            }
        }

        AllBackgroundThemesDownloaded();
    }

    private static void AllBackgroundThemesDownloaded()
    {
        DownloadManager.instance._onEmptyQueue -= OnEmptyQueue;
        TuningDataManager.instance.RemoveOnGotTuningDataCallback(OnGotTuningData);
    }
}
