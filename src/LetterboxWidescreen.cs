/*
 * Keeps a letterbox canvas in step with the device's screen shape. It waits one frame, then
 * compares the long side over the short side of the screen with 16:9. Screens that are not wider
 * than that copy the canvas size onto the loading root, and the component removes itself. Wider
 * screens make this the persistent singleton, clamp the root to 16:9 width and hide the canvas.
 * When super widescreen is allowed, the lobby and loading-screen events later switch the
 * letterboxes per slot theme; otherwise the letterboxes stay on for good.
 */
using System.Collections;
using UnityEngine;
using System;
using DG.Tweening;

public class LetterboxWidescreen : MonoBehaviour
{
	public const float MAX_AR = 1.7777778f;
	public const float MIN_AR = 1.3333334f;

	public bool _allowSuperWidescreen = false;
	
	public RectTransform _canvas = null;
	public RectTransform _root = null;
	public RectTransform _loadingRoot = null;

	private Canvas _canvasC = null;
	private CanvasGroup _canvasGroup = null;

	public static LetterboxWidescreen _instance = null;

	public static bool IsEnabled
	{
		get { return _instance != null && _instance._allowSuperWidescreen; }
	}

	public static bool IsSuperWidescreen
	{
		get { return _instance != null && _instance._allowSuperWidescreen && !_capWidth; }
	}

	public static bool _capWidth = false;

	public static float CurrentAr
	{
		// Outside super widescreen, the ratio is clamped to between 4:3 and 16:9. For example, 2.0
		// gives 1.7778 and 1.2 gives 1.3333.
		get { return IsSuperWidescreen ? Brain._aspectRatio : Mathf.Min(MAX_AR, Brain._aspectRatio < MIN_AR ? MIN_AR : Brain._aspectRatio); }
	}

	/// <summary>
	/// Called when we are changing from and to SuperWidescreen layouts.
	/// </summary>
	public event Action<bool> _onChangeState = null;
	public event Action<bool> _afterChangeState = null;
	
	void Awake()
	{
		StartCoroutine (AwakeCor());
	}

	private IEnumerator AwakeCor()
	{
		//We have to wait a frame for the Brain to load before we check if we have a super widescreen.
		yield return null;
		
		// Dividing max by min makes the ratio the same in portrait and landscape. For example,
		// 2436x1125 gives 2.1653, so arDiff is 0.3875, which passes the 0.01 margin.
		float myAr = (float)Mathf.Max (Screen.width, Screen.height) / (float)Mathf.Min (Screen.width, Screen.height);
		
		float arDiff = myAr - MAX_AR;
		
		if (arDiff > 0.01f)
		{
			_instance = this;
			
			_canvasC = _canvas.GetComponent<Canvas>();
			_canvasGroup = _canvas.GetComponent<CanvasGroup>();
			
			// For example, a canvas height of 750 gives 1333.33, which rounds to 1333.
			float maxWidth = Mathf.Round (MAX_AR * _canvas.sizeDelta.y);
			
			DontDestroyOnLoad(this);
			
			_root.sizeDelta = new Vector2(maxWidth, _canvas.sizeDelta.y);
			
			// The canvas stays hidden until SetLetterboxes or the capped branch below turns it on.
			_canvasC.enabled = false;
			
			ZENLANIX.Debug.LogWarning ("LetterboxWidescreen: super widescreen device! maxWidth=" + maxWidth + " ar=" + myAr.ToString("N4") + " arDiff=" + arDiff.ToString("N2"));
			
			if (_allowSuperWidescreen)
			{
				StartCoroutine (WaitForLoaded());
			}
			else
			{
				_capWidth = true;
				_canvasC.enabled = true;
				_canvasGroup.alpha = 1f;
			}
		}
		else
		{
			ZENLANIX.Debug.LogWarning ("LetterboxWidescreen: setting res to " + _canvas.sizeDelta.x + " x " + _canvas.sizeDelta.y);	
			
			_loadingRoot.sizeDelta = _canvas.sizeDelta;
			Destroy(this);
		}
	}

	private IEnumerator WaitForLoaded()
	{
		// Polls once per frame until the Brain is fully loaded and the slot machine and camera
		// singletons exist. Only then are the camera and event handlers attached.
		while (Brain.instance == null || Brain._fullyLoaded == false || SlotMachine.instance == null|| CameraLocator.instance == null)
		{
			yield return 1;
		}
		
		_canvasC.worldCamera = CameraLocator.instance._ui;
		UILobby.instance._onLoadSlotMachine += OnStartLoadSlotMachine;
		UiManager.instance._onFadeSlotMachineLoadingScreen += OnLoadSlotMachine;
		UiManager.instance._onShowBackToLobbyLoadingScreen += OnLeaveSlotMachine;
	}

	private void OnStartLoadSlotMachine(SlotMachineLobbyConfig theme)
	{
		// Themes that support super widescreen leave the width uncapped, so OnLoadSlotMachine
		// shows no letterboxes. Other themes report the capped state now, and the letterboxes
		// themselves appear when the loading screen fades.
		if (theme._supportsSuperWidescreen)
		{
			_capWidth = false;
		}
		else
		{
			_capWidth = true;
			
			if (_onChangeState != null)
			{
				_onChangeState(true);
			}
			
			if (_afterChangeState != null)
			{
				StartCoroutine(AfterChangeState(true));
			}
		}
	}

	private void OnLeaveSlotMachine()
	{
		SetLetterboxes (false, 0, true);
	}

	private void OnLoadSlotMachine(float fadeTime)
	{
		if (_capWidth == false)
		{
			return;
		}
		
		// Callbacks are skipped here because OnStartLoadSlotMachine has already raised them for
		// this load.
		SetLetterboxes (true, fadeTime, false);
	}

	public void SetLetterboxes( bool state, float fadeTime, bool runCb )
	{
		_capWidth = state;
		
		_canvasC.enabled = state;
		
		// Alpha is reset to 0 in both cases, so turning the letterboxes on always fades in from
		// transparent over fadeTime.
		_canvasGroup.alpha = 0f;
		
		if (state)
		{
			_canvasGroup.DOFade(1f, fadeTime);
		}
		
		if (runCb)
		{
			if (_onChangeState != null)
			{
				_onChangeState(state);
			}
			
			if (_afterChangeState != null)
			{
				StartCoroutine(AfterChangeState(state));
			}
		}
	}

	private IEnumerator AfterChangeState( bool state )
	{
		// Waits until the end of the frame, so the handlers of _afterChangeState run after the
		// rest of that frame's work.
		yield return new WaitForEndOfFrame();

		_afterChangeState(state);
	}
}
