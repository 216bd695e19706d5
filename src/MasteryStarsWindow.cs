/*
 * Fills the full-screen mastery window for the slot machine's current theme. Start writes the
 * theme name, puts the level name into the %LEVEL% placeholders, fills in the star thresholds and
 * the win record, then reports loading as done. AfterShow pops in the earned stars one after
 * another, and Hide stops any star tweens still running.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MasteryStarsWindow : FullScreenWindow
{
    const string LEVEL_NAME_STRING = "%LEVEL%";
    const string STAR_TWEEN_ID = "star tweens";

    public TextMeshProUGUI _themeNameText;
    public TextMeshProUGUI _masterLevelText;
    public TextMeshProUGUI _masterLevelCompletedText;
    public TMPro.InlineGraphicManager _masterLevelCompletedInlineGraphicManager;
    public Image[] _starImages;
    public GameObject[] _vfxPerStar;
    public TextMeshProUGUI[] _winAmountTexts;
    public GameObject _noWinYetText;
    public GameObject _winRecordTexts;
    public float _delayBetweenAnimations;
    public float _animTime;
    public Sprite[] _starsSpritePerLevel;
    public Color[] _textColorForLevel;
    public TMPro.SpriteAsset[] _spriteAssetsPerLevel;
    public TextMeshProUGUI _winRecordText;

    string _theme;
    int _masteryStarsLevel;
    public override void Start()
    {
        _theme = SlotMachine.instance._themeId;
        _masteryStarsLevel = MasteryStarsModel.GetLevelForTheme(_theme);
        _themeNameText.text = SlotMachine.instance._themeConfig._name;
        _masterLevelText.text = _masterLevelText.text.Replace(LEVEL_NAME_STRING,
            MasteryStarsModel.GetLevelName(_masteryStarsLevel));
        
        // Level 0 has no finished level to name, so the completed line is hidden. On the full last
        // level, the current level is the finished one and uses the last sprite asset; otherwise
        // the finished level is the one before the current level.
        if(_masteryStarsLevel > 0)
        {
            if(MasteryStarsModel.IsMaxLevelAndStars(_theme))
            {
                _masterLevelCompletedInlineGraphicManager.spriteAsset = _spriteAssetsPerLevel[_spriteAssetsPerLevel.Length - 1];
                _masterLevelCompletedText.text = _masterLevelCompletedText.text.Replace(LEVEL_NAME_STRING,
                    MasteryStarsModel.GetLevelName(_masteryStarsLevel));
            }
            else
            {
                _masterLevelCompletedInlineGraphicManager.spriteAsset = _spriteAssetsPerLevel[_masteryStarsLevel - 1];
                _masterLevelCompletedText.text = _masterLevelCompletedText.text.Replace(LEVEL_NAME_STRING,
                    MasteryStarsModel.GetLevelName(_masteryStarsLevel - 1));
            }
        }
        else
        {
            _masterLevelCompletedText.gameObject.SetActive(false);
        }

        // Each win text takes the threshold at its own index, so the level needs at least as many
        // thresholds as there are texts.
        double[] amounts = MasteryStarsModel.GetWinAmountsForLevel(_masteryStarsLevel);

        for (int i = 0, iMax = _winAmountTexts.Length; i < iMax; i++)
        {
            _winAmountTexts[i].text = HelperMethods.ConvertToShortNumberNotation(amounts[i], false);
        }

        double highestWin = MasteryStarsModel.GetHighestWinForTheme(_theme);
        if (highestWin > 0)
        {
            _noWinYetText.SetActive(false);
            _winRecordTexts.SetActive(true);
            _winRecordText.text = highestWin.ToString("N0");
        }
        else
        {
            _noWinYetText.SetActive(true);
            _winRecordTexts.SetActive(false);
        }
        
        base.Start();
        DoneLoading();
    }

    protected override void AfterShow()
    {
        int stars = MasteryStarsModel.GetStarsInLevelForTheme(_theme);
        Sprite sprite = _starsSpritePerLevel[_masteryStarsLevel];
        // Star i starts after i times the delay, so with a delay of 0.2 the third star begins at
        // 0.4 seconds.
        for (int i = 0; i < stars; i++)
        {
            _starImages[i].sprite = sprite;
            _starImages[i].gameObject.SetActive(true);
            // The lambda needs its own copy of the index because the for-loop variable is shared
            // across iterations.
            int starIndex = i;
            _starImages[i].rectTransform.DOScale(0.0f, _animTime).From()
                .SetId(STAR_TWEEN_ID).SetDelay(i * _delayBetweenAnimations).SetEase(Ease.InCubic).OnComplete(()=>
                {
                    _vfxPerStar[starIndex].SetActive(true);
                });
        }
        base.AfterShow();
    }

    public override void Hide()
    {
        // Killing the star tweens stops their completion callbacks from turning on effects after
        // the window is hidden.
        DOTween.Kill(STAR_TWEEN_ID);
        base.Hide();
    }
}
