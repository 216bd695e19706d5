/*
 * Shows a side menu that, while open, shifts the lobby bars, loading canvas and any slot machine
 * views sideways and moves the off-screen camera root the other way, then puts everything back
 * when it closes. The static lists _slideUI and _slideUIOriginalXPos carry the shifted transforms
 * and their original x values from SlideUiToSidebarState to SlideUiToLobbyState, so the restore
 * works only after a slide has run. Awake registers the instance, wires buttons and sets up debug
 * buttons. Start subscribes to saved-data loading so the sound and music toggles reflect stored
 * settings. Setup switches between the lobby and in-game button sets and scroll height.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;


public class Sidebar : WindowV2 {
	//
	// static properties/methods for quick global access
	//

	//constants
	private const float SLIDE_X_DELTA = 334.0f;
	/// <summary>
	/// Used in place of SLIDE_X_DELTA for any transform with a RunningAnimationController, so that
	/// view moves 2.63 units instead of 334.
	/// </summary>
	private const float SLIDE_RUNNING_X_DELTA = 2.63f;	//perspective of the camera
	private const string SLIDE_UI_TWEEN_TAG = "slide";

	//settings
	public SlideToggleControl _musicToggle;
	public SlideToggleControl _soundEffectToggle;

	/// <summary>
	/// Setup writes only the y of its sizeDelta and keeps the current width.
	/// </summary>
	public RectTransform    _scrollRectHeight;
	public float            _lobbyHeight;
	public float            _inGameHeight;
	/// <summary>
	/// Added to both _lobbyHeight and _inGameHeight in Setup.
	/// </summary>
	public float            _heightModForIos;
	public 	Button  		_fbConnectButton;
	public 	Button  		_ageGateButton;
	public	TextBoxProxy	_fbConnectButtonText;
	public	Button			_backButton;
	public	Button			_exitButton;
	public	Button			_paytableButton;
	/// <summary>
	/// Setup activates one of these two lists and deactivates the other; null entries are skipped
	/// in both.
	/// </summary>
	public	List<Button> 	_lobbyButtons = new List<Button>();
	public	List<Button>	_inGameButtons = new List<Button>();
	/// <summary>
	/// OnPageChange shows the root of the page whose toggle turned on and switches every other page
	/// off.
	/// </summary>
	public	Page[]			_pages;

	//dev/debug stuff
	public GameObject  	_debugButtons;
	public GameObject  	_debugButtonsPrefab;

	//overall vars
	public TextMeshProUGUI  _version;

	//static
	private static List<Transform>  	_slideUI;
	private static List<float>			_slideUIOriginalXPos;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the static slide methods check it before touching the
	/// data callback or debug buttons.
	/// </summary>
	public static Sidebar				instance;

	//
	// non static
	//

	[Serializable]
	public class Page {
		public GameObject 	_root;
		public Toggle 		_toggle;
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		instance = null;
	}

	public void Awake () {
		instance = this;

		if (_backButton != null) {
			_backButton.onClick.AddListener(LobbyButtonPressed);
		}
		if (_paytableButton != null) {
			_paytableButton.onClick.AddListener(PaytableButtonPressed);
		}

		//set app version text
		if (_version != null) {
			_version.text = AppVersion.fullVersionStr;
		}

		//
		// debug
		//
		if (_debugButtons != null) {
			// Admin users get the debug container shown, with a prefab copy parented into it
			// without keeping world position; for everyone else the container is destroyed.
			if (DataPersister.IsAdmin) {
				_debugButtons.SetActive(true);
				if (_debugButtonsPrefab != null) {
					GameObject go = Instantiate(_debugButtonsPrefab);
					go.transform.SetParent(_debugButtons.transform, false);
				}
			} else {
				Destroy(_debugButtons);
			}
		}
	}

	public void Start () {
		// LoadFromSavedData receives the saved settings through this callback; SlideUiToLobbyState
		// removes it again.
		DataPersister.instance.AddOnDataLoadedCallback(LoadFromSavedData);
	}

	/// <summary>
	/// For example, in lobby mode with _lobbyHeight 600 and _heightModForIos 40 the scroll rect
	/// becomes 640 high, the in-game buttons are hidden and the lobby buttons shown.
	/// </summary>
	public void Setup(bool lobby) {
		bool under18 = DataPersister.instance._data.IsUnderAge();

		float yOffset       = 0;
		float rectHeight    = 0;
		List<Button> listShow = null;
		List<Button> listHide = null;
		if (lobby) {
			rectHeight = _lobbyHeight + _heightModForIos;
			listShow = _lobbyButtons;
			listHide = _inGameButtons;
		} else {
			rectHeight = _inGameHeight + _heightModForIos;
			listShow = _inGameButtons;
			listHide = _lobbyButtons;
		}

		// We're playing with anchor points.... This just works.
		_scrollRectHeight.sizeDelta = new Vector2(_scrollRectHeight.sizeDelta.x, rectHeight);

		//first hide the correct in buttons
		for (int i = 0, imax = listHide.Count; i < imax; i++) {
			Button btn = listHide[i];
			if (btn != null) {
				btn.gameObject.SetActive(false);
			}
		}

		//show the buttons
		int index = 0;
		// Shown buttons get consecutive sibling indices in list order, so null or skipped entries
		// leave no gaps: entries A, null, B land at 0 and 1.
		for (int i = 0, imax = listShow.Count; i < imax; i++) {
			Button btn = listShow[i];
			if (btn != null) {
				// For under-age players the connect button is not activated here and keeps
				// whatever active state it already had.
				if (under18 && _fbConnectButton != null && _fbConnectButton == btn) {
					continue;
				}

				btn.gameObject.SetActive(true);
				btn.transform.SetSiblingIndex(index);
				index = index + 1;
			}
		}

		// set facebook connect text
		if (_fbConnectButtonText != null) {
			// The label is refreshed from SocialNetworkFacebook._loggedIn every time Setup runs.
			if (SocialNetworkFacebook._loggedIn) {
				_fbConnectButtonText.text = "Connected";
			} else {
				// reset it just in case connection failed previously or another player logged in with no FB
				_fbConnectButtonText.text = "Connect";
			}
		}

		// The age button is turned on in both layouts, whatever the player's age.
		if (_ageGateButton != null) {
			_ageGateButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The surrounding UI is shifted before the window shows; OnBeforeHide undoes it.
	/// </summary>
	protected override void OnBeforeShow() {
		SlideUiToSidebarState();
	}

	/// <summary>
	/// Collects the top bar, bottom bar and loading canvas, plus the slot machine and running
	/// animation views only when a slot machine UI exists, then records each x and shifts it right.
	/// </summary>
	public static void SlideUiToSidebarState() {
		List<Transform> uiList = new List<Transform>();
		uiList.Add(LobbyTopBar.instance.transform);
		uiList.Add(LobbyBottomBar.instance.transform);
		uiList.Add(GameLoadingManager.instance._uiCanvas);

		if (SlotMachine.instance != null && SlotMachine.instance._uiManagerSlotMachine != null) {
			uiList.Add(SlotMachine.instance.transform);
			if (RunningAnimationController.instance != null) {
				uiList.Add(RunningAnimationController.instance.transform);

				Transform aboveCamera = RunningAnimationController.instance._aboveCamera;
				// While the sidebar is open the above-camera sits at local x -2.4;
				// SlideUiToLobbyState sets it back to 0.
				aboveCamera.localPosition = new Vector3(-2.4f, aboveCamera.localPosition.y, aboveCamera.localPosition.z);
			}
		}

		_slideUI = uiList;


		_slideUIOriginalXPos = new List<float>();
		foreach(Transform t in _slideUI) {
			// Null transforms are skipped, so no original x is stored for them.
			if (t != null) {
				float delta = SLIDE_X_DELTA;
				if (t.GetComponent<RunningAnimationController>() != null) {
					delta = SLIDE_RUNNING_X_DELTA;
				}

				// The x is stored before the move: a transform at x 10 is recorded as 10 and
				// placed at 344.
				_slideUIOriginalXPos.Add(t.position.x);
				t.position = new Vector3(t.position.x + delta, t.position.y, t.position.z);
			}
		}

		if (UiManager.instance.GetCurrentGameState() == GameState.SlotMachine) {
			//so that win animation can go away
			SlotMachine.instance.ResetSymbolsAndPaylineForSpin();
			//hide win animations
			WinAreaAnimator winAreaAnim = SlotMachine.instance._uiManagerSlotMachine.GetComponentInChildren<WinAreaAnimator>();
			if (winAreaAnim != null) {
				winAreaAnim.StopInstant();
			}
		}

		//finally move camera
		OffScreenCameras.instance._camerasRoot.position = new Vector3(-SLIDE_X_DELTA, OffScreenCameras.instance._camerasRoot.position.y, OffScreenCameras.instance._camerasRoot.position.z);
	}

	protected override void OnAfterShow() {
		// The top bar close button is turned on after the show finishes and off again at the start
		// of SlideUiToLobbyState.
		LobbyTopBar.instance.ToggleCloseButton(true);
	}

	protected override void OnBeforeHide() {
		SlideUiToLobbyState();
	}

	/// <summary>
	/// Reverses SlideUiToSidebarState: drops the data callback, resets the above-camera, puts each
	/// recorded transform back at its stored x, returns the camera root to x 0 and clears the
	/// lists; with null lists only the camera and callback steps run.
	/// </summary>
	public static void SlideUiToLobbyState() {
		LobbyTopBar.instance.ToggleCloseButton(false);

		if (instance != null) {
			DataPersister.instance.RemoveOnDataLoadedCallback(instance.LoadFromSavedData);
		}
		//silly fix
		if (RunningAnimationController.instance != null) {
			Transform aboveCamera = RunningAnimationController.instance._aboveCamera;
			aboveCamera.localPosition = new Vector3(0, aboveCamera.localPosition.y, aboveCamera.localPosition.z);
		}

		if (_slideUI != null) {
			for(int i = 0; i < _slideUI.Count; i++) {
				Transform t = _slideUI[i];
				if (t != null) {
					// Only x is restored; the current y and z are kept.
					t.position = new Vector3(_slideUIOriginalXPos[i], t.position.y, t.position.z);
				}
			}
		}
		//finally move camera
		OffScreenCameras.instance._camerasRoot.position = new Vector3(0, OffScreenCameras.instance._camerasRoot.position.y, OffScreenCameras.instance._camerasRoot.position.z);

		// Clearing the lists makes a repeated call skip the restore loop.
		_slideUI = null;
		_slideUIOriginalXPos = null;
		// The debug buttons are destroyed on hide, so they exist only until the sidebar first
		// closes.
		if (instance != null && instance._debugButtons != null) {
			Destroy(instance._debugButtons);
		}
	}

	public void LobbyButtonPressed() {
		UiManager.instance.GoBack(true);
	}

	private void PaytableButtonPressed() {
		// The sidebar is hidden before the paytable opens; a tournament layout is chosen only when
		// the player can play tournaments and the game is not classic, and the progressive layout
		// wins when a progressive tournament is active.
		TryHide(false);
		PaytablePage.Layout layout = PaytablePage.Layout.None;
		if (TournamentDataManager.instance.CanPlayInTournament(true ) && !GameSettings.instance._isClassic) {
			if (TournamentDataManager.instance.ProgressiveTournamentActive()) {
				layout = PaytablePage.Layout.ProgressiveTournament;
			} else {
				layout = PaytablePage.Layout.Tournament;
			}
		}
		UiManager.instance.ShowPaytable(layout);
	}

	public void SettingsButtonPressed() {
		TryHide(false);
		UiManager.instance.OptionsButtonPressed();
	}

	/// <summary>
	/// Toggles report both on and off changes; only the toggle turning on acts, and the others
	/// switched off here return at once if they call this handler too.
	/// </summary>
	public void OnPageChange(Toggle sender) {
		if (!sender.isOn) {
			return;
		}

		foreach(Page p in _pages) {
			if (p._toggle == sender) {
				p._root.SetActive(true);
			} else {
				p._toggle.isOn = false;
				p._root.SetActive(false);
			}
		}
	}

	public void FacebookButtonPressed() {
		if (TuningDataManager.instance._tuningDataDownloaded == false) {
			//UI shows a retry button. currently, the only way for tuning data to not be downloaded at point is when a retry happens. Just exit
			return;
		}
		
		// On success the label changes to Connected right away; errors are only logged and leave
		// the label as it was.
		SocialNetworkFacebook.FacebookLogin((firstName, id)=> {
			FC.Debug.Log("Sidebar: FB connect success! firstName=" + firstName + ", id=" + id);
			if (_fbConnectButtonText != null) {
				_fbConnectButtonText.text = "Connected";
			}
		}, (s) => {
			FC.Debug.LogError("Sidebar: FB connect error! " + s);
		});
	}

	public void FanPageButtonPressed() {
		FC.Debug.Log("FanPageButtonPressed");
		EtceteraAndroid.showWebView("https://www.facebook.com/examplefanpage/");
	}

	public void ShowWIPDialog() {
		UiManager.instance.ShowWIPDialog();
	}
	
	public void Clicked_GetHelp() {
		TryHide(false);
		UiManager.instance.ShowFaqDialog();
	}
	
	public void Clicked_RateUs() {
		ReviewScreen.DoNativeRateAppFlow();
	}

	public void Clicked_Exit() {
		TryHide(false);
		UiManager.instance.QuitButtonPressed();
	}

	public void Clicked_Age(){
		TryHide(false);
		LobbyTopBar.instance.ShowAgeScreen(true);
	}

	public void Clicked_About() {
		TryHide(false);
		UiManager.instance.ShowAboutWindow();
	}

	/// <summary>
	/// Each toggle is set to the saved value first and its handler is subscribed afterwards.
	/// </summary>
	private void LoadFromSavedData(PersistedData d) {
		if (_soundEffectToggle != null) {
			//set settings
			_soundEffectToggle.SetState(d.sounds, true);
			_soundEffectToggle._onToggle += SoundTogglePressed;
		}
		if (_musicToggle != null) {
			//set settings
			_musicToggle.SetState(d.music, true);
			_musicToggle._onToggle += MusicTogglePressed;
		}
	}

	/// <summary>
	/// Saves the choice, fades music to zero and enables or disables the Music group; when turning
	/// on, classic without lights or a lobby parent state plays the first music, else a theme with
	/// its own music plays it, else lights mode plays the in-game ambience; music is then faded
	/// back in and a settings event is uploaded.
	/// </summary>
	private void MusicTogglePressed(bool status) {
		DataPersister.instance._data.music = status;
		MusicController.instance.FadeMusic(0, false, 0, 0);		//stop music before
		AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Music, status);

		if (status) {
			if ((GameSettings.instance._isClassic && GameSettings.instance._isLights == false) || UiManager.instance._parentState == UiState.Lobby) {
				UiManager.instance.PlayFirstMusic();
			} else if (SlotMachine.instance._themeConfig != null && SlotMachine.instance._themeConfig._music != null) {
				MusicController.instance.PlayMusic();
			} else if (GameSettings.instance._isLights) {
				MusicController.instance.Play(AudioPlayer.instance._globalAudio._inGameAmbience);
			}
		}
		MusicController.instance.FadeMusic(0, true, 0, 0);	//threads would both try to set the volume
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.settings)
        {
			sub2 = TrackingEventSub2.music, sub6 = status ? TrackingEventSub6.on.ToString() : TrackingEventSub6.off.ToString(), cnt = 1,
		});
	}

	/// <summary>
	/// Only the saved flag, the Important sound group and a tracking event change; music is left
	/// alone.
	/// </summary>
	private void SoundTogglePressed(bool status){
		DataPersister.instance._data.sounds = status;
		AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Important, status, true);
		
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.settings)
        {
			sub2 = TrackingEventSub2.sound, sub6 = status ? TrackingEventSub6.on.ToString() : TrackingEventSub6.off.ToString(), cnt = 1,
		});
	}
}
