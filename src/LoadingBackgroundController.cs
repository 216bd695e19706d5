/*
 * Drives the startup loading screen: Awake shows a black cover, then a coroutine loads game
 * settings, an optional progress bar prefab and the audio player one at a time, creates the
 * DataPersister and loads scene 1 asynchronously while this object survives the scene change. Once
 * persisted data arrives, a loop fills the bar against a recorded or estimated loading time.
 * LoadingComplete later fills the bar, fades the canvas out, destroys the screen and starts the
 * game-loaded UI animations. _instance is static so SetProgress can reach the bar.
 */
using ZENLANIX;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = ZENLANIX.Debug;

public class LoadingBackgroundController : MonoBehaviour {
    #region Singleton
    /// <summary>
    /// Set in Awake; SetProgress dereferences it, so that method must only run after Awake.
    /// </summary>
    public static LoadingBackgroundController _instance;
    #endregion

    #region Variables

    #region Inspector Variables
    public GameObject _dontDestroyOnLoad;
    public GameObject _black;

    public CanvasGroup _fadeCanvasGroup;
    public float _fadeTime = 0.5f;

    public Image _logoImage;
    public float _logoHeightPhone = 831;
    public float _logoHeightTablet = 512;
    public float _spineLogoScaleTablet = .7f;

    public RectTransform _sliderRoot;
    Slider _progressBar;
    public GameObject _logo;

    public TextBoxProxy _loadingMessage;
    #endregion
    #region Private Variables
    AsyncOperation _asyncOp;

    const int _levelToLoad = 1;

    public float _calculatedTotalLoadingTime = 0;
    Coroutine _mainLoadingBarCor;
    const float MIN_LOADING_VAL = 0.055f; //chosen because it is essentially the first second of loading...
    #endregion
    #endregion

    /// <summary>
    /// Calls are removed at compile time unless MANUAL_PROGRESS_BAR is defined. The bar is only
    /// driven here while no loading time is recorded (llt at or below zero), and never shows less
    /// than MIN_LOADING_VAL, so passing 0.01 shows 0.055.
    /// </summary>
    [Conditional("MANUAL_PROGRESS_BAR")]
    public static void SetProgress(float progress) {
        if (_instance._progressBar != null && DataPersister.instance != null && DataPersister.instance._log != null) {
            if (DataPersister.instance._log.llt <= 0) {
                _instance._progressBar.value = Math.Max(MIN_LOADING_VAL, progress);
            }
        }
    }

    public void LoadingComplete() {
        FadeBackground();
    }

    public void FadeBackground() {
        StartCoroutine(FadeBackgroundCoroutine());
    }

    #region Monobehaviours
    void Awake() {
        FCUtils.SafeSetStatus(_black, true);

        _instance = this;
        // Recorded in Awake, before the loading coroutine runs.
        Brain._startupTime = Time.realtimeSinceStartup;
        Brain._origScreenWidth = Screen.width;
        Brain._origScreenHeight = Screen.height;

        AsynchronousLoadingManager.ManageSingleton();

        StartCoroutine(AwakeCor());
    }

    IEnumerator AwakeCor() {
        // Each bare yield waits one frame, so the black cover is shown for at least a frame before
        // SetDevicePerfState, and two more frames pass before it is hidden.
        yield return null;
        Brain.SetDevicePerfState(false, true, true);
        yield return null;
        yield return null;

        FCUtils.SafeSetStatus(_black, false);
        GameObjectLoadingRequest gameSettingsLoadingRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad("game-settings", true, null, null, true);
        // Each load is awaited by polling _loading every frame, so settings, bar and audio player
        // load strictly in order.
        while (gameSettingsLoadingRequest._loading) {
            yield return null;
        }
        gameSettingsLoadingRequest = null;
        GameSettings gameSettings = GameSettings.instance;

        if (gameSettings._footprint.progressLoadingBar.IsNotEmpty()) {
            // The callback only stores the Slider; if it gets null or the object has no Slider,
            // _progressBar stays null and every later bar step does nothing.
            GameObjectLoadingRequest loadingBarRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(gameSettings._footprint.progressLoadingBar, true, new Action<GameObject>((GameObject loadingBarGo) => {
                if (loadingBarGo != null) {
                    _progressBar = loadingBarGo.GetComponent<Slider>();
                }
            }), null, true);
            while (loadingBarRequest._loading) {
                yield return null;
            }
            loadingBarRequest = null;

            if (_progressBar != null) {
                // Passing false for worldPositionStays makes the bar take its layout from
                // _sliderRoot.
                _progressBar.transform.SetParent(_sliderRoot, false);
            }
        }

        GameObjectLoadingRequest audioPlayerRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad("AudioPlayer", true, null, null, true);
        while (audioPlayerRequest._loading) {
            yield return null;
        }
        audioPlayerRequest = null;

        // Must run after the three loads, because the estimate is taken from the real time elapsed
        // at this point.
        CalculateAndSetTotalLoadingTime();

        new DataPersister();
        // OnDataLoaded starts the bar loop, so the bar only moves once persisted data is
        // available.
        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        float aspectRatio = (float)Screen.width / (float)Screen.height;
        bool wideScreen = false;
        if (aspectRatio >= 1.5f) {
            wideScreen = true;
        }

        // Both survive the level load so the screen keeps covering the new scene until
        // LoadingComplete destroys it.
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(_dontDestroyOnLoad);

        yield return new WaitForEndOfFrame();
        // Scene index 1 starts loading after the frame ends; the coroutine then waits on the
        // operation.
        _asyncOp = Application.LoadLevelAsync(_levelToLoad);
        yield return _asyncOp;
    }

