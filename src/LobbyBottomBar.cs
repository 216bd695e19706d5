/*
 * Runs a lobby bottom bar that slides between its recorded position and that position plus
 * _hideOffset. It sets up only once its canvas auto scaler is ready, records the position at that
 * point and starts hidden. When tuning data arrives, it sets the gold pass visibility and
 * subscribes to free-gift events, which keep the gifts badge in step. The remaining public methods
 * are button handlers that hand off to UiManager and other managers. While the card collection is
 * locked, its button shakes a lock icon instead of opening the window.
 */
using System.Collections;
using System;
using DG.Tweening;
using UnityEngine;

public class LobbyBottomBar : MonoBehaviour
{
	public Vector2 _hideOffset = Vector2.zero;
	public float _hideDuration = 0.25f;

	protected bool _isHidden = false;
	/// <summary>
	/// Show and Hide do nothing until Initialize runs. Initialize is reached only through a
	/// uGUICanvasAutoScaler on the same object.
	/// </summary>
	protected bool _initialized = false;
	protected Vector2 _initialPos = Vector2.zero;

	public tk2dFcButtonWrapper[] _buttons = null;
	public Transform[] _uiSlots = null;
	public tk2dFcButtonWrapper _vipButton = null;
	public tk2dFcButtonWrapper _buyButton = null;
	[SerializeField] private Transform _cardCollectionLockIcon = null;
	[SerializeField] private Transform _cardCollectionTooltipParent = null;
	[SerializeField] private NotificationBadge _giftsBadge = null;

	public GameObject _goldPassRoot = null;

	public static LobbyBottomBar instance = null;
	public static event Action _onShowComplete = null;
	public static event Action _onHideComplete = null;

	protected RectTransform _rect = null;
	protected uGUICanvasAutoScaler _scaler = null;
	private bool _prevLoggedIn = false;
	private bool _prevUnderAge = false;
	private Tweener _hideTweener = null;
	
	public bool IsHidden
	{
		get { return _isHidden; }
	}

	public bool IsInitialized
	{
		get { return _initialized; }
	}

	void Awake()
	{
		instance = this;
		_rect = GetComponent<RectTransform>();
		_scaler = GetComponent<uGUICanvasAutoScaler>();
		if(null != _scaler)
		{
			if(_scaler.IsInitialized)
			{
				Initialize();
			}
			else
			{
				_scaler._onInitialized += Initialize;
			}
		}
		
		//buy some time until the tuning data is available to prevent wrong gold pass visibility
		TuningDataManager.instance.AddOnGotTuningDataCallback(OnGotTuningDataCallback);

		CardManagerModel.Init();
	}

	private void OnGotTuningDataCallback(TuningData data)
	{
		RefreshGoldPass (data);

		FreeGiftManager.instance._onFreeGiftsListUpdated += OnGiftListUpdated;
		FreeGiftManager.instance._onFreeGiftRemoved += OnFreeGiftRemoved;
	}

	public void ToggleCardCollectionLock(bool status)
	{
		FCUtils.SafeSetStatus(_cardCollectionLockIcon, status);
	}

	public void RefreshGoldPass( TuningData data )
	{
		// The gold pass root is shown only while the player has no gold pass and
		// GoldPassDialog._goldPassOn is set.
		_goldPassRoot.SetActive(DataPersister.instance._data.HasGoldPass() == false && GoldPassDialog._goldPassOn);
	}

	protected void Initialize()
	{
		_initialPos = new Vector2(_rect.localPosition.x, _rect.localPosition.y);
		_initialized = true;
		// Removes the handler, so a later initialized event does not record the position again.
		_scaler._onInitialized -= Initialize;
		// _isHidden starts false, so this first Hide always runs and slides the bar off.
		Hide();
	}

	public void Show()
	{
		if (!IsInitialized)
		{
			return;
		}

		if (!IsHidden)
		{
			return;
		}

		_isHidden = false;

		// A running hide tween is cut short here, so the bar moves back from wherever it stopped.
		if(null != _hideTweener && _hideTweener.IsActive() && _hideTweener.IsPlaying())
		{
			_hideTweener.Kill(false);
			_hideTweener = null;
		}

		_rect.DOLocalMove(_initialPos, _hideDuration).OnComplete(() =>
		                                                         {
			if(null != _onShowComplete)
			{
				_onShowComplete();

			}
			return;
		});
	}

