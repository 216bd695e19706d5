/*
 * Lobby VIP controller that keeps the lobby badge and progress bar in step with the VIP model. It
 * opens the VIP main window and VIP pop-ups through asynchronous loading. It also provides
 * per-level lookups (badges, border, colors, hex text color), which other VIP views call through
 * the static instance. Start takes the model from Brain and subscribes to level-up,
 * points-changed, and bottom-bar show and hide events, then sets instance. The badge redraws only
 * while the bottom bar is shown. A pop-up blocked by an open full-screen window is retried by
 * registering its show method as that window's close callback.
 */
using FC;

using UnityEngine;
using UnityEngine.UI;
using System;
using System.Diagnostics;
using Debug = FC.Debug;

public class VipManagerView : MonoBehaviour
{
    /// <summary>
    /// Set at the end of Start, so it stays null until this object has started.
    /// </summary>
    public static VipManagerView instance;

	public Image _vipLobbyImage;
    public Image _progressBar;
    public Image _progressBarBackground;
    public TextBoxProxy _progressBarText;
    public Canvas _canvas;

    /// <summary>
    /// True while the lobby bottom bar is shown; updates are skipped while it is hidden.
    /// </summary>
    private bool _badgeShown;
    private float _progressBarFilledLength;

    private VipManagerModel _model;

    private void Start()
    {
        _model = Brain.instance._vipManagerModel;
        // On level-up, shows the pop-up with the number of levels gained, then refreshes lobby
        // tags when the lobby exists.
        _model._onVipLevelUp += delegate(int levelDiff) 
        {
            ShowVipLevelUpPopUp(levelDiff);
            if(UILobby.instance != null)
            {
                UILobby.instance.ResetTags(false);
            }
        };

        if (_canvas != null)
        {
            _canvas.worldCamera = CameraLocator.instance._ui;
        }
        if (_progressBar != null)
        {
            // Full fill width as laid out, used as 100% for the bar.
            _progressBarFilledLength = _progressBar.rectTransform.sizeDelta.x;
        }

        // Starts as shown so the first update below draws the badge.
        _badgeShown = true;
        LobbyBottomBar._onHideComplete += OnBottomBarHideComplete;
        LobbyBottomBar._onShowComplete += OnBottomBarShowComplete;
        UpdateVipStatusBadge();
        _model._onVipPointsAmountChanged += UpdateVipStatusBadge;

        instance = this;
    }

    public void ForceOpenVipWindow()
    {
        ShowVipMainWindow();
    }

    public void OpenVipWindow(bool fromLobbyBadge = false) {
        // From the lobby badge, the request is ignored while a full-screen window is open.
        // Otherwise the window expands from the badge image, or from this transform if there is
        // none.
        if (fromLobbyBadge)
        {      
            if (UiManager.instance._state == UiState.FullScreenWindow)
            {
                return;
            }

            if (_vipLobbyImage != null) {
                FullScreenWindow._sExpandFromPosition = _vipLobbyImage.transform;
            }
            else {
                FullScreenWindow._sExpandFromPosition = transform;
            }
        }

        ShowVipMainWindow();
    }

    public void OnBottomBarHideComplete()
    {
        _badgeShown = false;
    }
    public void OnBottomBarShowComplete()
    {
        _badgeShown = true;
        UpdateVipStatusBadge();
    }

    public void UpdateVipStatusBadge()
    {
        // Changes made while hidden are not lost: OnBottomBarShowComplete redraws from the model's
        // current values.
        if (!_badgeShown)
        {
            return;
        }

        var currentLevel = _model.GetCurrentLevel();
        if (_vipLobbyImage != null)
        {
            _vipLobbyImage.sprite = GetBigSpriteForVipLevel(currentLevel);
        }

        // set progress bar image to full.
        if (currentLevel == _model.GetMaxLevel() && _progressBar != null && _progressBarText != null)
        {
            _progressBar.rectTransform.sizeDelta = new Vector2(_progressBarFilledLength, _progressBar.rectTransform.sizeDelta.y);
            _progressBarText.text = "Max";
        }
        else
        {
            var currentPoints = (float) _model.GetCurrentPointsForLevel();
            var nextLevel = (float) _model.GetPointsForNextLevel();
			
            // For example, 450 of 1000 points gives 0.45.
            var percentToNextLevel = currentPoints / nextLevel;

            if (_progressBar != null)
            {
                var filledWidth = GetVIPProgressBarWidth(_progressBarFilledLength, percentToNextLevel);
                _progressBar.rectTransform.sizeDelta = new Vector2(filledWidth, _progressBar.rectTransform.sizeDelta.y);
            }

            if (_progressBarText != null)
            {
                _progressBarText.text = GetVIPProgressPercentage(percentToNextLevel);
            }
        }
    }

