/*
 * Drives one VIP level's subscription card. Init fills the level and subscription visuals from the
 * level info and the assets the window supplies, then picks one of four display states and shows
 * the matching state root. That state decides what SubscribeClicked does: it shows a tooltip while
 * the level is above the player's current level, asks the owning window to purchase once the level
 * is unlocked, and otherwise does nothing. Init must run before either click handler, because both
 * use the window and level it stores.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class VipSubscriptionNode : MonoBehaviour {
  /// <summary>
  /// The values double as indices into _stateRoots, so that array must follow this declaration
  /// order.
  /// </summary>
  private enum State {
    ComingSoon,
    Locked,
    Unlocked,
    Active
  };

  public Image _bgLeft;
  public Image _bgRight;
  public Transform _spinnerRoot;

  [Header("Level Data")]
  public Image _badge;
  public TextBoxProxy _titleText;
  public TextBoxProxy _bonusCoinText;
  public TextBoxProxy _bonusVipText;
  public TextBoxProxy _dailyBonusText;
  public TextBoxProxy _unlockText;
  public TextBoxProxy _vipRequiredText;

  [Header("Subscription Data")] 
  public Image _subBannerLeft;
  public Image _subBannerRight;
  public Image _subMachineImage;
  public TextBoxProxy _subTitle;
  public TextBoxProxy _machineText;
  public TextBoxProxy _dailyCointsText;
  public TextBoxProxy _monthlyVipText;
  public TextBoxProxy _priceText;
  public TextBoxProxy[] _infoTextsToColor;

  /// <summary>
  /// Holds one root per State, indexed by the enum's integer value; Init hides every root and then
  /// shows only the current one.
  /// </summary>
  public GameObject[] _stateRoots;
  public GameObject _infoRoot;
  public GameObject _infoButtonRoot;

  private State _state;
  private PromoInfo.ComboInfo _subData;
  private VipSubscriptionWindow _window;

  public VipLevelInfo _vipLevel { get; private set; }

  public void Init(VipSubscriptionWindow window, VipLevelInfo vipLevel, VipSubscriptionWindow.VipLevelAssets assets) {
    // Every state root is reset first, so running Init again on a reused node leaves only one root
    // visible.
    foreach (var root in _stateRoots) {
      root.SetActive(false);
    }
    
    var settings = vipLevel.GetSettings();
    var currentLevelIdx = Brain.instance._vipManagerModel.GetCurrentLevel();

    _window = window;
    _bgLeft.sprite  = assets._bgImage;
    _bgRight.sprite = assets._bgImage;
    _machineText.color = assets._machineTextFaceColor;

    foreach (var inf in _infoTextsToColor) {
      inf.color = assets._infoTextFaceColor;
    }

    _badge.sprite = settings._badge;
    _titleText.text = "VIP " + vipLevel._name;
    _bonusCoinText.text = "+" + vipLevel.GetCoinMultiplierText();
    _bonusVipText.text  = "+" + vipLevel.GetVipMultiplierText();
    _dailyBonusText.text= "+" + vipLevel.GetDailyBonusMultiplierText();
    _unlockText.text    = string.Format("Unlocks VIP {0} Subscription", vipLevel._name);
    _vipRequiredText.text= string.Format("<size=12>VIP Points Required</size>\n{0:N0}", vipLevel._totalPointsRequired);
    // The requirement line is hidden when the total is zero or negative, for example an entry
    // level that needs 0 points.
    _vipRequiredText.gameObject.SetActive(vipLevel._totalPointsRequired > 0);

    _subBannerLeft.sprite = settings._bannerSmall;
    _subBannerRight.sprite= settings._bannerSmall;

    _subTitle.text = string.Format("{0} Subscription", vipLevel._name);
    // With an empty sku no lookup happens, so a fresh node keeps _subData null and falls into
    // ComingSoon below.
    if (vipLevel._subscriptionSku.IsNotEmpty()) {
      _subData = SubscriptionManager.GetDataForSku(vipLevel._subscriptionSku);
    }

    if (_subData == null) {
      _state = State.ComingSoon;
      _infoRoot.SetActive(false);
      _infoButtonRoot.SetActive(false);
    } else {
      _infoRoot.SetActive(true);
      _infoButtonRoot.SetActive(true);
      
      // The level lock is checked before ownership, so a level above the current one shows Locked
      // even if its sku is already subscribed; for example, level index 3 with current level 2
      // gives Locked.
      if (vipLevel._levelIndex > currentLevelIdx) {
        _state = State.Locked;
      } else if (SubscriptionManager.HasSubscriptionForSku(vipLevel._subscriptionSku)) {
        _state = State.Active;
      } else {
        _state = State.Unlocked;
      }

      _subMachineImage.sprite = settings._unlockedMachineSprite;
      _machineText.text = string.Format("Access EXCLUSIVE\nVIP {0} Machine!", vipLevel._name);

      var package = _subData.GetIAPPackageData();
      _dailyCointsText.text = package.FinalCoinAmount().ToString("N0");
      _monthlyVipText.text  = package.GetFinalVIPPointsAmount().ToString("N0");
      
      _priceText.text = IAPManager.instance.GetPriceForSku(package.sku) + " per month";
    }

    // Stored after the state is chosen; the click handlers read its name and index.
    _vipLevel = vipLevel;
    _stateRoots[(int)_state].SetActive(true);
  }

  public void SubscribeClicked() {
    switch (_state) {
      case State.ComingSoon: break;
      case State.Locked:
        // The level index and the offset -164f are passed straight to the window's ShowTooltip.
        _window.ShowTooltip(_vipLevel._levelIndex, -164f, String.Format("VIP {0} is required to subscribe", _vipLevel._name));
        break;
      case State.Unlocked:
        _window.DoPurchase(this, _subData);
        break;
      case State.Active:
        break;
    };
  }

  /// <summary>
  /// Opens level info through the window whatever the state; Init hides the info button root only
  /// in the ComingSoon case.
  /// </summary>
  public void InfoClicked() {
    _window.InfoClick(_vipLevel);
  }
}
