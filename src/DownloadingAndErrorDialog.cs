/*
 * Shows one dialog for downloads, missing internet, save sync, generic errors and info messages.
 * ShowDialog reuses the live dialog for a state's group or opens a new window, retrying after a
 * second while the managers it needs are missing. SetDialogState then sets texts and buttons,
 * registers the instance in its static slot and logs an opened event. Waiting states show a
 * progress bar that reveals the buttons and an error after 30 seconds. The tuning state closes
 * itself once its data has loaded, and the no-internet state rechecks the connection every 10
 * seconds. OnDestroy frees the slot and logs how long the dialog was open.
 */
using System;
using FC;
using UnityEngine;
using UnityEngine.UI;

public class DownloadingAndErrorDialog : WindowV2
{
	/// <summary>
	/// States in the same group share one static slot, so at most one dialog per group is live and
	/// a second request in that group reuses it.
	/// </summary>
	public enum DialogState
	{
		None,
		Info,
		GenericErrorTwoButtons,
		GenericError,
		DownloadingTuningData,
		DownloadedSaveReadyToLoad,
		DownloadingSaveReloadAutomatically,
		NoInternet
	}

	/// <summary>
	/// Seconds the progress bar takes to fill before the buttons appear.
	/// </summary>
	private const float TIMEOUT_TIME = 30f;
	private const string buttonLeftText = "Get Help";
	private const string buttonRightText = "Retry";

	/// <summary>
	/// Each slot holds the dialog shown for its group; SetDialogState sets it and OnDestroy clears
	/// it.
	/// </summary>
	public static DownloadingAndErrorDialog instanceSave;
	public static DownloadingAndErrorDialog instanceNoInternet;
	public static DownloadingAndErrorDialog instanceGeneric;
	public static DownloadingAndErrorDialog instanceTuning;
	/// <summary>
	/// Static, so SetTestMode on any dialog stops every dialog from closing itself or rechecking in
	/// Update, until HideImmediately is called.
	/// </summary>
	public static bool _testMode;

	private float _dialogStartedTime;
	private float _nextCheckTime;
	/// <summary>
	/// Set only by HideImmediately; CanHide lets non-info dialogs close only after that.
	/// </summary>
	private bool _readyToClose;

	private DialogState _dialogState;
	private string _internalError;
	private string _errorMsg;
	private Action _onTwoButtonPressed1;
	private Action _onTwoButtonPressed2;

	public Action _onOneButtonPressed;

	public TextBoxProxy _title;
	public TextBoxProxy _mainText;
	public GameObject _twoButtons;
	public GameObject _oneButtons;
	public GameObject _allButtons;
	public GameObject _closeButtonX;
	public Image _progressBar;

	public TextBoxProxy _errorText;
	public TextBoxProxy _oneButtonText;
	public TextBoxProxy _twoButtonText1;
	public TextBoxProxy _twoButtonText2;

	public static DownloadingAndErrorDialog GetInstance(DialogState dialogState)
	{
		switch (dialogState)
		{
			case DialogState.DownloadedSaveReadyToLoad:
			case DialogState.DownloadingSaveReloadAutomatically:
				return instanceSave;
			case DialogState.NoInternet:
				return instanceNoInternet;
			case DialogState.DownloadingTuningData:
				return instanceTuning;
			case DialogState.Info:
			case DialogState.GenericErrorTwoButtons:
			case DialogState.GenericError:
				return instanceGeneric;
			// States without a slot of their own, including None, fall back to the generic slot.
			default:
				return instanceGeneric;
		}
	}

	public static void SetInstance(DialogState dialogState, DownloadingAndErrorDialog instance)
	{
		switch (dialogState)
		{
			case DialogState.DownloadedSaveReadyToLoad:
			case DialogState.DownloadingSaveReloadAutomatically:
				instanceSave = instance;
				break;
			case DialogState.NoInternet:
				instanceNoInternet = instance;
				break;
			case DialogState.DownloadingTuningData:
				instanceTuning = instance;
				break;
			case DialogState.Info:
			case DialogState.GenericErrorTwoButtons:
			case DialogState.GenericError:
				instanceGeneric = instance;
				break;
		}
	}

