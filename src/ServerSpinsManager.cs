/*
 * Supplies precomputed slot spin outcomes for the current theme from byte blocks that are either
 * delivered by the server or bundled as resources. Raw blocks arrive through SpinsReceived into a
 * pending map keyed by theme id. LoadSpinsFromBytes checksum-verifies them and parses them into
 * ServerSpin lists, which are wrapped in ServerSpinSet objects cached per id. OnSlotMachineLoad
 * selects the theme and feature sets, GetNextSpin advances through them, and the accessors read
 * the current spin. After loads and spins, DownloadMoreSpins compares the remaining spins with a
 * threshold, records which theme needs a block, and triggers a save through the data persister;
 * Init must run first to hook the callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ServerSpinsManager
{
    /// <summary>
    /// ServerFile reads blocks delivered through SpinsReceived, LocalFile reads a bundled resource
    /// named id plus "0000-spins", and LocalTuning turns server spins off for the theme through the
    /// else branch of OnSlotMachineLoad.
    /// </summary>
    public enum ServerSpinsType { ServerFile, LocalFile, LocalTuning }

    /// <summary>
    /// Remaining-spin thresholds at or below which DownloadMoreSpins marks the theme as needing a
    /// new block; the dev value applies when RemoteSaves targets the dev server.
    /// </summary>
    public const int MIN_SPINS_DEV = 5000;
    public const int MIN_SPINS_PROD = 100;

    public static bool _enabled;
    /// <summary>
    /// Theme id whose next block is pending: "all" means every theme, and null or empty means
    /// nothing is pending. SpinsReceived clears it when the matching theme arrives.
    /// </summary>
    private static string _needSpinsThemeId = "all"; // theme id
    private static bool _spinsForTheme;

    /// <summary>
    /// Blocks received but not yet parsed. An entry is removed as soon as LoadSpinsForBonusGame or
    /// CreateSpinSetFromBytes consumes it, so its presence means the next block is ready.
    /// </summary>
    private static Dictionary<string, byte[]> _downloadedSpins = new Dictionary<string, byte[]>(); // theme id, spin bytes
    /// <summary>
    /// Parsed sets keyed by server spin id, with feature sets keyed by that id plus "_Features".
    /// Existing entries are refilled through SetSpins rather than replaced.
    /// </summary>
    private static Dictionary<string, ServerSpinSet> _loadedSpins = new Dictionary<string, ServerSpinSet>(); // server id, spin set

    /// <summary>
    /// Set when a theme has zero spins left while a download is pending; SpinsReceived then hides
    /// the downloading dialog and reloads right away.
    /// </summary>
    private static bool _waitingOnSpins = false;

    public static bool _debugText;
    public static bool _useServerSpinsOverride = true;

    private static ServerSpinSet _currentThemeSpins;
    private static ServerSpinSet _currentFeatureSpins;

    /// <summary>
    /// One-shot flag: the next GetNextSpin takes a spin from the feature set, inserts it into the
    /// theme set and clears the flag.
    /// </summary>
    public static bool _forceFeature = false;

    /// <summary>
    /// Raised at the start of GetNextSpin while server spins are in use and before any index moves,
    /// so handlers can still set _forceFeature.
    /// </summary>
    public static event Action OnBeforeGetNextSpin;

    public static void Init()
    {
        _enabled = GameSettings.instance._useServerSpins;

        // OnDataLoaded only guarantees that themeSpins exists. The unload hook clears download
        // waiting, and the load hook builds spin sets before custom mechanics load.
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        SlotMachine.instance.OnUnloadUi += OnSlotMachineUnload;
        SlotMachine.instance._model.BeforeLoadingCustomMechanics += OnSlotMachineLoad; 
    }

    public static void ResetNeedSpinsThemeId()
    {
        _needSpinsThemeId = "all";
    }

    /// <summary>
    /// Returns the spin list for a bonus game id. For LocalFile configs, a cached set is rewound to
    /// index 0 and returned; otherwise the bundled resource is tried. After that it falls back to a
    /// pending downloaded block, then to the cached list without rewinding. It returns null and
    /// logs an error when nothing exists.
    /// </summary>
    public static List<ServerSpin> LoadSpinsForBonusGame(SlotMachineThemeConfig config, string id, int numReels)
    {
        byte[] bytes = null;
        ServerSpinSet set = null;
        if (config._SpinsType == ServerSpinsType.LocalFile)
        {  
            if (_loadedSpins.TryGetValue(id,out set))
            {
                set.SetIndex(0);
                return set._spins;
            }

            string file = id + "0000-spins";

            // A missing resource makes the bytes access throw. The catch turns that into null, so
            // the downloaded-block path is tried next.
            try
            {
                bytes = (Resources.Load(file) as TextAsset).bytes;
            }
            catch
            {
                bytes = null;
            }

            if (bytes != null)
            {
                FC.Debug.LogWarning("ServerSpinsManager.LoadSpinsForBonusGame: using local spins file! " + file);
            }
        }
        if (bytes == null)
        {
            _downloadedSpins.TryGetValue(id, out bytes);
        }
        if (bytes == null && _loadedSpins.TryGetValue(id, out set))
        {
            return set._spins;
        }

        List<ServerSpin> res = null;        
        if (bytes != null)
        {
            // The pending block is consumed before parsing. If the checksum fails, the block is
            // discarded and the previously cached list, if any, is returned instead.
            _downloadedSpins.Remove(id);

            res = LoadSpinsFromBytes(bytes,numReels,id);
            if (res == null)
            {
                return _loadedSpins.TryGetValue(id, out set) ? set._spins : null;
            }
            if (!_loadedSpins.TryGetValue(id, out set))
            {
                // New bonus sets are tagged ServerFile even when the bytes came from a local
                // resource.
                set = new ServerSpinSet(DataPersister.instance._data, id, ServerSpinsType.ServerFile);
                _loadedSpins.Add(id, set);
            }
            set.SetSpins(res);
            set.SetIndex(0);
            return res;
        }

        FC.Debug.LogError("LoadSpinsFromResources: couldn't load! " + id);
        return null;
    }

    /// <summary>
    /// Verifies the trailing checksum and returns null on a mismatch. It then walks the records in
    /// order: paid spins start list entries, and free spins are chained behind the previous spin
    /// through _nextSpin.
    /// </summary>
    private static List<ServerSpin> LoadSpinsFromBytes(byte[] bytes, int numReels, string id)
    {
        List<ServerSpin> spins = new List<ServerSpin>();      

        int spinsSize = bytes.Length;        

        int totalSpins = 0;
        int paidSpins = 0;

        byte[] serverChecksum = null;
        serverChecksum = ServerSpin.ExtractChecksumFromBytes(bytes,spinsSize);
        byte[] clientChecksum = ServerSpin.CreateChecksumFromBytes(bytes, spinsSize);

        if (!serverChecksum.IsSame(clientChecksum))
        {
            FC.Debug.LogError(
                             "ServerSpinsManager.LoadSpinsFromBytes: checksum failed! id=" + id +
                             ", bytes=" + spinsSize.ToString("N0") +
                             ", server=" + serverChecksum.ToBase64() +
                             ", client=" + clientChecksum.ToBase64()
                             );

            return null; // very bad!
        }

        ServerSpin prevSpin = null;
        int i = 0;
        // Records are parsed only before the last 8 bytes; for example, a 1,008-byte block stops
        // starting records at offset 1,000.
        int bytesLimit = spinsSize - 8; // assumes 8 bytes for checksum at the end!

        while (i < bytesLimit)
        {
            ServerSpin spin = new ServerSpin(bytes, i, numReels);

            if (spin._paidSpin)
            {
                spins.Add(spin);
                paidSpins++;
            }
            else
            {
                // A tagged free spin whose tag differs from the previous spin's becomes its own
                // list entry, so FindSpin can locate it. Untagged spins, and spins that share the
                // previous tag, stay chained.
                if (spin._specialSpinTag > 0 && prevSpin._specialSpinTag != spin._specialSpinTag)
                {
                    spins.Add(spin);
                }
                else
                {
                    prevSpin._nextSpin = spin;
                }
                // Counts only free spins, which are logged as "free".
                totalSpins++;
            }

            prevSpin = spin;
            // Each ServerSpin constructor leaves its record length in the static _lastSize, so
            // records can vary in size and must be parsed strictly in sequence.
            i += ServerSpin._lastSize;
        }

        FC.Debug.Log(
                    "ServerSpinsManager.LoadSpinsFromBytes: id=" + id +
                    ", bytes=" + spinsSize.ToString("N0") +
                    ", free=" + totalSpins.ToString("N0") +
                    ", paid=" + paidSpins.ToString("N0") +
                    ", checksum=" + (serverChecksum != null ? serverChecksum.ToBase64() : string.Empty)
                    );

        return spins;
    }

    private static void OnDataLoaded(PersistedData pd)
    {
        // Lets later code read themeSpins without a null check.
        if (pd.themeSpins == null) pd.themeSpins = new Dictionary<string, int[]>();
    }

    public static bool InFtueSpins
    {
        get { return UseServerSpins && _currentThemeSpins != null && _currentThemeSpins.IsFtueSpin(); }
    }
    public static bool UseServerSpins
    {
        get 
        {
            // Server spins are off in reel edit mode, whatever the override flag says.
            if (Brain.instance._slotMachineModel._inReelEditMode)
            {
                return false;
            }
            return _useServerSpinsOverride; 
        }
    }
    public static bool HasSpinsForTheme
    {
        // True while the current spin still has a chained follow-up or the index has not reached
        // the count. For example, _idx 10 with _cnt 10 and no chained spin means the block is
        // exhausted.
        get { return UseServerSpins && _currentThemeSpins != null && 
                    ((_currentThemeSpins._spin != null && _currentThemeSpins._spin._nextSpin != null) || (_currentThemeSpins._idx < _currentThemeSpins._cnt)); }
    }
    public static int AvailableSpinsAmount
    {
        // Assumes a current theme set exists.
        get { return _currentThemeSpins._cnt - _currentThemeSpins._idx; }
    }
    public static ServerSpin GetCurrentSpin()
    {
        return _currentThemeSpins._spin;
    }
    public static ServerSpin GetLinkedNextSpin()
    {
        return _currentThemeSpins._spin._nextSpin;
    }
    public static bool IsPaidSpin()
    {
        return _currentThemeSpins._spin._paidSpin;
    }
    public static ServerSpin GetSpinAtIndex(int index)
    {
        return _currentThemeSpins.GetSpinAtIndex(index);
    }
    /// <summary>
    /// Moves the theme set to the first spin carrying the tag; FindSpin returns -1 when there is
    /// none. In that case the current block is treated as bad and another block is requested.
    /// </summary>
    public static bool SetIndexToBySpecialSpinTag(ServerSpin.SpecialSpinTag tag)
    {
        int idx = _currentThemeSpins.FindSpin(tag);

        if (idx != -1)
        {
            _currentThemeSpins.SetIndex(idx);
            return true;
        }

        FC.Debug.LogError("ServerSpinManager:SetIndexToBySpecialSpinTag : Can't find any spins for:" + tag);
        DownloadMoreSpins(_currentThemeSpins._themeConfig._id); // redownload something happend

        return false;
    }
    /// <summary>
    /// Returns null when there is no theme set or the spin's spin-doctor index is negative.
    /// Otherwise the index selects a sequence from the given list.
    /// </summary>
    public static ReelSpinSequence GetSpinSequence(ReelSpinList spinList)
    {
        if (_currentThemeSpins == null) return null;

        ServerSpin spin = _currentThemeSpins._spin;
        if (spin._rsmSpinIndex < 0) return null;
        return spinList._spinDoctorList[spin._rsmSpinIndex]._sequence;
    }
    public static int[] GetMidSpinOutcomeIndexes()
    {
        ServerSpin spin = _currentThemeSpins._spin;
        return spin._rsmMidSpinOutcomeIndexes;
    }
    public static int GetNextSetOfReelIndexes(int reel)
    {
        return _currentThemeSpins._spin._reelIndexes[reel];
    }
    public static void VerifySpinWinRatio(double winRatio, bool useAltWinRatio = false)
    {
        _currentThemeSpins._spin.VerifyWinRatio(winRatio, useAltWinRatio);
    }
    public static double GetWinRatioForCurrentSequence()
    {
        return _currentThemeSpins._spin.GetRoundedWinRatioForSequence();
    }
    /// <summary>
    /// Keeps the cached theme set while it has spins or is mid-sequence; the feature set is kept on
    /// the same test, but only when the theme set was kept. Otherwise the sets are built from the
    /// supplied bytes or a pending downloaded block, and the feature set never uses supplied bytes.
    /// Finally it stores the config and checks whether more spins are needed.
    /// </summary>
    public static void LoadNextSpinsFile(PersistedData pd, SlotMachineThemeConfig themeConfig, byte[] bytes = null)
    {
        bool useThemeBank = false;
        bool useFeatureBank = false;

        string featureKey = themeConfig._serverSpinId + "_Features";

        if (!useThemeBank && bytes == null)
        {
            // A failed TryGetValue writes null into _currentThemeSpins, which is why the null
            // check below is needed.
            if (_loadedSpins.TryGetValue(themeConfig._serverSpinId, out _currentThemeSpins))
            {
                if (_currentThemeSpins.AvailableSpins() > 0 || _currentThemeSpins.InSpinSequence())
                {
                    useThemeBank = true;

                    if (_loadedSpins.TryGetValue(featureKey, out _currentFeatureSpins))
                    {
                        if(_currentFeatureSpins.AvailableSpins() > 0 || _currentFeatureSpins.InSpinSequence())
                        {
                            useFeatureBank = true;
                        }
                    }
                }
            }
        }


        if (!useThemeBank)
        {
            // With no supplied bytes and no pending block, this yields null and leaves the theme
            // without spins until a block arrives.
            _currentThemeSpins = CreateSpinSetFromBytes(themeConfig._serverSpinId, themeConfig._reelsConfig._NumReels, pd, bytes);
        }
        if (!useFeatureBank)
        {
            _currentFeatureSpins = CreateSpinSetFromBytes(featureKey, themeConfig._reelsConfig._NumReels, pd, null);
        }

        if(_currentThemeSpins == null)
        {
            FC.Debug.Log("ServerSpinsManager.LoadNextSpinsFile: failed to load spins!");
        }
        else
        {
            // SetThemeSubId and the redownload in SetIndexToBySpecialSpinTag read this config.
            _currentThemeSpins._themeConfig = themeConfig;
            FC.Debug.Log("ServerSpinsManager.LoadNextSpinsFile: loaded spins. idx=" + _currentThemeSpins._idx + ", totalSpins=" + _currentThemeSpins._cnt + ", availableSpins=" + _currentThemeSpins.AvailableSpins());
        }

        if (_currentFeatureSpins != null)
        {
            FC.Debug.Log("ServerSpinsManager.LoadNextSpinsFile: loaded feature spins. idx=" + _currentFeatureSpins._idx + ", totalSpins=" + _currentFeatureSpins._cnt + ", availableSpins=" + _currentFeatureSpins.AvailableSpins());
        }

        DownloadMoreSpins(themeConfig._serverSpinId);
    }

    /// <summary>
    /// Supplied bytes mark the set LocalFile; otherwise the pending block for themeId is consumed
    /// and the set is ServerFile. The type matters only when a new set is created. Returns null
    /// when there are no bytes or the checksum fails.
    /// </summary>
    private static ServerSpinSet CreateSpinSetFromBytes(string themeId, int numReels, PersistedData pd, byte[] bytes)
    {
        ServerSpinSet set = null;
        ServerSpinsType type = bytes != null ? ServerSpinsType.LocalFile : ServerSpinsType.ServerFile;

        if (bytes != null || _downloadedSpins.TryGetValue(themeId, out bytes))
        {
            _downloadedSpins.Remove(themeId);

            // Big-symbol reel configs are parsed with one more reel than configured, for example 6
            // instead of 5.
            if (Brain.instance._slotMachineModel._symbolCollectionManagerModel.GetReelsConfig()._useBigSymbols)
            {
                numReels++;
            }
            
            
            List<ServerSpin> res = LoadSpinsFromBytes(bytes, numReels, themeId);
            if (res != null)
            {
                if (!_loadedSpins.TryGetValue(themeId, out set))
                {
                    set = new ServerSpinSet(pd, themeId, type);
                    _loadedSpins.Add(themeId, set);
                }
                set.SetSpins(res);
                set.SetIndex(0);
            }
        }

        return set;
    }

    public static void SetThemeSubId(string subId)
    {
        // Does nothing without a theme set or when the sub id is unchanged; a change reloads the
        // sets through OnSlotMachineLoad.
        if (_currentThemeSpins == null || _currentThemeSpins._themeConfig._serverSpinSubId == subId) return;

        _currentThemeSpins._themeConfig._serverSpinSubId = subId;
        OnSlotMachineLoad(_currentThemeSpins._themeConfig);
    }

    public static void BeforeSlotMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        // Only a pre-load value; OnSlotMachineLoad overwrites it.
        _spinsForTheme = themeConfig._SpinsType != ServerSpinsType.LocalTuning;
    }
    public static void OnSlotMachineLoad(SlotMachineThemeConfig themeConfig)
    {
        // Clears both sets and any forced feature before loading, so stale spins from the previous
        // machine are never served.
        _spinsForTheme = true;
        _currentThemeSpins = null;
        _currentFeatureSpins = null;
        _forceFeature = false;

        ServerSpinsType spinsType = themeConfig._SpinsType;
        if (UseServerSpins && spinsType == ServerSpinsType.ServerFile)
        {
            LoadNextSpinsFile(DataPersister.instance._data, themeConfig);
            if (_currentThemeSpins == null)
            {
                FC.Debug.Log("ServerSpinsManager.OnSlotMachineLoad: " + themeConfig._serverSpinId + ", failed to load server spins");
            }
        }
        else if (UseServerSpins && spinsType == ServerSpinsType.LocalFile)
        {
            string file = themeConfig._serverSpinId + "0000-spins"; // technically nextSpinsFileId should be 0000
            FC.Debug.LogWarning("ServerSpinsManager.OnSlotMachineLoad: using local spins file! " + file);
            byte[] bytes = (Resources.Load(file) as TextAsset).bytes;

            LoadNextSpinsFile(DataPersister.instance._data, themeConfig, bytes);
            if (_currentThemeSpins == null)
            {
                FC.Debug.Log("ServerSpinsManager.OnSlotMachineLoad: " + themeConfig._serverSpinId + ", failed to load server spins");
            }
        }
        else
        {
            _spinsForTheme = false;
            FC.Debug.LogWarning("ServerSpinsManager.OnSlotMachineLoad: using local tuning!");
        }
    }
    /// <summary>
    /// Parameterless overload for the current machine; returns the resulting theme set, which may
    /// be null.
    /// </summary>
    public static ServerSpinSet LoadNextSpinsFile()
    {
        LoadNextSpinsFile(DataPersister.instance._data, SlotMachine.instance._themeConfig);
        return _currentThemeSpins;
    }

    public static void GetNextSpin()
    {
        if (UseServerSpins)
        {   
            if (OnBeforeGetNextSpin != null)
            {
                OnBeforeGetNextSpin();
            }

            // A feature spin is inserted only when forced and the feature set still has spins.
            // Otherwise the flag stays set and the theme set simply advances.
            if (_forceFeature && _currentFeatureSpins != null && _currentFeatureSpins.AvailableSpins() > 0)
            {
                _forceFeature = false;
                _currentFeatureSpins.NextSpin(true);

                ServerSpin featureSpin = _currentFeatureSpins._spin;
                FC.Debug.Log("ServerSpinsManager.GetNextSpin: inserted feature spin. " + _currentFeatureSpins.ToString());

                _currentThemeSpins.InsertSpin(featureSpin);
            }
            else
            {
                _currentThemeSpins.NextSpin(false);
            }


            // Checks the remaining count after every spin, so a request goes out before the block
            // runs dry.
            DownloadMoreSpins(SlotMachine.instance._themeId);
        }
    }
    public static bool InSpinSequence()
    {
        return _currentThemeSpins.InSpinSequence();
    }
    /// <summary>
    /// Returns true in every case; it moves to the next paid spin only when server spins are in
    /// use.
    /// </summary>
    public static bool NextPaidSpinForForcedWin()
    {
        if (UseServerSpins)
        {
            _currentThemeSpins.NextSpin(true);
        }
        return true;
    }
    public static void ReplayLastSpin(int idx = -1)
    {
        // -1 replays the current spin by moving the index back to that spin's own index.
        if (idx == -1) idx = _currentThemeSpins._spin._idx;
        _currentThemeSpins.SetIndex(idx);

        if(!SlotMachine.instance._simulatorSkipLogs)
        {
            FC.Debug.Log("ServerSpinsManager.ReplayLastSpin: idx=" + _currentThemeSpins._idx);
        }
    }
    /// <summary>
    /// Without server spins this always returns true. When the block is exhausted it tries loading
    /// the next one once; the result is still false if no block is pending.
    /// </summary>
    public static bool HasMoreSpins()
    {
        if (UseServerSpins)
        {
            if (!HasSpinsForTheme)
            {
                FC.Debug.Log("ServerSpinsManager.HasMoreSpins: no more spins in block, loading next one");
                LoadNextSpinsFile();
            }
            return HasSpinsForTheme;
        }
        else return true;
    }
    private static void OnSlotMachineUnload(UiManagerSlotMachine ui)
    {
        _waitingOnSpins = false;
    }
    public static int GetCurrentSpinIdx()
    {
        return _currentThemeSpins._spin._idx;
    }
    public static string GetCurrentSpinIdxDescription()
    {
        if (UseServerSpins) return _currentThemeSpins.ToString();
        else return null;
    }
  
    /// <summary>
    /// An index that leaves HasSpinsForTheme false, such as one at or past _cnt with no chained
    /// follow-up, is logged and reverted to the previous index.
    /// </summary>
    public static void SetIndex(int index)
    {
        if (UseServerSpins)
        {
            int prevIdx = _currentThemeSpins._idx;
            _currentThemeSpins.SetIndex(index);
            if (!HasSpinsForTheme)
            {
                FC.Debug.LogError("Invalid index! We have " + _currentThemeSpins._spins.Count + " for this theme. Reverting to old position.");
                _currentThemeSpins.SetIndex(prevIdx);
            }
            FC.Debug.Log("ServerSpinsManager.SetIndex: index=" + index + ", spin=" + _currentThemeSpins._spin);
        }
    }
    public static void AddToIndex(int count)
    {
        SetIndex(_currentThemeSpins._idx + count);
    }

    // download new spins
    private static void DownloadMoreSpins(string themeId)
    {
        int spins = _currentThemeSpins == null ? 0 : _currentThemeSpins.AvailableSpins();

        if (_needSpinsThemeId.IsNotEmpty() && themeId.IsNotEmpty() && _needSpinsThemeId == themeId)
        {
            if (!SlotMachine.instance._gameplaySimulator) FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: already requested new spins! " + _needSpinsThemeId);

            if (!RemoteSaves.instance._saving)
            {
                DataPersister.instance.SaveData(true, false, false);
            }

            if (spins == 0) _waitingOnSpins = true;

            return;
        }

        int minSpins = RemoteSaves._server == RemoteSaves.ServerType.Dev ? MIN_SPINS_DEV : MIN_SPINS_PROD;
        if (spins <= minSpins)
        {
            if (_downloadedSpins.ContainsKey(themeId)) return; // already have the next block

            _needSpinsThemeId = themeId;
            
            if (spins == 0)
            {
                _waitingOnSpins = true;
                FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: no spins available, downloading more now! " + _needSpinsThemeId);
            }
            else
            {
                FC.Debug.Log("ServerSpinsManager.DownloadMoreSpins: minimum spins available (" + spins + "), downloading more now! " + _needSpinsThemeId);
            }

            DataPersister.instance.SaveData(true, false, false);
        }
        else
        {
            _needSpinsThemeId = null;
            _waitingOnSpins = false;
        }
    }
    internal static string RequestedThemeSpins()
    {
        return _needSpinsThemeId;
    }
    internal static void OnNewThemeUnlocked(string themeId)
    {
        // A pending "all" request is never narrowed. Otherwise the unlocked theme becomes pending
        // unless its block is already downloaded.
        if (_needSpinsThemeId.IsEmpty() || _needSpinsThemeId != "all")
        {
            if (!_downloadedSpins.ContainsKey(themeId)) _needSpinsThemeId = themeId;
        }
    }
    internal static void SpinsReceived(Dictionary<string, string> spins)
    {
        // Receiving any response satisfies an "all" request.
        if (_needSpinsThemeId == "all") _needSpinsThemeId = null;

        foreach (var pair in spins)
        {
            string themeId = pair.Key;
            // Values are Base64 text, and each decoded block overwrites any pending block for the
            // same theme.
            byte[] bytes = pair.Value.Base64DecodeIntoBytes();
            _downloadedSpins[themeId] = bytes;
            if (themeId == _needSpinsThemeId) _needSpinsThemeId = null;
            FC.Debug.Log("ServerSpinsManager.SpinsReceived: " + themeId + ", bytes=" + bytes.Length);
        }

        if (_waitingOnSpins)
        {
            _waitingOnSpins = false;
            var dlg = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadingTuningData);
            if (dlg != null) dlg.HideImmediately();

            // Reloads for the current machine, so a theme that ran out of spins resumes with the
            // new block.
            LoadNextSpinsFile(DataPersister.instance._data, SlotMachine.instance._themeConfig);
        }
    }

    /// <summary>
    /// Joins the current spin's reel stop bytes with dashes; for example, bytes 3, 0 and 12 give
    /// "3-0-12". Returns an empty string when there is no spin or no indexes.
    /// </summary>
    public static string GetCurrentSpinReelIndexes()
    {
        if (_currentThemeSpins == null || _currentThemeSpins._spin == null)
        {
            return string.Empty;
        }

        byte[] i = _currentThemeSpins._spin._reelIndexes;

        if (i == null)
        {
            return string.Empty;
        }

        int size = i.Length;
        System.String[] result = new System.String[size];

        for (int lp = 0; lp < size; lp++)
        {
            result[lp] = i[lp].ToString();
        }

        return String.Join("-", result);
    }

    public static void AddDebugSpin(ServerSpin spin)
    {
        _currentThemeSpins.AddDebugSpin(spin);
    }
}