	public void Hide()
	{
		if (!IsInitialized)
		{
			return;
		}

		if (IsHidden)
		{
			return;
		}

		_isHidden = true;

		// Any earlier hide tween is killed before a new one is stored.
		if(null != _hideTweener)
		{
			_hideTweener.Kill(false);
			_hideTweener = null;
		}

		// For example, an initial position of (0,-500) with offset (0,-200) moves the bar to
		// (0,-700) over _hideDuration.
		_hideTweener = _rect.DOLocalMove(_initialPos + _hideOffset, _hideDuration).OnComplete(() =>
		                                                                                      {
			if(null != _onHideComplete)
			{
				_onHideComplete();

			}
			return;
		});
	}

	public void ConnectToFB( string descr )
	{
        SocialNetworkFacebook.FacebookLogin(OnFacebookConnected, OnFacebookError, false);

		// The tracking event is sent as soon as login starts, whatever the login's outcome.
		TrackingEngine.UploadEvent (new TrackingEvent(TrackingEventCategory.channel)
		{
			sub1 = TrackingEventSub1.fb_connect,
			sub2 = TrackingEventSub2.button,
			sub4 = descr,
			sub6 = "click",
			cnt = 1
		}, true);
	}
	
	public void OnFacebookError(string error)
	{

	}
	
	public void OnFacebookConnected(string firstName, string id)
	{

	}

	public void ShowWIPDialogPressed()
	{
		UiManager.instance.ShowWIPDialog();
	}

	public void ShowGiftBoxPressed()
	{
		UiManager.instance.ShowGiftBoxWindow();
	}

	public void ShowCollectableCardWindow()
	{
		// show locked event
		if( CardManagerModel.IsLocked )
		{
			// show tooltip only if data is loaded
			if(TuningDataManager.instance._tuningDataDownloaded)
				ShowTooltip ();

			// The lock shakes even when the tooltip is skipped because tuning data is not yet
			// downloaded.
			AnimateLock ();
		}
		else
		{
			// open the player's collectable card window
			UiManager.instance.ShowCollectableCardWindow(BusyBehaviour.Queue);
		}
	}

	public void AddCreditsButton(Transform btn)
	{
		UiManager.instance.AddCreditsButton(btn, false, false);
	}
	
	public void ShowGoldPassDialogPressed()
	{
		// Taps are ignored until the Brain is fully loaded and the IAP manager has its tuning
		// data.
		if(Brain.FullyLoaded && IAPManager.instance._gotTuningData)
			UiManager.instance.ShowGoldPass();
	}
	
	public void ShowSlotMachineSelection()
	{
		if (UILobby.instance == null)
		{
			return;
		}

		// The quest level index is reset to -1 before the lobby container is shown.
		QuestManager.instance.SetLevelIndex(-1);

		UILobbyContainer container = UILobby.instance.gameObject.GetComponent<UILobbyContainer>();

		if (container != null)
		{
			container.Show();
		}
	}

	public void ShowDailyChallenges()
	{
		DailyChallengeWindow.TryShowWindow();
	}

	private void OnFreeGiftRemoved(string giftGuid)
	{
		if (_giftsBadge != null)
		{
			// Both gift handlers set the badge to the current total count, so the removed guid
			// itself is not used.
			_giftsBadge.SetBadgeNumber(FreeGiftManager.instance._freeGifts.Count);
		}
	}

	private void OnGiftListUpdated()
	{
		if (_giftsBadge != null)
		{
			_giftsBadge.SetBadgeNumber(FreeGiftManager.instance._freeGifts.Count);
		}
	}

	private void ShowTooltip()
	{
		// For example, an UnlockLevel of 10 shows "Unlocks at\nLEVEL 10". The tooltip is parented
		// under _cardCollectionTooltipParent with worldPositionStays set to false.
		SmallTooltipBox.SetupAndShow("card-unlock","Unlocks at\nLEVEL " + CardManagerModel.UnlockLevel, (go) => { go.transform.SetParent(_cardCollectionTooltipParent, false); }, null);
	}

	private void AnimateLock()
	{
		if (_cardCollectionLockIcon != null)
		{
			float t = 0.1f;
			// The sequence id is the icon's instance id, so a repeated tap kills the previous
			// shake before starting again.
			DOTween.Kill (_cardCollectionLockIcon.GetInstanceID ());

			// The icon rotates to 20 degrees in 0.1 s, swings between -20 and 20 for five yoyo
			// loops (0.5 s, ending at -20), then returns to 0 in 0.1 s, for 0.7 s in total.
			Sequence sequence = DOTween.Sequence ()
				.Append(_cardCollectionLockIcon.DORotate (new Vector3(0,0,20), t))
				.Append(_cardCollectionLockIcon.DORotate (new Vector3(0,0,-20), t).SetLoops (5, LoopType.Yoyo))
				.Append(_cardCollectionLockIcon.DORotate (new Vector3(0,0,0), t))
				.SetId (_cardCollectionLockIcon.GetInstanceID ());
		}
	}

}
