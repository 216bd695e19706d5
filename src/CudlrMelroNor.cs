/*
 * Defines the developer console commands. Each public static method carries a CUDLR.Command
 * attribute that gives the command text, a help string and a display flag. The help strings show
 * that arguments are the words typed after the command, and they arrive as a string array when the
 * method takes one. Most commands check those words, then change a singleton or static field
 * elsewhere in the game (save data, promos, downloads, screen, time, cards, quests) and log the
 * result through FC.Debug. Commands that must wait on a reset, a web request or a delay start a
 * private coroutine on a long-lived MonoBehaviour instance. Static state persists between calls:
 * two rotation counters, the public tracking-log switch and a name-to-GameObject cache used by the
 * camera commands.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

using FC;

public static class CudlrMelroNor
{
    /// <summary>
    /// Index of the autorotate preset chosen by CycleScreenRotationModes. It is a byte that starts
    /// at 0 and is kept in 0..2 by the wrap check there.
    /// </summary>
    static byte _screenRotationMode;
    /// <summary>
    /// Last value applied by SetScreenRotation. It wraps within 0..5 and is cast directly to
    /// ScreenOrientation.
    /// </summary>
    static byte _screenRotation;

    /// <summary>
    /// In this class it is written only by SetDebugTracking. It stays false until 'show tracking 1'
    /// is run.
    /// </summary>
    public static bool _trackingLogs = false;

	/// This is used for Google Cloud Messaing with local and push notifications
    [CUDLR.Command("gcm", "try to register with gcm", display: true)]
    public static void PushNotif_Gcm()
    {
        // FC.Debug.LogWarning is passed as a delegate argument, so anything GCM.Register hands to
        // it appears as console warnings.
        GCM.Register(FC.Debug.LogWarning, new string[] { "GCM_SENDER_ID" });
    }

	[CUDLR.Command("local_ip", "set a custom IP for local server", display: true)]
	public static void SetLocalIp(string[] args)
	{
		// The first word is stored as typed, with no check. With an empty array, args[0] throws
		// IndexOutOfRangeException before the field is written.
		RemoteSaves._localIp = args[0];
	}

	[CUDLR.Command("toggle allow portrait mode", "lets the app go into portrait mode when you connect to FB or do an IAP", display: true)]
	public static void ToggleAllowPortraitMode()
	{
		// A plain toggle, so running the command twice restores the starting value. The new value
		// is logged so the tester can tell which state is active.
		SocialNetworkFacebook._allowPortraitMode = !SocialNetworkFacebook._allowPortraitMode;
		FC.Debug.Log("_allowPortraitMode = " + SocialNetworkFacebook._allowPortraitMode);
	}

	[CUDLR.Command("cycle screen rotation modes", "cycles through different allowed autorotate settings", display: true)]
	public static void CycleScreenRotationModes()
	{
		// Advance first, then wrap: from 2 the byte becomes 3 and is reset to 0. Starting from the
		// default 0, calls therefore go 1, 2, 0, 1, and the very first call selects landscape
		// only.
		_screenRotationMode++;
		if (_screenRotationMode > 2) _screenRotationMode = 0;

		// Mode 0 allows all four orientations to autorotate.
		if (_screenRotationMode == 0)
		{
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
		}
		else if (_screenRotationMode == 1)
		{
			// Mode 1 allows only the two landscape orientations.
			Screen.autorotateToLandscapeLeft = true;
			Screen.autorotateToLandscapeRight = true;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;
		}
		else if (_screenRotationMode == 2)
		{
			// Mode 2 allows only the two portrait orientations.
			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
		}

		// The flags are read back from Screen rather than echoed from the mode, so the log shows
		// what the engine holds after the assignments.
		FC.Debug.Log("_screenRotationMode = " + _screenRotationMode + "\nScreen.autorotateToLandscapeLeft = " + Screen.autorotateToLandscapeLeft + "\nScreen.autorotateToLandscapeRight = " + Screen.autorotateToLandscapeRight + "\nScreen.autorotateToPortrait = " + Screen.autorotateToPortrait + "\nScreen.autorotateToPortraitUpsideDown = " + Screen.autorotateToPortraitUpsideDown + "\n");
	}

	[CUDLR.Command("cycle screen rotation", "cycles through different screen rotations", display: true)]
	public static void SetScreenRotation()
	{
		// Same advance-then-wrap pattern over 0..5: the first call gives 1, and after 5 comes 0.
		_screenRotation++;
		if (_screenRotation > 5) _screenRotation = 0;

		// The byte is cast straight to the enum, so each step selects whichever ScreenOrientation
		// member has that numeric value. The log then prints that member by name.
		Screen.orientation = (ScreenOrientation)_screenRotation;

		FC.Debug.Log("_screenRotation = " + _screenRotation + " " + Screen.orientation);
	}
	[CUDLR.Command("variant", "sends a request to set an experiment variant", display: true)]
	public static void CudlrSetExperiment(string[] args)
	{
		// At least one argument is required. Only args[0] is sent to ChangeVariant, and extra
		// words are ignored.
		if (args == null || args.Length == 0)
		{
			FC.Debug.LogWarning("variant - error, requires variant name as an argument");
			return;
		}
		RemoteSaves.instance.ChangeVariant (args [0]);
	}

	[CUDLR.Command("download pause", "pauses/resumes the download manager so you can test when things take a long time to download", display: true)]
	public static void DownloadPause()
	{
		// Each call is forwarded unchanged. No state is kept here, so whether a second call
		// resumes is decided inside DownloadManager.
		DownloadManager.instance.Pause();
	}

	[CUDLR.Command("cache reset", "Clears all downloaded things from the cache.", display: true)]
	public static void CacheReset()
	{
		// Passes true to Reset. 'promo reset' passes false instead, after deleting only the promo
		// folder; what the flag means is defined by DownloadManager.
		DownloadManager.instance.Reset(true);
	}

	[CUDLR.Command("promo showpromo", "Sends down a request for a new promo and refreshes", display: true)]
	public static void CudlrShowPromo(string[] args)
	{
		// At least one word is required, but only args[0] is used as the promo ID and any further
		// IDs are ignored.
		if (args == null || args.Length == 0)
		{
			FC.Debug.LogWarning("promo showpromo - error, requires 1 or more argument (the IDs of the promos you want to grab from the server).");
			return;
		}
		string id = args[0];
		// Recorded active times are cleared before the download-and-show request, so that request
		// runs with no stored active times.
		PromoManager.ClearPromoActiveTimes();
		PromoManager.DownloadAndShowPromo(id);
	}

	[CUDLR.Command("promo reset", "Resets all promos, and deletes downloaded promos", display: true)]
	public static void CudlrPromoReset()
	{
		// The promo folder is deleted and active times are cleared before
		// DownloadManager.Reset(false), so the manager resets with its promo files already gone.
		DownloadManager.instance.DeletePromoFolder();
		PromoManager.ClearPromoActiveTimes();
		DownloadManager.instance.Reset(false);
	}

	[CUDLR.Command("promo refresh", "get new promos from the server", display: true)]
	public static void CudlrPromoRefresh()
	{
		// The promo save timer is reset before a save with flags (true, false, true). 'force save'
		// passes (true, true, true), and the promo-time coroutines below repeat this same pair of
		// calls.
		PromoManager.ResetSaveTimer();
		DataPersister.instance.SaveData(true, false, true);
	}

	[CUDLR.Command("promo list", "list all promos sent to the client", display: true)]
	public static void CudlrPromoList()
	{
		// Each of the three active-promo getters may return null. The ternaries below print "null"
		// instead of reading _id from a missing promo.
		PromoInfo[] promos = PromoManager.GetAllPromos();
		PromoInfo activeCoin = PromoManager.GetCoinStorePromo();
		PromoInfo activeGem = PromoManager.GetGemStorePromo();
		PromoInfo activeVipData = PromoManager.GetVipDataPromo();
		FC.Debug.LogFormat("Active Coin store: {0}", (activeCoin == null ? "null" : activeCoin._id));
		FC.Debug.LogFormat("Active Gem store: {0}", (activeGem == null ? "null" : activeGem._id));
		FC.Debug.LogFormat("Active VipData: {0}", (activeVipData == null ? "null" : activeVipData._id));
		FC.Debug.Log("All Promos:");
		foreach (PromoInfo promoInfo in promos)
		{
			// The "ab" label prints the promo's _url field.
			FC.Debug.LogFormat("id: {0}, ab: {1}", promoInfo._id, promoInfo._url);
		}
	}

	[CUDLR.Command("promo debug", "print out useful promo debug information", display: true)]
	public static void CudlrPromoDebug()
	{
		// Each promo's own debug print is followed by a separator line. An empty array prints
		// nothing at all.
		PromoInfo[] promos = PromoManager.GetAllPromos();
		foreach (PromoInfo promoInfo in promos)
		{
			promoInfo.PrintDebugInfo();
			FC.Debug.Log("---------------------");
		}
	}

	[CUDLR.Command("dp choice", "set the player choice for bonus game selection (fs/rs)", display: true)]
	public static void CudlrDpChoice(string[] args)
	{
		// Exactly one argument, "fs" or "rs", is accepted. Any other count or word logs an error
		// and leaves _simulatorRespin unchanged.
		if (args == null || args.Length != 1)
		{
			FC.Debug.LogError("Cudlr dp choice error: Need 1 argument [fs] is free spins [rs] is respins");
			return;
		}
		string arg = args[0];

		// "fs" clears the flag (free spins) and "rs" sets it (respins), as the help text states.
		if (arg == "fs")
		{
			BonusChoiceDialogFlow._simulatorRespin = false;
		}
		else if (arg == "rs")
		{
			BonusChoiceDialogFlow._simulatorRespin = true;
		}
		else
		{
			FC.Debug.LogError("Cudlr dp choice error: invalid argument [fs] is free spins [rs] is respins");
			return;
		}

		FC.Debug.Log("Cudlr dp choice: _simulatorRespin = " + BonusChoiceDialogFlow._simulatorRespin);
	}

	[CUDLR.Command("setreels", "sets the reels to index specified and forces reel spin mode on", display: true)]
	public static void CudlrSetReels(string[] args)
    {
    }

	[CUDLR.Command("force save", "forces a cloud save", display: true)]
	public static void CudlrForceSave()
	{
		// Same call as 'promo refresh' except that the middle flag is true.
		DataPersister.instance.SaveData(true, true, true);
	}

	[CUDLR.Command("save hash", "prints your save hash message", display: true)]
	public static void CudlrPrintSaveHash()
	{
		// Logs whatever GetHashMessage builds from the current save object. Nothing is saved or
		// changed.
		FC.Debug.Log(DataPersister.instance._data.GetHashMessage());
	}

	[CUDLR.Command("dump last log", "dumps the log from your previous session", display: true)]
	public static void DumpLastLog()
	{
		// The DONE marker is logged once DumpLastLog returns.
		FC.Debug.DumpLastLog();
		FC.Debug.Log("!!!!!! DONE !!!!!!");
	}

	[CUDLR.Command("guid", "prints client debug info like guid, fb id, device info, etc", display: true)]
    public static void CudlrPrintGuid()
    {
        // The client debug info is followed by the logging header entries, which are converted to
        // an array and joined with ", ".
        FC.Debug.Log("\n" + HelperMethods.GetClientDebugInfo() + "\n\nLogging header: \n" + string.Join(", ", HelperMethods.GetLoggingHeaderGetDeviceInfo().ToArray()));
    }

	[CUDLR.Command("clear save", "clears your save data", display: true)]
	public static void ClearSave()
	{
		// The coroutine runs on BrainForPausing's instance. Unity stops it if that GameObject is
		// deactivated or destroyed before the reset ends.
		BrainForPausing.instance.StartCoroutine(ClearSaveCor());
	}

	static IEnumerator ClearSaveCor()
	{
		FC.Debug.Log("resetting data... start");
		// ResetData returns a Coroutine. Yielding it makes "done" log only after that coroutine
		// has finished.
		Coroutine wait = UiManager.instance.ResetData(true);
		FC.Debug.Log("resetting data... waiting");
		yield return wait;
		FC.Debug.Log("resetting data... done");
	}

    [CUDLR.Command("clear save2", "clears your save data in a coroutine", display: true)]
    public static void ClearSave2()
    {
        // Same steps as ClearSaveCor, but the coroutine is hosted on UiManager's instance instead,
        // so it depends on that object staying active.
        UiManager.instance.StartCoroutine(ClearSaveCor2());
    }

    static IEnumerator ClearSaveCor2()
    {
        FC.Debug.Log("resetting data... start");
        Coroutine wait = UiManager.instance.ResetData(true);
        FC.Debug.Log("resetting data... waiting");
        yield return wait;
        FC.Debug.Log("resetting data... done");
    }

    [CUDLR.Command("sidebar slide in", "", display: true)]
    public static void SidebarSlideIn()
    {
        // Moves the UI to its sidebar state. 'sidebar slide out' calls the lobby-state
        // counterpart.
        Sidebar.SlideUiToSidebarState();
    }

    [CUDLR.Command("sidebar slide out", "", display: true)]
    public static void SidebarSlideOut()
    {
        Sidebar.SlideUiToLobbyState();
    }

	[CUDLR.Command("memory print", "prints memory stats", display: true)]
	public static void CudlrMemoryPrint()
	{
		// Read-only: prints Brain's current memory message without collecting new stats first.
		FC.Debug.Log(Brain.instance.GetMemoryDebugMessage());
	}

	[CUDLR.Command("memory warning", "send memory warning message", display: true)]
	public static void CudlrMemoryWarning()
	{
		// Passes an empty string to the warning handler, then refreshes the stats before printing.
		// The printed message therefore reflects memory after the warning was handled.
		Brain.instance.ReceivedMemoryWarning(string.Empty);
		Brain.instance.CollectMemoryStats();
		FC.Debug.Log(Brain.instance.GetMemoryDebugMessage());
	}

	[CUDLR.Command("memory crash", "keeps allocating memory until...", display: true)]
	public static void CudlrMemoryCrash()
	{
		// Hosted on Brain's instance. The loop gives control back only every 100 iterations.
		Brain.instance.StartCoroutine(MemoryCrashCor());
	}

	/// <summary>
	/// Memory grows without bound. One StringBuilder gets a new line every iteration, and each step
	/// stores a full ToString copy of everything appended so far, so total memory grows roughly
	/// with the square of i. Nothing is released while the coroutine runs.
	/// </summary>
	static IEnumerator MemoryCrashCor()
	{
		FC.Debug.Log("MemoryCrashCor");
		StringBuilder sb = new StringBuilder();
		List<string> list = new List<string>();
		for (int i = 0; i < int.MaxValue; i++)
		{
			// Every 100th iteration, including i = 0, logs progress with memory stats and then
			// yields. Yielding a plain object waits one frame, so the log can reach the console
			// while memory climbs.
			if (i % 100 == 0)
			{
				FC.Debug.Log("i=" + i + " - " + Brain.instance.GetMemoryDebugMessage());
				yield return 1;
			}
			// Any exception from appending or copying is caught and logged, and the loop continues
			// with the next i.
			try
			{
				sb.AppendFormat("!! {0},{1},{2},{3} !!\n", i, i * 2, Mathf.Pow(i, 2), int.MaxValue - i);
				list.Add(sb.ToString());
			}
			catch
			{
				FC.Debug.Log("MemoryCrashCor .... BOOOM!!");
			}
		}
	}

	[CUDLR.Command("unload assets", "", display: true)]
	public static void UnloadAssets()
	{
		// The arguments 0f and true are forwarded unchanged; their meaning is defined by
		// UiManager.UnloadAssets.
		UiManager.instance.UnloadAssets(0f, true);
	}

	[CUDLR.Command("skus", "prints all the skus you know about", display: true)]
	public static void CudlrPrintSkus()
	{
		// Prints each key/value pair of _skuPrices on its own line, in the collection's
		// enumeration order.
		foreach (var kvp in IAPManager.instance._skuPrices)
		{
			FC.Debug.LogFormat("{0} => {1}", kvp.Key, kvp.Value);
		}
	}

	/// DEBUGGING OPTIONS x 6
	[CUDLR.Command("clear purchase tracking", "clears the purchase tracking events", display: true)]
	public static void PurchaseTracking_ClearOld()
	{
		// Forwards to the storage manager's clear. 'view purchase tracking' below lists what
		// remains.
		PurchaseTrackingEventStorageManager.PurchaseTracking_ClearOld();
	}

	[CUDLR.Command("view purchase tracking", "views the purchase tracking events", display: true)]
	public static void PurchaseTracking_View()
	{
		// Lists the pending IAP events in the persisted log as "key => value" lines. Nothing is
		// cleared or changed.
		foreach (var kvp in DataPersister.instance._log._pendingIapEvents)
		{
			FC.Debug.LogFormat("{0} => {1}", kvp.Key, kvp.Value);
		}
	}

	[CUDLR.Command("set shady", "turns shady on|off", display: true)]
	public static void SetShady(string[] args)
	{
		// The single argument must be exactly "on". ["on", "x"] also turns shady off, because
		// Length must be exactly 1.
		if (args != null && args.Length == 1 && args[0] == "on")
		{
			DataPersister.instance._data.shady = true;
		}
		else
		{
			// Turn off shady mode if disabled or "off" (or anything else) was specified
			DataPersister.instance._data.shady = false;
		}
	}

	[CUDLR.Command("trigger csharp exception", "c# exception", display: true)]
	public static void TriggerCSharpException()
	{
		// Calling ToString on the null reference throws NullReferenceException. The command
		// therefore ends in an uncaught C# exception rather than a log line.
		object a = null;
		FC.Debug.Log(a.ToString());
	}

	/// Triggers a fatal crash in Crashlytics.
	[CUDLR.Command("trigger crashlytics fatal", "fatal", display: true)]
	public static void TriggerCrashlyticsCrash()
	{
		Fabric.Crashlytics.Crashlytics.Crash();
	}

	/// Triggers a non-fatal exception in Crashlytics.
	[CUDLR.Command("trigger crashlytics nonfatal", "nonfatal", display: true)]
	public static void TriggerCrashlyticsNonFatal()
	{
		Fabric.Crashlytics.Crashlytics.ThrowNonFatal();
	}
	/// DEBUGGING OPTIONS x 6 /////////////////////////////////////////////////////////////////

	[CUDLR.Command("set llt", "sets the last loaded time in the persisted data log. for testing / debugging purposes. set it to 0 to reset it.", display: true)]
	public static void SetLLT(string[] args)
	{
		// Missing, extra or non-numeric arguments all return early, so t is used only after a
		// successful parse. 'set llt 0' passes the check and writes 0.
		float t = 0f;
		if (args == null || args.Length != 1 || !float.TryParse(args[0], out t))
		{
			FC.Debug.Log("set llt requires a float argument. 'set llt 0'");
			return;
		}

		DataPersister.instance._log.llt = t;
		// N4 gives four decimals with group separators; for example 1234.5 prints as 1,234.5000
		// under an English culture.
		FC.Debug.Log("llt set to " + t.ToString("N4"));
	}

	[CUDLR.Command("set fps", "sets the target frame rate.", display: true)]
	public static void SetFPS(string[] args)
	{
		int fps = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out fps))
		{
			FC.Debug.Log("set fps requires an int argument. 'set fps 30'");
			return;
		}

		// The raw value goes to Application.targetFrameRate, where -1 means the platform default.
		// Brain.CURRENT_TARGET_FPS maps -1 to 60, so 'set fps -1' stores 60 and 'set fps 30'
		// stores 30.
		Application.targetFrameRate = fps;
		Brain.CURRENT_TARGET_FPS = (fps == -1 ? 60 : fps);

		FC.Debug.Log("fps set to " + fps);
	}

	[CUDLR.Command("set sd", "sets the SD (standard def) status, for low quality graphics. arg1: 0=unset, -1=off, 1=on, arg2: res, qs, all (default). this lets you set the resolution, quality setting, or both", display: true)]
	public static void SetStandardDef(string[] args)
	{
		// args[0] is parsed with int.Parse and stored under the "sd" PlayerPrefs key. The help
		// text gives 0 as unset, -1 as off and 1 as on, but any integer is stored, and Save writes
		// the prefs out at once.
		int sd = int.Parse(args[0]);
		PlayerPrefs.SetInt("sd", sd);
		PlayerPrefs.Save();

		// With no second word, both steps run. Otherwise "all" keeps both, "res" keeps only
		// resolution, "qs" keeps only quality, and any other word turns both off: 'set sd 1 foo'
		// stores 1 but applies neither.
		bool doResolution = true;
		bool doQualitySetting = true;
		if (args.Length >= 2) {
			doResolution = (args[1] == "all" || args[1] == "res");
			doQualitySetting = (args[1] == "all" || args[1] == "qs");
		}
		Brain.SetDevicePerfState(true, doResolution, doQualitySetting);

		// The value is read back from PlayerPrefs (0 if absent) rather than printing the parsed
		// variable.
		FC.Debug.Log("SD status set to: " + PlayerPrefs.GetInt("sd", 0) + ", doResolution=" + doResolution + ", doQualitySetting=" + doQualitySetting);
	}

	[CUDLR.Command("force perf dialog", "forces the perf dialog to continuously try to show. arguments: on, off, 1, 0", display: true)]
	public static void ForcePerfDialog(string[] args)
	{
		// sdNotice is zeroed and "sd" is stored as -1, the value 'set sd' documents as off, before
		// any of the calls below run.
		PersistedDataLog.GetLog().sdNotice = 0;
		PlayerPrefs.SetInt("sd", -1);
		PlayerPrefs.Save();

		// "on" is matched case-insensitively, but "1" only literally. Any other word, including
		// "off" or "0", sets false.
		BrainForPausing.instance._forcePerfDialog = (args[0].ToLower() == "on" || args[0] == "1");
		Brain.SetDevicePerfState(true, true, true);
		// The forced flag is already written when the perf state is re-applied and FinishFpsTimer
		// is called with 2f.
		BrainForPausing.instance.FinishFpsTimer(2f);
	}

    // SONIC FRAMEBUFFER MOD
    [CUDLR.Command("set renderSonicFrontToBack", "sets the sonic Cameras to render opaque objects from Front to back on|off", display: true)]
    public static void renderSonicFrontToBack(string[] args)
    {
        // Only a null array returns early. Every other case takes the else branch unless the
        // single word is exactly "on", so "off", no words or extra words all restore Default
        // sorting.
        if (args == null)
        {
            FC.Debug.Log("set fps requires an int argument. 'set renderSonicFrontToBack on'");
            return;
        }

        if (args.Length == 1 && args [0] == "on")
        {
            // All three scene cameras (_3DSceneBelow, _3DSceneMid, _3DSceneAbove) are switched
            // together, so this command never leaves them in mixed sort modes.
            Camera3DController.instance._3DSceneBelow.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
            Camera3DController.instance._3DSceneMid.opaqueSortMode   = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
            Camera3DController.instance._3DSceneAbove.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.FrontToBack;
            FC.Debug.Log("Sonic Cameras rendering - Front to back");

        }
        else
        {
            Camera3DController.instance._3DSceneBelow.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.Default;
            Camera3DController.instance._3DSceneMid.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.Default;
            Camera3DController.instance._3DSceneAbove.opaqueSortMode = UnityEngine.Rendering.OpaqueSortMode.Default;
            FC.Debug.Log("Sonic Cameras rendering - Defaul");
        }
    }

    [CUDLR.Command("set physics", "sets the target physics timestep.", display: true)]
	public static void SetPhysics(string[] args)
	{
		// The parsed value is written straight to Time.fixedDeltaTime. For example, 0.0333 runs
		// physics about 30 times per game second.
		float t = 0f;
		if (args == null || args.Length != 1 || !float.TryParse(args[0], out t))
		{
			FC.Debug.Log("set physics requires a float argument. 'set physics .0333'");
			return;
		}

		Time.fixedDeltaTime = t;
		FC.Debug.Log("physics timestep set to " + t.ToString("N4"));
	}

	[CUDLR.Command("set memorytier", "sets memory tier for the device: min, med, max, auto", display: true)]
	public static void SetMemoryTier(string[] args)
	{
		// The usage message is built once. It is reused both for a wrong argument count and for an
		// unknown word in the default branch.
		string msg = "set memorytier requires a string argument. 'set memorytier min' (other options are 'max', 'med', and 'auto')";
		if (args == null || args.Length != 1)
		{
			FC.Debug.Log(msg);
			return;
		}

		FC.Debug.Log("changing memory tier to: " + args[0]);
		// Matching is exact and case-sensitive, so "MIN" falls to default and only prints usage.
		// The "changing" line above is logged before the word is checked.
		switch (args[0])
		{
			case "min":
				UILobby.instance.ForceChangeMemoryTier(MemoryTier.Minimum);
				FC.Debug.Log("memory tier set to minimum");
				break;

			case "med":
				UILobby.instance.ForceChangeMemoryTier(MemoryTier.Medium);
				FC.Debug.Log("memory tier set to medium");
				break;

			case "max":
				UILobby.instance.ForceChangeMemoryTier(MemoryTier.Maximum);
				FC.Debug.Log("memory tier set to maximum");
				break;

			case "auto":
				UILobby.instance.ForceChangeMemoryTier(MemoryTier.Auto);
				FC.Debug.Log("memory tier set to maximum");
				break;

			default:
				FC.Debug.Log(msg);
				break;
		}
	}

	[CUDLR.Command("set timescale", "sets the Time.timeScale", display: true)]
	public static void SetTimeScale(string[] args)
	{
		float t = 0f;
		if (args == null || args.Length != 1 || !float.TryParse(args[0], out t))
		{
			FC.Debug.Log("set timescale requires a float argument. 'set timescale .25'");
			return;
		}

		// Time.timeScale scales game time: 0.25 makes Time.deltaTime a quarter of real frame time,
		// and 0 freezes scaled time.
		Time.timeScale = t;
		FC.Debug.Log("Time.timeScale set to " + t.ToString("N4"));
	}

	[CUDLR.Command("force cloud sync", "forces a cloud sync", display: true)]
	public static void ForceCloudSync()
	{
		// The sync coroutine comes from DebugButtonsHandler; this command only hosts it on Brain's
		// instance.
		Brain.instance.StartCoroutine(DebugButtonsHandler.ForceCloudSyncCor());
	}

	[CUDLR.Command("add facebook id", "registers a FB ID to your account", display: true)]
	public static void AddSocialNetworkId(string[] args)
	{
		// Only FB expected
		RemoteSaves.instance.RegisterSocialNetworkId(args[0], SocialNetworkType.Facebook);
	}

	[CUDLR.Command("find sonic", "displays sonic's current position", display: true)]
	public static void FindSonic()
	{
		// If a bonus game instance exists, only it is asked. Otherwise both the running animation
		// controller (if present) and the intro animation component on the reel holder animator
		// report their positions.
		if (SonicBonusGame.instance != null)
		{
			SonicBonusGame.instance.DebugDisplayRunnerPosition();
		}
		else
		{
			if (RunningAnimationController.instance != null)
			{
				RunningAnimationController.instance.DebugDisplayRunnerPosition();
			}
			// Only the result of the component lookup is null-checked here.
			SonicIntroAnimation anim = SlotMachine.instance._reelHolderAnimator.GetComponent<SonicIntroAnimation>();
			if (anim != null)
			{
				anim.DebugDisplayRunnerPosition();
			}
		}
	}

	[CUDLR.Command("set level", "Sets player level", display: true)]
	public static void SetLevel(string[] args)
	{
		int level = 0;
		// The validated int goes to DebugButtonsHandler.DebugSetLevel, so the level change follows
		// that handler's path.
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out level))
		{
			FC.Debug.Log("set level requires an int argument. 'set level 15'");
			return;
		}

		DebugButtonsHandler.DebugSetLevel(level);
	}

	[CUDLR.Command("set pinata", "Forces a certain pinata", display: true)]
	public static void SetPinata(string[] args)
	{
		int rank = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out rank))
		{
			FC.Debug.Log("set pinata requires an int argument. 'set pinata 5'");
			return;
		}

		// The validated rank is forwarded unchanged; no range check is made here.
		PinataUpgradeManager.ForcePinataRank(rank);
	}

	[CUDLR.Command("give trophies", "Give all cards for a list of trophies", display: true)]
	public static void GiveTrophies(string[] args)
	{
		// Parsing is all-or-nothing. Every word must be an int, and the first bad word aborts
		// before anything is granted, so '5 x 11' grants nothing. Duplicate IDs are kept as given.
		List<int> trophyIds = new List<int>();
		if (args == null || args.Length == 0)
		{
			FC.Debug.Log("give trophies requires int arguments. 'give trophies 5 8 11'");
			return;
		}

		for (int i = 0, cnt = args.Length; i < cnt; ++i)
		{
			int argInt = 0;
			if (!int.TryParse(args[i], out argInt))
			{
				FC.Debug.Log("give trophies requires int arguments. 'give trophies 5 8 11'");
				return;
			}
			trophyIds.Add(argInt);
		}

		CardManagerModel.DebugGiveAllCardsForTrophy(trophyIds);
		// After granting, the grant window opens with GrantType.SpinCards and the fixed arguments
		// false, false, 0.
		UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.SpinCards, false, false, 0);
	}

	[CUDLR.Command("give partial trophies", "Give all cards for a list of trophies except the most common one", display: true)]
	public static void GivePartialTrophies(string[] args)
	{
		// Same all-or-nothing parsing and grant window as GiveTrophies; only the CardManagerModel
		// call differs.
		List<int> trophyIds = new List<int>();
		if (args == null || args.Length == 0)
		{
			FC.Debug.Log("give partial trophies requires int arguments. 'give partial trophies 5 8 11'");
			return;
		}

		for (int i = 0, cnt = args.Length; i < cnt; ++i)
		{
			int argInt = 0;
			if (!int.TryParse(args[i], out argInt))
			{
				FC.Debug.Log("give partial trophies requires int arguments. 'give partial trophies 5 8 11'");
				return;
			}
			trophyIds.Add(argInt);
		}

		CardManagerModel.DebugGiveAllButOneForTrophy(trophyIds);
		UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.SpinCards, false, false, 0);
	}

	[CUDLR.Command("give cards", "Give a list of specific cards", display: true)]
	public static void GiveCards(string[] args)
	{
		// Same all-or-nothing parsing as the trophy commands, but the ints are card IDs passed to
		// DebugGiveSpecificCard.
		List<int> cardIds = new List<int>();
		if (args == null || args.Length == 0)
		{
			FC.Debug.Log("give cards requires int arguments. 'give cards 12 40 6'");
			return;
		}

		for (int i = 0, cnt = args.Length; i < cnt; ++i)
		{
			int argInt = 0;
			if (!int.TryParse(args[i], out argInt))
			{
				FC.Debug.Log("give cards requires int arguments. 'give cards 12 40 6'");
				return;
			}
			cardIds.Add(argInt);
		}

		CardManagerModel.DebugGiveSpecificCard(cardIds);
		UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.SpinCards, false, false, 0);
	}

	[CUDLR.Command("sssi", "Set Server Spin Index", display: true)]
	public static void SetServerSpinIndex(string[] args)
	{
		int i = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out i))
		{
			FC.Debug.Log("sssi requires an int argument. 'sssi 5'");
			return;
		}

		FC.Debug.Log("SetServerSpinIndex: " + i);
		ServerSpinsManager.SetIndex(i);
		// numSpins is raised to at least the forced index and never lowered. With numSpins 10,
		// 'sssi 5' keeps 10 while 'sssi 20' sets 20.
		if (Brain.instance._pd.numSpins < i) {
			Brain.instance._pd.numSpins = i;
		}
	}

	[CUDLR.Command("dump spin", "dumps the last spin to json, or the spin number: dump spin 22", display: true)]
	public static void DumpSpin(string[] args)
	{
		ServerSpin spin = null;
		// With no argument, the current spin is dumped. Otherwise args[0] goes through int.Parse,
		// so a non-number throws FormatException.
		if (args == null || args.Length == 0) {
			spin = ServerSpinsManager.GetCurrentSpin();
		} else {
			spin = ServerSpinsManager.GetSpinAtIndex(int.Parse(args[0]));
		}
		string json = spin.GetJsonDump();
		FC.Debug.Log("spin: " + spin.ToString());
		FC.Debug.Log(json);
	}

	[CUDLR.Command("replay spin", "takes the input json, creates a spin from it, and plays it back next time you spin", display: true)]
	public static void ReplaySpin(string[] args)
	{
		// The words are rejoined with spaces and single quotes become double quotes, so JSON can
		// be typed without escaping. The words "{'id':" and "3}" become {"id": 3}; an apostrophe
		// inside a value is converted too.
		string json = string.Join(" ", args).Replace("'", "\"");
		ServerSpin spin = JsonFx.Json.JsonReader.Deserialize<ServerSpin>(json);
		ServerSpinsManager.AddDebugSpin(spin);
	}

	[CUDLR.Command("load scene", "loads a scene from the scenes baked into the build", display: true)]
	public static void LoadScene(string[] args)
	{
		// Exactly one argument is required; it is passed by name to the legacy
		// Application.LoadLevel.
		if (args == null || args.Length != 1)
		{
			FC.Debug.Log("load scene requires a string argument. 'load scene art test 01'");
			return;
		}

		FC.Debug.Log("Application.LoadLevel: " + args[0]);
		Application.LoadLevel(args[0]);
	}

	[CUDLR.Command("set quality", "sets the quality level (0, 1, 2, 3, etc)", display: true)]
	public static void SetQuality(string[] args)
	{
		int i = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out i))
		{
			FC.Debug.Log("set quality requires an int argument. 'set quality 1'");
			return;
		}

		FC.Debug.Log("QualitySettings.SetQualityLevel: " + i);
		// The second argument true tells Unity to also apply expensive changes such as
		// anti-aliasing when switching level.
		QualitySettings.SetQualityLevel(i, true);
    }

	[CUDLR.Command("local notifs", "triggers local notifs in 15-60 seconds", display: true)]
    public static void LocalNotifs()
    {
        // Only sets the static _testNotifs flag on BrainForPausing; nothing is scheduled in this
        // method.
        BrainForPausing._testNotifs = true;

    }

	[CUDLR.Command("local notif custom", "args are (notifId, delaySeconds, title, message, coinReward=0)", display: true)]
	public static void LocalNotifsCustom(string[] args)
	{
		// coinReward is optional. It is read only when a fifth word exists, and a failed TryParse
		// leaves it 0. The first four words are required: the id and delay go through int.Parse
		// and long.Parse, and the title and message are taken as typed.
		double coinReward = 0;
		if (args.Length > 4)
			double.TryParse(args[4], out coinReward);

		DeviceNotifs.NotifInfo info = new DeviceNotifs.NotifInfo()
		{
			notifId = int.Parse(args[0]),
			title = args[2],
			message = args[3],
			coinReward = coinReward,
		};
		// The delay is parsed as a long (seconds, per the help text) and passed alongside the info
		// object.
		GCM.ScheduleLocalNotif(info, long.Parse(args[1]));
	}

	[CUDLR.Command("required update", "show the required update dialog", display: true)]
    public static void RequiredUpdate()
    {
        // The static force flag is set before CheckVersion runs, so the check sees it already set.
        RemoteSaves._forceUpdate = true;
        RemoteSaves.instance.CheckVersion();
    }

    [CUDLR.Command("optional update", "show the optional update dialog", display: true)]
    public static void OptionalUpdate()
    {
        // _uo is set to int.MaxValue first. An existing dialog is refreshed with SetData;
        // otherwise UiManager shows a new one.
        TuningDataManager._data._uo = int.MaxValue;
        if (UpdateDialog.instance == null) UiManager.instance.ShowUpdateDialog(UpdateDialog.Mode.Optional);
        else UpdateDialog.instance.SetData(UpdateDialog.Mode.Optional);
    }

    [CUDLR.Command("fb connect", "connect to facebook", display: true)]
    public static void ConnectFacebook()
    {
        // The success and error lambdas only log. The final false is passed to FacebookLogin
        // unchanged.
        SocialNetworkFacebook.FacebookLogin((name, id) => FC.Debug.Log("Cudlr: FB connect success! firstName=" + name + ", id=" + id),
            (s) => FC.Debug.LogError("Cudlr: FB connect error! " + s), false);
    }

	[CUDLR.Command("reset forced wins", "resets stats related to forced wins, you need to restart the game after this", display: true)]
	public static void ResetForcedWins()
	{
		// Zeroes five counters on the live save object in place. Nothing is saved here, and the
		// help text asks for a restart afterwards.
		PersistedData data = DataPersister.instance._data;
		data.wins = 0;
		data.bigWins = 0;
		data.scatterMatches = 0;
		data.bonusCounters = 0;
		data.bonusGamesPlayed = 0;
		FC.Debug.Log("ResetForcedWins: done");
	}

	[CUDLR.Command("camera change clear flags", "change clear flags on a camera (flags are: SolidColor, Depth, Nothing, Skybox): example: change clear flags SolidColor tk2dCamera - reels", display: true)]
	public static void ChangeClearFlags(string[] args)
	{
		// The first word is the flag name, and the remaining words are rejoined with spaces as the
		// object name. 'SolidColor tk2dCamera - reels' therefore looks up "tk2dCamera - reels".
		string flags = args[0];
		GameObject go = FindObject(new List<string>(args).GetRange(1, args.Length - 1).ToArray());
		if (go != null)
		{
			var camera = go.GetComponent<Camera>();
			if (camera != null) {
				var prev = camera.clearFlags;
				// This Enum.Parse overload is case-sensitive, so "solidcolor" throws
				// ArgumentException. The previous value is captured first for the log.
				camera.clearFlags = (CameraClearFlags)System.Enum.Parse(typeof(CameraClearFlags), flags);
				FC.Debug.Log("camera changed from clear flags " + prev + " to " + camera.clearFlags);
			}
		}
	}

	[CUDLR.Command("camera change depth", "change depth on a camera: example: camera change depth 3 tk2dCamera - reels", display: true)]
	public static void ChangeDepth(string[] args)
	{
		// Same name handling as ChangeClearFlags, with the first word parsed as a float. Cameras
		// with a higher depth render later, on top of lower ones.
		float depth = float.Parse(args[0]);
		GameObject go = FindObject(new List<string>(args).GetRange(1, args.Length - 1).ToArray());
		if (go != null)
		{
			var camera = go.GetComponent<Camera>();
			if (camera != null) {
				var prev = camera.depth;
				camera.depth = depth;
				FC.Debug.Log("camera changed from depth " + prev.ToString("N4") + " to " + camera.depth.ToString("N4"));
			}
		}
	}

	[CUDLR.Command("camera info", "camera info for all cameras", display: true)]
	public static void CameraInfo(string[] args)
	{
		// Object.FindObjectsOfType without the includeInactive flag skips inactive objects, so
		// cameras on inactive GameObjects are not listed.
		Camera[] cameras = Object.FindObjectsOfType<Camera>();
		for (int i = 0, cnt = cameras.Length; i < cnt; i++) {
			Camera camera = cameras[i];
			FC.Debug.Log(
				"cam " + i
				+ ": active=" + camera.gameObject.activeInHierarchy
				+ ", depth=" + camera.depth
				+ ", clear=" + camera.clearFlags
				+ ", clipPlanes=(" + camera.nearClipPlane.ToString("N2") + " to " + camera.farClipPlane.ToString("N2") + ")"
				+ ", name=" + camera.name
				, camera
			);
		}
	}

	[CUDLR.Command("canvas info", "canvas info for all canvases", display: true)]
	public static void CanvasInfo(string[] args)
	{
		// Same scan as CameraInfo, but for Canvas components. renderCam prints "null" when a
		// canvas has no world camera set.
		Canvas[] canvases = Object.FindObjectsOfType<Canvas>();
		for (int i = 0, cnt = canvases.Length; i < cnt; i++) {
			Canvas canvas = canvases[i];
			FC.Debug.Log(
				"canvas " + i
				+ ": active=" + canvas.gameObject.activeInHierarchy
				+ ", renderMode=" + canvas.renderMode
				+ ", sortLayer=" + canvas.sortingLayerName
				+ ", sortOrder=" + canvas.sortingOrder
				+ ", renderOrder=" + canvas.renderOrder
				+ ", renderCam=" + (canvas.worldCamera != null ? canvas.worldCamera.name : "null")
				+ ", name=" + canvas.name
				, canvas
			);
		}
	}

	[CUDLR.Command("find missing scripts", "finds all missing scripts in the current hierarchy", display: true)]
	public static void FindMissingScripts()
	{
		// For each active object, a null entry from GetComponents<MonoBehaviour>() marks a
		// component whose script cannot be loaded. On the first one, the object's path and all its
		// non-null components are logged. The break then moves on, so each object is reported once
		// however many scripts it lacks.
		GameObject[] goArray = GameObject.FindObjectsOfType<GameObject>();
		for (int i = 0; i < goArray.Length; i++)
		{
			MonoBehaviour[] comps = goArray[i].GetComponents<MonoBehaviour>();
			for (int j = 0; j < comps.Length; j++)
			{
				if (comps[j] == null)
				{
					FC.Debug.LogWarning("MISSING COMPONENT! go = " + goArray[i].transform.GetFullHierarchyPath());
					for (int k = 0; k < comps.Length; k++)
					{
						if (comps[k] != null) FC.Debug.LogWarning(" working component: " + comps[k].GetType());
					}
					break;
				}
			}
		}
	}

	[CUDLR.Command("set reel edit", "run this to enable reel edit, so you can trigger hard to reproduce situations, especially on your final free spin", display: true)]
	public static void SetReelEdit(string[] args)
	{
		// No argument, or "on", enables reel edit; any other word disables it.
		if (args == null || args.Length == 0 || args[0] == "on") {
			SlotMachine.instance.SetReelEditMode(true);
		} else {
			SlotMachine.instance.SetReelEditMode(false);
		}
	}

	[CUDLR.Command("show flags", "shows your tuning flags", display: true)]
	public static void ShowFlags()
	{
		// Prints the tuning flags joined with ", " as one warning line.
		FC.Debug.LogWarning(string.Join(", ", TuningDataManager._data._flags));
	}

	[CUDLR.Command("test logging", "", display: true)]
	public static void TestLogging()
	{
		// Logs each of three severities through both FC.Debug and UnityEngine.Debug, six lines in
		// all, so the two logging paths appear side by side.
		FC.Debug.Log("FC log");
		FC.Debug.LogWarning("FC log warning");
		FC.Debug.LogError("FC log error");
		UnityEngine.Debug.Log("UnityEngine log");
		UnityEngine.Debug.LogWarning("UnityEngine log warning");
		UnityEngine.Debug.LogError("UnityEngine log error");
	}

	[CUDLR.Command("change account age", "change account age by the number of hours you put in (negative or positive). change account age -5", display: true)]
	public static void ChangeAccountAge(string[] args)
	{
		double hours = double.Parse(args[0]);
		FC.Debug.Log("change account age: " + hours.ToString("N2") + ", age before: " + ServerTimeManager.instance.GetServerTimeUtcNow().Subtract(DataPersister.instance._data.startedDate));
		// Age is server-now minus startedDate, so moving startedDate back by hours makes the
		// account older. 'change account age 5' turns a 10:00 start into 05:00, adding five hours
		// of age; a negative value makes the account younger.
		DataPersister.instance._data.startedDate = DataPersister.instance._data.startedDate.AddHours(-hours);
		FC.Debug.Log("change account age: " + hours.ToString("N2") + ", age after : " + ServerTimeManager.instance.GetServerTimeUtcNow().Subtract(DataPersister.instance._data.startedDate));
	}

	[CUDLR.Command("change client time", "change time on the client by the number of hours you put in (negative or positive). not everything will be effected by this. change client time -5.25", display: true)]
	public static void ChangeServerTime(string[] args)
	{
		// The offset accumulates: the old serverTimeHoursMod is saved, the clock is moved by hours
		// from its current value, and the stored mod becomes old + hours. With mod 2, 'change
		// client time 3' leaves mod 5.
		var oldServerTimeHours = DataPersister.instance._log.serverTimeHoursMod;
		var hours = double.Parse(args[0]);
		// The stored offset is zero while the two ServerTimeManager calls below run, and takes its
		// summed value only afterwards.
		DataPersister.instance._log.serverTimeHoursMod = 0;
		FC.Debug.Log("change server time: " + hours.ToString("N2") + " hours. time before: " + oldServerTimeHours.ToString("N2") + " hours, " + ServerTimeManager.instance.GetServerTimeUtcNow());
		ServerTimeManager.instance.SetServerTime((ServerTimeManager.instance.GetServerTimeUtcNow()).AddHours(hours));
		DataPersister.instance._log.serverTimeHoursMod = hours + oldServerTimeHours;
		FC.Debug.Log("change server time: time after : " + DataPersister.instance._log.serverTimeHoursMod.ToString("N2") + " hours, " + ServerTimeManager.instance.GetServerTimeUtcNow());
	}

	[CUDLR.Command("change server time", "change time on the server by the number of hours you put in (negative or positive). this will affect promos only, not tournaments. change server time -5.25", display: true)]
	public static void ChangePromoTime(string[] args)
	{
		// The client clock is shifted first by running the client-time command with the same args.
		// Then hours is parsed again and the server is asked to shift promo time by the same
		// amount.
		ChangeServerTime(args);

		var hours = double.Parse(args[0]);
		Brain.instance.StartCoroutine(ChangePromoTimeCor(hours));
	}

	static IEnumerator ChangePromoTimeCor(double hours)
	{
		// "R" round-trip formatting keeps full double precision in the query string, so the server
		// receives exactly the value that was parsed.
		var url = RemoteSaves.SAVE_HOST + "/PersonalPromo/AddDateHourOffset?hours=" + hours.ToString("R");
		WWW www = new WWW(url);
		// Yielding a WWW waits for the request to finish. Promo state is touched only when error
		// is empty and the body parses as a number.
		yield return www;
		FC.Debug.Log(url + ": " + www.error + ", " + www.text);
		if (www.error.IsEmpty())
		{
			double parsed = 0d;
			// The body is read as the new server hours offset, using InvariantCulture, so
			// "1,234.5" parses the same on any device locale. A non-numeric body leaves promo
			// state unchanged.
			if (double.TryParse(www.text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsed))
			{
				// The logged date adds the offset to the device's UtcNow, not to server time.
				FC.Debug.Log("change promo time: new server hours offset = " + parsed + ", date = " + System.DateTime.UtcNow.AddHours(parsed));
				// On success, the promo timer and state are reset, then a save runs with (true,
				// false, true), as in 'promo refresh'.
				PromoManager.ResetSaveTimer();
				PromoManager.ResetState();
				DataPersister.instance.SaveData(true, false, true);
			}
		}
	}

	[CUDLR.Command("reset times", "reset server time on the client and server promo time back to default.", display: true)]
	public static void ResetTimes()
	{
		// The client offset is undone by calling ChangeServerTime with the negated total. With mod
		// 5 it passes "-5", which moves the clock back five hours and leaves mod at 5 + (-5) = 0.
		ChangeServerTime(new string[] { "" + (DataPersister.instance._log.serverTimeHoursMod * -1) });
		Brain.instance.StartCoroutine(ResetPromoTimeCor());
	}

	static IEnumerator ResetPromoTimeCor()
	{
		// Same request and follow-up as ChangePromoTimeCor, but sending reset=1 instead of an
		// hours value.
		var url = RemoteSaves.SAVE_HOST + "/PersonalPromo/AddDateHourOffset?reset=1";
		WWW www = new WWW(url);
		yield return www;
		FC.Debug.Log(url + ": " + www.error + ", " + www.text);
		if (www.error.IsEmpty())
		{
			double parsed = 0d;
			if (double.TryParse(www.text, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out parsed))
			{
				FC.Debug.Log("reset times: new server hours offset = " + parsed + ", date = " + System.DateTime.UtcNow.AddHours(parsed));
				PromoManager.ResetSaveTimer();
				PromoManager.ResetState();
				DataPersister.instance.SaveData(true, false, true);
			}
		}
	}

	[CUDLR.Command("show tracking", "set cudlr tracking event logs. 0 = off, 1 = on", display: true)]
	public static void SetDebugTracking(string[] args)
	{
		// _trackingLogs changes only for exactly one argument of "0" or "1". Both success paths
		// return early, so the usage line is logged only when nothing matched.
		if (args != null && args.Length == 1)
		{
			if (args[0] == "0")
			{
				_trackingLogs = false;
				FC.Debug.Log("tracking event logs off");
				return;
			}
			else if (args[0] == "1")
			{
				_trackingLogs = true;
				FC.Debug.Log("tracking event logs on");
				return;
			}
		}
		FC.Debug.Log("must include argument. 0 = off, 1 = on");
	}

	/// <summary>
	/// Name-to-object cache used by FindObject. An entry for a destroyed object is removed on the
	/// next lookup of the same name.
	/// </summary>
	static Dictionary<string, GameObject> _goCache = new Dictionary<string, GameObject>();
	static GameObject FindObject(string[] args)
	{
		// The words are rejoined with single spaces, so an object name containing spaces can be
		// typed as several words.
		var goName = string.Join(" ", args);
		return FindObject(goName);
	}

	static GameObject FindObject(string goName)
	{
		GameObject go;
		bool add = false;
		// Unity's overloaded == makes a destroyed GameObject compare equal to null, so a stale
		// entry is removed here and a fresh lookup follows.
		if (_goCache.TryGetValue(goName, out go))
		{
			if (go == null)
				_goCache.Remove(goName);
		}

		if (go == null)
		{
			// GameObject.Find matches only active objects. add marks that this result came from a
			// fresh search.
			go = GameObject.Find(goName);
			add = true;
		}

		if (go != null)
		{
			FC.Debug.Log("found it! " + go.transform.GetFullHierarchyPath());
			// add is true only when the key was absent or has just been removed, so Dictionary.Add
			// never meets a duplicate key.
			if (add)
				_goCache.Add(goName, go);
		}
		else
		{
			FC.Debug.Log("cound't find object! " + goName);
		}
		return go;
	}

	/// <summary>
	/// Returns dflt when args is null or too short. When TryParse fails, the out parameter
	/// overwrites val with 0, so (["x"], 0, 7) returns 0 while (null, 0, 7) returns 7.
	/// </summary>
	static int SafeGetIntArg(string[] args, int idx, int dflt = 0)
	{
		int val = dflt;
		if (args != null && args.Length > idx) {
			int.TryParse(args[idx], out val);
		}
		return val;
	}

	[CUDLR.Command("ironsource validate", "runs IronSource.Agent.validateIntegration();", display: true)]
	public static void IronsourceValidateIntegration()
	{
		IronSource.Agent.validateIntegration();
		// Logged after validateIntegration returns; the call's own findings are not read here.
		FC.Debug.Log("ran validation");
	}

	[CUDLR.Command("show incent video", "shows an incentivized video", display: true)]
	public static void ShowIncentVideo()
	{
		IronSourceIncentVideo.ShowIncentVideo();
	}

	[CUDLR.Command("grant coins", "grants coins. grant coins 9999", display: true)]
	public static void ShowIncentVideo(string[] args)
	{
		// This ShowIncentVideo overload backs 'grant coins'. args[0] is parsed as a double, added
		// to the credits with false as the second argument, then shown in a reward dialog titled
		// "CUDLR Gift".
		double amount = double.Parse(args[0]);
		Brain.instance._credits.AddCredits(amount, false);
		UiManager.instance.ShowRewardDialog("CUDLR Gift", amount, true);
	}

	[CUDLR.Command("reset challenges", "resets your challenges so you can collect them again", display: true)]
	public static void ResetChallenges(string[] args)
	{
		// The collected set is replaced with a new empty one, then completion is checked again, so
		// finished challenges count as uncollected.
		DataPersister.instance._data._dailyChallengeCollected = new HashSet<string>();
		DailyChallengeManager.CheckForComplete();
	}

	[CUDLR.Command("open url", "opens the url", display: true)]
	public static void OpenUrl(string[] args)
	{
		// Passes the first word to Application.OpenURL unchanged.
		Application.OpenURL(args[0]);
	}

	[CUDLR.Command("set payline width", "sets the payline width (in pixels) set payline width 10", display: true)]
	public static void SetPaylineWidth(string[] args)
	{
		float t = 0f;
		if (args == null || args.Length != 1 || !float.TryParse(args[0], out t))
		{
			FC.Debug.Log("set payline width requires a float argument. 'set payline width 10'");
			return;
		}

		FC.Debug.Log("PaylineVectrosity._realPaylineWidthPixels: " + t);
		// The validated float is written straight to the static pixel width; 'get payline info'
		// reads the same field back.
		PaylineVectrosity._realPaylineWidthPixels = t;
	}

	[CUDLR.Command("get payline info", "returns payline size", display: true)]
	public static void GetPaylineInfo(string[] args)
	{
		FC.Debug.Log("PaylineVectrosity._realPaylineWidthPixels: " +  PaylineVectrosity._realPaylineWidthPixels);
	}

	[CUDLR.Command("get screen info", "returns screen information", display: true)]
	public static void GetScreenInfo(string[] args)
	{
		// Screen.dpi reports 0 when the device cannot provide a value.
		FC.Debug.Log("Width: " + Screen.width + ", Height: " + Screen.height + ", DPI: " + Screen.dpi);
	}

	[CUDLR.Command("get tq status", "returns the data about your current timed quests", display: true)]
	public static void GetTimedQuestStatus(string[] args)
	{
		// prints out to console a bunch of timed quests related info
		if (TimedEventQuestsManager.instance == null || !TimedEventQuestsManager.instance.HasActiveQuests())
		{
			FC.Debug.Log("No Timed Quests running or you aren't loaded into the event yet!");
			return;
		}

		// Reached only when a manager exists and reports active quests; both missing cases return
		// early above.
		TimedEventQuestsManager.instance.DebugDisplayQuestData();
	}

	[CUDLR.Command("set tq level", "sets your level in timed quests. zero indexed (level 1 is 0)", display: true)]
	public static void SetTimedQuestLevel(string[] args)
	{
		// this command sets your level to the arg given.
		if (TimedEventQuestsManager.instance == null)
		{
			// Unlike the status command, this only checks that the manager exists, not that quests
			// are active. Levels are zero-based, so 'set tq level 1' selects the second level.
			FC.Debug.Log("No Timed Quests running!");
			return;
		}

		int level = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out level))
		{
			FC.Debug.Log("set tq level requires an int argument. 'set tq level 1'");
			return;
		}

		TimedEventQuestsManager.instance.DebugSetTimedQuestLevel(level);
	}

	[CUDLR.Command("complete tq", "completes one of your specific quests", display: true)]
	public static void CompleteTimedQuest(string[] args)
	{
		// this command completes the quest at the given index.
		if (TimedEventQuestsManager.instance == null)
		{
			FC.Debug.Log("No Timed Quests running!");
			return;
		}

		int index = 0;
		if (args == null || args.Length != 1 || !int.TryParse(args[0], out index))
		{
			FC.Debug.Log("complete tq requires an int argument. 'complete tq 1'");
			return;
		}

		// Negative indices are rejected here; any upper bound is left to DebugCompleteQuest.
		if (index < 0)
		{
			FC.Debug.Log("complete tq arg must be >= 0");
			return;
		}

		TimedEventQuestsManager.instance.DebugCompleteQuest(index);
	}

	[CUDLR.Command("show error dialog", "", display: true)]
	public static void ShowErrorDialog(string[] args)
	{
		// The type goes through int.Parse. Values 1 to 5 pick a dialog in the coroutine; any other
		// value shows nothing but still runs the test-mode steps.
		var type = int.Parse(args[0]);
		Brain.instance.StartCoroutine(ShowErrorDialogCor(type));
	}

	static IEnumerator ShowErrorDialogCor(int type)
	{
		// If test mode is on from an earlier run, it is switched off and the coroutine waits two
		// seconds before the next dialog. Test mode is set again after the switch, so every run
		// leaves it on.
		if (DownloadingAndErrorDialog._testMode) {
			DownloadingAndErrorDialog._testMode = false;
			yield return new WaitForSeconds(2f);
		}
		switch (type)
		{
			case 1:
				Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "trying to open coin store without tuning data");
				break;
			case 2:
				Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad, UiManager.instance.GetCloudSyncSaveInfoString("loading save"));
				break;
			case 3:
				Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.NoInternet, "server connection failed");
				break;
			case 4:
				Brain.instance.ShowGenericInfoMessage("Hello Player, this is a generic info message for giving you valuable information.");
				break;
			case 5:
				Brain.instance.ShowGenericErrorMessage("Hello Player, this is a generic error message for giving you valuable error information.");
				break;
		}
		DownloadingAndErrorDialog._testMode = true;
	}

	[CUDLR.Command("debug credit balance", "turns on logging every spin for your credit balance view vs model vs tracking", display: true)]
	public static void EnableCreditBalanceDebug()
	{
		// Only turns the flag on; no command in this class turns it off.
		SlotMachine.instance._creditBalanceDebug = true;
	}

	[CUDLR.Command("dtf stop", "stops all tuning rules, turns them off.", display: true)]
	public static void DTF_ConsumeAllTriggers()
	{
		// Forwarded unchanged; per the help text this turns every tuning rule off.
		DynamicTuningFeatureManager.instance.ConsumeAllTriggers();
	}

    [CUDLR.Command("dtf nextspin", "sets all rules that are on to trigger on the next spin.", display: true)]
    public static void DTF_NextSpin()
    {
        DynamicTuningFeatureManager.instance.SetImmediateTrigger();
    }

	[CUDLR.Command("forcedwin nextspin", "sets the active forced win to trigger the next spin", display: true)]
    public static void ForcedWin_NextSpin()
    {
        // Reaches the forced-win trigger through Brain's slot machine model chain.
        Brain.instance._slotMachineModel._symbolCollectionManagerModel.TriggerForcedWinNextSpin();
    }

	[CUDLR.Command("dtf skipdays", "fakes your last played date so it thinks this many days have elapsed since the last time you played.", display: true)]
	public static void DTF_AdvanceDays(string[] args)
	{
		// args[0] goes through int.Parse and becomes the day count passed to
		// AdvanceLastPlayedDate.
		DynamicTuningFeatureManager.instance.AdvanceLastPlayedDate(int.Parse(args[0]));
	}

	[CUDLR.Command("DownloadManagerDebugLogs", "toggles the download manager debug logs", display: true)]
	public static void DownloadManagerDebugLogs()
	{
		// Toggles the static flag, so two runs restore the starting value.
		DownloadManager._debugLogs = !DownloadManager._debugLogs;
	}
}
