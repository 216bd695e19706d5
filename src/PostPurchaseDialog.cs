/*
 * Shows the rewards of a purchase in a window. Set fills in the coin and gem amounts. When VIP
 * status is on, Set also places the VIP panel at the level and in-level progress the player had
 * before the awarded points. Once the window has shown, a coroutine moves the progress bar from
 * that earlier level up to the current one, refreshing the level icons at each step. Showing can
 * start a coin fountain and a delayed big-win sound; hiding removes them, restores the credits
 * canvas sorting if it was changed, and can open a card window. Set must run before the window
 * shows, because OnAfterShow uses the levels Set stores.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class PostPurchaseDialog : WindowV2
{
    /// <summary>
    /// In these format strings, {0} takes the awarded points or the points still needed.
    /// </summary>
    private const string _awarededVIPStr = "+{0} VIP POINTS";
    private const string _toNextVIPStr = "{0} VIP POINTS TO NEXT TIER";

	/// <summary>
	/// Title to show for this dialog
	/// </summary>
	public TextBoxProxy _title;

	/// <summary>
	/// Label for any button on this dialog
	/// </summary>
	public TextBoxProxy _buttonLabel;

	/// <summary>
	/// The close(OK) button on this window
	/// </summary>
	public GameObject _closeButton;

	[Header("Coins")]
	/// <summary>
	///  CoinAward amount
	/// </summary>
	public TextBoxProxy _coinAmount;
    public TextBoxProxy _gemAmount;
    /// <summary>
    /// VFX boom glow
    /// </summary>
    [SerializeField]
    private GameObject _vfx;

    [Header("VIP Status")]
    public bool _showVipStatus = true;
    public TextBoxProxy _awardedText;
    public TextBoxProxy _toNextText;
    public ProgressBarControl _progressBar;
    public GameObject _progressBarMaxLevel;
    [Serializable]
    public class VIPLevelView
    {
        public Image _image;
        public TextBoxProxy _name;
    }
    public VIPLevelView _currentVIP;
    public VIPLevelView _nextVIP;
    public GameObject _vipLevelUpHighlight;

    /// <summary>
    /// CanHide returns this value, so once DisableCloseButton sets it to false the window refuses
    /// to hide.
    /// </summary>
    [HideInInspector]
    public bool _canClose = true;

    /// <summary>
    /// Prefab to generate for coin fountain
    /// </summary>
    private GameObject _coinRainPrefab;

    /// <summary>
    /// Instance of coin fountain.
    /// </summary>
    private GameObject _coinRain;

    public bool _showCoinFountain = true;

    private AudioSource _bigWinAudioSource;
    private Coroutine _bigWinDelayCor;
    /// <summary>
    /// The start and end levels for AnimateVIP are stored by Set and used only after the window has
    /// shown.
    /// </summary>
    private int _animOldLevel;
    private int _animNewLevel;
    private IEnumerator _vipAnimationCor;
    private bool _showCardScreen;
    /// <summary>
    /// This flag is true only when OnBeforeShow changed the credits canvas sorting, so OnAfterHide
    /// restores the sorting only in that case.
    /// </summary>
    private bool _changedCreditsLayer; 
    

    public event CreateDelegate _OnCreate;
    /// <summary>
    /// The event is raised at the end of Set with every reward value passed to it.
    /// </summary>
    public delegate void CreateDelegate(double coins, float vip, double gems, double stars, int cards, double doubleXpMinutes);

    public event Action _OnButtonClicked;

	public void Set(double finalCoinAmount, float finalVipPoints = 0f, double gemAmount = 0, double loyaltyStars = 0, int numCards = 0, bool showCardScreen = false, double doubleXpMinutes = 0)
    {
        double coinAmount = finalCoinAmount;
        VipManagerModel vipModel = Brain.instance._vipManagerModel;
        float vipPoints = finalVipPoints;
        _showCardScreen = showCardScreen;

        // Each amount label is hidden when its amount is zero or less, but its text is still
        // written.
        FCUtils.SafeSetStatus(_coinAmount, coinAmount > 0);
        TextBoxProxy.SafeSetText(_coinAmount, string.Format("<sprite=0> {0:N0}",coinAmount));
        FCUtils.SafeSetStatus(_gemAmount, gemAmount > 0);
        TextBoxProxy.SafeSetText(_gemAmount, string.Format("<sprite=0> {0:N0}", gemAmount));

        // vip points and vip progress stuff here
        if (_showVipStatus) {
            VipManagerView vipView = VipManagerView.instance;
            int oldLevel = vipModel.GetCurrentLevel();
            // Points before the purchase are the current total minus the awarded points, truncated
            // to int and clamped at 0. For example, a total of 1250 with 300 awarded gives 950.
            int pointsBefore = Mathf.Max((int)(vipModel.GetTotalPoints() - vipPoints), 0);
            int oldLevelShouldBe = vipModel.GetLevelForPoints(pointsBefore);
            int pointsOldLevelBefore;
            // Level 0 has no lower levels, so its in-level points equal the whole total. Higher
            // levels subtract the sum of all lower levels; for example, 950 - 800 = 150 into the
            // level.
            if (oldLevelShouldBe == 0) {
                pointsOldLevelBefore = pointsBefore;
            } else {
                int pointsPrevious = vipModel.GetTotalPointsFromAllPreviousLevels(oldLevelShouldBe);
                pointsOldLevelBefore = pointsBefore - pointsPrevious;
            }
            // The current level is compared with the maximum here, not the pre-purchase level.
            bool maxLevel = oldLevel == vipModel.GetMaxLevel();
            //Animation stuff
            _animOldLevel = oldLevelShouldBe;
            _animNewLevel = oldLevel;
            // The '##,#' pattern formats a value of 0 as an empty string.
            _awardedText.text = string.Format(_awarededVIPStr, vipPoints.ToString("##,#"));
            if (_toNextText != null) {
                // At max level the line is blank. Otherwise it shows the next-level threshold
                // minus the current in-level points, for example 2000 - 150 = 1850.
                string result = maxLevel ? string.Empty : string.Format(_toNextVIPStr, (vipModel.GetPointsForNextLevel() - vipModel.GetCurrentPointsForLevel()).ToString("N0"));
                _toNextText.text = result;
            }
            // The bar starts at the pre-purchase level and progress so that AnimateVIP can move it
            // forward from there.
            SetVIP(vipView, oldLevelShouldBe, pointsOldLevelBefore, vipModel.GetPointsForNextLevel(oldLevelShouldBe), maxLevel);
            // When the player was already at max level before the purchase, there is no progress
            // to show, so the bar is hidden.
            if (maxLevel && _animOldLevel == _animNewLevel) {
                FCUtils.SafeSetStatus(_progressBar, false);
            }
            // The level-up highlight shows only when the purchase crossed at least one level.
            FCUtils.SafeSetStatus(_vipLevelUpHighlight, !(oldLevelShouldBe == oldLevel));
        }

        if (_OnCreate != null) {
            _OnCreate(coinAmount, vipPoints, gemAmount, loyaltyStars, numCards, doubleXpMinutes);
        }
    }

    public void DisableCloseButton(Action onButtonClicked) {
        // Stores the callback used by OnButtonClicked, hides the close button and blocks hiding
        // through CanHide.
        _OnButtonClicked = onButtonClicked;
        _closeButton.SetActive(false);
        _canClose = false;
    }

    public void OnButtonClicked() {
        // The callback fires at most once, because it is cleared after the call and later clicks
        // find null.
        if (_OnButtonClicked != null) {
            _OnButtonClicked();
            _OnButtonClicked = null;
        }
    }

    /// <summary>
    /// Animates the VIP progress from the old level up to the new level.
    /// </summary>
    private IEnumerator AnimateVIP(int oldLevel, int newLevel) {
        VipManagerModel vipModel = Brain.instance._vipManagerModel;
        VipManagerView vipView = VipManagerView.instance;

        // For example, old level 2 and new level 4: level 2 fills to its threshold, and level 3 is
        // reset to 0 and then filled to its threshold. Level 4 is reset to 0 and eased to the
        // current points, with a wait of one ease time after each step.
        if (oldLevel != newLevel) {
            //Animation for level up
            for (int i = oldLevel; i <= newLevel; i++) {
                // Set already placed the panel at the old level, so only the later levels reset it
                // to zero points.
                if (i != oldLevel) {
                    bool isMaxLevel = i == vipModel.GetMaxLevel();
                    SetVIP(vipView, i, 0, vipModel.GetPointsForNextLevel(i), isMaxLevel);
                }
                if (i == newLevel) {
                    AnimateTo(vipModel.GetCurrentPointsForLevel());
                } else {
                    AnimateTo(vipModel.GetPointsForNextLevel(i));
                }

                if (i == vipModel.GetMaxLevel()) {
                    // conclude with a max-level "fireworks" thing
                    FCUtils.SafeSetStatus(_progressBar, false);
                    FCUtils.SafeSetStatus(_progressBarMaxLevel, true);
                }

                // Waits one bar ease time per level so each fill can play before the next level's
                // panel replaces it.
                yield return new WaitForSeconds(_progressBar._easeTime);
            }
        } else {
            //Animation for no level change
            AnimateTo(vipModel.GetCurrentPointsForLevel());
        }

        // This also runs after the no-level-change path, so a player already at max ends with the
        // max-level element shown.
        if (newLevel == vipModel.GetMaxLevel()) {
            // conclude with a max-level "fireworks" thing
            FCUtils.SafeSetStatus(_progressBar, false);
            FCUtils.SafeSetStatus(_progressBarMaxLevel, true);
        }
    }

    private void AnimateTo(int points) {
        if (_progressBar != null) {
            // Points are absolute within the range that the latest SetVIP call gave the bar.
            _progressBar.SetValue(points, false, 0f);
        }
    }

    /// <summary>
    /// Fills the current-level and next-level panels and sets the bar range from 0 to the level's
    /// next threshold. At max level, the next panel repeats the current sprite and reads MAX LEVEL.
    /// </summary>
    private void SetVIP(VipManagerView vipView, int level, int points, int pointsMax, bool isMaxLevel) {
        _currentVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level);
        _currentVIP._name.text = vipView.GetColoredNameForVipLevel(level);
        if (!isMaxLevel) {
            _nextVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level + 1);
            _nextVIP._name.text = vipView.GetColoredNameForVipLevel(level + 1);
        } else {
            _nextVIP._image.sprite = vipView.GetBigSpriteForVipLevel(level);
            _nextVIP._name.text = "MAX LEVEL";
        }
        if (_progressBar != null) {
            _progressBar.SetValueRange(0f, pointsMax);
            _progressBar.SetValue(points, true, 0f);
        }
    }

    protected override bool CanHide() {
        return _canClose;
    }

    protected override void OnBeforeShow()
    {
        if (_showCoinFountain)
        {
            ShowCoinFountain();
            // The sound coroutine is kept so that OnBeforeHide can stop it if the window hides
            // before the 1.5 second delay ends.
            _bigWinDelayCor = StartCoroutine(PlayBigWinSoundWithDelay(1.5f));
        }

        // Credits sorting is raised only when this is the only open window, and the flag records
        // that for OnAfterHide.
        if (WindowManager.instance._currentWindows.Count == 1)
        {
            _changedCreditsLayer = true;
            LobbyTopBar.instance.SetCreditsCanvasSorting(_root.GetComponent<Canvas>(), 1);
        }
    }

    protected override void OnAfterShow() {
        base.OnAfterShow();

        if (_showVipStatus) {
            // start fancy vip animation
            _vipAnimationCor = AnimateVIP(_animOldLevel, _animNewLevel);
            StartCoroutine(_vipAnimationCor);
        }
    }

    protected override void OnBeforeHide()
    {
        base.OnBeforeHide();

        HideCoinFountain();

        // The source field is non-null only between the two play callbacks, so the fade applies
        // only to a sound that is still tracked.
        if(_bigWinAudioSource != null)
            AudioPlayer.instance.FadeAudioSource(_bigWinAudioSource, 0.1f, 0, 0, false, true);

        if (_bigWinDelayCor != null)
            StopCoroutine(_bigWinDelayCor);

        // The card window opens as this one hides, and only when Set asked for it.
        if(_showCardScreen)
            UiManager.instance.ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType.Event);
    }

    protected override void OnAfterHide()
    {
        base.OnAfterHide();

        if (_changedCreditsLayer)
            LobbyTopBar.instance.ResetCreditsCanvasSorting();
    }

    private IEnumerator PlayBigWinSoundWithDelay(float delay)
    {
        // If no valid big-win sound is set, the coroutine ends at once and only clears its own
        // handle.
        if (FCSoundClip.IsValid(AudioPlayer.instance._globalAudio._bigWinSound))
        {
            yield return new WaitForSeconds(delay);
            // One callback stores the AudioSource it receives, and the other clears it, which
            // gives OnBeforeHide a source to fade while it is set.
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bigWinSound, 0f, 1f, (AudioSource aSrc) => {
                _bigWinAudioSource = aSrc;
            }, (AudioSource a) => {
                _bigWinAudioSource = null;
            }, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
        }

        // Cleared so OnBeforeHide does not try to stop a coroutine that has already finished.
        _bigWinDelayCor = null;
    }

    private void ShowCoinFountain()
    {
        // The prefab is loaded from Resources on each show, using the footprint's fountain path;
        // if the asset is missing, no fountain appears.
        _coinRainPrefab = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;

        if (_coinRainPrefab != null)
        {
            _coinRain = Instantiate(_coinRainPrefab);
            // Places the fountain at the dialog's x position, with y and z at zero.
            _coinRain.transform.position = new Vector3(this.transform.position.x, 0f, 0f);
        }
    }

    private void HideCoinFountain()
    {
        // Destroys only the spawned instance; the loaded prefab stays referenced in its field.
        if (_coinRain != null)
		{
			Destroy(_coinRain);
		}
    }

    public void ShowVFX()
    {
        FCUtils.SafeSetStatus(_vfx, true);
    }   

    public void SetTitle(string titleValue)
    {
        // Does nothing when no title label is assigned.
        if(_title != null)
        {
            _title.text = titleValue;
        }
    }
}