	public void Awake()
	{
		_dialogState = DialogState.None;
	}

	/// <summary>
	/// Keeps the raw message, even when it is null, but shows an empty string in its place.
	/// </summary>
	internal void SetError(string internalError, string errorMsg)
	{
		_internalError = internalError;
		_errorMsg = errorMsg;

		if (errorMsg == null)
			errorMsg = string.Empty;

		_errorText.text = errorMsg;
	}

	/// <summary>
	/// Runs when the wait times out: connection states show a fixed timeout message, generic errors
	/// show the stored message, and Info changes nothing.
	/// </summary>
	private void SetErrorState()
	{
		switch (_dialogState)
		{
			case DialogState.DownloadingTuningData:
			case DialogState.DownloadedSaveReadyToLoad:
			case DialogState.DownloadingSaveReloadAutomatically:
			case DialogState.NoInternet:
				SetError(_internalError, "Error: Server connection timeout. Please connect to the internet.");
				break;
			case DialogState.GenericError:
			case DialogState.GenericErrorTwoButtons:
				SetError(_internalError, _errorMsg);
				break;
			case DialogState.Info:
				break;
		}
	}

	public static void ShowDialog(DialogState dialogState, string internalError, Action onOneButtonCb = null,
		string oneButtonText = null, string genericError = null, string customTitle = null, bool stillShowTopBar = false, bool closeFromBlack = false,
		string twoButtonsText1 = null, string twoButtonsText2 = null, Action onTwoButton1 = null, Action onTwoButton2 = null)
	{
		var instance = GetInstance(dialogState);

		// When no dialog is live for this group, a window is created; if WindowManager,
		// GameSettings or its footprint is not ready, the whole call repeats after 1 s as often as
		// needed.
		if (instance == null)
		{
			if (WindowManager.instance == null || GameSettings.instance == null || GameSettings.instance._footprint == null)
			{
				FC.Debug.LogWarning("DownloadingAndErrorDialog.ShowDialog: something is null, waiting to show...");
				Brain.instance.StartCoroutine(Brain.CallWithDelay(() =>
				{
					FC.Debug.LogWarning("DownloadingAndErrorDialog.ShowDialog: trying to show again...");
					ShowDialog(dialogState, internalError, onOneButtonCb, oneButtonText, genericError, customTitle, stillShowTopBar, closeFromBlack, twoButtonsText1, twoButtonsText2, onTwoButton1, onTwoButton2);
				}, 1f));
			}
			else
				WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.downloadingAndError, 
					window => {
						var script = window.GetComponent<DownloadingAndErrorDialog>();
						script.SetDialogState(dialogState, internalError, onOneButtonCb, oneButtonText, genericError, customTitle, stillShowTopBar, twoButtonsText1, twoButtonsText2, onTwoButton1, onTwoButton2);
					}, BusyBehaviour.ForceShow, 0);
		}
		else
			instance.SetDialogState(dialogState, internalError, onOneButtonCb, oneButtonText, genericError, customTitle, stillShowTopBar, twoButtonsText1, twoButtonsText2, onTwoButton1, onTwoButton2);
	}

	private void SetDialogState(DialogState dialogState, string internalError, Action onOneButtonCb = null,
		string oneButtonText = null, string genericError = null, string customTitle = null, bool stillShowTopBar = false,
		string twoButtonsText1 = null, string twoButtonsText2 = null, Action onTwoButton1 = null, Action onTwoButton2 = null)
	{
		// Registering here rather than in Awake ties the instance to the group of the state it is
		// showing.
		SetInstance(dialogState, this);
		_dialogState = dialogState;
		_dialogStartedTime = Time.time;
		_internalError = internalError;
		_onOneButtonPressed = onOneButtonCb;
		_onTwoButtonPressed1 = onTwoButton1;
		_onTwoButtonPressed2 = onTwoButton2;

		// Null texts fall back to the Get Help and Retry labels.
		_twoButtonText1.text = twoButtonsText1 ?? buttonLeftText;
		_twoButtonText2.text = twoButtonsText2 ?? buttonRightText;

		// Everything is hidden first so each state turns on only what it needs; waiting states
		// leave _allButtons off until the timeout in Update shows them.
		DisableAll();

		switch (_dialogState)
		{
			case DialogState.DownloadedSaveReadyToLoad:
				_title.text = "Cloud Sync";
				_mainText.text = "We found your existing game on our servers. Press \"OK\" to load your saved game.";
				_oneButtonText.text = "OK";
				_oneButtons.SetActive(true);
				_allButtons.SetActive(true);
				break;
			case DialogState.DownloadingSaveReloadAutomatically:
				_twoButtons.SetActive(true);
				_progressBar.gameObject.SetActive(true);
				_title.text = "Cloud Sync";
				_mainText.text = "Now syncing your game with the Cloud...";
				break;
			case DialogState.DownloadingTuningData:
				_twoButtons.SetActive(true);
				_progressBar.gameObject.SetActive(true);
				_title.text = "Hold on, finding the magic...";
				_mainText.text = "Trying to connect to the internet.";
				break;
			case DialogState.NoInternet:
				_twoButtons.SetActive(true);
				_progressBar.gameObject.SetActive(true);
				_title.text = "Internet Connection Required";
				_mainText.text = "Cannot connect to server. Please check your internet connection.";
				break;
			case DialogState.GenericError:
				_oneButtons.SetActive(true);
				_allButtons.SetActive(true);
				_title.text = "Error";
				_oneButtonText.text = oneButtonText;
				_mainText.text = genericError;
				break;
			case DialogState.GenericErrorTwoButtons:
				_allButtons.SetActive(true);
				_twoButtons.SetActive(true);
				_title.text = customTitle ?? string.Empty;
				_mainText.text = genericError;
				break;
			case DialogState.Info:
				_oneButtons.SetActive(true);
				_allButtons.SetActive(true);

				_title.text = string.IsNullOrEmpty(customTitle) ? "DORBETOR Slots" : customTitle;
				
				_oneButtonText.text = oneButtonText;
				_mainText.text = genericError;
				break;
		}

		// The dialog is moved over the loading screen only when that background exists.
		if (LoadingBackgroundController._instance != null)
			SetForViewOnLoadingScreen();

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.show)
		{
			sub1 = TrackingEventSub1.error_dialog,
			sub3 = _dialogState.ToString(),
			sub6 = "opened",
			cnt = 1,
			txt_val = _internalError
		}, true);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Clears the slot of the last state shown; the closed event's val is the seconds since
		// SetDialogState, such as 12.5 for a dialog open that long.
		SetInstance(_dialogState, null);

		var totalTime = Time.time - _dialogStartedTime;

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.show)
		{
			sub1 = TrackingEventSub1.error_dialog,
			sub3 = _dialogState.ToString(),
			sub6 = "closed",
			val = totalTime,
			cnt = 1,
			txt_val = _internalError
		}, true);
	}

	private void DisableAll()
	{
		_allButtons.SetActive(false);
		_twoButtons.SetActive(false);
		_oneButtons.SetActive(false);
		_progressBar.gameObject.SetActive(false);

		if (_errorText != null)
			_errorText.text = string.Empty;
	}

	/// <summary>
	/// Hides first, then runs the callback once and clears it; OnAfterHide also runs and clears the
	/// same callback, so whichever comes first fires it and the other finds null.
	/// </summary>
	public void OnPress1Button()
	{
		HideImmediately();

		if (_onOneButtonPressed != null)
		{
			_onOneButtonPressed();
			_onOneButtonPressed = null;
		}
	}

	public void OnPress2Button1()
	{
		HideImmediately();

		if (_onTwoButtonPressed1 != null)
		{
			_onTwoButtonPressed1();
			_onTwoButtonPressed1 = null;
		}
	}

	public void OnPress2Button2()
	{
		HideImmediately();

		if (_onTwoButtonPressed2 != null)
		{
			_onTwoButtonPressed2();
			_onTwoButtonPressed2 = null;
		}
	}

	private void Update()
	{
		if (!_isShown)
			return;

		if (_progressBar.gameObject.activeInHierarchy)
		{
			// The fill grows linearly, for example 0.5 at 15 s and full at 30 s.
			var timeInDialog = Time.time - _dialogStartedTime;

			_progressBar.fillAmount = timeInDialog / TIMEOUT_TIME;

			// Checking that the buttons are still hidden makes the timeout switch happen only
			// once.
			if (!_allButtons.activeInHierarchy && timeInDialog >= TIMEOUT_TIME)
			{
				_allButtons.SetActive(true);
				_progressBar.gameObject.SetActive(false);
				SetErrorState();
			}
		}

		// in testing mode, we will force dialog to remain no matter what
		if (_testMode)
			return;

		// The tuning dialog closes once the tuning and tournament data have loaded and server
		// spins are either off or available for the theme.
		if (_dialogState == DialogState.DownloadingTuningData
			&& TuningDataManager.instance._tuningDataDownloaded
			&& TournamentDataManager._dataLoaded
			&& (!ServerSpinsManager.UseServerSpins || ServerSpinsManager.HasSpinsForTheme))
		{
			HideImmediately();
		}

		// _nextCheckTime starts at 0, so the first check runs on the first frame the dialog is
		// shown and then every 10 seconds.
		if (_dialogState == DialogState.NoInternet
			&& Time.time >= _nextCheckTime)
		{
			// Ensure this is only on for NO INTERNET state (enter instanceNoInternet)
			SetInstance(_dialogState, this);

			RemoteSaves.instance.CheckConnection();

			_nextCheckTime = Time.time + 10f; //check every 10 seconds
		}
	}

	public void SetTestMode()
	{
		_testMode = true;
	}

	/// <summary>
	/// Sets the flag CanHide reads before asking to hide, then ends test mode for all dialogs.
	/// </summary>
	public void HideImmediately()
	{
		_readyToClose = true;
		TryHide(false);
		_testMode = false;
	}


	/// <summary>
	/// Fires the one-button callback whenever the window finishes hiding, whatever closed it.
	/// </summary>
	protected override void OnAfterHide()
	{
		if (_onOneButtonPressed != null)
		{
			_onOneButtonPressed();
			_onOneButtonPressed = null;
		}
	}

	protected override bool CanHide()
	{
		// Info dialogs can always close; every other state must first go through HideImmediately.
		if (_dialogState == DialogState.Info)		// Always allow info dialogs to close
			return true;

		return _readyToClose;
	}

	/// <summary>
	/// Puts the dialog on an overlay canvas at order 400 above the loading screen, hides the X
	/// button and sets _nextCheckTime to the largest float, which stops the no-internet rechecks.
	/// The scaler scales from 1024 by 768, and matchWidthOrHeight 1 matches height only.
	/// </summary>
	private void SetForViewOnLoadingScreen()
	{
		var canvas = _root.GetComponent<Canvas>();
		canvas.renderMode = RenderMode.ScreenSpaceOverlay;
		canvas.sortingOrder = 400;

		transform.localPosition = new Vector3(0f, 0f, -400f);

		_closeButtonX.SetActive(false);
		_nextCheckTime = float.MaxValue;

		var scaler = _root.GetComponent<CanvasScaler>();
		scaler.referenceResolution = new Vector2(1024, 768);
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.matchWidthOrHeight = 1f;
		scaler.referencePixelsPerUnit = 100f;
		scaler.enabled = true;
	}
}
