/*
 * Full-screen VIP window. Before each show it builds one info row per VIP level from a prefab
 * loaded from Resources. It also fills the progress bar, point texts, level name, badge and banner
 * from the VIP model and VipManagerView. Rows are created from the top level down to 0 under the
 * layout group, then a coroutine waits a frame before setting the scroll position. Awake registers
 * the static instance and records the full bar width, which later fill widths are scaled against.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Diagnostics;
using Debug = FC.Debug;

public class VipMainWindow : FullScreenWindow {

	[Serializable]
	public struct MaxVipEnabledState
	{
		public GameObject _gameObject;
		public bool _enabled;
	}

    /// <summary>
    /// Fill width as laid out in the prefab, captured in Awake; it stands for 100% progress.
    /// </summary>
    private float _progressBarFilledLength;

	public Image _progressBarFill;
	public TextBoxProxy _vipPointsAmount;
    public TextBoxProxy _vipPointsPercent;
    public TextBoxProxy _vipCurrentPoints;
	public TextBoxProxy _vipLevelName;
	public Image _vipBadge;
	public Image _banner;
    public GameObject _vipImageObject;
    public GameObject _vipTextObject;
	[SerializeField] public MaxVipEnabledState[] _maxLevelEnabledState;

	public LayoutGroup _vipLevelInfoLayoutGroup;
	public ScrollRect _vipLevelInfoScrollRect;
	public Canvas _canvas;

    public static VipMainWindow instance;

	public override void Awake()
	{
        instance = this;

		base.Awake();
		if (_canvas != null)
		{
			// The canvas needs the UI camera when it renders in camera or world space.
			_canvas.worldCamera = CameraLocator.instance._ui;
		}
        if (_progressBarFill != null)
        {
            _progressBarFilledLength = _progressBarFill.rectTransform.sizeDelta.x;
        }
	}

	public override void PlayShowSound()
	{
		// The open sound plays only when a clip is assigned.
		if(_openSound._audioClip != null)
		{
			AudioPlayer.instance.PlaySoundEffect(_openSound);
		}
	}

	public override void Start()
	{
		base.Start();
		DoneLoading();
	}

	protected override void AfterShow()
	{
		if (_shown)
		{		
		}
	}

    public void FlipToCoinsStore()
    {
        // Sets the flip transition before hiding, then asks the UI manager for the in-app purchase
        // screen.
        _transitionOut = TransitionType.flip;
        Hide();
        UiManager.instance.ShowIAPScreenInternal();
    }

	protected override void BeforeShow()
	{
		base.BeforeShow();

		var model = Brain.instance._vipManagerModel;

        if (Brain.instance._pd != null)
        {
            // Records on player data that the window was shown, when player data exists.
            Brain.instance._pd.vipWindowShown = true;
        }
        var view = VipManagerView.instance;

        var vipMaxLevel = model.GetMaxLevel();
        var vipCurrentLevel = model.GetCurrentLevel();

		// Loaded once, then instantiated once per level.
		var levelPrefab = Resources.Load(GameSettings.instance._footprint.vipLevelInfoPrefab);

		// Setup level info boxes
		for (var level = vipMaxLevel; level >= 0; level--)
		{
            var prefab = ((GameObject) Instantiate(levelPrefab)).GetComponent<VipLevelInfoPrefab>();

            // Lights uses the small crown for rows; other games use the big one.
            var crownSprite = GameSettings.instance._isLights ? view.GetSmallSpriteForVipLevel(level) : view.GetBigSpriteForVipLevel(level);

			prefab.SetVipLevelInfoPrefab(model, crownSprite, level);

			if (_vipLevelInfoLayoutGroup != null)
			{
				// Passing false keeps the prefab's local position, rotation and scale rather than
				// its world ones; scale is then forced to one.
				prefab.transform.SetParent(_vipLevelInfoLayoutGroup.transform, false);
				prefab.transform.localScale = Vector3.one;
			}
			else
			{
				Debug.LogError("Layout group not set.");
			}
		}

		// scroll to relevant position after rendering
		StartCoroutine(ScrollToRightPosition(vipCurrentLevel, vipMaxLevel));

		// Setup badge
		var currentPoints = (float) model.GetCurrentPointsForLevel();
		var nextLevel = (float) model.GetPointsForNextLevel();
        var percentToNextLevel = currentPoints / nextLevel;
        if(_vipPointsPercent != null)
        {
            _vipPointsPercent.text = VipManagerView.instance.GetVIPProgressPercentage(percentToNextLevel);
        }
        if (_progressBarFill != null)
        {
            // At max level the bar is full and the texts say MAX, overwriting the percent set
            // above.
            if(vipCurrentLevel == model.GetMaxLevel())
            {
                _progressBarFill.rectTransform.sizeDelta = new Vector2(_progressBarFilledLength, _progressBarFill.rectTransform.sizeDelta.y);

                _vipPointsAmount.text = string.Format("MAX VIP level");
                if (_vipPointsPercent != null)
                {
                    _vipPointsPercent.text = string.Format("MAX");
                }
            }
            else
            {
                var filledWidth = VipManagerView.instance.GetVIPProgressBarWidth(_progressBarFilledLength, percentToNextLevel);
                _progressBarFill.rectTransform.sizeDelta = new Vector2(filledWidth, _progressBarFill.rectTransform.sizeDelta.y);

                // "N0" formats with group separators and no decimals, e.g. 12345 becomes "12,345"
                // in an English culture.
                _vipPointsAmount.text = string.Format("{0} to next VIP level", (nextLevel-currentPoints).ToString("N0"));
            }
        }
		else
		{
			// Without a progress bar only the remaining point count is shown, and the max-level
			// case is not checked.
			_vipPointsAmount.text = (nextLevel - currentPoints).ToString("N0");
		}
        
        if (_vipCurrentPoints != null)
        {
            _vipCurrentPoints.text = model.GetTotalPoints().ToString("N0") + " VIP POINTS";
        }
        if (_vipLevelName != null)
        {
            _vipLevelName.text = model.GetNameForVipLevel(vipCurrentLevel).ToUpper();
        }
        if (_vipBadge != null)
        {
            _vipBadge.sprite = view.GetBigSpriteForVipLevel(vipCurrentLevel);
        }
        if (_banner != null)
        {
            // Lights or non-classic games tint the banner with the level color. Classic games
            // instead color the level name with the text color plus DC alpha and swap in the
            // border sprite.
            if (GameSettings.instance._isLights || !GameSettings.instance._isClassic)
            {
                _banner.color = view.GetColorForLevel(vipCurrentLevel);
            }
            else
            {
                _vipLevelName.text = string.Format("<#{0}DC>{1}</color>", VipManagerView.instance.GetTextColorHexForLevel(vipCurrentLevel), _vipLevelName.text);
                _banner.sprite = view.GetBorderSprite(vipCurrentLevel);
            }
        }
        // Slots Vacation shows the text object in place of the image object.
        if (GameSettings.instance._isSlotsVacation)
        {
            _vipTextObject.SetActive(true);
            _vipImageObject.SetActive(false);
        }
	}

	/// <summary>
	/// Levels arrive as floats so the division keeps its fraction, e.g. level 2 of 9 gives about
	/// 0.22, near the bottom where low levels sit. Levels 5 and above scroll to 1, the top.
	/// </summary>
	private IEnumerator ScrollToRightPosition(float currentLevel, float maxLevel)
	{
		if (_vipLevelInfoScrollRect == null)
		{
			yield break;
		}

		// Waits one frame so the layout group has sized the new rows before scrolling.
		yield return null;

		if (currentLevel < 5f)
		{
			_vipLevelInfoScrollRect.verticalNormalizedPosition = currentLevel / maxLevel;
		}
		else
		{
			_vipLevelInfoScrollRect.verticalNormalizedPosition = 1f;
		}
	}

    protected override void BeforeClose()
	{
		base.BeforeClose();
	}
}
