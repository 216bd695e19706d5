/*
 * Drives one tournament entry in the lobby sidebar: SetData fills the texts and theme icon from a
 * Tournament, starts a countdown and calls UpdateState to pick the lock state, background and
 * just-started tag. Entering goes through EnterButtonClicked and EnterTheme, which route the theme
 * name to the lobby map or to UILobby.SelectTheme with DownloadStatus as progress callback.
 * ThemeDoneDownloading joins the tournament and loads the slot machine, then a coroutine raises
 * the bet to the tournament minimum. State is shared across these calls through _downloadingTheme,
 * _updatingTimer and _justStarted, and with singletons such as TournamentLobbySideBar._locked and
 * UILobby._themeIsDownloading. Awake must run before SetData, and SetData before StartTimer or
 * EnterTheme, since they use the timer and _data.
 */
using UnityEngine;
using UnityEngine.UI;

public class TournamentSideBarNode : MonoBehaviour
{
	public TextBoxProxy _themeName;

	public TextBoxProxy _prizePool;

	public TextBoxProxy _timeLeftText;

	public TextBoxProxy _userCount;

	public bool _useUserShortNotation;

	public TextBoxProxy _unlockLevel;

	public TextBoxProxy _downloadStatusText;

	public RectTransform _justStartedTag;

	public Image _bgImage;

	public Sprite _justStartedBg;

	public Sprite _normalBg;

	public Sprite _lockedBg;

	public RawImage _themeImage;

	public Button _enterButton;

	public Image _enterButtonImage;

	public RectTransform _lockedArea;

	public bool _useFullPrizeValue;

	public bool _useSmallImage;

	public ParticleSystem[] _particles;

	public Tournament _data;

	private CountdownTimer _timeLeft;

	private bool _updatingTimer;

	private bool _downloadingTheme;

	public bool _justStarted;

	private SlotMachineLobbyConfig _config;

	public string _prizePoolPrefix = string.Empty;

	private void Awake()
	{
		// The timer is created here, so SetData and StartTimer rely on Awake having run; it only
		// gets a text box when _timeLeftText is assigned.
		_timeLeft = base.gameObject.AddComponent<CountdownTimer>();
		if (_timeLeftText != null)
		{
			_timeLeft._timerText = _timeLeftText;
		}
	}

	public void OnShow()
	{
		if (_particles != null)
		{
			ParticleSystem[] particles = _particles;
			foreach (ParticleSystem c in particles)
			{
				FCUtils.SafeSetStatus(c, true);
			}
		}
	}

	public void OnHide()
	{
		if (_particles != null)
		{
			ParticleSystem[] particles = _particles;
			foreach (ParticleSystem c in particles)
			{
				FCUtils.SafeSetStatus(c, false);
			}
		}
	}

	public void SetData(Tournament tourny)
	{
		_data = tourny;
		// The full value uses thousands separators; when _useFullPrizeValue is off the short
		// notation replaces it, and _prizePoolPrefix goes in front either way.
		string prizeText = tourny.prizePool.ToString("N0");
		if (!_useFullPrizeValue)
		{
			prizeText = HelperMethods.ConvertToShortNumberNotation3(tourny.prizePool, false);
		}
		_prizePool.text = _prizePoolPrefix + prizeText;
		// In lights mode only the prize text is set: no icon download, lock state, name, player
		// count or timer.
		if (GameSettings.instance._isLights)
		{
			return;
		}
		// The downloader component is added once and reused by later SetData calls on the same
		// node.
		FCQuadSpriteDownload fCQuadSpriteDownload = GetComponent<FCQuadSpriteDownload>();
		if (fCQuadSpriteDownload == null)
		{
			fCQuadSpriteDownload = base.gameObject.AddComponent<FCQuadSpriteDownload>();
			fCQuadSpriteDownload._image = _themeImage;
		}
		string desiredName = ((!_useSmallImage) ? TournamentDataManagerModel.IconFilenameForTheme(_data.theme) : TournamentDataManagerModel.IconFilenameForThemeSmall(_data.theme));
		fCQuadSpriteDownload.DownloadAndReplaceInternalTextureCacheToDisk(desiredName, DownloadRequestSource.TournamentsLobby, null);
		int lockLevel = tourny.GetLockLevel();
		if (_unlockLevel != null)
		{
			_unlockLevel.text = "Level " + lockLevel;
		}
		// A locked node hides its enter button here; UpdateState then sets the locked area again
		// from the same check.
		if (!IsUnlocked())
		{
			SetEnterButtonStatus(false);
			_lockedArea.gameObject.SetActive(true);
		}
		if (_themeName != null)
		{
			// A blank displayName falls back to a name looked up from the tournament name.
			_themeName.text = ((!string.IsNullOrEmpty(tourny.displayName)) ? tourny.displayName : SlotMachineThemeConfig.GetThemeNameFromId(tourny.name));
		}
		if (_userCount != null)
		{
			if (_useUserShortNotation)
			{
				string playerCountText = HelperMethods.ConvertToShortNumberNotation3(tourny.numPlayers, false);
				_userCount.text = playerCountText;
			}
			else
			{
				_userCount.text = tourny.numPlayers.ToString("N0");
			}
		}
		if (!_justStarted)
		{
			_bgImage.sprite = _normalBg;
		}
		// _updatingTimer must be true before UpdateState, otherwise the timer-driven background
		// and tag logic is skipped.
		StartTimer();
		_updatingTimer = true;
		UpdateState();
	}