    /// <summary>
    /// Scales the full width by progress but never below the configured minimum share, e.g. full
    /// width 200, progress 0.02 and minimum 0.05 give 10 instead of 4.
    /// </summary>
    public float GetVIPProgressBarWidth(float filledWidth, float percentToNextLevel)
    {
        var width = percentToNextLevel * filledWidth;
        var minWidthProportion = GameSettings.instance._minVipProgressBarFill;

        if (width < filledWidth * minWidthProportion)
        {
            return filledWidth * minWidthProportion;
        }

        return width;
    }

    /// <summary>
    /// Rounds to a whole percent, but shows any value between 0 and 1% as "1%" and caps values
    /// above 99% at "99%". So only exactly 0 shows "0%" and "100%" never appears; e.g. 0.456 gives
    /// "46%".
    /// </summary>
    public string GetVIPProgressPercentage(float percentToNextLevel)
    {
        if (percentToNextLevel > 0.99f)
        {
            return "99%";
        }
        else if (percentToNextLevel < 0.01f && percentToNextLevel > 0f)
        {
            return "1%";
        }
        else
        {
            return Mathf.RoundToInt(percentToNextLevel*100f).ToString("N0") + "%";    
        }
    }

    /// <summary>
    /// An out-of-range level logs a warning and falls back to level 0's border.
    /// </summary>
    public Sprite GetBorderSprite(int level)
    {
        var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
        if (0<=level && level < levelsSettings.Length)
        {
            return levelsSettings[level]._border;
        }
        Debug.LogWarning("VipManagerView.GetBorderSprite: " + level + " is not a valid level!");
        return levelsSettings[0]._border;
    }

    /// <summary>
    /// An out-of-range level falls back to white rather than to level 0.
    /// </summary>
    public Color GetColorForLevel(int level)
    {
        var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
        if (0 <= level && level < levelsSettings.Length)
        {
            return levelsSettings[level]._color;
        }
        Debug.LogWarning("VipManagerView.GetColorForSprite: " + level + " is not a valid level!");
        return Color.white;
    }

    public Color GetTextColorForLevel(int level)
    {
        var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
        if (0 <= level && level < levelsSettings.Length)
        {
            return levelsSettings[level]._textColor;
        }
        Debug.LogWarning("VipManagerView.GetTextColorForSprite: " + level + " is not a valid level!");
        return Color.white;
    }

    /// <summary>
    /// Builds a six-digit RRGGBB hex from the 0–1 channels and drops alpha, e.g. (1, 0.5, 0) gives
    /// "FF8000".
    /// </summary>
    public string GetTextColorHexForLevel(int level)
    {
        var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
        if (0 <= level && level < levelsSettings.Length)
        {
            var col = levelsSettings[level]._textColor;
            var colorAsHtml = Mathf.RoundToInt(255 * col.r).ToString("X2")
                + Mathf.RoundToInt(255 * col.g).ToString("X2")
                + Mathf.RoundToInt(255 * col.b).ToString("X2");
            return colorAsHtml;
        }
        Debug.LogWarning("VipManagerView.GetTextColorForSprite: " + level + " is not a valid level!");
        return "FFFFFF";
    }

    /// <summary>
    /// Appends DC as the alpha byte to the text color, so the name is drawn at about 86% opacity.
    /// </summary>
    public string GetColoredNameForVipLevel(int level)
    {
        return string.Format("<#{0}DC>{1}</color>", GetTextColorHexForLevel(level), _model.GetNameForVipLevel(level));
    }

	public Sprite GetBigSpriteForVipLevel(int level)
	{
		var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
		if (0<=level && level < levelsSettings.Length)
		{
			return levelsSettings[level]._badge;
		}
		Debug.LogWarning("VipManagerView.GetBigSpriteForVipLevel: " + level + " is not a valid level!");
		// As with borders, an invalid level falls back to level 0's sprite.
		return levelsSettings[0]._badge;
	}

