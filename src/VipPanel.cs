/*
 * Fills a VIP status panel from the VIP model and per-level footprint settings: badge and banner
 * sprites, level name, coin bonus, a points progress bar, and the bonus percentages of the current
 * and next level. Most UI references are null-checked and skipped when unassigned. Start caches
 * the bar's full width before the first, unanimated refresh; later callers pass true to animate
 * the bar and pulse the level display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VipPanel : MonoBehaviour
{
    public Transform _vipRoot;
    public TextBoxProxy _vipLevelText;
    public TextBoxProxy _vipBonusText;
    public TextBoxProxy _vipPointsText;
    public RectTransform _vipProgressBar;
    public Image _badge;
    public Image _storeBannerLeft;  // same as _storeBannerRight (see below)
    public Image _storeBannerRight; // same as _storeBannerLeft

    public TextBoxProxy _currentVipCoinPercent;
    public TextBoxProxy _currentVipPointPercent;
    public TextBoxProxy _currentVipDailyBonusPercent;

    public TextBoxProxy _nextVipCoinPercent;
    public TextBoxProxy _nextVipPointPercent;
    public TextBoxProxy _nextVipDailyBonusPercent;

    private float _vipBarWidthMax;

    // Start
    private void Start()
    {
        if (_vipProgressBar != null)
        {
            // The authored bar width becomes the full-progress width, so it has to be read before
            // any refresh resizes the bar.
            _vipBarWidthMax = _vipProgressBar.sizeDelta.x;
        }

        SetUpVipArea(false);
    }

    public void SetUpVipArea(bool animated)
    {
        VipManagerModel vip = Brain.instance._vipManagerModel;

        // vip badge

        PrefabFootprintConfig footprint = GameSettings.instance._footprint;
        PrefabFootprintConfig.VipLevelSettings vipSettings = footprint._vipLevelSettings[vip.GetCurrentLevel()];

        if (_badge != null)
        {
            _badge.sprite = vipSettings._badge;
        }

        if (_storeBannerLeft != null)
        {
            _storeBannerLeft.sprite = _storeBannerRight.sprite = vipSettings._storeBanner;
        }

        // vip level progress

        if (_vipLevelText != null)
        {
            _vipLevelText.text = vip.GetCurrentVipLevelName();
        }

        float coinpackPower = vip.GetCurrentCoinPackageMultiplier();

        if (_vipBonusText != null)
        {
            // The multiplier is a fraction, so 0.25 shows as +25% Coin Bonus; N0 drops the
            // decimals.
            _vipBonusText.text = string.Format("+{0:N0}% Coin Bonus", coinpackPower * 100);
        }

        // Progress uses cumulative totals: with 1000 points from earlier levels, 250 in this level
        // and 500 needed for it, the bar shows 1250/1500, about 0.83 of its width.
        int pointsPreviousLevels = vip.GetTotalPointsFromAllPreviousLevels(vip.GetCurrentLevel());
        int currentPointTotal = pointsPreviousLevels + vip.GetCurrentPointsForLevel();
        int pointsForNextLevel = pointsPreviousLevels + vip.GetPointsForNextLevel();
        float vipPercent = currentPointTotal / (float)pointsForNextLevel;

        if (_vipProgressBar != null)
        {
            // Clamping keeps the width between zero and the full bar even if points exceed the
            // threshold.
            Vector2 newSize = new Vector2(Mathf.Clamp(vipPercent * _vipBarWidthMax, 0, _vipBarWidthMax), _vipProgressBar.sizeDelta.y);

            if (animated)
            {
                // The root pulse starts after a one second delay while the level text pulses at
                // once; each grows and returns through two yoyo loops.
                _vipRoot.DOScale(1.5f, .2f).SetLoops(2, LoopType.Yoyo).SetDelay(1);
                _vipLevelText.transform.DOScale(1.2f, .2f).SetLoops(2, LoopType.Yoyo);

                // A shrink is treated as a rollover: the bar first fills to full, then restarts
                // from zero and grows to the new width.
                if (_vipProgressBar.sizeDelta.x > newSize.x)
                {
                    _vipProgressBar.DOSizeDelta(new Vector2(_vipBarWidthMax, _vipProgressBar.sizeDelta.y), .7f).OnComplete(
                        () =>
                            {
                                _vipProgressBar.sizeDelta = new Vector2(0, _vipProgressBar.sizeDelta.y);
                                _vipProgressBar.DOSizeDelta(newSize, .7f);
                            });
                }
                else
                {
                    _vipProgressBar.DOSizeDelta(newSize, .7f);
                }
            }
            else
            {
                _vipProgressBar.sizeDelta = newSize;
            }
        }

        if (_vipPointsText != null)
        {
            _vipPointsText.text = currentPointTotal + "/" + pointsForNextLevel;
        }

        // manage the old vip level vs next vip level

        var vipManger = Brain.instance._vipManagerModel;
        int currentLevel = vipManger.GetCurrentLevel();
        VipLevelInfo curLevel = vipManger._vipLevels[currentLevel];

        if (_currentVipCoinPercent != null)
        {
            _currentVipCoinPercent.text = "+" + curLevel.GetCoinMultiplierText();
        }
        if (_currentVipPointPercent != null)
        {
            _currentVipPointPercent.text = "+" + curLevel.GetVipMultiplierText();
        }
        if (_currentVipDailyBonusPercent != null)
        {
            _currentVipDailyBonusPercent.text = "+" + curLevel.GetDailyBonusMultiplierText();
        }

        // Next-level texts are written only when a higher level exists; at the top level they keep
        // whatever they last showed.
        if ((currentLevel + 1) < vipManger._vipLevels.Length)
        {
            VipLevelInfo nextLevel = vipManger._vipLevels[currentLevel + 1];
            if (_nextVipCoinPercent != null)
            {
                _nextVipCoinPercent.text = "+" + nextLevel.GetCoinMultiplierText();
            }
            if (_nextVipPointPercent != null)
            {
                _nextVipPointPercent.text = "+" + nextLevel.GetVipMultiplierText();
            }
            if (_nextVipDailyBonusPercent != null)
            {
                _nextVipDailyBonusPercent.text = "+" + nextLevel.GetDailyBonusMultiplierText();
            }
        }
    }
}
