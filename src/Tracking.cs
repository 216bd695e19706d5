/*
 * Tracks one-off milestones (paid spins, level-ups, bonus games, machine unlocks, coin and promo
 * purchases, a first regular win) and reports each of them once. When persisted data loads, the
 * completed-objective set is bound to the saved data and Setup builds one TrackingItem per event
 * source, holding only objectives not yet completed, in ascending threshold order. Each item is
 * subscribed to its game event; when a counter reaches the current threshold, the item calls
 * CompleteObjective, which records the key and uploads an ftue event, then runs any extra action.
 * Setup can rerun: it first calls each existing item's unsubscribe action.
 */
#define APPSFLYER

using System;
using System.Collections.Generic;
using Debug = ZENLANIX.Debug;

public class Tracking {
    /// <summary>
    /// Set by the constructor; the static helpers return false while it is null.
    /// </summary>
    public static Tracking instance;

    public List<TrackingItem> _objectiveTypes = new List<TrackingItem>();

    /// <summary>
    /// Points at the same HashSet as PersistedData.completedObjectives, so completions added here
    /// land in the saved data; it stays null until the data-loaded callback runs.
    /// </summary>
    public HashSet<int> _completedObjectives;
    public Brain _brain;

    public Tracking(Brain brain) {
        instance = this;
        _brain = brain;
        // Setup waits for this callback because AddIntObjective reads _completedObjectives, which
        // does not exist before it.
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoadedCb);
    }

    void OnDataLoadedCb(PersistedData data) {
        // When the saved data has no set, a new one is created and stored on the data object so
        // later completions are kept with it.
        if (data.completedObjectives == null) {
            _completedObjectives = new HashSet<int>();
            data.completedObjectives = _completedObjectives;
        } else {
            _completedObjectives = data.completedObjectives;
        }

        Setup();
    }

    public void Setup() {
        // Runs each previous item's unsubscribe action so a rerun of Setup leaves no handler from
        // the old items attached.
        for (int i = 0, iC = _objectiveTypes.Count; i < iC; ++i) {
            var item = _objectiveTypes[i];
            item.Destroy();
        }

        _objectiveTypes.Clear();

        var spins = new TrackingItem();
        // Thresholds go in ascending order because the item tests only the front of its queue:
        // Spin10 is not checked until Spin1 has completed.
        AddIntObjective(spins, TrackingObjective.Spin1, 1, () => {
            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.spin1);

            var trackingEvent = new TrackingEvent(TrackingEventCategory.ftue) {cnt = 1, mmpName = "spin_001"};
            TrackingEngine.UploadEvent(trackingEvent, false);
        });
        AddIntObjective(spins, TrackingObjective.Spin10, 10, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.spin10); });
        AddIntObjective(spins, TrackingObjective.Spin20, 20, () => {
            TryUploadAppsFlyerEvent("af_tutorial_complete");

            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.spin20);
        });
        AddIntObjective(spins, TrackingObjective.Spin50, 50, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.spin50); });
        AddIntObjective(spins, TrackingObjective.Spin100, 100, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.spin100); });
        AddIntObjective(spins, TrackingObjective.Spin200, 200);
        AddIntObjective(spins, TrackingObjective.Spin300, 300);

        // When every spin objective is already complete the item is empty, is never subscribed and
        // is not kept.
        if (spins.ObjectivesLeft > 0) {
            // SetReady loads the first remaining threshold: 1 for a new player, 10 once Spin1 is
            // in the saved set.
            spins.SetReady(() => { _brain._slotMachineModel._onSlotMachineSpin -= spins.Track; });
            _brain._slotMachineModel._onSlotMachineSpin -= spins.Track;
            _brain._slotMachineModel._onSlotMachineSpin += spins.Track;

            _objectiveTypes.Add(spins);
        }

        var levelUps = new TrackingItem();
        AddIntObjective(levelUps, TrackingObjective.Level2, 2, () => {
            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level2);

            var tEvent = new TrackingEvent(TrackingEventCategory.ftue) {cnt = 1, mmpName = "level_002"};
            TrackingEngine.UploadEvent(tEvent, false);
        });
        AddIntObjective(levelUps, TrackingObjective.Level3, 3, () => {
            TryUploadAppsFlyerEvent("level_3");

            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level3);
        });
        AddIntObjective(levelUps, TrackingObjective.Level5, 5, () => {
            TryUploadAppsFlyerEvent("level_5");

            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level5);
        });
        AddIntObjective(levelUps, TrackingObjective.Level6, 6);
        AddIntObjective(levelUps, TrackingObjective.Level7, 7, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level7); });
        AddIntObjective(levelUps, TrackingObjective.Level8, 8, () => {
            TryUploadAppsFlyerEvent("level_8");

            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level8);
        });
        AddIntObjective(levelUps, TrackingObjective.Level9, 9);
        AddIntObjective(levelUps, TrackingObjective.Level10, 10, () => {
            TryUploadAppsFlyerEvent("level_10");

            TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level10);
        });
        AddIntObjective(levelUps, TrackingObjective.Level15, 15, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level15); });
        AddIntObjective(levelUps, TrackingObjective.Level20, 20, () => { TryUploadAdjustEvent(AdjustExtension.EventTokenIndex.level20); });
        if (levelUps.ObjectivesLeft > 0) {
            levelUps.SetReady(() => { _brain._xp._onLevelIncreased -= levelUps.Track; });
            _brain._xp._onLevelIncreased += levelUps.Track;

            _objectiveTypes.Add(levelUps);
        }

        var bonusGames = new TrackingItem();
        AddIntObjective(bonusGames, TrackingObjective.BonusGame1, 1);
        AddIntObjective(bonusGames, TrackingObjective.BonusGame3, 3);
        AddIntObjective(bonusGames, TrackingObjective.BonusGame5, 5);
        AddIntObjective(bonusGames, TrackingObjective.BonusGame10, 10);

        if (bonusGames.ObjectivesLeft > 0) {
            bonusGames.SetReady(() => { _brain._slotMachineModel._onBonusGamePlayed -= bonusGames.Track; });
            _brain._slotMachineModel._onBonusGamePlayed -= bonusGames.Track;
            _brain._slotMachineModel._onBonusGamePlayed += bonusGames.Track;

            _objectiveTypes.Add(bonusGames);
        }

        var slotMachines = new TrackingItem();
        // Threshold 0 lets SlotMachine1 complete on the first unlock callback with any
        // non-negative counter; SlotMachine2 then needs a counter of at least 1.
        AddIntObjective(slotMachines, TrackingObjective.SlotMachine1, 0);
        AddIntObjective(slotMachines, TrackingObjective.SlotMachine2, 1, () => {
            var trackingEvent = new TrackingEvent(TrackingEventCategory.ftue) {cnt = 1, mmpName = "machine_unlock_01"};
            TrackingEngine.UploadEvent(trackingEvent, false);
        });
        AddIntObjective(slotMachines, TrackingObjective.SlotMachine3, 2);
        AddIntObjective(slotMachines, TrackingObjective.SlotMachine4, 3);
        if (slotMachines.ObjectivesLeft > 0) {
            slotMachines.SetReady(() => { KeyManager.OnMachineUnlock -= slotMachines.Track; });
            KeyManager.OnMachineUnlock += slotMachines.Track;

            _objectiveTypes.Add(slotMachines);
        }

        var coins = new TrackingItem();
        AddIntObjective(coins, TrackingObjective.BoughtCoins, 1);
        if (coins.ObjectivesLeft > 0) {
            // The purchase hooks are single delegate fields that are assigned rather than added
            // to, so untracking sets them to null.
            coins.SetReady(() => { IAPManager._onCoinSkuBought = null; });
            IAPManager._onCoinSkuBought = coins.Track;

            _objectiveTypes.Add(coins);
        }

        var promos = new TrackingItem();
        AddIntObjective(promos, TrackingObjective.BoughtPromo, 1);
        if (promos.ObjectivesLeft > 0) {
            promos.SetReady(() => { IAPManager._onPromoSkuBought = null; });
            IAPManager._onPromoSkuBought = promos.Track;

            _objectiveTypes.Add(promos);
        }

        var regularWins = new TrackingItem();
        AddIntObjective(regularWins, TrackingObjective.Win1, 1);
        if (regularWins.ObjectivesLeft > 0) {
            regularWins.SetReady(() => { _brain._slotMachineModel._onSlotMachineWinRegular -= regularWins.Track; });
            _brain._slotMachineModel._onSlotMachineWinRegular -= regularWins.Track;
            _brain._slotMachineModel._onSlotMachineWinRegular += regularWins.Track;

            _objectiveTypes.Add(regularWins);
        }
    }

    void AddIntObjective(TrackingItem ti, TrackingObjective objective, int amt, Action completeObjectiveFunc = null) {
        // Objectives already in the saved set are skipped, so each item starts at its first
        // unfinished threshold.
        if (!_completedObjectives.Contains((int) objective)) {
            ti.AddIntItem(objective, amt, completeObjectiveFunc);
        }
    }

    void AddFloatObjective(TrackingItem ti, TrackingObjective objective, float amt, Action completeObjectiveFunc = null) {
        if (!_completedObjectives.Contains((int) objective)) {
            ti.AddFloatItem(objective, amt, completeObjectiveFunc);
        }
    }

    /// <summary>
    /// Reads the persisted set, so it also reports objectives loaded from saved data.
    /// </summary>
    public static bool IsObjectiveComplete(TrackingObjective objective) {
        if (instance == null) {
            return false;
        }

        return instance._completedObjectives.Contains((int) objective);
    }

    /// <summary>
    /// coin_source is only attached to the uploaded event; the objective is recorded whatever its
    /// value.
    /// </summary>
    public static bool CompleteObjective(TrackingObjective objective, double coin_source = 0) {
        if (instance == null) {
            return false;
        }

        return instance.CompleteObjectiveFunc(objective, coin_source);
    }

    /// <summary>
    /// Returns false on a repeat so each objective is recorded and uploaded at most once per saved
    /// set; unlike the extra ftue events in Setup, this upload also goes to the batched tracking
    /// queue.
    /// </summary>
    public bool CompleteObjectiveFunc(TrackingObjective objective, double coin_source = 0) {
        int key = (int) objective;
        if (_completedObjectives.Contains(key)) {
            Debug.Log("tried to CompleteObjective, but already complete: " + objective);
            return false;
        }

        Debug.Log("CompleteObjective: " + objective);
        _completedObjectives.Add(key);

        // Casting coin_source to ulong drops the fraction, so 12.7 is sent as 12.
        var trackingEvent = new TrackingEvent(TrackingEventCategory.ftue) {sub3 = HelperMethods.CurrentSlotMachineName, sub6 = objective.ToString(), cnt = 1, coin_source = (ulong) coin_source};
        TrackingEngine.UploadEvent(trackingEvent, true);

        return true;
    }

    /// <summary>
    /// The Conditional attribute drops calls to this method unless ADJUST is defined where they are
    /// made.
    /// </summary>
    [System.Diagnostics.Conditional("ADJUST")]
    void TryUploadAdjustEvent(AdjustExtension.EventTokenIndex ev) {
    }

    /// <summary>
    /// APPSFLYER is defined at the top of this file, so calls made from here are compiled in.
    /// </summary>
    [System.Diagnostics.Conditional("APPSFLYER")]
    public static void TryUploadAppsFlyerEvent(string name) {
        AppsFlyerExtension.AppsFlyerTrackingEvent appsFlyerEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent(name);
        appsFlyerEvent.Send();
    }
}