	private void UpdateState()
	{
		_lockedArea.gameObject.SetActive(!IsUnlocked());
		if (IsUnlocked() && !IsDownloadingTheme())
		{
			// The enter button is only turned on here, never off, so a node that becomes locked
			// later keeps it until SetEnterButtonStatus(false) runs elsewhere.
			SetEnterButtonStatus(true);
		}
		if (_timeLeft != null && _timeLeft.AlreadyStarted() && _updatingTimer)
		{
			// remainingFraction is 1 minus the timer's PercentComplete. For example, 0.8 complete gives 0.2,
			// which is at or below 0.25 and shows the just-started tag on an unlocked node.
			float remainingFraction = 1f - _timeLeft.PercentComplete();
			if (IsUnlocked())
			{
				if (_justStarted)
				{
					_bgImage.sprite = _justStartedBg;
				}
				else
				{
					_bgImage.sprite = _normalBg;
				}
			}
			else
			{
				_bgImage.sprite = _lockedBg;
			}
			if (IsUnlocked() && remainingFraction <= 0.25f && !_justStarted)
			{
				_justStartedTag.gameObject.SetActive(true);
				_justStarted = true;
			}
			else if (remainingFraction >= 0.25 && _justStarted)
			{
				_justStartedTag.gameObject.SetActive(false);
				_justStarted = false;
			}
			// Once remainingFraction reaches 1 the node stops updating, flags the tournament list for refresh
			// and asks the sidebar to destroy it.
			if (remainingFraction >= 1f)
			{
				if (_timeLeftText != null)
				{
					_timeLeft.StopTimer();
				}
				_updatingTimer = false;
				SetEnterButtonStatus(false);
				TournamentDataManager.instance._needTournamentsRefresh = true;
				TournamentLobbySideBar.instance.DestroyNode(_data.key);
			}
		}
	}

	private void SetEnterButtonStatus(bool active)
	{
		if (_enterButton != null)
		{
			_enterButton.gameObject.SetActive(active);
			_enterButtonImage.gameObject.SetActive(active);
		}
	}

	public void Refresh()
	{
		if (_themeName != null)
		{
			// Each present text box is given its own current value, so whatever TextBoxProxy does
			// on assignment runs again with unchanged text.
			_themeName.text = _themeName.text;
		}
		if (_prizePool != null)
		{
			_prizePool.text = _prizePool.text;
		}
		if (_timeLeftText != null)
		{
			_timeLeftText.text = _timeLeftText.text;
		}
		if (_userCount != null)
		{
			_userCount.text = _userCount.text;
		}
		if (_unlockLevel != null)
		{
			_unlockLevel.text = _unlockLevel.text;
		}
		if (_downloadStatusText != null)
		{
			_downloadStatusText.text = _downloadStatusText.text;
		}
	}

	private bool IsUnlocked()
	{
		// Compares against the player's XP level: a lock level of 20 with xpLevel 25 is unlocked,
		// with xpLevel 19 it is locked; no data counts as locked.
		return _data != null && _data.GetLockLevel() <= (int)DataPersister.instance._data.xpLevel;
	}

	public void StartTimer()
	{
		if (_data != null)
		{
			_timeLeft.StartTimer(_data.startTime, _data.endTime, null);
		}
	}

	public void EnterButtonClicked()
	{
		if (!TournamentLobbySideBar.instance._locked)
		{
			// The sidebar stays locked only when EnterTheme returns true, which blocks further
			// clicks on any node until something clears the flag.
			TournamentLobbySideBar.instance._locked = EnterTheme();
		}
	}

	public bool EnterTheme()
	{
		if (IsDownloadingTheme())
		{
			return false;
		}
		// Anything from the first '(' on is dropped, so "Name(2)" becomes "Name"; a theme starting
		// with '(' gives an empty name and skips the lobby calls.
		string themeName = _data.theme.Split('(')[0];
		if (themeName.IsNotEmpty())
		{
			UILobby.instance._tryEnterTournament = themeName;
			if (UILobbyMap.instance != null)
			{
				UILobbyMap.instance.ShowSlotMachineSelection(-1, false, themeName, true);
			}
			else if (themeName.IsNotEmpty())
			{
				UILobby.instance.SelectTheme(themeName, true, 0f, false, false, true, DownloadStatus);
			}
		}
		// A theme already on disk collapses the sidebar and reports success; otherwise the node
		// shows 0% and returns false so the button stays usable.
		if (DownloadManager.instance.IsThemeDownloaded(themeName))
		{
			TournamentLobbySideBar.instance.ShowCollapsed(true);
			return true;
		}
		DownloadStatus(0);
		return false;
	}

