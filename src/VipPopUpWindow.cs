/*
 * Shows the VIP pop-up in one of five layouts chosen by SetVipPopUp. SetVipPopUp reads the model
 * that Awake caches, so it needs Awake to have run, and Awake also registers the two sub panels.
 * The four older layouts share _infoPanel and the common text, image, coin and key fields, while
 * LEVEL_UP_NEW fills only _levelUpPanel. A decay warning keeps its countdown live through Update.
 * When a level up grants keys, Hide is intercepted: the first call runs AnimateGivingKeys, which
 * flies key images to the key counter and credits them before hiding the window, and
 * EnterVipClicked waits for that close before opening the VIP window.
 */
using FC;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VipPopUpWindow : FullScreenWindow
{
    /// <summary>
    /// Selects the layout SetVipPopUp builds; Update also reads it to decide whether the countdown
    /// text must be refreshed.
    /// </summary>
    public enum VipPopUpType
    {
        FACEBOOK_CONNECT,
        LEVEL_UP,
        GAIN_POINTS,
        DECAY_WARNING,
        LEVEL_UP_NEW,
    }

    /// <summary>
    /// Field group for the LEVEL_UP_NEW layout, registered through AddPanel in Awake so
    /// SetActiveAllExcept can single it out.
    /// </summary>
    [System.Serializable]
    public class LevelUpPanel : BasePanel
    {
        public TextBoxProxy _title;
        public TextBoxProxy _description;
        public TextBoxProxy _details;

        public TextBoxProxy _vipLevelName;
        public GameObject _unlockedForPanel;
        public TextBoxProxy _unlockedFor;
        /// <summary>
        /// Format for the unlock line: {0} receives either an empty string or "another ", and {1}
        /// the number of hours.
        /// </summary>
        [Multiline] public string _unlockedForString = "Unlocked for {0}{1}hours!";
        public Image _vipImage;
    }

    /// <summary>
    /// Field group for the four older layouts, each of which passes it to SetActiveAllExcept.
    /// </summary>
    [System.Serializable]
    public class InfoPanel : BasePanel
    {
        public TextBoxProxy _subText;
        public TextBoxProxy _mainText;
        public Image _mainImage;
        public Button _acceptButton;
    }

    public Canvas _canvas;

    [Header("Sub panels")]
    public LevelUpPanel _levelUpPanel;
    public InfoPanel _infoPanel;

    // Common
    public TMPro.TextMeshProUGUI _mainText;
    public TMPro.TextMeshProUGUI _subText;
    public RectTransform _panelMain;
    public Image _mainImage;

    // Gain coins specific
    public GameObject[] _coins;

    // Gain points specific, box = "VIP POINTS" image
    public GameObject _box;
    public TextBoxProxy _boxText;

    // Level up specific
    public GameObject _glowEffect;
    public Image[] _keyImages;
    public GameObject _congratsText;
    public GameObject _youWonText;

    // Facebook connect specific.
    public Button _facebookButton;

    public Button _greenButton;
    public TextBoxProxy _greenButtonText;

    /// <summary>
    /// Switches GAIN_POINTS to spelled-out "VIP POINTS" text and makes LEVEL_UP skip the key reward
    /// and the panel resize.
    /// </summary>
    public bool _revampLayout;

    /// <summary>
    /// Set when LEVEL_UP displays keys; it makes Hide play the key animation and EnterVipClicked
    /// defer opening the VIP window. _keysToGive keeps the full count even when only ten images are
    /// shown.
    /// </summary>
    private bool _givingKeys = false;
    private int _keysToGive = 0;
    /// <summary>
    /// Stays true once the animation starts, so later Hide calls are ignored until the last key's
    /// callback hides the window through base.Hide.
    /// </summary>
    private bool _keysAnimationRunning;

    private VipManagerModel _model;
    private VipPopUpType _type;

    public static VipPopUpWindow instance;

    /// <summary>
    /// Registers the singleton, caches the model that SetVipPopUp and UpdateDecayWarning read,
    /// gives the canvas the UI camera when a canvas is assigned, and registers both sub panels.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        instance = this;
        _model = Brain.instance._vipManagerModel;
        if (this._canvas != null)
        {
            this._canvas.worldCamera = CameraLocator.instance._ui;
        }

        AddPanel(_levelUpPanel);
        AddPanel(_infoPanel);
    }

    public override void Start()
    {
        base.Start();
        DoneLoading();
    }

    public void Update()
    {
        // Only the decay warning changes over time, so it alone is refreshed every frame; the
        // other layouts stay as SetVipPopUp left them.
        switch (_type)
        {
            case VipPopUpType.DECAY_WARNING:
                UpdateDecayWarning();
                break;
        }
    }

    private void UpdateDecayWarning()
    {
        TimeSpan timeLeft = _model.GetTimeLeftInCurrentMonth();
        // Whole days are shown while at least one remains: 3 days and 5 hours gives "3 days", and
        // exactly 1 day uses the singular.
        if (timeLeft.Days > 0)
        {
            string dayString = timeLeft.Days == 1 ? "day" : "days";
            _subText.text = string.Format("{0} {1} to make a purchase and maintain your VIP status.",
                timeLeft.Days, dayString);
        }
        else
        {
            // Under a day it switches to hours and minutes: 4 hours 30 minutes gives "4:30".
            _subText.text = string.Format("{0}:{1} to make a purchase and maintain your VIP status.",
                timeLeft.Hours, timeLeft.Minutes);
        }
    }

    /// <summary>
    /// Configures the window for one layout. arg depends on the type: the points awarded for
    /// GAIN_POINTS, or a number of days for LEVEL_UP and LEVEL_UP_NEW, converted to hours by
    /// multiplying by 24; LEVEL_UP also passes it to GetTotalKeysForLevelUp. The other types ignore
    /// it. Each case sets its own visibility, texts and button listener.
    /// </summary>
    public void SetVipPopUp(VipPopUpType type, int arg = 100)
    {
        _type = type;
        VipManagerView view = VipManagerView.instance;
        VipManagerModel model = Brain.instance._vipManagerModel;

        switch (type)
        {
            case VipPopUpType.DECAY_WARNING:
                SetActiveAllExcept(false, _infoPanel);

                _mainText.gameObject.SetActive(true);
                _mainText.text = "You haven't purchased coins recently!";
                _subText.gameObject.SetActive(true);
                // Fills the countdown at once, so the text is correct before the first Update.
                UpdateDecayWarning();

                _mainImage.gameObject.SetActive(false);
                for (int i = 0, count = _coins.Length; i < count; ++i)
                {
                    _coins[i].gameObject.SetActive(true);
                }
                _greenButtonText.text = "Buy Coins!";
                // The button opens the credits store and records "VIP" as the referrer on
                // IAPScreenV2.
                _greenButton.onClick.AddListener(() =>
                {
                    UiManager.instance.AddCreditsButton();
                    IAPScreenV2._refer = "VIP";
                });
                break;

            case VipPopUpType.GAIN_POINTS:
                SetActiveAllExcept(false, _infoPanel);

                _mainText.gameObject.SetActive(false);
                _subText.gameObject.SetActive(false);
                _mainImage.gameObject.SetActive(false);
                _congratsText.gameObject.SetActive(true);
                _youWonText.gameObject.SetActive(true);
                _box.gameObject.SetActive(true);
                // With arg 250 this shows "250 VIP POINTS" in the revamp layout, and otherwise the
                // amount after the sprite tag.
                _boxText.text = string.Format(_revampLayout ? "{0} VIP POINTS" : "<sprite=0> {0}", arg);
                _greenButtonText.text = "Enter Vip!";
                _greenButton.onClick.AddListener(() =>
                {
                    view.ForceOpenVipWindow();
                });
                break;
            case VipPopUpType.LEVEL_UP:
                SetActiveAllExcept(false, _infoPanel);

                int level = _model.GetCurrentLevel();

                // Level up specific.
                _congratsText.gameObject.SetActive(true);
                _mainImage.gameObject.SetActive(true);
                _mainImage.sprite = view.GetBigSpriteForVipLevel(level);
                if (_glowEffect != null)
                {
                    _glowEffect.gameObject.SetActive(true);
                }

                // Common
                _box.gameObject.SetActive(true);
                _boxText.text = model.GetCurrentVipLevelName();
                int hours = arg * 24;
                string extraHours = string.Empty;
                // When the stored unlock duration is longer than this grant, the text adds
                // "another": with 72 stored hours and arg 2 (48 hours) it reads "unlocked for
                // another 48 hours!".
                if (DataPersister.instance._data.vipAllThemesUnlockHours > hours)
                {
                    extraHours = "another ";
                }

                _mainText.gameObject.SetActive(true);
                _mainText.fontSize = 28;
                _mainText.text = string.Format("You've reached a new VIP level! \n All machines unlocked for {0}{1} hours!",
                    extraHours,
                    hours);
                if (!_revampLayout)
                {
                    // Keys are awarded only in the older layout, and only when themes are not
                    // unlocked by level.
                    if (!GameSettings.instance._unlockThemesByLevel)
                    {
                        int keys = model.GetTotalKeysForLevelUp(arg);
                        if (keys > 0)
                        {
                            _subText.gameObject.SetActive(true);
                            _subText.fontSize = 28;
                            _subText.text = string.Format("You've won {0} free keys!", keys);
                            int totalKeys = keys;
                            // The window has room for ten key images, so the display is capped
                            // while _keysToGive keeps the real total; AnimateGivingKeys later pays
                            // the surplus on the last image.
                            if (keys > 10)
                            {
                                FC.Debug.LogError("THIS WINDOW IS WIDE ENOUGH FOR 10 KEYS!");
                                keys = 10;
                            }
                            for (int i = 0; i < keys; ++i)
                            {
                                _keyImages[i].gameObject.SetActive(true);
                            }
                            _givingKeys = true;
                            _keysToGive = totalKeys;
                        }
                        // In this branch the panel grows 180 units taller whether or not any keys
                        // were shown.
                        _panelMain.sizeDelta = new Vector2(_panelMain.sizeDelta.x, _panelMain.sizeDelta.y + 180);
                    }
                    else
                    {
                        _subText.gameObject.SetActive(false);
                    }
                }
                else
                {
                    _subText.gameObject.SetActive(false);
                }

                _greenButtonText.text = "ENTER VIP";
                // Goes through EnterVipClicked so that, when keys are pending, opening the VIP
                // window waits for the key animation.
                _greenButton.onClick.AddListener(() =>
                {
                    EnterVipClicked();
                });
                break;
            case VipPopUpType.FACEBOOK_CONNECT:
                SetActiveAllExcept(false, _infoPanel);

                // Update common Text/Image
                _mainImage.gameObject.SetActive(true);
                _mainText.gameObject.SetActive(true);
                _mainText.text = "Sync your VIP status!";
                _subText.gameObject.SetActive(true);
                _subText.text = "Protect your game data.";
                // This layout uses the Facebook login button in place of the green button.
                _greenButton.gameObject.SetActive(false);

                // Facebook connect specific.
                _facebookButton.gameObject.SetActive(true);
                _facebookButton.onClick.AddListener(() =>
                {
                    SocialNetworkFacebook.FacebookLogin();
                });

                break;

            case VipPopUpType.LEVEL_UP_NEW:
                // The new layout uses _levelUpPanel instead of _infoPanel and none of the common
                // fields.
                SetActiveAllExcept(false, _levelUpPanel);

                if (_levelUpPanel != null)
                {
                    int levelUp = _model.GetCurrentLevel();

                    // Update level sprite and Name
                    _levelUpPanel._vipImage.sprite = view.GetBigSpriteForVipLevel(levelUp);
                    _levelUpPanel._vipLevelName.text = model.GetNameForVipLevel(levelUp);

                    // All Themes unlock hours
                    int durationHours = arg * 24;
                    // Reuses the extraHours variable declared in the LEVEL_UP case, since switch
                    // sections share one scope; it is reset here before the same "another"
                    // comparison.
                    extraHours = string.Empty;
                    if (DataPersister.instance._data.vipAllThemesUnlockHours > durationHours)
                    {
                        extraHours = "another ";
                    }

                    // When all themes are already unlocked the unlock line is hidden; otherwise it
                    // is shown and filled from _unlockedForString.
                    if (GameSettings.instance._allThemesUnlocked)
                    {
                        if (_levelUpPanel._unlockedForPanel != null)
                        {
                            _levelUpPanel._unlockedForPanel.SetActive(false);
                        }
                    }
                    else
                    {
                        if (_levelUpPanel._unlockedForPanel != null)
                        {
                            _levelUpPanel._unlockedForPanel.SetActive(true);
                        }
                        _levelUpPanel._unlockedFor.text = string.Format(_levelUpPanel._unlockedForString,
                            extraHours,
                            durationHours);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// With keys pending, the first call starts the key animation instead of hiding. While the
    /// animation runs, Hide does nothing, and the last key's callback finally hides the window by
    /// calling base.Hide directly. Without pending keys this is a plain hide.
    /// </summary>
    public override void Hide()
    {
        if (_givingKeys && !_keysAnimationRunning)
        {
            StartCoroutine(AnimateGivingKeys());
            _keysAnimationRunning = true;
        }
        else
        {
            if (_keysAnimationRunning)
            {
                return;
            }

            base.Hide();
        }
    }

    /// <summary>
    /// With keys pending, the VIP window is opened as an on-close callback, after the animation has
    /// hidden this window; otherwise it opens at once.
    /// </summary>
    public void EnterVipClicked()
    {
        if (_givingKeys)
        {
            AddOnCloseCallback(VipManagerView.instance.ForceOpenVipWindow);
        }
        else
        {
            VipManagerView.instance.ForceOpenVipWindow();
        }
    }

    /// <summary>
    /// Flies one key image at a time to the key counter's locator. At most ten images exist, so any
    /// surplus rides on the last one: 13 keys gives ten flights, the first nine adding 1 key each
    /// and the tenth adding 4. That last callback also hides the window.
    /// </summary>
    private IEnumerator AnimateGivingKeys()
    {
        int amount = _keysToGive;
        int extra = 0;
        if (amount > 10)
        {
            extra = amount - 10;
            amount = 10;
        }
        Vector3 end = KeyManagerUI.instance._keyLocator.transform.position;
        for (int i = 0; i < amount; ++i)
        {
            Vector3 start = _keyImages[i].transform.position;
            // Start and end share the same z of -20.
            start.z = -20;
            end.z = start.z;
            if (i == amount - 1)
            {
                KeyManagerUI.instance.AnimateKeys(start, end, 1 + extra, 0, () =>
                {
                    KeyManagerUI.instance.AddKeys(1 + extra);
                    base.Hide();
                });
            }
            else
            {
                KeyManagerUI.instance.AnimateKeys(start, end, 1, 0, () =>
                {
                    KeyManagerUI.instance.AddKeys(1);
                });
            }
            // Waits one frame, then makes the source image fully transparent and spaces the keys
            // 0.3 seconds apart.
            yield return 1;
            _keyImages[i].color = new Color(0, 0, 0, 0);
            yield return new WaitForSeconds(0.3f);
        }
    }
}
