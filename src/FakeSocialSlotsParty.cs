/*
 * Runs a simulated party of six slot players. Awake builds a model holding the local player and
 * five random players from tuning data, creates the view, and links model, view and this manager
 * to each other. On bonus progress it emits projectiles from the player's slot to the bonus bar
 * and queues a win banner. On the final hit of a completed bonus it schedules a bonus game, which
 * starts only when the machine is idle, the UI is on the slot machine and no window blocks. Other
 * code must call ProcessBannerQueue repeatedly, because each call shows at most one queued banner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FakeSocialSlotsParty : MonoBehaviour
{
	// This class manages a FakeSocialSlotsPartyModel and the view associated with it
	
	public const int PLAYERS_COUNT = 6;

	public FakeSocialSlotsPartyModel _model { get; private set; }
	
	[SerializeField]
	private FakeSocialSlotsPartyView _viewPrefab;
	[SerializeField]
	private RectTransform _viewRoot;
	[SerializeField]
	private RectTransform _slotRootBanner;
	[SerializeField]
	private SMBBanner _profilePicBannerSlideRight;
	[SerializeField]
	private SMBBanner _profilePicBannerSlideLeft;
	[SerializeField]
	private Canvas _upperCanvas;

	public FakeSocialSlotsPartyView _view { get; private set; }

	[SerializeField] private Projectiles _spewBonus;
	[SerializeField] private FCSoundClip _spewBonusSound;
	
	[SerializeField][Multiline]
	private string _messageFruitProgress;
	[SerializeField][Multiline]
	private string _messageBonusProgress;
	[Multiline][SerializeField]
	private string _messageBonusComplete;

	[SerializeField] private float _spewAnimTime;

	private Queue<BannerQueueEntry> _bannerQueue = new Queue<BannerQueueEntry>();
	private int _bannerQueueCount;

	/// <summary>
	/// Static access point; each Awake overwrites it, so the most recently awakened party wins.
	/// </summary>
	public static FakeSocialSlotsParty _instance;

	/// <summary>
	/// These flags record which WindowManager callbacks are registered, so OnDestroy unregisters
	/// only those.
	/// </summary>
	private bool _windowBlockCallbackAdded = false;
	private bool _windowCloseCallbackAdded = false;

	public event Action OnStartBonusGameWhileIdle;
	
	/// <summary>
	/// The model is populated before the view is created and filled, so Fill sees all six players;
	/// the cross references are set after that.
	/// </summary>
	private void Awake()
	{
		_instance = this;
		_model = new FakeSocialSlotsPartyModel();
		InitModel();
		
		CreateView();

		_view.Fill(_model._players);
		_view._model = _model;
		_model._view = _view;
		
		_model._manager = this;

		_profilePicBannerSlideRight.gameObject.SetActive(false);
		_profilePicBannerSlideLeft.gameObject.SetActive(false);
		
		SocialNetworkFacebook._onFbConnected += OnFbConnected;
	}

	private void OnDestroy()
	{
		SocialNetworkFacebook._onFbConnected -= OnFbConnected;
		
		_model = null;
		if (_windowBlockCallbackAdded)
			WindowManager.instance.RemoveWindowBlockChangedCallback(OnWindowBlockRemoved);
		if (_windowCloseCallbackAdded)
			WindowManager.instance._onWindowClose -= OnWindowClose;
	}

	void CreateView()
	{
		_view = Instantiate(_viewPrefab);
		_view.transform.SetParent(_viewRoot, false);
		_view.transform.SetAsFirstSibling();
		_view.SetSlotRootBanner(_slotRootBanner);
	}

	public void HideLeftRightBanners(bool active = false)
	{
		// hide the canvas with the banners
		if (_upperCanvas != null)
			_upperCanvas.gameObject.SetActive(active);
	}
	
	/// <summary>
	/// Spews are staggered by 0.5 s each, so with spewAmount 3 they start at 0, 0.5 and 1.0 s. Only
	/// the hit of the third (i == 2) can start the bonus game. With spewAmount 0 the win banner is
	/// still queued, but no projectile is emitted and no game starts.
	/// </summary>
	public void OnBonusTrigger(SuperMonkeyBonusTriggerView view, int playerId, bool bonusGameTriggered, int spewAmount, TextBoxProxy boardText, bool skipBonus)
	{
		// play spew animations:
		// when all spews hit:
		// announce bonus win
		// if bonus full start game
		
		string slotName = _view.GetSlotName(playerId);
		// The template's %PLAYER% token becomes the slot name, and newlines are stripped before
		// the text goes to the banner.
		string message = bonusGameTriggered ? _messageBonusComplete : _messageBonusProgress;
		message = message.Replace("%PLAYER%", slotName);
		string fruitMessage = boardText.text.IsNotEmpty() ? boardText.text : "BONUS\nPROGRESS";

		var position = _view.GetSlotPosition(playerId);

		if (!SlotMachine.instance._simulatorSkipLogs)
			FC.Debug.Log("FakeSocialSlotsParty: triggered via player id = " + playerId + ", "+slotName+", points: "+spewAmount+", pos.x=" + position.x.ToString("N2") + ", launchGame=" + bonusGameTriggered);

		AnnouncePlayerWin(playerId, slotName, message.Replace("\n", string.Empty));

		// spew particles
		for (var i = 0; i < spewAmount; i++)
		{
			// Each spew index aims at its own fill object on the progress bar.
			var positionTarget = view._bonusProgressBar.GetNextObjectToFill(i).transform.position;
			var final = i == spewAmount - 1;
			var bonusGameCopyState = bonusGameTriggered;

			Action startBonusGameWhileIdle = () =>
			                                 {
				                                 StartBonusGameWhileIdle(view);
			                                 };
			
			Action onTriggerShowBonusSkipTooltip = () =>
			                                       {
				                                       HelperMethods.CallAfterDelay(() =>
				                                                                    {
					                                                                    view.ShowBonusSkipToolTip();
					                                                                    view._bonusProgressBar.UpdateViewInstant(0, false, reset: true);
				                                                                    }, 0.2f);
			                                       };

			var startDelay = 0.5f * i;

			_spewBonus.Emit(position, positionTarget, 
							new Projectiles.EmitParams()
							   .SetDelay(startDelay)
							   .OnStart(() =>
							            {
							            	AudioPlayer.instance.PlaySoundEffect(_spewBonusSound);
							            })
							   .OnHit(() => 	
							          {
							            	// Each hit advances the bar by one step. The skip
							            	// check runs on every hit, but the tooltip is shown
							            	// only once the bar is full, after 0.2 s, and the bar
							            	// is then reset to zero.
							            	view._bonusProgressBar.UpdateViewInstant(1, true, false);
											if (final && bonusGameCopyState) startBonusGameWhileIdle();
											if (skipBonus && view._bonusProgressBar.IsFull()) onTriggerShowBonusSkipTooltip();
							          }));
		}		
	}
	
	/// <summary>
	/// One-shot handler: once the block clears, it unregisters itself before starting the
	/// coroutine, which re-checks readiness.
	/// </summary>
	void OnWindowBlockRemoved(bool activeBlock)
	{
		if (!activeBlock)
		{
			if (!SlotMachine.instance._simulatorSkipLogs)
				FC.Debug.Log("FakeSocialSlotsParty.OnWindowBlockRemoved: WindowManager blocked removed, starting bonus game.");
			WindowManager.instance.RemoveWindowBlockChangedCallback(OnWindowBlockRemoved);
			_windowBlockCallbackAdded = false;
			Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
		}
		else if (!SlotMachine.instance._simulatorSkipLogs)
			FC.Debug.Log("FakeSocialSlotsParty.OnWindowBlockRemoved: WindowManager still blocked.");
	}

	void OnWindowClose(WindowV2 window)
	{
		WindowManager.instance._onWindowClose -= OnWindowClose;
		_windowCloseCallbackAdded = false;
		Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
	}

	/// <summary>
	/// Shows the ready tooltip, then checks the state again after 0.5 s. If the machine is not idle
	/// at that moment, nothing further happens here. If it is idle but blocked, the start waits for
	/// the block to clear.
	/// </summary>
	public void StartBonusGameWhileIdle(SuperMonkeyBonusTriggerView view)
	{
		view.ShowBonusReadyToolTip();
		
		HelperMethods.CallAfterDelay(() =>
	    {
			if (SlotMachine.instance._state == SlotMachine.State.Idle)
			{
				if (WindowManager.instance.IsBlocked())
				{
					if (!SlotMachine.instance._simulatorSkipLogs)
						FC.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdle: WindowManager is blocked, added call back");
					//also set a one-shot callback
					WindowManager.instance.AddWindowBlockChangedCallback(OnWindowBlockRemoved);
					_windowBlockCallbackAdded = true;
				}
				else
				{
					Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
				}
			}
		}, 0.5f);
	}

	/// <summary>
	/// All four must hold. A non-null _bonusGameInstance means a bonus game is still running, which
	/// prevents a second one from starting.
	/// </summary>
	private bool IsReadyForBonusGame()
	{
		return UiManager.instance._parentState == UiState.SlotMachine &&
			SlotMachine.instance._state == SlotMachine.State.Idle &&
			!WindowManager.instance.IsBlocked() &&
			_bonusGameInstance == null;
	}

	public void StartBonusGameWhileIdleImmediately()
	{
		if (IsReadyForBonusGame())
			Brain.instance.StartCoroutine(StartBonusGameWhileIdleCor());
	}

	MiniGameBase _bonusGameInstance = null;

	/// <summary>
	/// Readiness is checked, then checked again one frame later, because the window state can
	/// change between frames.
	/// </summary>
	private IEnumerator StartBonusGameWhileIdleCor()
	{
		if (!SlotMachine.instance._simulatorSkipLogs)
			FC.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: checking. ready=" + IsReadyForBonusGame());

		if (!IsReadyForBonusGame())
			yield break;
		
		//ensure the WindowManager doesn't get blocked while we're here
		yield return null;

		if (!IsReadyForBonusGame())
			yield break;
		
		if (!SlotMachine.instance._simulatorSkipLogs)
			FC.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: starting. ready=" + IsReadyForBonusGame());

		// Listeners run before the UI buttons are disabled and the bonus game is created.
		if (OnStartBonusGameWhileIdle != null)
			OnStartBonusGameWhileIdle();

		UiManager.instance.SetUiButtonStatus(false);
		UiManager.instance.SetSlotMachineButtonStatus(false, true);
		UiManager.instance.SetSlotMachineButtonStatusForSpin(false);

		QuestManager.instance.QuestUpdateForIdleBonus();

		var gameGO = SlotMachine.instance._themeConfig.InstantiateBonusGame();
		if (gameGO != null)
		{
			_bonusGameInstance = gameGO.GetComponent<MiniGameBase>();

			// Unity's overloaded null check turns true once the MiniGameBase is destroyed, so this
			// waits for the game to end. If the prefab has no MiniGameBase, the loop is skipped.
			while (_bonusGameInstance != null)
				yield return null;
		}
		
		yield return null;

		if (!SlotMachine.instance._simulatorSkipLogs)
			FC.Debug.Log("FakeSocialSlotsParty.StartBonusGameWhileIdleCor: end");
		// Buttons are restored one frame after the game ends, or at once if no game was
		// instantiated.
		UiManager.instance.SetUiButtonsToProperStatus();
	}

	/// <summary>
	/// Both announce methods only enqueue entries; nothing is shown until ProcessBannerQueue runs.
	/// </summary>
	private void AnnouncePlayerWin(int playerId, string playerName, string msg)
	{
		_bannerQueue.Enqueue(new BannerQueueEntry { playerId = playerId, playerName = playerName, message = msg, tag = "win" });
		_bannerQueueCount++;
	}

	public void AnnounceNewPlayer(int playerId, string playerName)
	{
		_bannerQueue.Enqueue(new BannerQueueEntry { playerId = playerId, playerName = playerName, message = playerName + " joined your team.", tag = "join" });
		_bannerQueueCount++;
	}

	/// <summary>
	/// Shows the oldest entry only when neither profile banner is visible, so banners appear
	/// strictly one after another in queue order.
	/// </summary>
	public void ProcessBannerQueue()
	{
		if (_bannerQueueCount > 0)
		{
			if (AnyBannerShown())
				return;

			var entry = _bannerQueue.Dequeue();
			_bannerQueueCount--;

			var position = _view.GetSlotPosition(entry.playerId);
			// Slots at or right of x = 650 use the banner that slides left. For example, x = 700
			// uses the left banner and x = 300 uses the right one.
			var isLeft = position.x >= 650f;

			//fill and animate the banner
			var banner = isLeft ? _profilePicBannerSlideLeft : _profilePicBannerSlideRight;
			banner.gameObject.SetActive(true);
			banner.Fill(entry.message);
			banner.transform.position = position;

			banner.Show(null);
			
			// Only win entries animate the slot; join entries show just the banner.
			if (entry.tag == "win")
			{
				_view.AnimateWin(entry.playerId);
			}
		}
	}

	bool AnyBannerShown()
	{
		if (SMBBanner.IsBannerShown(_profilePicBannerSlideLeft))
			return true;
		if (SMBBanner.IsBannerShown(_profilePicBannerSlideRight))
			return true;
		return false;
	}
	
	/// <summary>
	/// Slot 0 always holds the local player. Random.Range with int bounds excludes the upper bound,
	/// so 1 to 5 of the other players are active. For example, with 3, the first three random
	/// players are active and the last two are not.
	/// </summary>
	void InitModel()
	{
		var playerYou = new SocialSlotsPlayer
		{
			name = "You",
			fbId = DataPersister.instance._FacebookUserId
		};
		
		_model.AddPlayer(new FakeSocialSlotsPartyModel.Player(playerYou, active: true));

		int activePlayers = UnityEngine.Random.Range(1, 6);
		FC.Debug.Log("FakeSocialSlotsParty: initial players = you + " + activePlayers);

		for (var i = 0; i < 5; i++)
		{
			_model.AddPlayer(CreateRandomPlayer(i < activePlayers));
		}
	}

	/// <summary>
	/// Draws random tuning entries until one has a name that the model does not report as active.
	/// Inactive names may therefore repeat.
	/// </summary>
	public FakeSocialSlotsPartyModel.Player CreateRandomPlayer(bool active)
	{
		while (true)
		{
			var socialSlotsPlayer = TuningDataManager._data.fssp[UnityEngine.Random.Range(0, TuningDataManager._data.fssp.Length)];
			if (_model.IsPlayerNameActive(socialSlotsPlayer.name))
				continue;

			return new FakeSocialSlotsPartyModel.Player(socialSlotsPlayer, active);
		}
	}

	/// <summary>
	/// The local player is at index 0, so only that slot is refreshed when the Facebook id becomes
	/// available.
	/// </summary>
	void OnFbConnected()
	{
		_model._players[0]._player.fbId = DataPersister.instance._FacebookUserId;
		_view.FillSlot(0, _model._players[0]);
	}
	
	#region Helper classes

	/// <summary>
	/// Tag is "win" or "join" and decides whether the slot win animation plays.
	/// </summary>
	class BannerQueueEntry
	{
		public int playerId;
		public string playerName;
		public string message;
		public string tag;
	}

	#endregion
}