	private void DownloadStatus(int status)
	{
		// Unity's overloaded null check catches a destroyed node, since this callback can arrive
		// after the node is gone.
		if (this == null || base.gameObject == null || _data == null)
		{
			return;
		}
		if (_downloadStatusText != null)
		{
			// 100 or more ends the download state and brings back the enter image; lower values
			// show the progress, for example "Downloading: 42%".
			if (status >= 100)
			{
				_downloadingTheme = false;
				_downloadStatusText.gameObject.SetActive(false);
				_enterButtonImage.gameObject.SetActive(true);
			}
			else
			{
				_downloadingTheme = true;
				_enterButtonImage.gameObject.SetActive(false);
				_downloadStatusText.gameObject.SetActive(true);
				_downloadStatusText.text = string.Format("Downloading: {0}%", status);
			}
		}
	}

	private void ThemeErrorDownloading(DownloadRequest req)
	{
		if (this == null || base.gameObject == null || _data == null)
		{
			return;
		}
		_downloadingTheme = false;
		UILobby.instance._themeIsDownloading = false;
		if (_downloadStatusText != null)
		{
			_downloadStatusText.gameObject.SetActive(true);
			_downloadStatusText.text = "Error";
		}
	}

	/// <summary>
	/// Returns true on every path, including when the node is already destroyed.
	/// </summary>
	private bool ThemeDoneDownloading(DownloadRequest req)
	{
		if (this == null || base.gameObject == null || _data == null)
		{
			return true;
		}
		_downloadingTheme = false;
		UILobby.instance._themeIsDownloading = false;
		SetEnterButtonStatus(true);
		if (_downloadStatusText != null)
		{
			_downloadStatusText.gameObject.SetActive(false);
		}
		// A node whose timer has stopped, meaning the tournament ended, clears its download state
		// but does not join.
		if (!_updatingTimer)
		{
			return true;
		}
		if (UiManager.instance.ShouldLoadSlotMachine() && CanEnterTheme())
		{
			// Marks the tournament as played, makes _data the active tournament and posts a first
			// score before loading the slot machine.
			DataPersister.instance._log.playedTournament = true;
			TournamentDataManager.instance._response = null;
			TournamentDataManager._data = _data;
			FC.Debug.Log("TournamentSideBarNode: Joining tournament: " + _data.key);
			TournamentDataManager.instance.PostFirstScore();
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.tournament)
			{
				sub1 = TrackingEventSub1.start,
				sub3 = _data.theme,
				val = 1.0
			}, true);
			UiManager.instance.HideLobbyAndLoadSlotMachine(_config, false, true, req);
			UILobby.instance._lastThemeIndex = -1;
			// Runs on this node, so the bet change depends on the node object staying alive
			// through the load.
			StartCoroutine(SetBetForTournament());
		}
		return true;
	}

	private System.Collections.IEnumerator SetBetForTournament()
	{
		// Yields each frame until the theme is loaded and the manager holds tournament data.
		while (!SlotMachine.instance._themeLoaded || TournamentDataManager.instance == null || TournamentDataManager._data == null)
		{
			yield return 1;
		}
		int minBetIndex = TournamentDataManager.instance.GetMinBetIndex();
		int currentBetIndex = SlotMachine.instance._model._currentBetAmountIndex;
		// Only raises the bet: with minimum index 3 and current index 1 it calls
		// ChangeBetIndex(2); a negative minimum or a higher current bet leaves it as is.
		if (minBetIndex >= 0 && minBetIndex > currentBetIndex)
		{
			SlotMachine.instance.ChangeBetIndex(minBetIndex - currentBetIndex, false);
		}
	}

	private bool CanEnterTheme()
	{
		// Any download in progress, lobby lock, full-screen window or state transition blocks
		// entry, and the current values are logged.
		if (_downloadingTheme || !UiManager.instance.CanLeaveLobby() || !base.gameObject.activeInHierarchy || UILobby.instance._locked || UiManager.instance._currentFullScreenWindow != null || UiManager.instance._inStateTransition || UILobby.instance._themeIsDownloading)
		{
			FC.Debug.Log("--------- 1 TournamentSideBarNode waiting: " + _downloadingTheme + " / leave: " + UiManager.instance.CanLeaveLobby() + " / in trans: " + UiManager.instance._inStateTransition + " / seeking: " + UILobby.instance._locked + " / _currentFullScreenWindow: " + (UiManager.instance._currentFullScreenWindow != null) + " / another theme downloading: " + UILobby.instance._themeIsDownloading);
			return false;
		}
		return true;
	}

	public bool IsDownloadingTheme()
	{
		// Clears a stale downloading flag once DownloadManager reports the theme present.
		if (DownloadManager.instance.IsThemeDownloaded(_data.theme))
		{
			_downloadingTheme = false;
		}
		return _downloadingTheme;
	}
}
