/*
 * Backs an admin-only debug panel in which each public method is a button handler. Each handler
 * changes a shared singleton or static, such as the slot model, DataPersister data, PromoManager
 * or RemoteSaves, and many then close the menu through Hide. Awake turns the object off for
 * non-admins; for admins it caches text proxies from OptionsScreenDebugButtons and fills the
 * server, version and toggle labels. Start then adds the CUDLR address. Most spin presets build a
 * ForcedWinOverride and store it in the model's single _nextSpinForcedWinOverride field, so a
 * later button replaces an earlier choice. Level, theme, server and promo buttons edit persisted
 * data and call SaveData where the code needs the change stored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using CUDLR;
using CodeStage.AntiCheat.ObscuredTypes;
using static BoardGameMoveLocation;

public class DebugButtonsHandler : MonoBehaviour
{
    /// <summary>
    /// Found in Awake on this object or a child. Its sub-objects supply every text proxy field
    /// below, so the prefab must contain one.
    /// </summary>
    public OptionsScreenDebugButtons _buttons { get; set; }

    private TextBoxProxy _cudlrIP;
    private TextBoxProxy _server;

    private TextBoxProxy _versionNumber;
    private TextBoxProxy _reelEditText;
    private TextBoxProxy _toggleDynTuningMsg;

    private TextBoxProxy _latestBoard;

    private TextBoxProxy _reelIndexesText;

    /// <summary>
    /// Static, so it keeps the last value passed to SetHudVisible. It only records that choice; the
    /// alpha writes in SetHudVisible are what hide the HUD.
    /// </summary>
    public static bool _visibleHud = true;

    /// <summary>
    /// The options screen takes precedence, and the sidebar is tried only when no options screen
    /// exists. The lobby top bar overlay is hidden in both cases, whenever that bar exists.
    /// </summary>
    public static void Hide()
    {
        if (OptionsScreen.instance != null)
        {
            OptionsScreen.instance.TryHide(true);
        }
        else if (Sidebar.instance != null)
        {
            Sidebar.instance.TryHide();
        }

        if (LobbyTopBar.instance != null)
        {
            LobbyTopBar.instance.Debug_HideOverlay();
        }
    }

    void Awake()
    {
        // Returns before any proxy is cached, so for non-admins every TextBoxProxy field stays
        // null and the panel is inactive.
        if (!DataPersister.IsAdmin)
        {
            gameObject.SetActive(false);
            return;
        }

        // Must run before the lookups below. _cudlr, _reelEdit, _toggleDynTuning and _reelIndexes
        // are dereferenced without null checks, while _server and _versionNumber are checked
        // before use.
        _buttons = GetComponentInChildren<OptionsScreenDebugButtons>();
        _server = _buttons._server;
        _latestBoard = _buttons._latestBoard;

        _versionNumber = _buttons._versionNumber;
        _cudlrIP = _buttons._cudlr._text;
        _reelEditText = _buttons._reelEdit._text;
        _toggleDynTuningMsg = _buttons._toggleDynTuning._text;
        _reelIndexesText = _buttons._reelIndexes._text;
        // Comes after _reelIndexesText is assigned because it writes to that proxy.
        UpdatedPredefinedReelIndexesText();

        if (_server != null)
        {
            _server.text = RemoteSaves.SAVE_HOST;
        }

        if (_versionNumber != null)
        {
            _versionNumber.text = DataPersister.instance._data.gameVersion;
        }

        SetDynamicTuningMsg();
        // Passes the cached buttons so SetIapFreeToggleText does not repeat the
        // GetComponentInChildren search.
        SetIapFreeToggleText(_buttons);
    }

    void Start()
    {
        // Shows the console address only when the CUDLR server is enabled and admin mode is still
        // on.
        if (CUDLR.Server.Enabled && DataPersister.IsAdmin)
        {
            SetCUDLRText();
        }
    }

    public void TestLocalNotifs()
    {
        CudlrMelroNor.LocalNotifs();
        Hide();
    }

    public void ForceCloudSync()
    {
        // Runs the request on this component, so deactivating the panel stops the coroutine; other
        // callers can start the static version on their own MonoBehaviour.
        StartCoroutine(ForceCloudSyncCor());
    }

    /// <summary>
    /// Sends the player's guid to an admin endpoint with the legacy WWW class and waits for it. It
    /// then logs the URL, response body and error, and saves data locally.
    /// </summary>
    public static IEnumerator ForceCloudSyncCor()
    {
        string url = $"http://game-admin.example/admin/forceCloudSync?guid={DataPersister.instance._data.guid}";
        WWW req = new WWW(url);
        yield return req;
        FC.Debug.Log("ForceCloudSync: " + url + ", " + req.text + ", " + req.error);
        // Runs once the request finishes, whatever req.error holds, since nothing checks it.
        DataPersister.instance.SaveData(true, false, true);
    }

    /// <summary>
    /// Maps the flag to alpha 1 or 0 on three canvas groups. The bottom bar gets a CanvasGroup
    /// added the first time one is needed. Only alpha changes, so interactable and blocksRaycasts
    /// keep their values.
    /// </summary>
    public static void SetHudVisible(bool visible)
    {
        _visibleHud = visible;

        float a = visible ? 1f : 0f;

        // The top and bottom bar singletons are used without null checks, unlike the slot UI
        // below, so both must exist when this is called.
        LobbyTopBar.instance._rootCanvasGroup.alpha = a;
        LobbyBottomBar.instance.transform.GetOrAddComponent<CanvasGroup>().alpha = a;

        // SlotMachine.instance itself is dereferenced here; only its UI manager is checked for
        // null.
        UiManagerSlotMachine ui = SlotMachine.instance._uiManagerSlotMachine;
        if (ui != null)
        {
            ui._rootCanvasGroup.alpha = a;
        }
    }

    public void DisableAdmin()
    {
        // Both admin flags are cleared before SetActive reads IsAdmin, so this call always
        // deactivates the panel.
        OptionsScreen._allowAdmin = false;
        DataPersister.IsAdmin = false;
        gameObject.SetActive(DataPersister.IsAdmin);
    }

    public void TrackingDebugOn()
    {
        TrackingEngine.debugLog = true;
    }

    public void ReelEditDev()
    {
        if (SlotMachine.instance != null)
        {
            SlotMachine.instance.SetReelEditMode(false);

            UpdateReelEditText();
        }
    }

    /// <summary>
    /// Acts only while edit mode is on, so the forced-bonus methods can call it every time and
    /// leave the label alone when edit mode is already off.
    /// </summary>
    public void DisableReelEditDev()
    {
        if (SlotMachine.instance != null && SlotMachine.instance._editReelMode)
        {
            SlotMachine.instance.SetReelEditMode(false);

            UpdateReelEditText();
        }
    }

    /// <summary>
    /// Reads the live _editReelMode flag instead of keeping its own state, so the label follows
    /// whatever SetReelEditMode last set.
    /// </summary>
    public void UpdateReelEditText()
    {
        if (SlotMachine.instance != null && SlotMachine.instance._editReelMode)
        {
            _reelEditText.text = "Reel Edit: ON!";
        }
        else
        {
            _reelEditText.text = "Reel Edit: Off";
        }
    }
    
    public void DisablePredefinedReelIndexes()
    {
        // ServerSpinsManager._enabled is static, so this and the toggle below change the flag for
        // the whole game, not just this panel.
        ServerSpinsManager._enabled = false;
        UpdatedPredefinedReelIndexesText();
    }
    
    public void TogglePredefinedReelIndexes()
    {
        ServerSpinsManager._enabled = !ServerSpinsManager._enabled;
        UpdatedPredefinedReelIndexesText();
    }
    
    /// <summary>
    /// Writes the same On/Off label to the panel proxy. It also writes it to UiManager's debug
    /// text, but only while the overlay flag is set.
    /// </summary>
    public void UpdatedPredefinedReelIndexesText()
    {
        _reelIndexesText.text =
            ServerSpinsManager._enabled ? "Server Reel Indexes: On" : "Server Reel Indexes: Off";
        if (ServerSpinsManager._debugText)
        {
            UiManager.instance._debugText.text = ServerSpinsManager._enabled ? "Server Reel Indexes: On" : "Server Reel Indexes: Off";
        }
    }
    
    /// <summary>
    /// The text object is activated with the inverted value before the flag flips, so both end up
    /// matching. Example: flag false → object activated, flag becomes true, text filled with the
    /// current On/Off label. Turning it off clears the text instead.
    /// </summary>
    public void ShowReelIndexesDebugText()
    {
        UiManager.instance._debugText.gameObject.SetActive(!ServerSpinsManager._debugText);
        ServerSpinsManager._debugText = !ServerSpinsManager._debugText;
        
        if (ServerSpinsManager._debugText)
        {
            UiManager.instance._debugText.text = ServerSpinsManager._enabled ? "Server Reel Indexes: On" : "Server Reel Indexes: Off";
        }
        else
        {
            UiManager.instance._debugText.text = String.Empty;
        }
    }

    public void RunSimulator()
    {
    }

    public void ReplayLatestBoard()
    {
        // Sets a trigger on the symbol collection model without checking SlotMachine.instance, so
        // a slot machine must be loaded.
        SlotMachine.instance._model._symbolCollectionManagerModel._replayTrigger = true;
        Hide();
    }

    public void ForceBonusSymbolOn3rdReel()
    {
        // Writes the override only when the machine has a symbol collection manager; the menu
        // closes either way.
        if (SlotMachine.instance != null && SlotMachine.instance._symbolCollectionManager != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride {_toWin = ForcedWinType.BonusSymbolOnMidReel};
        }

        Hide();
    }

    /// <summary>
    /// This and the next four handlers do two things. If the mini-game singleton exists, they
    /// preset its debug move type or jackpot flag. They then arm a bonus through ForceBonusGame,
    /// whether or not that singleton exists.
    /// </summary>
    public void PeterPanChests()
    {
        if (PeterPanMiniGame.instance != null)
        {
            PeterPanMiniGame.instance._dbgForceType = BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES.TREASURE_BONUS;
        }

        ForceBonusGame();
    }

    public void PeterPanExtraMove()
    {
        if (PeterPanMiniGame.instance != null)
        {
            PeterPanMiniGame.instance._dbgForceType = BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES.EXTRA_MOVE;
        }

        ForceBonusGame();
    }

    public void PeterPanWheel()
    {
        if (PeterPanMiniGame.instance != null)
        {
            PeterPanMiniGame.instance._dbgForceType = BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES.COLLECT_CANNON_BALLS;
        }

        ForceBonusGame();
    }

    public void PeterPanPachinko()
    {
        if (PeterPanMiniGame.instance != null)
        {
            PeterPanMiniGame.instance._dbgForceType = BoardGameMoveLocation.BOARD_GAME_MOVE_TYPES.FREE_SPINS;
        }

        ForceBonusGame();
    }

    public void PeterPanPickX()
    {
        if (PeterPanMiniGame.instance != null)
        {
            // Sets the jackpot test flag instead of a move type before the bonus is armed.
            PeterPanMiniGame.instance._testJackpotGame = true;
        }

        ForceBonusGame();
    }

    public void AllMidReelWild() => AllReelIs(2, SymbolValue.Hi_Wild);
    public void AllReelWithMid7() => AllReelIs(-1, SymbolValue.Mid7);
    /// <summary>
    /// The reel index goes in _argInt and the symbol in _argSymbolValue of an AllSymbolsOnReelAre
    /// override, and ForceWin delivers it.
    /// </summary>
    public void AllReelIs(int reelId, SymbolValue symbol)
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.AllSymbolsOnReelAre,
            _argSymbolValue = symbol,
            _argInt = reelId
        });
    }

    /// <summary>
    /// These shortcuts only choose a SymbolValue; every one of them goes through WinWithSymbol,
    /// which arms a WinWithSymbol override via ForceWin.
    /// </summary>
    public void ArthurWinWithArthur() => WinWithSymbol(SymbolValue.Mid3);
    public void ArthurWinWithLady() => WinWithSymbol(SymbolValue.Mid2);

    public void WinWithMid7() => WinWithSymbol(SymbolValue.Mid7);
    public void WinWithMid6() => WinWithSymbol(SymbolValue.Mid6);
    public void WinWithMid5() => WinWithSymbol(SymbolValue.Mid5);
    public void WinWithMid4() => WinWithSymbol(SymbolValue.Mid4);
    public void WinWithMid3() => WinWithSymbol(SymbolValue.Mid3);
    public void WinWithMid2() => WinWithSymbol(SymbolValue.Mid2);
    public void WinWithMid1() => WinWithSymbol(SymbolValue.Mid1);
    public void WinWithLow7() => WinWithSymbol(SymbolValue.Low7);
    public void WinWithLow6() => WinWithSymbol(SymbolValue.Low6);
    public void WinWithLow5() => WinWithSymbol(SymbolValue.Low5);
    public void WinWithLow4() => WinWithSymbol(SymbolValue.Low4);
    public void WinWithLow3() => WinWithSymbol(SymbolValue.Low3);
    public void WinWithLow2() => WinWithSymbol(SymbolValue.Low2);
    public void WinWithLow1() => WinWithSymbol(SymbolValue.Low1);
    public void WinWithSymbol(SymbolValue sym)
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.WinWithSymbol,
            _argSymbolValue = sym
        });
    }

    /// <summary>
    /// Same pattern as the WinWith list, but each builds a ScatterWinWithSymbol override.
    /// </summary>
    public void ScatterWinWithMid7() => ScatterWinWithSymbol(SymbolValue.Mid7);
    public void ScatterWinWithMid6() => ScatterWinWithSymbol(SymbolValue.Mid6);
    public void ScatterWinWithMid5() => ScatterWinWithSymbol(SymbolValue.Mid5);
    public void ScatterWinWithMid4() => ScatterWinWithSymbol(SymbolValue.Mid4);
    public void ScatterWinWithMid3() => ScatterWinWithSymbol(SymbolValue.Mid3);
    public void ScatterWinWithMid2() => ScatterWinWithSymbol(SymbolValue.Mid2);
    public void ScatterWinWithMid1() => ScatterWinWithSymbol(SymbolValue.Mid1);
    public void ScatterWinWithLow7() => ScatterWinWithSymbol(SymbolValue.Low7);
    public void ScatterWinWithLow6() => ScatterWinWithSymbol(SymbolValue.Low6);
    public void ScatterWinWithLow5() => ScatterWinWithSymbol(SymbolValue.Low5);
    public void ScatterWinWithLow4() => ScatterWinWithSymbol(SymbolValue.Low4);
    public void ScatterWinWithLow3() => ScatterWinWithSymbol(SymbolValue.Low3);
    public void ScatterWinWithLow2() => ScatterWinWithSymbol(SymbolValue.Low2);
    public void ScatterWinWithLow1() => ScatterWinWithSymbol(SymbolValue.Low1);
    public void ScatterWinWithSymbol(SymbolValue sym)
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.ScatterWinWithSymbol,
            _argSymbolValue = sym
        });
    }

    public void WinWithScatter2X()
    {
        // Requests a ScattersCount override with a count of 2 in _argInt.
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.ScattersCount,
            _argInt = 2
        });
    }
    
    public void WinOver2()
    {
        WinOverX(2);
    }
    
    /// <summary>
    /// The multiple goes in _argInt; WinOver2 passes 2.
    /// </summary>
    public void WinOverX(int winWager)
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.WinOverX,
            _argInt = winWager
        });
    }

    public void WinWithWildsCount1() => WinWithWildsCount(1);
    public void WinWithWildsCount2() => WinWithWildsCount(2);
    public void WinWithWildsCount3() => WinWithWildsCount(3);
    /// <summary>
    /// The wild count goes in _argInt; the wrappers above pass 1, 2 or 3.
    /// </summary>
    public void WinWithWildsCount(int count)
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.WinWithWildsCount,
            _argInt = count
        });
    }
    /// <summary>
    /// Shared sink for the presets. It stores the override only when both the slot machine and its
    /// model exist, but always closes the menu, so pressing a preset in the lobby just closes it.
    /// Unlike ForceBonusGame and its siblings, it does not leave reel edit mode first.
    /// </summary>
    public void ForceWin(ForcedWinOverride win)
    {
        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride = win;
        }
        Hide();
    }

    public void ForceBonusGame()
    {
        // Reel edit mode is turned off before the bonus is armed, and the label is refreshed if it
        // was on.
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _toWin = ForcedWinType.Bonus };
        }

        Hide();
    }

    public void ForceBonusGameFullPath()
    {
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            // Differs from ForceBonusGame only by _argInt 1 on the Bonus override.
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _toWin = ForcedWinType.Bonus, _argInt = 1 };
        }

        Hide();
    }

    public void ForceScatters()
    {
        // The parameterless form passes 1 as the minimum, so a button can call it without
        // arguments.
        ForceScatters(1);
    }

    public void ForceScatters(int min)
    {
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _toWin = ForcedWinType.Scatter, _argInt = min };
        }

        Hide();
    }

    public void ForceBonusCounter()
    {
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _toWin = ForcedWinType.BonusCounter };
        }

        Hide();
    }

    /// <summary>
    /// Arms an override that carries only the predicate and no _toWin type. Passing noHide as true
    /// keeps the menu open.
    /// </summary>
    public void ForceCustom(Func<bool> customCheck, bool noHide = false)
    {
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _forcedWinOverrideCheck = customCheck };
        }

        if (!noHide)
        {
            Hide();
        }
    }

    public void ResetFreeSpins()
    {
        // Only the instance is null-checked before the model flag is read. While a free-spin round
        // is running or has been won, the remaining count is set to 1.
        if (SlotMachine.instance != null && SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins)
        {
            SlotMachine.instance._model._numFreeSpins = 1;
        }

        Hide();
    }

    public void StickFreeSpins()
    {
        // Sets a static options flag and leaves the menu open, unlike most handlers.
        OptionsScreen._nonAutoFreeSpin = true;
    }

    public void BigWin()
    {
        // These four win tiers each arm a single ForcedWinType with no arguments.
        ForceWin(new ForcedWinOverride { _toWin = ForcedWinType.BigWin });
    }

    public void MegaWin()
    {
        ForceWin(new ForcedWinOverride { _toWin = ForcedWinType.MegaWin });
    }

    public void EpicWin()
    {
        ForceWin(new ForcedWinOverride { _toWin = ForcedWinType.EpicWin });
    }

    public void WinOver50()
    {
        ForceWin(new ForcedWinOverride { _toWin = ForcedWinType.BigWinOver50 });
    }

    /// <summary>
    /// The sequence name travels in _argString of a SpecialSpin override, after reel edit mode is
    /// turned off.
    /// </summary>
    public void ForceSpinSequence(string seqName)
    {
        DisableReelEditDev();

        if (SlotMachine.instance != null && SlotMachine.instance._model != null)
        {
            SlotMachine.instance._model._nextSpinForcedWinOverride =
                new ForcedWinOverride { _toWin = ForcedWinType.SpecialSpin, _argString = seqName };
        }

        Hide();
    }

    /// <summary>
    /// The generic argument is passed as a System.Type in _argType. Unity events and ContextMenu
    /// cannot call generic methods, so each mechanic needs a non-generic wrapper like the one
    /// below.
    /// </summary>
    public void MechanicsTriggered<T>()
    {
        ForceWin(new ForcedWinOverride
        {
            _toWin = ForcedWinType.MechanicsTrigger,
            _argType = typeof(T)
        });
    }

    /// <summary>
    /// Also makes the method runnable from the component's inspector context menu.
    /// </summary>
    [ContextMenu(nameof(Mechanics_CustomFreeSpins))]
    public void Mechanics_CustomFreeSpins()
    {
        MechanicsTriggered<CustomFreeSpins>();
    }

    public void ResetPromoViewTimes()
    {
        PromoManager.ClearPromoActiveTimes();
    }

    public void ResetSymbolTutorialTimes()
    {
        // Clears the record of shown symbol tutorials in the persisted log without saving.
        var log = PersistedDataLog.GetLog();
        log._symbolTutorialShownTimes.Clear();
    }

    public void SetPromoTestMode()
    {
        // Turns on test mode, resets the promo save timer and saves at once, so the mode is
        // written before the menu closes.
        PromoManager._testMode = true;
        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, false, true);
        Hide();
    }

    public void ForceShowNextPromo()
    {
        // Tops numSpins up only when it is below 40. For example, 15 becomes 55, while 40 or more
        // is left alone.
        if (DataPersister.instance._data.numSpins < 40)
        {
            DataPersister.instance._data.numSpins += 40;
        }

        List<PromoInfo> activePromos = PromoManager.GetActivePromosOfType(PromoInfo.TriggerType.Auto, PromoInfo.PromoType.None);

        // Every active auto promo is marked to be skipped, and active times are cleared, before a
        // new auto trigger runs with true as its last argument.
        foreach (PromoInfo promo in activePromos)
        {
            promo._forceSkip = true;
        }

        PromoManager.ClearPromoActiveTimes();
        PromoManager.TriggerPromo(PromoInfo.TriggerType.Auto, PromoInfo.PromoType.None, true);
        Hide();
    }

    public void Add40Spins()
    {
        // Adds 40 unconditionally, unlike the threshold check in ForceShowNextPromo.
        DataPersister.instance._data.numSpins += 40;
    }

    /// <summary>
    /// Moves both lastClaimedDate and startDate of each entry back one day; a null array is
    /// skipped. For example, a claim dated day D reads as day D-1.
    /// </summary>
    public void ConsecDaysPromoDebug()
    {
        PersistedData data = DataPersister.instance._data;
        if (data.consecPromoInfo != null)
        {
            for (var p = 0; p < data.consecPromoInfo.Length; p++)
            {
                ConsecPromoInfo promoInfo = data.consecPromoInfo[p];
                promoInfo.lastClaimedDate = promoInfo.lastClaimedDate.AddDays(-1);
                promoInfo.startDate = promoInfo.startDate.AddDays(-1);
            }
        }
    }

    public void ForcePopUpReview()
    {
        // The menu is hidden before the build flag picks the questionnaire screen or the regular
        // review screen.
        Hide();
        if (GameSettings.instance._isSegaOrAtlanta)
        {
            UiManager.instance.ShowReviewQuestionnaireScreen(); 
        }
        else
        {
            UiManager.instance.ShowReviewScreen(true);           
        }
    }

    public void ResetReview()
    {
        // Clears the review timing fields in the log and the last reviewed version in the data;
        // nothing is saved here.
        PersistedDataLog log = DataPersister.instance._log;
        log.lastReviewAppTime = DateTime.MinValue;
        log.currentReviewAppInterval = 0;
        log.stopPopUpReviewThisVersion = 0;
        DataPersister.instance._data.lastReviewAppVersion = 0;
    }

    public void AllowHourlyBonus()
    {
        // Zeroes the collect start time and then asks Bonus to refresh its collect status from it.
        DataPersister.instance._data.cardCollectStartTime = 0L;
        Bonus.instance.PinataChangeCollectStatus();
    }

    public void AllowDailyBonus()
    {
        // Sets the next collection time to the current server time, so the gift is due
        // immediately.
        DailyGiftController.instance._nextCollectionTime = ServerTimeManager.instance.GetServerTimeLocal(false);

        Hide();
    }

    public void GiveReturnBonus()
    {
        // Moves the last play day back one day and sets the streak to 1.
        DataPersister.instance._data.lastDayPlayed = DataPersister.instance._data.lastDayPlayed.AddDays(-1);
        DataPersister.instance._data.daysPlayedInARow = 1;
    }

    public void TestDailyWheelWeights()
    {
        DailyGiftController.instance.TestDailyWheelWeights();
    }

    public void TestSonicBonusTuning()
    {
        SonicBonusGame.TestBonusTuning();
    }

    public void ToggleDailyBonusJackpot()
    {
    }

    /// <summary>
    /// The four server setters share a pattern. They pick a ServerType and store it as an int in
    /// the log's serverTypeOverride. They reload SAVE_HOST into the label, reset the promo save
    /// timer and save with the second argument set to true. Only the Local variant also increments
    /// _localServerCounter.
    /// </summary>
    public void SetServerLocal()
    {
        RemoteSaves._localServerCounter++;
        RemoteSaves._server = RemoteSaves.ServerType.Local;
        DataPersister.instance._log.serverTypeOverride = (int) RemoteSaves._server;
        _server.text = RemoteSaves.SAVE_HOST;

        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, true, true);
    }

    public void SetServerProd()
    {
        RemoteSaves._server = RemoteSaves.ServerType.Prod;
        DataPersister.instance._log.serverTypeOverride = (int) RemoteSaves._server;
        _server.text = RemoteSaves.SAVE_HOST;

        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, true, true);
    }

    public void SetServerDev()
    {
        RemoteSaves._server = RemoteSaves.ServerType.Dev;
        DataPersister.instance._log.serverTypeOverride = (int) RemoteSaves._server;
        _server.text = RemoteSaves.SAVE_HOST;

        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, true, true);
    }

    public void SetServerStage()
    {
        RemoteSaves._server = RemoteSaves.ServerType.Stage;
        DataPersister.instance._log.serverTypeOverride = (int) RemoteSaves._server;
        _server.text = RemoteSaves.SAVE_HOST;

        PromoManager.ResetSaveTimer();
        DataPersister.instance.SaveData(true, true, true);
    }

    public void SetupCUDLR()
    {
        // Runs the coroutine on Brain's object, so deactivating this panel does not stop it.
        Brain.instance.StartCoroutine(Brain.SetupCudlr(0, Brain.instance.gameObject));
        SetCUDLRText();
    }

    /// <summary>
    /// Writes the label only when the proxy exists and the legacy Network.player address is not
    /// empty; otherwise it leaves the previous text.
    /// </summary>
    public void SetCUDLRText()
    {
        if (_cudlrIP != null)
        {
            if (Network.player.ipAddress.IsNotEmpty())
            {
                _cudlrIP.text = $"CUDLR:\n{Network.player.ipAddress}:{CUDLR.Server.Port}";
            }
        }
    }

    public void ForceUpdate()
    {
        // Sets the static flag before CheckVersion, so the version check runs with the update
        // forced.
        RemoteSaves._forceUpdate = true;
        RemoteSaves.instance.CheckVersion();
    }

    /// <summary>
    /// Hides, resets data, then resets keys; ResetKeys calls Hide a second time.
    /// </summary>
    public void ResetData()
    {
        Hide();
        UiManager.instance.ResetData(true);
        ResetKeys();
    }

    /// <summary>
    /// Dorbetor/Cymerio builds go through DebugSetLevel so quests, unlocks and bets follow; other
    /// builds use the regular XP level-up path.
    /// </summary>
    public void IncreaseLevel()
    {
        if (GameSettings.instance._isSegaOrAtlanta)
        {
            DebugSetLevel(Brain.instance._xp._expLevel + 1);
        }
        else
        {
            Brain.instance._xp.IncrementLevel();

            ExpManager.instance.ResetBar(true);

            if (UILobbyMap.instance != null)
            {
                UILobbyMap.instance.UpdatePosition();
            }
        }
    }

    /// <summary>
    /// Sets the player level directly and reconciles the game with it, then saves. SetLevelIndex is
    /// zero-based with a floor of 0, so newLevel 5 selects index 4. In the lobby, the first quest
    /// for that level is used; inside a slot, the current theme's quest is used. A non-None quest
    /// is reset before StartNewQuest, and a null quest is still passed on.
    /// </summary>
    public static void DebugSetLevel(int newLevel)
    {
        SlotMachine sm = SlotMachine.instance;
        
        QuestManager.instance.SetLevelIndex(newLevel - 1 < 0 ? 0 : newLevel - 1);

        Quest newQuest = null;
        if (!UiManager.instance.InSlotMachine)
        {
            Quest[] quests = QuestManager.instance.GetQuestsForLevel(newLevel - 1);
            if (quests != null && quests.Length > 0)
            {
                newQuest = quests[0];
            }
        }
        else
        {
            newQuest = QuestManager.instance.GetQuest(sm._themeId);
        }

        if (newQuest != null && newQuest._type != Quest.Type.None)
        {
            newQuest.Reset();
        }

        QuestManager.instance.StartNewQuest(newQuest);

        // Read before the write, so the comparison below sees the previous level.
        ObscuredInt oldLvl = DataPersister.instance._data.xpLevel;
        DataPersister.instance._data.xpLevel = newLevel < 0 ? 0 : newLevel;
        // Theme unlocks and the pinata check run only when the level goes up, for example from 7
        // to 8, not when it goes down or stays the same.
        if (oldLvl < newLevel)
        {
            Brain.instance._keyManager.UnlockThemesOnLevelUp(out SlotMachineLobbyConfig theme);
            PinataUpgradeManager.CheckForUnlockPinatas();
        }

        if (UiManager.instance.InSlotMachine)
        {
            sm._model.UpdateBetAmounts();
        }
        else
        {
            UILobby.instance.ResetTags(false);
        }

        NextRewardSliderManager.instance.CheckForNextReward();

        // apply lobby UI changes
        LobbyBottomBar.instance.ToggleCardCollectionLock(CardManagerModel.IsLocked);
        // update quest feed
        QuestManager.GetDataNextSave();

        DataPersister.instance.SaveData(true, false, true);
    }

    public void MaxLevelToUnlockBets()
    {
        // Loops through IncreaseLevel until the target is reached. Each call must raise _expLevel,
        // or the loop never ends.
        int targetLevel = BetAmountManager.GetMaxLevelToUnlockAllBets();
        while (Brain.instance._xp._expLevel < targetLevel)
        {
            IncreaseLevel();
        }

        // Refreshes bets only when the parent UI state is the slot machine.
        if (UiManager.instance._parentState == UiState.SlotMachine)
        {
            SlotMachine.instance._model.UpdateBetAmounts();
        }
    }

    /// <summary>
    /// Unlocks every theme in GameSettings one by one, refreshes lobby tags when the lobby exists,
    /// then saves.
    /// </summary>
    public static void UnlockAllThemes()
    {
        FC.Debug.Log("UnlockAllThemes");
        SlotMachineLobbyConfig[] themes = GameSettings.instance._themes;

        for (int i = 0, arrLength = themes.Length; i < arrLength; i++)
        {
            SlotMachineLobbyConfig t = themes[i];
            Brain.instance._keyManager.UnlockTheme(t._id, null, false);
        }

        if (UILobby.instance != null)
        {
            UILobby.instance.ResetTags(false);
        }

        DataPersister.instance.SaveData(true, true, true);
    }

    public void ToggleGoldPass()
    {
        PersistedData data = DataPersister.instance._data;
        // Flips the flag, then resets the daily gift collect time and redraws the bottom bar's
        // gold pass state from tuning data.
        data._goldPass = !data._goldPass;

        DailyGiftController.instance.ResetCollectTime();
        LobbyBottomBar.instance.RefreshGoldPass(TuningDataManager._data);
    }

    public void IncreaseVipLevel()
    {
        // Returns early when no VIP view exists, unless the build flag is set.
        if (VipManagerView.instance == null && !GameSettings.instance._isSegaOrAtlanta)
        {
            FC.Debug.LogWarning("VipManagerView is null. Most probably that user is on no-vip experiment. So nothing will happen.");
            return;
        }

        VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
        int currentPointsForLevel = vipManagerModel.GetCurrentPointsForLevel();
        int pointsForNextLevel = vipManagerModel.GetPointsForNextLevel();
        // Adds exactly the points still missing for the next level. For example, 500 needed with
        // 320 held gives 180. The points are added without a multiplier and time-stamped with the
        // model's _now.
        int restPoints = pointsForNextLevel - currentPointsForLevel;
        DateTime now = vipManagerModel._now;
        vipManagerModel.AddPointsNoMult(restPoints, TrackingEventSub2.none, now, false);
    }

    public void LevelUpNextSpin()
    {
        // Adds the amount stored in the view's _nextExpAmountView as raw experience, with true
        // passed as the second argument.
        Brain.instance._xp.AddExperienceRaw(ExpManager.instance._nextExpAmountView, true);
    }

    public void AddKeys()
    {
        if (Brain.instance._keyManager != null)
        {
            // Adds a fixed five keys when a key manager exists; the menu closes either way.
            int keyAmount = 5;
            Brain.instance._keyManager.AddKeys(keyAmount, true);
        }

        Hide();
    }

    public void ResetKeys()
    {
        if (Brain.instance._keyManager != null)
        {
            Brain.instance._keyManager.ResetKeys();
        }

        Hide();
    }

    public void IapFreeToggle()
    {
        SetIapFreeToggleText();
    }

    /// <summary>
    /// Falls back to its own child lookup when no buttons are passed, then always writes the same
    /// "not free" label.
    /// </summary>
    public void SetIapFreeToggleText(OptionsScreenDebugButtons buttons = null)
    {
        if (buttons == null)
        {
            buttons = GetComponentInChildren<OptionsScreenDebugButtons>();
        }

        buttons._freeIap._text.text = "IAP: not free";
    }

    public void Add100KToPiggyBank()
    {
        PersistedData data = DataPersister.instance._data;
        // The piggy bank total is a double, so the amounts are added as double literals.
        data.piggyBankTotal = data.piggyBankTotal + 100000d;
    }

    public void Add1MToPiggyBank()
    {
        PersistedData data = DataPersister.instance._data;
        data.piggyBankTotal = data.piggyBankTotal + 1000000d;
    }

    public void Add100PinataUpgradePoints()
    {
        PinataUpgradeManager.AddUpgradePoints(100);
    }

    public void ForceRandomSpinCards()
    {
        CardManagerModel._forceRandomSpinCards = true;
    }
    
    public void IncreaseStarChestLevel()
    {
        CardManagerModel.DebugIncreaseStarChestLevel();
    }

    public void WinnerBonusLevelUp()
    {
        WinnerBonusModel.LevelUpWinnerBonus();
    }

    public void WinnerBonusOneSpinLeft()
    {
        WinnerBonusModel.SetWinnerBonusSpinsToOne();
    }

    public void OnPDCVButtonPressed()
    {
        FC.Debug.LogWarning("OptionsScreen.OnPDCVButtonPressed: PDCV flow is disabled, so nothing to do.");
    }

    public void ToggleDynamicTuningMsg()
    {
    }

    public void SetDynamicTuningMsg()
    {
    }

    public void BuyCoinPack()
    {
        string[] skus = IAPManager.instance._masterSkuList;
        // The int overload of Random.Range excludes its maximum, so any index from 0 to Length - 1
        // can be picked.
        string sku = skus[UnityEngine.Random.Range(0, skus.Length)];
        FC.Debug.Log("PurchaseWithoutConsume sku: " + sku);
        IAPManager.instance.PurchaseWithoutConsume(sku);
        Hide();
    }

    public void BuyPromoUnconsumed()
    {
        PromoV2._unconsumedPurchase = true;
        Hide();
    }

    public void VipPromoBuy()
    {
        Brain.instance._vipManagerModel.PromoPurchase();
    }

    public void VipPromoReset()
    {
        // Setting both dates to DateTime.MinValue clears the VIP promo purchase and claim.
        Brain.instance._pd._vipPromoPurchaseDate = DateTime.MinValue;
        Brain.instance._pd._vipPromoClaimRewardDate = DateTime.MinValue;
    }

    public void VipPromoInc()
    {
        // Moves the purchase date back one day, so the promo appears to have been bought a day
        // earlier.
        Brain.instance._pd._vipPromoPurchaseDate = Brain.instance._pd._vipPromoPurchaseDate.AddDays(-1);
    }

    public void VipPromoClaimReset()
    {
        Brain.instance._pd._vipPromoClaimRewardDate = DateTime.MinValue;
    }
    
    public void ShowDebugUI()
    {
        // Loads the "DebugUI" prefab from Resources; when it is missing, nothing is created.
        var prefab = Resources.Load("DebugUI") as GameObject;
        if (prefab != null)
        {
            Instantiate(prefab);
        }
    }
}
