using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class DataPersister
{
    public static bool _isAdmin = false;
    public static int _clientGameVersionOverride;

    public static HashSet<string> _adminSnIds = new HashSet<string>()
    {
        "10000000000000001"
    };

    public static HashSet<string> _adminDeviceIds = new HashSet<string>()
    {
        "a-f691f9de-1ba9-4f27-9a95-99ed8ee742b0", //Amazon:	EU 7354 (8 GB)	Amazon Fire HD 8 2015	Fire OS 5.3.5.2 (fordhrheu) (API 22)	1280 x 800 pixels	92	DPI
        "a-1d5ce979-e244-4d0e-9d04-77ba4900d73f",   // Amazon: NA 9014 (Prime) (32GB)  Amazon    KFFOWI	Fire OS 6.3  (fordhrna) (API 23) 2000 x 1200	pixels	240 DPI 
        "i-13575D5C-3F82-49C1-ACB2-AA7D4451EC82", //Apple  EU iPad Mini 2    iPad4,5 (8GB)
        "i-656A7AE7-34F7-4626-96D9-ABBFB03C29AB", //Apple  EU iPad Air 2     iPad5,3 (16GB)
        "i-C106BC16-9BA1-4496-9E16-56D74BA33076", //Apple  EU iPad Air 2     iPad5,3 (16GB)
        "i-86BFE06B-C205-4A16-B6C2-27B4E13654D8", //Apple  EU iPad Air 2     iPad5,3 (16GB)
        "i-960A0109-F6E6-449D-89DD-71ABEF7B5D2E", //Apple  EU iPad Air 2     iPad5,3 (128GB)
        "i-8E637555-ECA7-497A-B85C-5B95D8CEBE43", //Apple  EU iPad Air 3A    iPad6,3 (64GB)
        "i-FF51EF8A-EFB8-48BC-B0D4-BBD3F3366089", //Apple  EU iPad Pro 2     iPad7,6 (64GB)
        "a-6c3f10fd-4be9-4481-a7be-e716c0e8f7de", //Amazon	NA Echo Show (first generation)	KFGAWI	Fire OS 5.3.7.4 (yukon) (API 22)	1024 x 600 pixels	160 DPI
        "a-d5e7a79e-fcd3-4c31-ab9c-9ef0fb797e18", //Amazon	NA Echo Show (first generation)	KFGAWI	Fire OS 5.3.7.4 (yukon) (API 22)	1024 x 600 pixels	160 DPI
        "i-EF25DC7D-E906-4F37-B53C-7750ABD7558C", //Apple	iPad Air 2	iPad5,3	(16GB)
        "a-47d772a1-2752-4705-8205-2be956f1f91d", // Amazon (NA) Fire HD 8 7353 2015 Fire OS 5.3.5.2 (fordhrna) (API 22)	1280 x 800 pixels	92 DPI
        "i-FE21EFFC-3532-401F-AF1A-EDF6EB695B54", // Apple iPad Air 2	iPad5,3	(128GB)
        "i-8AD58B6A-EA1E-4A5A-91D5-3E24BBAA6297",  // Apple iPad Air 2	iPad5,3	(16GB)
        "a-60df68d7-807e-4675-b9a6-56d565943858",  // Amazon (NA) Fire HD 8 7353 2015 Fire OS 5.3.5.2 (fordhrna) (API 22)	1280 x 800 pixels	92 DPI
        "a-46287237-a66e-479d-a097-3e581074faeb", // Amazon EU	KFKAWI	Fire OS 6.3.0.1 (sloane) (API 23)	1280 x 800 pixels	50 DPI
        "i-67E09F89-04AB-480A-9959-1159D21D9AD4", //Apple    EU         iPad Pro          iPad6,3 (128GB)
        "i-CB6390C5-3FEF-4EB3-81A5-CB5FAD733F7A", //Apple    EU         iPad Air          iPad5,3 (16GB)
        "i-DBCF1131-A324-46D7-A1A5-0A3DAD3918C6", //Apple    EU         iPad Air 2        iPad5,3 (16GB)
        "a-cf01db5f-44a3-4d92-b3e2-e9ad2744301e", //Amazon	EU 7354 (8 GB)	Amazon Fire HD 8 2015	Fire OS 5.3.5.2 (fordhrheu) (API 22)	1280 x 800 pixels	59	DPI
        "i-0039D501-9B04-47C1-8F9D-233CEF37307B", //Apple    EU    (US Account)     iPad Pro          iPad6,3 (128GB)
        "i-9E2A8403-A08C-431E-AE1B-11977BBE0326", //Apple	US	iPhone X	iPhone10,6	(256GB)
        "a-284f3449-28dd-4d05-8950-daf3d4974d42", //Amazon NA	Amazon Fire HD 8	7353 (16 GB)	2015	Fire OS 5.3.5	1280 x 800	92	DPI	Fire OS 5.3.5 (API 22)
        "i-2DD22A06-B31C-4441-BCF7-9A692D0C6DB3",  // Apple	iPhone 7 Plus	iPhone9,2	(256GB)
        "i-0167E98E-83CB-4D01-A6B5-C067056D99D4",  // Apple	iPhone 7 Plus	iPhone9,2
        "i-157D57A3-0BDC-4E0D-9346-5443D31EF99B",  // Apple	iPad 4	iPad3,5	(32GB)	NA Device made in Japan
        "i-DEA257C9-C9E3-42AD-A227-4BCB503B742B",  // Apple	iPhone X	iPhone10,3	(256GB)
        "i-E3596A83-85AA-4F84-B387-E1994A875A98",   // Apple	iPhone X	iPhone10,3	(256GB)
        "a-4a527272-34f9-4251-9886-3d070c604d9a", //Amazon EU    Amazon Fire HD 8 7353 2015 Fire OS 5.3.5.2 (fordhrna) (API 22)	1280 x 800 pixels	240 DPI
        "i-EC1BE235-BB5C-442F-B272-77EE929E473B", //Apple NA    iPhone 7    iPhone9,3
        "i-0E266ED5-2453-4E8C-A7E2-7FAB6FC27E3E", // Apple  NA	iPad Pro 9.7 (Gen 1)  iPad6,3 (32GB)
        "a-6f193414-6c90-4747-baf7-0b1f17d9df7c",  //Amazon (EU) Amazon Fire HD 10 7369 2017 Fire OS 5.6.0.2 (ford) (API 25) 1920 x 1200 pixels   240 DPI
        "i-662D5A85-1706-4C4E-85F1-534E620CBEC0", //Apple - NA - iPhone 7 - iPhone9,3
        "a-42185432-f0f9-4b6a-97d8-277e46d2cf09",  //	Amazon Norway	Amazon Fire 7 (7th gen)	KFSAWI	Fire OS 6.3.0.1 (ziyi) (API 23)	1024 x 600 pixels	170 DPI
        "a-8f319e54-bc80-47e4-a19d-65934da199e3", // Amazon (EU) Fire HD 8 2015  Fire OS 5.3.5.2 (fordhrheu) (API 22)	1280 x 800 pixels	59	DPI
        "a-d8faccfa-e989-4dfc-ad95-68c1711bd38b",  // Amazon NA	Amazon Fire HD 8	2015 (16 GB)	7353	Kindle Fire 5.3.7.4 (17450061200) 1280 x 800 pixels	240 DPI
        "a-7e5bdcdd-2c6e-48d8-a47c-dd526596b87d",  // Amazon EU	Fire HD 7	 2015 (16 GB)	7355	Kindle 5.3.4.7 (631143120) 1024 x 600 pixels	170 DPI
        "i-EFF79BEA-E791-4F5F-B862-4F9F47883F7A",  // Apple	iPad Mini 4	iPad5,1 (16gb)
        "a-653424ee-0d70-4fad-9b1b-b8c15a535b8d",  // Amazon EU	Amazon Fire HD 8 2015 Fire OS 5.3.5.2 (fordhrheu) (API 22)	1280 x 800 pixels	59 DPI
        "i-FBF415C3-187B-48A6-BA1A-78FC3AEF9124",  // Apple iPhone 7 Plus	iPhone  9,2 Physical device   Black   (32GB)
        "i-8F96B018-A36E-45E9-AC7F-E9107BC6B614",  // Apple iPhone X	iPhone10,3  Black (256 GB)
        "a-543d3e73-f985-42df-81b2-9342721ec47d", // Amazon EU	Amazon Fire HD 8 (16 GB)
        "a-bfe40a9d-793b-4d24-9c21-fa16c36a145c" //Samsung Android 4900 × 2560
    };

    public PersistedData _data;
    public PersistedDataLog _log;
    public bool _loadedData;
    private const float SAVE_FREQUENCY = 30;
    private string _json;
    public static DataPersister instance;
    public float _cloudSyncLastTime;
    public int _cloudSyncCount;
    private float _nextServerSaveTime;
    public bool _allowSaves;

    public DataPersister()
    {
        instance = this;
    }

    public static bool IsAdmin
    {
        // Admin also requires the option to be allowed in OptionsScreen; the setter changes only
        // the stored flag.
        get { return OptionsScreen._allowAdmin && _isAdmin; }
        set { _isAdmin = value; }
    }

    public string _FirstName
    {
        get
        {
            if (_log != null)
            {
                if (!string.IsNullOrEmpty(_log.firstName))
                {
                    return _log.firstName;

                }
            }
            return null;
        }
    }
    public string _FacebookUserId
    {
        get
        {
            return _data.fbUserId;
        }
        set
        {
            FC.Debug.Log("Facebook: setting fb user id to " + (value ?? "null"));

            if (value.IsNotEmpty())
            {
                // Once an id is set, the minimum time marks the next Facebook connection time as
                // already reached.
                _log.fbConxNextTime = DateTime.MinValue; //dont query the graph again
                if (_adminSnIds.Contains(value))
                {
                    _isAdmin = true;
                }
            }
            _data.fbUserId = value;

            //Service registration 
            if (value.IsNotEmpty())
            {
                TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
                {
                    sub1 = TrackingEventSub1.fb_connect,
                    cnt = 1
                }, true);

                RemoteSaves.instance.RegisterSocialNetworkId(_data.fbUserId, SocialNetworkType.Facebook, RegisterSocialNetworkIdCallback);
            }
        }
    }

    void RegisterSocialNetworkIdCallback(RemoteSaves.RegisterSocialNetworkResponse response)
    {
        switch (response)
        {
            case RemoteSaves.RegisterSocialNetworkResponse.FoundExistingGuid:
                break;

            case RemoteSaves.RegisterSocialNetworkResponse.RegisteredGuid:
                FC.Debug.Log("OnFbConnected: registered our current guid");
                SocialNetworkFacebook.GiveConnectReward();
                break;

            case RemoteSaves.RegisterSocialNetworkResponse.Error:
                FC.Debug.LogError("OnFbConnected: error");
                break;
        }
    }

    static int _safetyCounter;

    public void Update()
    {
        _safetyCounter = 0;
    }

    private event Action<PersistedData> _onDataLoaded;

    public void AddOnDataLoadedCallback(Action<PersistedData> cb)
    {
        // Removing the callback before adding it keeps it to one subscription, so registering
        // twice does not cause it to be called twice.
        _onDataLoaded -= cb;
        _onDataLoaded += cb;
        // Update resets this counter every frame. Fifty registrations within one frame are treated
        // as a runaway registration loop.
        _safetyCounter++;

        if (_safetyCounter >= 50)
        {
            _safetyCounter = 0;
            throw new Exception("AddOnDataLoadedCallback infinite loop detected.");
        }

        // A late subscriber is called right away with data that is already loaded, so it does not
        // wait for a load that has already happened.
        if (_loadedData)
        {
            cb(_data);
        }
    }

    public void RemoveOnDataLoadedCallback(Action<PersistedData> cb)
    {
        _onDataLoaded -= cb;
    }

    public void Start()
    {
        bool success = false;
        string errorMessage;

        string crashDump = null;
        int memoryWarningsInLastSession = 0;

        success = TryLoadingLogFile(out errorMessage);
        if (!success)
        {
            //failed to find save file the first time we are running on the app
            //so lets try to load from old/incorrect space in case migration didn't work correctly
            if (AndroidSaveLocationFix.Fix())
            {
                success = TryLoadingLogFile(out errorMessage);
            }
        }

        // Checksums are always run at startup. The mismatch upload below never runs while this
        // stays true.
        var gameVersionMisMatch = true;

        if (success)
        {
            //set up any one time stuff from log before loading data file and running OnDataLoaded
            {
                // The log is used here before the null check further down; success means
                // TryLoadingLogFile returned a non-null log.
                memoryWarningsInLastSession = _log.memoryWarnings;
                if (memoryWarningsInLastSession > 0)
                {
                    FC.Debug.Log("Startup: detected memory warnings in last run: " + _log.memoryWarnings);
                    TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.warning)
                    {
                        sub1 = TrackingEventSub1.memory_warning_startup,
                        cnt = memoryWarningsInLastSession,
                        txt_val = Brain.instance.GetMemoryDebugMessage(),
                    }, true);
                    _log.memoryWarnings = 0;
                }

                if (_log != null)
                {
                    // The crash file is created on every startup and deleted elsewhere on a clean
                    // exit, so finding it here means the last run ended uncleanly.
                    if (HasCrashFile())
                    {
                        _log.crashes++;
                        FC.Debug.Log("Startup: detected crash in last run");
                        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.error)
                        {
                            sub1 = TrackingEventSub1.app_crash,
                            cnt = memoryWarningsInLastSession,
                        }, true);
                        // The previous run's log is captured now and uploaded only after _data and
                        // _log are final, so the report can include the crash total.
                        crashDump = FC.Debug.GetLastLog();
                    }
                }

                ToolTipShowDataManager.OnDataLoaded(_log);

                if (!gameVersionMisMatch)
                {
                    RemoteSaves.instance.UploadUserError("LoadChecksum",
                        string.Format("Load checksum was disabled. oldVersion({0}) newVersion({1})",
                            _log.version, 146
                            ), false);
                }

                success = TryLoadingDataFile<PersistedData>(_log.fileId, out _data, out errorMessage, null, gameVersionMisMatch);
                if (!success)
                {
                    if (errorMessage != null)
                    {
                        RemoteSaves.instance.UploadUserError("LoadSave", errorMessage, false);
                    }
                }
            }
        }

        if (!success)
        {
            //start by first assuming that no save files exist
            _log = new PersistedDataLog();

            //then check all save files for the biggest numActions and assume that that's the best save
            FC.Debug.Log("loading all possible data files to check for best one.");
            // Fallback when the log or its named save is unusable: all five slots are scanned, and
            // the one with the most actions is kept. A slot with 0 actions is never chosen.
            int maximumNumActions = 0;
            PersistedData candidateData = null;

            // A successful load replaces _data each time, so the best candidate is kept separately
            // and put back after the loop.
            for (int i = 0; i < 5; i++)
            {
                success = TryLoadingDataFile(i, out _data, out errorMessage, null, gameVersionMisMatch);
                if (success)
                {
                    if (_data.numActions > maximumNumActions)
                    {
                        candidateData = _data;
                        maximumNumActions = _data.numActions;

                        _log.fileId = i;
                    }
                }
            }

            if (candidateData != null)
            {
                _data = candidateData;
                FC.Debug.Log(string.Format("found a working data file: level({0}) xp({1}) numActions({2})", _data.xpLevel, _data.xpAmount, _data.numActions));
                success = true;
            }
            else
            {
                FC.Debug.Log("no saved data found!");
            }
        }

        if (success)
        {
            FC.Debug.Log("complete success. loaded: " + GetFilename(_log.fileId));
            // Saves from client versions 1 to 111 get their tooltip data set up again; 0 means the
            // version is not set.
            if (_data.clientGameVersion > 0 && _data.clientGameVersion < 112 /* short code version */)
            {
                ToolTipShowDataManager.SetupNewData(_log);
            }
            // Stamps the current version, so later loads use the checksum-prefixed file format.
            _log.version = 146;
        }
        else
        {
            SetupNewData();
        }

        // upload saved log dump from previous run?
        if (crashDump.IsNotEmpty())
        {
            var logSb = new StringBuilder();
            logSb.AppendLine("===================================================");
            logSb.AppendLine(HelperMethods.GetClientDebugInfo());
            logSb.AppendLine("===================================================\n");
            logSb.AppendLine(crashDump);
            logSb.AppendLine("CRASH/OOM DETECTED! " + "memoryWarningsInLastSession=" + memoryWarningsInLastSession + " crashesTotal=" + _log.crashes);
            RemoteSaves.instance.UploadLogDump(logSb.ToString(), RemoteSaves.LogDumpType.StartupCrash, "startup crash");
            FC.Debug.Log("Startup: uploaded last log. size=" + logSb.Length + " memoryWarningsInLastSession=" + memoryWarningsInLastSession + " crashesTotal=" + _log.crashes);
        }

        //create crash file that reveals an unclean exit on the next startup
        TouchCrashFile();

        //do stuff that needs to be done when _data is in its final form
        OnDataLoaded(true);
    }

    /// expectedRandomId = the randid that should be stored in the loaded save json, or -1 for any
    public IEnumerator ReplaceDataWithDownloadedSave(string json, string newGuid, int expectedRandomId, Action cb = null)
    {
        FC.Debug.Log("ReplaceDataWithDownloadedSave: starting, showing loading screen");
        UiManager.instance.ShowBackToLobbyLoading("CloudSync");
        yield return 1;

        _cloudSyncCount += 1;
        _cloudSyncLastTime = Time.time;

        string workingJson = null;

        bool success = false;
        string errorMessage = null;

        //backup working json
        if (_json.IsEmpty())
        {
            WriteData(false, true, false);
        }

        if (_json.IsEmpty())
        {
            FC.Debug.LogError("ReplaceDataWithDownloadedSave _json IS STILL NULL!");
        }
        else
        {
            // A separate copy is taken because TryLoadingDataFile overwrites _json while it loads
            // the downloaded save.
            workingJson = string.Copy(_json);
        }

        //do data load
        if (json != null && json != "null" && json != string.Empty)
        {
            success = TryLoadingDataFile(-1, out _data, out errorMessage, json, true, expectedRandomId);
        }

        if (!success)
        {
            if (errorMessage != null)
            {
                FC.Debug.LogError(errorMessage);
                RemoteSaves.instance.UploadUserError("LoadSave", errorMessage, false);
            }

            FC.Debug.Log("error loading downloaded save:");
            FC.Debug.Log(errorMessage);

            //try loading back the working data
            bool loaded = !workingJson.IsEmpty() && TryLoadingDataFile(-1, out _data, out errorMessage, workingJson.GetValidatingMessageHash() + workingJson, true, 0);
            if (!loaded)
            {
                if (errorMessage != null)
                {
                    RemoteSaves.instance.UploadUserError("LoadSave", errorMessage, false);
                }
                FC.Debug.Log("error loading 'working' json too. creating new data. error: " + errorMessage); //not bothering to log this error to ua

                SetupNewData();
                success = true;
            }
            else
            {
                FC.Debug.Log("################ reverted to 'working' json #####################");
                // The restored data takes the new guid. A null guid becomes an empty string so the
                // guid is never left null.
                _data.guid = newGuid; //for some reason sometimes the guid gets lost
                if (_data.guid == null)
                {
                    _data.guid = string.Empty;
                }
                success = true;
            }
        }
        else
        {
            FC.Debug.Log("loaded ##remote## save successfully");
            // A remote save belongs to a different guid, so local log state such as the slot,
            // version and tooltips is reset.
            SetupNewDataLog(); //reset the data log because we have a completely different guid now
            _log.seenAgeGateScreen = true; // instant expire the age gate screen
        }

        FC.Debug.Log("ReplaceDataWithDownloadedSave: OnDataLoaded start");

        OnDataLoaded(false);

        FC.Debug.Log("ReplaceDataWithDownloadedSave: OnDataLoaded end");

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, success ? TrackingEventType.success : TrackingEventType.fail)
        {
            sub1 = TrackingEventSub1.cloud_sync,
            sub6 = success ? TrackingEventSub6.success.ToString() : TrackingEventSub6.fail.ToString(),
            val = 1,
            cnt = 1,
            txt_val = UiManager.instance.GetCloudSyncSaveInfoString("loaded save")
        }, true);

        if (cb != null) cb();

        // Make sure #1:
        // Force a tuning data download
        TuningDataManager.instance._tuningDataDownloaded = false;

        // Make sure #2:
        // Since the most recent spin id gets downloaded as part of tuning data,
        // and the current save has been overwritten, we better reset the "spins needed"
        // theme.
        ServerSpinsManager.ResetNeedSpinsThemeId();

        // The replaced save is uploaded immediately, but it is not written to disk.
        SaveToServer(true, false, true);
    }



    /// Loads the action log file that doesn't get tampered with
    private bool TryLoadingLogFile(out string errMsg)
    {
        _log = LoadFromFile<PersistedDataLog>(GetLogFilename(), out errMsg, false);
        return _log != null;
    }



    public T LoadFromFile<T>(string path, out string errMsg, bool isEncryptedMessage) where T : class
    {
        var success = false;
        errMsg = null;
        T data = null;


        if (System.IO.File.Exists(path))
        {
            // The reader is closed only if ReadToEnd does not throw.
            var sr = new System.IO.StreamReader(path);
            var fileContents = sr.ReadToEnd();
            sr.Close();

            if (fileContents.Length > 0)
            {
                try
                {
                    if (isEncryptedMessage)
                    {
                        // Files can be stored as an encrypted message or as plain JSON. Both
                        // result in null data with an error message if the file cannot be read.
                        data = EncryptedMessage.DecryptMessageV2<T>(fileContents, false);
                    }
                    else
                    {
                        data = JsonFx.Json.JsonReader.Deserialize<T>(fileContents);
                    }
                }
                catch (Exception e)
                {
                    success = false;
                    FC.Debug.Log(e.ToString());
                    FC.Debug.Log(fileContents);
                    errMsg = "failed parsing input file json: JsonFx exception: " + e.Message + ", " + path + " => " + fileContents;
                }

                if (data == null)
                {
                    success = false;
                    FC.Debug.Log(fileContents);
                    errMsg = "failed parsing input file json: input is null: " + path + " => " + fileContents;
                }
                else
                {
                    success = true;
                }
            }
            else
            {
                success = false;
                errMsg = "read data from input file but it was empty: " + path;
            }
        }
        else
        {
            success = false;
            errMsg = "no saved input file data: " + path;
        }

        if (!success && errMsg != null)
        {
            FC.Debug.LogWarning(errMsg);
        }

        return data;
    }

    /// Loads the main user data file
    private bool TryLoadingDataFile<T>(int fileId, out T data, out string errMsg, string json = null, bool runChecksum = true, int expectedRandomId = 0) where T : PersistedDataSaveFile
    {
        bool success = true;
        errMsg = null;
        data = null;

        string expectedHash = null;

        if (json != null && json != "null" && json != string.Empty)
        {
            _json = json;
            // A caller-supplied save carries its 12-character checksum as a prefix; the remainder
            // is the JSON that gets parsed and validated.
            expectedHash = json.Substring(0, 12);
            _json = json.Substring(12);
        }
        else
        {
            string filename = GetFilename(fileId);
            if (System.IO.File.Exists(filename))
            {
                if (typeof (T) == typeof(PersistedData))
                {
                    // Log version 0 means a new or unknown log, so the prefixed format is tried
                    // first; versions 1 to 62 go straight to the plain-JSON read below.
                    if (_log.version == 0 || _log.version >= 63)
                    {
                        try
                        {
                            var sr = new System.IO.StreamReader(filename);
                            var hashBuffer = new char[12];
                            // On-disk saves use the same layout: 12 hash characters, then the
                            // JSON, as written by WriteToDisk with a hash argument.
                            sr.ReadBlock(hashBuffer, 0, 12);
                            expectedHash = new string(hashBuffer);
                            _json = sr.ReadToEnd();
                            sr.Close();

                            // With a version 0 log, JSON that does not begin with the hash field
                            // is taken as a plain-JSON file, and the whole file is reread below.
                            if (_log.version == 0 && !_json.StartsWith("{\"hash\":"))
                            {
                                FC.Debug.Log("No checksum in json, log version 0");
                                success = false;
                            }
                        }
                        catch (Exception e)
                        {
                            if (_log.version == 0)
                                success = false;
                            else
                                FC.Debug.LogError(string.Format("Could not read checksum+json from save file. {0} {1}", e.GetType(), e.Message));
                        }
                    }
                    else success = false;

                    // Fallback for plain-JSON saves: the whole file is reread as JSON and
                    // expectedHash is cleared, so the embedded data.hash check is used instead of
                    // the prefix.
                    if (!success)
                    {
                        // try the old version
                        success = true;
                        expectedHash = null;

                        var sr2 = new System.IO.StreamReader(filename);
                        _json = sr2.ReadToEnd();
                        sr2.Close();
                    }
                }
                else
                {
                    var sr = new System.IO.StreamReader(filename);
                    _json = sr.ReadToEnd();
                    sr.Close();
                }
            }
            else
            {
                success = false;
            }
        }

        if (success && _json.Length > 0)
        {
            try
            {
                data = JsonFx.Json.JsonReader.Deserialize<T>(_json);
            }
            catch (Exception e)
            {
                success = false;
                FC.Debug.Log(e.ToString());
                errMsg = string.Format("failed parsing json: JsonFx exception: {0}, {1}", e.Message, _json);
            }


            if (data == null)
            {
                success = false;
                errMsg = "failed parsing json: data is null: " + _json;
            }
            else if (expectedHash.IsEmpty() && string.IsNullOrEmpty(data.hash))
            {
                success = false;
                errMsg = "failed parsing json: data.hash is null or empty: " + _json;
                // triggered by loading an empty character set during tuning data loading
            }
            else
            {
                success = true;
                FC.Debug.Log(string.Format("loaded data successfully: ({0})", data.GetSaveInfo()));
            }
        }
        else
        {
            success = false;
            errMsg = "read data from data file but it was empty";
        }

        if (success)
        {
            if (runChecksum)
            {
                // A prefix hash is checked against the raw JSON text; otherwise the data checks
                // its own embedded hash together with the expected random id.
                if (expectedHash.IsNotEmpty())
                {
                    if (!ValidatingMessage.ValidateMessage(_json, expectedHash))
                    {
                        errMsg = string.Format("failed validation: json({0}) ### checksum({1})",
                            _json, expectedHash);
                        success = false;
                    }
                }
                else if (!data.ValidateMessage(expectedRandomId))
                {
                    errMsg = string.Format("failed validation: json({0}) ### hash({1}) ### rid({2})",
                        _json, data.GetHashMessage(), expectedRandomId);
                    success = false;
                }
            }

            // A save with a null or empty guid is rejected even when it parsed and validated,
            // because WriteData refuses to write while the guid is empty.
            if (data.GetGuid() == null || data.GetGuid() == string.Empty)
            {
                errMsg = "loaded save succesfully but the guid was null so not going to use it.";
                success = false;
            }
        }

        return success;
    }

    public void OnDataLoaded(bool doSave)
    {
        // OnDataLoaded resets defaults on every load, from either disk or the cloud. Each null
        // collection gets an empty one here so that later code can use it without null checks.
        DataPersister._clientGameVersionOverride = 0;

        _data.timedActivityCounts = null;

        // Admin status is worked out again from the device id or the linked social id. An admin
        // flag left over from a previous save does not survive a reload.
        if (_adminDeviceIds.Contains(HelperMethods.DeviceId) ||
            (_FacebookUserId.IsNotEmpty() && _adminSnIds.Contains(_FacebookUserId)))
        {
            _isAdmin = true;
        }
        else
        {
            _isAdmin = false;
        }
        Brain.instance._pd = _data;

        if (_data.guid == null)
        {
            _data.guid = string.Empty;
        }

        if (_data.unlockedMachines == null)
        {
            _data.unlockedMachines = new HashSet< string >();
        }

        if (_data.questProgress == null)
        {
            _data.questProgress = new Dictionary<string, ObscuredDouble>();
        }

        if (_data.cardData == null)
        {
            _data.cardData = new List<int[]>();
        }
        if (_data._dailyChallengeCollected == null)
        {
            _data._dailyChallengeCollected = new HashSet<string>();
        }
        if (_data._dailyChallengeProgress == null)
        {
            _data._dailyChallengeProgress = new Dictionary<string, double>();
        }
        if (_data._dateStore == null)
        {
            _data._dateStore = new Dictionary<string, DateTime>();
        }
        if (_data.passivePromoActions == null)
        {
            _data.passivePromoActions = new List< PromoAction >();
        }
        if (string.IsNullOrEmpty(_data.lastPlayedQuestTheme))
        {
            _data.lastPlayedQuestTheme = ThemeManager.defaultTheme;
        }

        if (GameSettings.instance._allThemesUnlocked)
        {
            _data.unlockedMachines.Clear();
        }

        FixUser.RemovePurchasedSkuPrefixes(_data);
        FixUser.ResetFreeSpins(_data);

        if (_data.iapReceipts == null)
        {
            _data.iapReceipts = new List< string >(100);
        }

        //remove from the game the symmetric sku prefix if used
        if (_data.owedSkus != null && _data.owedSkus.Count > 0)
        {
            if (!string.IsNullOrEmpty(Managers._symmetricSkuPrefix))
            {
                var ns = new HashSet< string >();
                foreach (var sku in _data.owedSkus)
                {
                    ns.Add(sku.Replace(Managers._symmetricSkuPrefix, string.Empty));
                }
                _data.owedSkus = ns;
            }

            if (!string.IsNullOrEmpty(Managers.skuPrefix))
            {
                var ns = new HashSet< string >();
                foreach (var sku in _data.owedSkus)
                {
                    var s = sku.Replace(Managers.skuPrefix, string.Empty);
                    //put skuprefix back in its original spot
                    s = string.Format("{0}{1}", Managers.skuPrefix, s);
                    ns.Add(s);
                }
                _data.owedSkus = ns;
            }
        }

        //uataracer start theme
        if (_data.uaTheme.IsNotEmpty())
        {
            // The start theme is applied only once: it fills startThemes when that list is empty,
            // then clears uaTheme. Both start themes are unlocked.
            if (_data.startThemes == null || _data.startThemes.Count == 0)
            {
                _data.startThemes = new List< string > {ThemeManager.defaultTheme, _data.uaTheme};
                _data.uaTheme = null;

                for (int i = 0; i < 2; i++)
                {
                    if (!_data.unlockedMachines.Contains(_data.startThemes[i]))
                    {
                        FC.Debug.Log("DataPersister.OnDataLoaded: unlocking theme " + _data.startThemes[i]);
                        _data.unlockedMachines.Add(_data.startThemes[i]);
                    }
                }
            }
        }

        PersistedDataChangeInfoSetAppVersion.Commit(_data);

        RemoteSaves.instance.SetServerType((RemoteSaves.ServerType)_log.serverTypeOverride);

        FC.Debug.Log("OnDataLoaded: _onDataLoaded start");

        // this is reading the data from low to high priority.  (i.e. the high priority's OnDataLoaded will get called last)so we want to set high
        // priority's properties last
        if (_onDataLoaded != null)
            _onDataLoaded(_data);

        FC.Debug.Log("OnDataLoaded: _onDataLoaded end");

        // Saves are allowed only after all listeners have seen the data, so nothing is written
        // while the data is half set up.
        _allowSaves = true;

        if (doSave)
        {
            SaveToServer(true, false, false);
        }

        FC.Debug.Log("OnDataLoaded done");

        // Set last. Callbacks added during the listener calls above are not run immediately,
        // because they are already fired through the event.
        _loadedData = true;
    }

    public static int GetPlatform()
    {
        return 2;
    }

    /// A brand new PersistedData, previously saved PersistedData and PersistedLog data are all wiped out
    public void SetupNewData()
    {
        FC.Debug.Log("SetupNewData");

        _data = PersistedData.SetupNewData();

        SetupNewDataLog();
    }

    public void SetupNewDataLog()
    {
        _log = new PersistedDataLog();
        _log.version = 146;
        _log.fbConxNextTime = DateTime.UtcNow;
        _log.seenAgeGateScreen = false;
        ToolTipShowDataManager.SetupNewData(_log);
    }

    string GetFilename(int id)
    {
        // The file names end in .exe, but the files hold JSON text. CopySaves and DeleteSaveFiles
        // depend on these names.
        return String.Format("{0}/Save_{1}.exe", Application.persistentDataPath, id);
    }

    string GetLogFilename()
    {
        return String.Format("{0}/Save_Log.exe", Application.persistentDataPath);
    }

    string GetLastSaveResponseFilename()
    {
        return String.Format("{0}/Cache.exe", Application.persistentDataPath);
    }

    string GetCrashFilename()
    {
        return String.Format("{0}/Crash.exe", Application.persistentDataPath);
    }

    public void WriteData(bool forceUploadSave = false, bool writeData = true,
        bool forceGetTuningData = false)
        // writes the log and, if writeData, the data; uploads when forced or enough time passed.
        // maintains the "circular buffer" logic where several files are used to store application
        // state in case something bad happens while writing
    {
        // Saving is skipped until the UI exists, data has loaded, a guid is present, no newer save
        // is being fetched, and saves are allowed. Otherwise a half-ready state could overwrite a
        // good save.
        if (UiManager.instance == null)
        {
            return;
        }
        if (!_loadedData)
        {
            return;
        }
        if (_data == null || _data.guid == null || _data.guid == string.Empty)
        {
            return;
        }
        if (UiManager.instance._getNewestSave)
        {
            return;
        }
        if (!_allowSaves)
        {
            return;
        }

        // The file slot rotates with the action count across Save_0 to Save_4. For example,
        // numActions 12 writes slot 2 and numActions 13 writes slot 3, so a write that fails
        // partway damages only one of the five files.
        int nextId = _data.numActions % 5;
        _log.fileId = nextId;
        _log.numActions = _data.numActions;

        // The log is written first and names the slot that is about to be written. numActions is
        // incremented only after the slot is chosen, so the next save goes to the following slot.
        string logData = JsonFx.Json.JsonWriter.Serialize(_log);
        WriteToDisk(GetLogFilename(), logData);

        if (writeData)
        {
            _data.numActions++;
            // The connection is checked once every 33 saved actions, at 33, 66, 99 and so on.
            if (_data.numActions % 33 == 0)
            {
                RemoteSaves.instance.CheckConnection(null);
            }
            SaveToServer(forceUploadSave, true, forceGetTuningData);
        }
    }

    public void SaveToServer(bool forceUploadSave, bool writeToDisk, bool forceGetTuningData, KeyValuePair<string, string>[] kvps = null)
    {
        // A fresh random id goes into every save. The hash is cleared first so that the serialized
        // JSON, and the checksum made from it, do not contain the previous hash.
        _data.rid = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        _data.hash = null; // create the hash after the randomid replaces it

        if (kvps != null)
        {
            foreach (var i in kvps)
            {
                _data.genericKeyValueCollection.Set(i.Key, i.Value);
            }
        }

        CreateJsonData();

        // The checksum is computed from the exact JSON string that is written to disk and
        // uploaded, so the prefix matches the file contents.
        var validatingMessage = _json.GetValidatingMessageHash();
        if (writeToDisk)
        {
            WriteToDisk(GetFilename(_log.fileId), _json,validatingMessage);
        }

        // Uploads are throttled to at most one every SAVE_FREQUENCY (30) seconds unless forced.
        // The next allowed time is set before the upload starts.
        if (forceUploadSave || Time.realtimeSinceStartup >= _nextServerSaveTime)
        {
            _nextServerSaveTime = Time.realtimeSinceStartup + SAVE_FREQUENCY;
            forceGetTuningData = TuningDataManager.ShouldDownloadTuningData(forceGetTuningData);
            RemoteSaves.instance.Save(_json, _data.rid, validatingMessage, forceGetTuningData);
        }
    }

    public bool CopySaves(string path, bool load)
    {
        // copies the contents of Save_Log.exe, Cache.exe, and Save_{0..4}.exe to/from another directory (designated by 'path')
        // if load, load save from 'path' directory into app.  if save, save from app into 'path'

        string lpLog = GetLogFilename();
        string sdLog = System.IO.Path.Combine(path, "Save_Log.exe");
        string lpCache = GetLastSaveResponseFilename();
        string sdCache = System.IO.Path.Combine(path, "Cache.exe");

        if (load)
        {
            // Loading requires both the log and the cache file at the source, because without the
            // log the slot to use is unknown. Save slots that are missing are skipped.
            if (!(System.IO.File.Exists(sdLog) && System.IO.File.Exists(sdCache)))
                return false;
            System.IO.File.Copy(sdLog, lpLog, true);
            System.IO.File.Copy(sdCache, lpCache, true);
        }
        else
        {
            System.IO.File.Copy(lpLog, sdLog, true);
            System.IO.File.Copy(lpCache, sdCache, true);
        }

        for (int i = 0; i < 5; i++)
        {
            string lpSave = GetFilename(i);
            string sdSave = System.IO.Path.Combine(path, string.Format("Save_{0}.exe", i));

            if (load && System.IO.File.Exists(sdSave))
            {
                System.IO.File.Copy(sdSave, lpSave, true);
            }
            else if (!load && System.IO.File.Exists(lpSave))
            {
                System.IO.File.Copy(lpSave, sdSave, true);
            }
        }
        return true;
    }

    public void DeleteSaveFiles()
    {
        System.IO.File.Delete(GetLogFilename());
        System.IO.File.Delete(GetLastSaveResponseFilename());
        for (int i = 0; i < 5; i++)
        {
            if (System.IO.File.Exists(GetFilename(i)))
            {
                System.IO.File.Delete(GetFilename(i));
            }
        }
    }

    public void TouchCrashFile()
    {
        WriteToDisk(GetCrashFilename(), "1");
    }

    public void DeleteCrashFile()
    {
        try
        {
            System.IO.File.Delete(GetCrashFilename());
        }
        catch
        {
        }
    }

    bool HasCrashFile()
    {
        return System.IO.File.Exists(GetCrashFilename());
    }

    public float SecondsUntilNextServerSave()
    {
        // Returns a negative value until the next server save is due, and a positive value after
        // that.
        return Time.realtimeSinceStartup - _nextServerSaveTime;
    }

    public void WriteToDisk(string path, string contents, string hash = null)
    {
        try
        {
            // FileMode.Create truncates the file, so a write that fails can leave it partly
            // written; the rotating slots guard against this.
            using (StreamWriter sw = new StreamWriter(new FileStream(path, FileMode.Create)))
            {
                if (hash != null)
                {
                    sw.Write(hash);
                }
                sw.Write(contents);
            }
        }
        catch (Exception e1)
        {
            // Each failure shows an error with a Retry button that calls SaveData again, and
            // reports a user error to the server.
            if (e1.Message.Contains("Disk full"))
            {
                Brain.instance.ShowGenericErrorMessage("Error: Your device is out of storage space. Free up some space to save your progress.", SaveData, "Retry");
                RemoteSaves.instance.UploadUserError("saving_data", "device out of storage space", false);
            }
            else if (e1 is UnauthorizedAccessException)
            {
                Brain.instance.ShowGenericErrorMessage("Error: DORBETOR Slots couldn't save your progress to " + Application.persistentDataPath + ".  Your progress will not be saved.", SaveData, "Retry");
                RemoteSaves.instance.UploadUserError("saving_data", "write permission denied", false);
                FC.Debug.Log(e1.ToString());
            }
            else
            {
                Brain.instance.ShowGenericErrorMessage("Error: " + e1.Message.Substring(0, Mathf.Min(e1.Message.Length, 150)), SaveData, "Retry");
                FC.Debug.Log(path + ", " + e1);
                RemoteSaves.instance.UploadUserError(
                    "WriteToDisk",
                    path + ", " + e1.Message.Substring(0, Mathf.Min(e1.Message.Length, 200)), false);
            }
        }
    }

    public void SaveData()
    {
        SaveData(false);
    }

    public void SaveData(bool forceUploadSave, bool forceGetTuningData = false, bool createNotifs = true)
    {
        // No save is written before the first server save is done or before the game has fully
        // loaded.
        if (!_allowSaves || RemoteSaves._firstSave)
        {
            return;
        }

        if (!Brain._fullyLoaded)
        {
            FC.Debug.Log("DataPersister.SaveData: not saving, because Brain._fullyLoaded == false");
            return;
        }

        if (forceUploadSave && createNotifs)
        {
            BrainForPausing.instance.CreateLocalNotifications();
        }

#pragma warning disable 618, 612
        if (TournamentResultsScreenFCE.instance != null)
        {
            // Saving is skipped while tournament rewards are still being added, so the totals are
            // not saved partway through.
            if (TournamentResultsScreenFCE.instance._xpSpewing || TournamentResultsScreenFCE.instance._coinsSpewing)
            {
                return;
            }
        }
#pragma warning restore 618, 612

        RemoteSaves.instance.ReportDau();

        _data.maxCoinsToday = Math.Round(_data.maxCoinsToday);
        _data.maxCoinsYesterday = Math.Round(_data.maxCoinsYesterday);
        // The coin values are rounded before maxCoinsEver is taken from today's maximum, so it is
        // based on the rounded number.
        _data.maxCoinsEver = Math.Max(_data.maxCoinsEver, _data.maxCoinsToday);

        // "%" prediction mechanism depends on this
        _data.totalCoinsBet = Math.Round(_data.totalCoinsBet);
        WriteData(forceUploadSave, true, forceGetTuningData);
    }

    public void CreateJsonData()
    {
        _json = JsonFx.Json.JsonWriter.Serialize(_data);
    }
}