    public Sprite GetSmallSpriteForVipLevel(int level)
    {
        var levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
        if (0 <= level && level < levelsSettings.Length)
        {
            return levelsSettings[level]._badgeSmall;
        }
        Debug.LogWarning("VipManagerView.GetBigSpriteForVipLevel: " + level + " is not a valid level!");
        return levelsSettings[0]._badgeSmall;
    }

    public void ShowVipMainWindow()
    {
        // Loads the window only if none exists and the UI manager allows a full-screen window; the
        // loaded window's Awake sets its instance.
        if (VipMainWindow.instance == null && UiManager.instance.PrepareShowingFullscreenWindow()) {
            AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.vipMain, true);
        }
    }

    public void AnimateVipPoints()
    {
    	// Plays the VIP-points prize sound only in non-classic games.
    	if(!GameSettings.instance._isClassic)
    	{
    		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio.GetSoundForPrize(TreasurePrizeType.VIPPoints));
    	}
    }

    public void ShowVipLevelUpPopUp(int levels)
    {
        var popUpType = VipPopUpWindow.VipPopUpType.LEVEL_UP;
        if (GameSettings.instance._isLights)
        {
            popUpType = VipPopUpWindow.VipPopUpType.LEVEL_UP_NEW;
        }

    	// The first delegate repeats this call with the same level count, for the retry after a
    	// blocking window closes.
    	ShowVipPopUp(delegate { ShowVipLevelUpPopUp(levels); }, delegate(VipPopUpWindow popUp) {
			popUp.SetVipPopUp(popUpType, levels);
        });
    }

    public void ShowGainVipPointsPopUp()
    {
    	ShowVipPopUp(ShowGainVipPointsPopUp, delegate(VipPopUpWindow popUp) {
            // A fixed 100 points is shown in the pop-up and passed to AddPointsNoMult when the
            // pop-up is instantiated.
            int pointsToAdd = 100;
            popUp.SetVipPopUp(VipPopUpWindow.VipPopUpType.GAIN_POINTS, pointsToAdd);
    		_model.AddPointsNoMult(pointsToAdd, TrackingEventSub2.level_up, ServerTimeManager.instance.GetServerTimeUtcNow(), false);
		});
    }

    public void ShowFacebookSyncPopUp()
    {
        ShowVipPopUp(ShowFacebookSyncPopUp, delegate(VipPopUpWindow popUp) {
            popUp.SetVipPopUp(VipPopUpWindow.VipPopUpType.FACEBOOK_CONNECT, 100);
        });
    }

    public void ShowDecayWarningPopup()
    {
        ShowVipPopUp(ShowDecayWarningPopup, delegate(VipPopUpWindow popUp) {
            popUp.SetVipPopUp(VipPopUpWindow.VipPopUpType.DECAY_WARNING, 100);
        });
    }

    /// <summary>
    /// callBack re-runs the caller; onInstantiated configures the pop-up once its object exists.
    /// </summary>
    private void ShowVipPopUp(Action callBack, Action<VipPopUpWindow> onInstantiated)
    {
        if (UiManager.instance.PrepareShowingFullscreenWindow())
        {
            AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.vipPopUp, true, delegate(GameObject go)
                {
                    if (go != null && onInstantiated != null)
                    {
                        onInstantiated.Invoke(go.GetComponent<VipPopUpWindow>());
                    }
            }, delegate(UnityEngine.Object asset) {
                // When the asset arrives while a full-screen window is open, the retry is queued
                // on that window's close and the transition flag is cleared. The delegate then
                // returns false to the loader; otherwise it returns true.
                if (UiManager.instance._state == UiState.FullScreenWindow)
                {
                    if (UiManager.instance._currentFullScreenWindow != null && callBack != null)
                    {
                        UiManager.instance._currentFullScreenWindow.AddOnCloseCallback(callBack);
                    }
                    UiManager.instance._inStateTransition = false;
                    return false;
                }

                return true;
            });
        }
        else if (UiManager.instance._state == UiState.FullScreenWindow && UiManager.instance._currentFullScreenWindow != null && callBack != null)
        {
            UiManager.instance._currentFullScreenWindow.AddOnCloseCallback(callBack);
        }
    }
}
