/*
 * Builds a paged debug panel of buttons and shows one page at a time, keeping the page index and
 * two debug flags in PersistedDataLog. Awake creates a few shared buttons first, then builds each
 * page from a list of buttons, optionally preceded by pages that outside code fills through the
 * two static override events. AddPage turns each list into a DebugPage, and AddButton wraps each
 * click so the sidebar and options screen can close afterwards. Start shows only the stored page,
 * and OnEnable and ChangePage re-run SetButtonVis, which hides buttons that don't belong in the
 * current lobby or slot-machine context. Awake must have filled _pages before OnEnable, Start or
 * ChangePage run, because they index into it with _pageIndex.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OptionsScreenDebugButtons : MonoBehaviour
{
	/// <summary>
	/// Tag stored on each button and read by SetButtonVis: Both shows everywhere, SlotMachine only
	/// while UiManager reports being in a slot machine, Lobby only while it doesn't.
	/// </summary>
	public enum Visiblity
	{
		Both = 0x0,
		SlotMachine = 0x1,
		Lobby = 0x2
	}

	public DebugButton _buttonPrefab;

	public DebugPage _pagePrefab;

	public TextBoxProxy _server;

	public TextBoxProxy _latestBoard;

	public TextBoxProxy _versionNumber;

	public GameObject _saveGamePrefab;

	public GameObject _finalBoardDebug;

	public RectTransform _gameplayTrackerPrefab;

	/// <summary>
	/// Instance created by ToggleGameplayTracker; null means no tracker is on screen, which is what
	/// the next toggle checks.
	/// </summary>
	private RectTransform _gameplayTracker;

	private List<DebugButton> _buttons = new List<DebugButton>();

	/// <summary>
	/// Pages in creation order, so list positions are the values _pageIndex takes.
	/// </summary>
	private List<DebugPage> _pages = new List<DebugPage>();

	/// <summary>
	/// Canvas made by DettachOrClose; while it is non-null the panel counts as detached, and the
	/// next call destroys it.
	/// </summary>
	private Canvas canvas;

	/// <summary>
	/// These buttons are created before any page so the same instances can be put into more than
	/// one page list in Awake.
	/// </summary>
	public DebugButton _cudlr { get; private set; }

	public DebugButton _freeIap { get; private set; }

	public DebugButton _reelEdit { get; private set; }

	public DebugButton _toggleDynTuning { get; private set; }

	public DebugButton _reelIndexes { get; private set; }

	/// <summary>
	/// Reads and writes go straight to PersistedDataLog.GetLog(), so this class keeps no copy of
	/// the flag.
	/// </summary>
	public static bool _showAdminUI
	{
		get
		{
			return PersistedDataLog.GetLog().showAdminUi;
		}
		set
		{
			PersistedDataLog.GetLog().showAdminUi = value;
		}
	}

	public static bool _toggleSimpleQuests
	{
		get
		{
			return PersistedDataLog.GetLog().toggleSimpleQuests;
		}
		set
		{
			PersistedDataLog.GetLog().toggleSimpleQuests = value;
		}
	}

	/// <summary>
	/// Persisted so Start reopens the page last shown; ChangePage keeps it within 0 to _pages.Count
	/// - 1.
	/// </summary>
	private int _pageIndex
	{
		get
		{
			return PersistedDataLog.GetLog().debugPageIndex;
		}
		set
		{
			PersistedDataLog.GetLog().debugPageIndex = value;
		}
	}

	/// <summary>
	/// Subscribers get this panel, the handler and a list already holding eight buttons, and may
	/// add more; afterwards _cudlr and _reelEdit are appended and the list becomes the first page.
	/// The page is built only when there is at least one subscriber during Awake, so the page count
	/// depends on subscription order.
	/// </summary>
	public static event Action<OptionsScreenDebugButtons, DebugButtonsHandler, List<DebugButton>> _debugButtonsFirstPageOverride;

	/// <summary>
	/// Same as the first override, but the list starts empty and nothing is appended after the
	/// subscribers run.
	/// </summary>
	public static event Action<OptionsScreenDebugButtons, DebugButtonsHandler, List<DebugButton>> _debugButtonsSecondPageOverride;

	/// <summary>
	/// Private so callers go through AddAdminUiStatusCallback and RemoveAdminUiStatusCallback.
	/// </summary>
	private static event Action<bool> _onAdminUiStatusChanged;

	/// <summary>
	/// Flips the persisted flag first, so listeners receive the new value.
	/// </summary>
	public static void ToggleAdminUI()
	{
		_showAdminUI = !_showAdminUI;
		if (OptionsScreenDebugButtons._onAdminUiStatusChanged != null)
		{
			OptionsScreenDebugButtons._onAdminUiStatusChanged(_showAdminUI);
		}
	}

	/// <summary>
	/// Calls cb at once with the current flag, so a new listener starts in sync without querying
	/// separately.
	/// </summary>
	public static void AddAdminUiStatusCallback(Action<bool> cb)
	{
		OptionsScreenDebugButtons._onAdminUiStatusChanged = (Action<bool>)Delegate.Combine(OptionsScreenDebugButtons._onAdminUiStatusChanged, cb);
		cb(_showAdminUI);
	}

	public static void RemoveAdminUiStatusCallback(Action<bool> cb)
	{
		OptionsScreenDebugButtons._onAdminUiStatusChanged = (Action<bool>)Delegate.Remove(OptionsScreenDebugButtons._onAdminUiStatusChanged, cb);
	}

	/// <summary>
	/// After flipping the flag, the current tuning data is re-fed to QuestManager and
	/// BetAmountManager, then the slot machine's bet amounts are rebuilt and index 0 is selected
	/// from them.
	/// </summary>
	public void ToggleSimpleQuests()
	{
		_toggleSimpleQuests = !_toggleSimpleQuests;
		QuestManager.instance.GotTuningData(TuningDataManager._data);
		BetAmountManager.LoadTuningData(TuningDataManager._data);
		SlotMachine.instance._model.UpdateBetAmounts();
		SlotMachine.instance.ChangeBetIndex(0);
	}

	private void Awake()
	{
		// Expects a DebugButtonsHandler on the same GameObject; its methods become click actions
		// below.
		DebugButtonsHandler handler = GetComponent<DebugButtonsHandler>();
		_cudlr = AddButton("Cudlr", handler.SetupCUDLR, hideWindow: false);
		_freeIap = AddButton("IAP: make free", handler.IapFreeToggle, hideWindow: false);
		_reelEdit = AddButton("Reel Edit", handler.ReelEditDev, hideWindow: false, Visiblity.SlotMachine);
		_toggleDynTuning = AddButton("Dynamic Tuning\nTurn Msg ON", handler.ToggleDynamicTuningMsg, hideWindow: false);
		_reelIndexes = AddButton("Server Reel Indexes", handler.TogglePredefinedReelIndexes, hideWindow: false, Visiblity.SlotMachine);
		if (OptionsScreenDebugButtons._debugButtonsFirstPageOverride != null)
		{
			List<DebugButton> firstPage = new List<DebugButton>
			{
				AddButton("Win (Epic)", handler.EpicWin, hideWindow: true, Visiblity.SlotMachine),
				AddButton("Win (Mega)", handler.MegaWin, hideWindow: true, Visiblity.SlotMachine),
				AddButton("Win (Big)", handler.BigWin, hideWindow: true, Visiblity.SlotMachine),
				AddButton("Unlock All Themes", DebugButtonsHandler.UnlockAllThemes, hideWindow: true, Visiblity.Lobby),
				AddButton("Reset Daily Challenges", DailyChallengeManager.ResetChallengeProgress),
				AddButton("Complete Daily Challenge", DailyChallengeManager.CompleteChallenge),
				AddButton("Reset Daily Card", DailyChallengeManager.ResetDailyCardQuests),
				AddButton("Complete Daily Card", DailyChallengeManager.CompleteCardQuest)
			};
			// Subscribers run before the shared buttons are appended, so anything they add sits
			// ahead of _cudlr and _reelEdit.
			OptionsScreenDebugButtons._debugButtonsFirstPageOverride(this, handler, firstPage);
			firstPage.Add(_cudlr);
			firstPage.Add(_reelEdit);
			AddPage(firstPage);
		}
		if (OptionsScreenDebugButtons._debugButtonsSecondPageOverride != null)
		{
			List<DebugButton> secondPage = new List<DebugButton>();
			OptionsScreenDebugButtons._debugButtonsSecondPageOverride(this, handler, secondPage);
			AddPage(secondPage);
		}
		// The standard pages are always built after any override pages; with no subscribers, this
		// server page is index 0.
		List<DebugButton> page = new List<DebugButton>
		{
			AddButton("Server LOCAL", handler.SetServerLocal, hideWindow: false),
			AddButton("Server PROD", handler.SetServerProd, hideWindow: false),
			AddButton("Server DEV", handler.SetServerDev, hideWindow: false),
			AddButton("Server STAGE", handler.SetServerStage, hideWindow: false),
			AddButton("Tracking Debug", handler.TrackingDebugOn, hideWindow: false),
			AddButton("Level: +1", handler.IncreaseLevel, hideWindow: false),
			AddButton("Force Win Notif", WinNotification.instance.ShowNextNotification),
			AddButton("Max Level to Unlock Bets", handler.MaxLevelToUnlockBets),
			AddButton("VIP++", handler.IncreaseVipLevel, hideWindow: false),
			AddButton("Toggle\nAdmin UI", ToggleAdminUI),
			AddButton("Server Reel Indexes Debug Text", handler.ShowReelIndexesDebugText, hideWindow: false),
			AddButton("Win (Over 50)", handler.WinOver50, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Win (Epic)", handler.EpicWin, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Win (Mega)", handler.MegaWin, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Win (Big)", handler.BigWin, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Win (Small)", handler.WinOver2, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Scatter: 2x", handler.WinWithScatter2X, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Scatter: 3+", handler.ForceScatters, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Bonus: 3+", handler.ForceBonusGame, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Bonus: full", handler.ForceBonusGameFullPath, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Replay", handler.ReplayLatestBoard, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Free Spins: no auto spin", handler.StickFreeSpins, hideWindow: true, Visiblity.SlotMachine),
			AddButton("Free Spins: reset", handler.ResetFreeSpins, hideWindow: true, Visiblity.SlotMachine),
			_cudlr,
			_reelIndexes,
			_reelEdit
		};
		AddPage(page);
		// Reusing the variable is safe because AddPage has already received the previous list.
		page = new List<DebugButton>
		{
			AddButton("Review: Pop up", handler.ForcePopUpReview, hideWindow: false),
			AddButton("Review: Reset", handler.ResetReview, hideWindow: false),
			AddButton("Toggle Tutorial Test Mode", delegate
			{
				UiManager._testTutorialMode = !UiManager._testTutorialMode;
			}, hideWindow: false),
			AddButton("Add 100k to Piggy", handler.Add100KToPiggyBank, hideWindow: false),
			AddButton("Add 1M to Piggy", handler.Add1MToPiggyBank, hideWindow: false),
			AddButton("Force Random Spin Cards", handler.ForceRandomSpinCards, hideWindow: false),
			AddButton("Increase Star Chest Level", handler.IncreaseStarChestLevel, hideWindow: false),
			AddButton("Allow Hourly Bonus", handler.AllowHourlyBonus),
			AddButton("Allow Daily Bonus", handler.AllowDailyBonus),
			AddButton("Give Return Bonus", handler.GiveReturnBonus, hideWindow: false),
			AddButton("Save Game\nManager", OpenSaveGameWindow, hideWindow: false),
			AddButton("Test local notifs", handler.TestLocalNotifs, hideWindow: false),
			AddButton("Debug\nFinal Board", FinalBoardDebug),
			AddButton("Unconsumed Coin Purchase", handler.BuyCoinPack),
			AddButton("Unconsumed Promo", handler.BuyPromoUnconsumed),
			AddButton("VIP Promo buy", handler.VipPromoBuy),
			AddButton("VIP Promo reset", handler.VipPromoReset),
			AddButton("VIP Promo inc", handler.VipPromoInc),
			AddButton("VIP Promo claim", handler.VipPromoClaimReset),
			AddButton("Gameplay Tracker", ToggleGameplayTracker),
			AddButton("Show Reward Slider", ShowNextRewardSlider),
			AddButton("Show Debug UI", handler.ShowDebugUI),
			_freeIap
		};
		AddPage(page);
		// Last standard page, holding the remaining shared button _toggleDynTuning.
		page = new List<DebugButton>
		{
			AddButton("De-admin", handler.DisableAdmin, hideWindow: false),
			AddButton("Send Log", delegate
			{
				ConsoleLog.instance.SendLogDump(stackTrace: false, RemoteSaves.LogDumpType.Manual);
			}, hideWindow: false),
			AddButton("Hide HUD", delegate
			{
				DebugButtonsHandler.SetHudVisible(visible: false);
			}),
			AddButton("reset symbol\ntutorial times", handler.ResetSymbolTutorialTimes),
			AddButton("reset promo\n display times", handler.ResetPromoViewTimes, hideWindow: false),
			AddButton("test tutorials", delegate
			{
				UiManager._testTutorialMode = true;
			}),
			AddButton("Set Promo\n Test Mode", handler.SetPromoTestMode, hideWindow: false),
			AddButton("Force Show\n Next Promo", handler.ForceShowNextPromo),
			AddButton("Add 40 Spins", handler.Add40Spins),
			AddButton("Trigger\n Welcome", delegate
			{
				// TriggerPromo casts this integer to PromoInfo.TriggerType.
				TriggerPromo(1);
			}),
			AddButton("Trigger\n OOC", delegate
			{
				TriggerPromo(3);
			}),
			AddButton("Trigger\n OOC Tourney", delegate
			{
				TriggerPromo(4);
			}),
			AddButton("Trigger\n Big Win", delegate
			{
				TriggerPromo(5);
			}),
			AddButton("Consec Days ++", handler.ConsecDaysPromoDebug, hideWindow: false),
			AddButton("DC: Spin +50", delegate
			{
				DailyChallengeManager.DebugAddProgress(Quest.Type.SpinX, 50.0);
			}, hideWindow: false),
			AddButton("DC: BigWin +1", delegate
			{
				DailyChallengeManager.DebugAddProgress(Quest.Type.BigWinX, 1.0);
			}, hideWindow: false),
			AddButton("DC: FST +1", delegate
			{
				DailyChallengeManager.DebugAddProgress(Quest.Type.FreeSpinXTriggers, 1.0);
			}, hideWindow: false),
			AddButton("DC: Pinata +1", delegate
			{
				DailyChallengeManager.DebugAddProgress(Quest.Type.PinataX, 1.0);
			}, hideWindow: false),
			_toggleDynTuning
		};
		AddPage(page);
	}

	/// <summary>
	/// With no _pagePrefab nothing is added, so _pages can end up shorter than the number of lists
	/// built in Awake.
	/// </summary>
	private void AddPage(List<DebugButton> buttons)
	{
		if (!(_pagePrefab == null))
		{
			DebugPage debugPage = UnityEngine.Object.Instantiate(_pagePrefab);
			debugPage.gameObject.SetActive(value: true);
			// worldPositionStays false keeps the prefab's local layout relative to this panel.
			debugPage.transform.SetParent(base.transform, worldPositionStays: false);
			debugPage.Setup(buttons);
			_pages.Add(debugPage);
		}
	}

	/// <summary>
	/// Returns null when _buttonPrefab is unset, and that null goes into whatever page list called
	/// it. The click delegate runs onClick first and only then, if hideWindow, asks each of Sidebar
	/// and OptionsScreen that exists to hide. Buttons start active; their vis is applied later by
	/// SetButtonVis.
	/// </summary>
	public DebugButton AddButton(string text, UnityAction onClick, bool hideWindow = true, Visiblity vis = Visiblity.Both)
	{
		if (_buttonPrefab == null)
		{
			return null;
		}
		DebugButton debugButton = UnityEngine.Object.Instantiate(_buttonPrefab);
		debugButton.gameObject.SetActive(value: true);
		debugButton.Setup(text, delegate
		{
			onClick();
			if (hideWindow)
			{
				if (Sidebar.instance != null)
				{
					Sidebar.instance.TryHide(ignoreButtonBlock: false);
				}
				if (OptionsScreen.instance != null)
				{
					OptionsScreen.instance.TryHide(ignoreButtonBlock: false);
				}
			}
		}, vis);
		return debugButton;
	}

	/// <summary>
	/// Re-applied on every enable because the player may have moved between lobby and slot machine
	/// since the panel was last shown.
	/// </summary>
	private void OnEnable()
	{
		SetButtonVis();
	}

	/// <summary>
	/// Deactivates every page, then reactivates only the one at the stored index, so an index no
	/// page matches leaves all pages hidden.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < _pages.Count; i++)
		{
			_pages[i].gameObject.SetActive(value: false);
			if (i == _pageIndex)
			{
				_pages[i].gameObject.SetActive(value: true);
			}
		}
		// Pushes the stored admin flag to listeners registered before startup.
		if (OptionsScreenDebugButtons._onAdminUiStatusChanged != null)
		{
			OptionsScreenDebugButtons._onAdminUiStatusChanged(_showAdminUI);
		}
		SetButtonVis();
	}

	/// <summary>
	/// Forwards the name as a Unity SendMessage on the OptionsScreen instance, if one exists.
	/// </summary>
	public void DebugButtonPressed(string call)
	{
		if (OptionsScreen.instance != null)
		{
			OptionsScreen.instance.SendMessage(call);
		}
	}

	public void OpenSaveGameWindow()
	{
		if (OptionsScreen.instance != null)
		{
			OptionsScreen.instance.TryHide();
		}
		UnityEngine.Object.Instantiate(_saveGamePrefab);
	}

	/// <summary>
	/// The first call creates the tracker under the UI canvas. SetParent keeps world position by
	/// default, so the prefab's anchoredPosition is copied back onto the tracker. The next call
	/// destroys the tracker and clears the field.
	/// </summary>
	public void ToggleGameplayTracker()
	{
		if (_gameplayTracker == null)
		{
			_gameplayTracker = UnityEngine.Object.Instantiate(_gameplayTrackerPrefab);
			_gameplayTracker.SetParent(GameLoadingManager.instance._uiCanvas);
			_gameplayTracker.anchoredPosition = _gameplayTrackerPrefab.anchoredPosition;
		}
		else
		{
			UnityEngine.Object.Destroy(_gameplayTracker.gameObject);
			_gameplayTracker = null;
		}
	}

	public void ShowNextRewardSlider()
	{
		if (UiManager.instance.InSlotMachine)
		{
			NextRewardSliderManager.instance.ShowReward();
		}
	}

	public void FinalBoardDebug()
	{
		if (OptionsScreen.instance != null)
		{
			OptionsScreen.instance.TryHide();
		}
		UnityEngine.Object.Instantiate(_finalBoardDebug);
	}

	/// <summary>
	/// Only the current page is updated. Inactive buttons are included so a button hidden earlier
	/// can be shown again when the context changes.
	/// </summary>
	private void SetButtonVis()
	{
		DebugPage debugPage = _pages[_pageIndex];
		DebugButton[] componentsInChildren = debugPage.GetComponentsInChildren<DebugButton>(includeInactive: true);
		foreach (DebugButton debugButton in componentsInChildren)
		{
			if (debugButton._vis == Visiblity.Lobby && UiManager.instance.InSlotMachine)
			{
				debugButton.gameObject.SetActive(value: false);
			}
			else if (debugButton._vis == Visiblity.SlotMachine && !UiManager.instance.InSlotMachine)
			{
				debugButton.gameObject.SetActive(value: false);
			}
			else
			{
				debugButton.gameObject.SetActive(value: true);
			}
		}
	}

	/// <summary>
	/// Wraps at both ends. With 3 pages, index 2 + 1 gives 3, which becomes 0, and index 0 - 1
	/// gives -1, which becomes 2. Overshooting by more also resets to 0 or to the last page, not a
	/// modulo: 0 + 5 becomes 0.
	/// </summary>
	public void ChangePage(int addIndex)
	{
		int newIndex = _pageIndex + addIndex;
		if (newIndex < 0)
		{
			newIndex = _pages.Count - 1;
		}
		else if (newIndex >= _pages.Count)
		{
			newIndex = 0;
		}
		_pageIndex = newIndex;
		for (int i = 0; i < _pages.Count; i++)
		{
			DebugPage debugPage = _pages[i];
			if (i == _pageIndex)
			{
				debugPage.gameObject.SetActive(value: true);
			}
			else
			{
				debugPage.gameObject.SetActive(value: false);
			}
		}
		SetButtonVis();
	}

	public void TriggerPromo(int index)
	{
		PromoManager.TriggerPromo((PromoInfo.TriggerType)index);
	}

	/// <summary>
	/// A second call destroys the detached canvas, and this panel with it, since it was reparented
	/// under that canvas. Otherwise it builds a world-space canvas rendered by the UI camera on the
	/// "Fade" sorting layer and moves the panel under it, keeping its world position.
	/// </summary>
	public void DettachOrClose()
	{
		if (canvas != null)
		{
			UnityEngine.Object.Destroy(canvas.gameObject);
			return;
		}
		GameObject debugParent = new GameObject("Debug Parent");
		canvas = debugParent.AddComponent<Canvas>();
		canvas.renderMode = RenderMode.WorldSpace;
		canvas.worldCamera = CameraLocator.instance._ui;
		canvas.sortingLayerName = "Fade";
		debugParent.AddComponent<CanvasScaler>();
		debugParent.AddComponent<GraphicRaycaster>();
		base.transform.SetParent(debugParent.transform, worldPositionStays: true);
	}
}
