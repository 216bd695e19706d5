/*
 * Shows one pinata's upgrade card: its sprite, level, progress toward the next level and normal
 * coin total, with a button that spends a shared upgrade point on it. AddPoint updates the data
 * through PinataData, raises OnSpendUpgradePoint, then refreshes the card. After a level up the
 * refresh is delayed so the bar can fill first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PinataUpgradePrefab : MonoBehaviour
{
    public Image _pinataImage;
    public TextBoxProxy _levelText;
    public TextBoxProxy _progressText;
    public TextBoxProxy _coinMaxText;
    public ProgressBarControl _levelUpProgress;
    public float _levelMaxYPos;
    public Button _upgradeButton;
    public Action OnSpendUpgradePoint;
    
    private PinataData _data;

    public void Init(PinataData data)
    {
        _data = data;
        _pinataImage.sprite = GameSettings.instance._footprint._pinataSprites[data._rank];
        RefreshData(true);
    }

    private void RefreshData(bool immediate)
    {
        // Any pending level up is applied before the threshold is read, so a stored count already
        // at the threshold shows as the next level.
        _data.CheckForLevelUp();
        var pointsForUpgrade = _data.PointsForUpgrade;
        _coinMaxText.text = "<sprite=0> " + HelperMethods.ConvertToShortNumberNotation(_data.NormalCoinValue);
        // A zero threshold is the top level, so the bar and button are hidden and the level label
        // moves to _levelMaxYPos.
        if (pointsForUpgrade == 0)
        {
            _levelUpProgress.gameObject.SetActive(false);
            _upgradeButton.gameObject.SetActive(false);
            _levelText.text = "Level MAX";
            _levelText.transform.localPosition = new Vector3(_levelText.transform.localPosition.x,
                _levelMaxYPos);
        }
        else
        {
            _levelText.text = "Level " + (_data._upgradeLevel + 1);
            _progressText.text = _data._pointsInCurrentLevel + "/" + pointsForUpgrade;
            _levelUpProgress.SetValue(_data._pointsInCurrentLevel / (float)pointsForUpgrade, immediate);
        }
    }

    void LevelUp()
    {
        _levelUpProgress.SetValue(1f, false);
    }

    public void AddPoint()
    {
        bool gotLevelUp = false;
        if (_data.AddUpgradePoint(out gotLevelUp))
        {
            if (OnSpendUpgradePoint != null)
            {
                OnSpendUpgradePoint();
            }

            if (gotLevelUp)
            {
                // The button stays disabled for the bar's ease time, so the full bar shows before
                // it resets to the new level.
                _upgradeButton.interactable = false;
                LevelUp();
                HelperMethods.CallAfterDelay(() =>
                {
                    RefreshData(false);
                    _upgradeButton.interactable = true;
                }, _levelUpProgress._easeTime);
            }
            else
            {
                RefreshData(false);
            }
        }
    }
}