    IEnumerator FadeBackgroundCoroutine() {
        if (_progressBar != null) {
            // The endless bar loop has to stop first, or it would overwrite the final fill on each
            // frame.
            StopCoroutine(_mainLoadingBarCor);
            float currentDuration = 0;
            float endDuration = 0.25f;

            float lerpMin = _progressBar.value;
            float lerpMax = _progressBar.maxValue;

            // Lerps from the current value to maxValue over about 0.25 seconds, then sets maxValue
            // exactly because the last step may fall short of it.
            while (currentDuration <= endDuration) {
                _progressBar.value = Mathf.Lerp(lerpMin, lerpMax, currentDuration / endDuration);
                currentDuration += Time.deltaTime;
                yield return null;
            }
            _progressBar.value = lerpMax;
        }

        if (_fadeCanvasGroup != null) {
            float a = 1;
            while (_fadeCanvasGroup.alpha > 0) {

                // Alpha drops by deltaTime / _fadeTime each frame; with the default 0.5 s that is
                // 2 units per second, so from 1 it reaches zero after about half a second.
                a -= (1f / _fadeTime) * Time.deltaTime;
                _fadeCanvasGroup.alpha = a;
                yield return null;
            }
        }
        _logoImage = null;
        // Destroy takes effect at the end of the frame, so the game-loaded animations start before
        // OnDestroy unregisters the data callback.
        Destroy(gameObject);

        UiManager.instance.PlayGameLoadedAnimations();
    }
    #endregion
    #region Progress Bar Functions

    void CalculateAndSetTotalLoadingTime() {
        // The estimate scales the real time elapsed since startup by a fixed factor; for example,
        // 2 s elapsed gives about 6.85 s.
        _calculatedTotalLoadingTime = Time.realtimeSinceStartup * 3.4271f;

    }

    void OnDestroy() {
        if (DataPersister.instance != null) {
            DataPersister.instance.RemoveOnDataLoadedCallback(OnDataLoaded);
        }
    }

    void OnDataLoaded(PersistedData data) {
        _mainLoadingBarCor = StartCoroutine(MainLoadingBarCor());
    }

    IEnumerator MainLoadingBarCor() {
        if (_progressBar != null) {
            PersistedDataLog log = DataPersister.instance._log;
            if (log.llt == 0) {
                //The data was not loaded at all, so the old metric is not down there.
                log.llt = _calculatedTotalLoadingTime;
            }
            Debug.Log("CalculatedLoadingTime: " + log.llt.ToString("N2"));

            while (true) {
                if (log.llt > 0) {
                    // The bar fills in proportion to Time.time over the loading time and stops at
                    // 90% of maxValue until FadeBackgroundCoroutine completes it; with llt 10,
                    // Time.time 5 and maxValue 1 it shows 0.45, and never less than 0.055.
                    _progressBar.value = Mathf.Max(MIN_LOADING_VAL, Mathf.Min(1f, Time.time / log.llt) * (_progressBar.maxValue * .9f));
                }
                yield return null;
            }
        }
    }

    /// <summary>
    /// True shows the message and starts the dot animation; false hides it and stops the animation
    /// if one was started.
    /// </summary>
    internal void SetWaitingOnFirstSave(bool status) {
        if (status) {
            FCUtils.SafeSetStatus(_loadingMessage, true);
            textCor = StartCoroutine(SetWaitingOnFirstSaveCor());
        } else {
            FCUtils.SafeSetStatus(_loadingMessage, false);
            if (textCor != null) {
                StopCoroutine(textCor);
            }
        }
    }

    Coroutine textCor;
    IEnumerator SetWaitingOnFirstSaveCor() {
        string msg = "Downloading Data";
        string[] msgs = { msg, msg + ".", msg + "..", msg + "..." };
        while (true) {
            // Cycles through zero to three trailing dots, one step every half second, until
            // stopped.
            for (int i = 0; i <= 3; i++) {
                _loadingMessage.text = msgs[i];
                yield return new WaitForSeconds(0.5f);
            }
        }
    }
    #endregion
}
