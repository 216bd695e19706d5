/*
 * Shows a theme's mastery stars in one of two modes. A lobby card waits for tuning data through
 * the model's loaded callback, while the in-game version sets itself up when the slot machine
 * loads a theme. In game, the model's new-star event only sets a flag. When the slot machine
 * reports that the big-win sequence is done, the stars animate from the last displayed level and
 * count to the model's current ones, and a slider announces the new star. Update hides the slider
 * after fifteen seconds and builds up the inactivity time read by _canBeShownFirstTime.
 */
using System.Collections;
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MasteryStarsView : MonoBehaviour
{
    // finds next mastery star level/star number based on current state of pd (in model)
    // shows a slider on screen informing the user a new mastery star level/star has been reached
    // animate the new mastery star level/stars view

    const float SECONDS_TO_SHOW_SLIDER = 15f;
    public Sprite[] _starsSpritePerLevel;
    public Sprite[] _boxSpritePerLevel;
    public Image[] _starImages;
    public Image _boxImage;
    public GameObject[] _starGetVfx;
    public Transform _starGetSlider;
    public TextMeshProUGUI _starGetSliderText;
    public float _delayBetweenStarAnimations;
    public float _starAnimTime;
    public bool _isLobbyCardVersion;
    public GameObject _uiRoot;

    /// <summary>
    /// Set by the model's new-star event and used after the big-win sequence, so the star animation
    /// waits until that sequence has ended.
    /// </summary>
    bool _gotNewStar;

    string _themeId;

    /// <summary>
    /// The level and star count currently drawn. IncreaseStarsAnimation animates from these values
    /// to the model's values.
    /// </summary>
    int _currentLevel;
    int _currentStars;

    DateTime _timeSliderWasShown;
    bool _sliderActive;
    /// <summary>
    /// True once persisted data exists, the mastery stars are not yet marked as shown, and more
    /// than 600 seconds of inactivity time have built up in Update.
    /// </summary>
    public bool _canBeShownFirstTime
    {
        get
        {
            if (MasteryStarsModel._pd == null)
            {
                return false;
            }
            return !MasteryStarsModel._pd.masteryStarsShown && _timeInactive > _timeInactiveToShow;
        }
    }
    float _timeInactive { get; set; }
    float _timeInactiveToShow
    {
        get
        {
            return 600f;
        }
    }


    public static MasteryStarsView instance;
    void Awake()
    {
        instance = this;
        _uiRoot.SetActive(false);
        // Only the in-game version follows the slot machine. If a theme is already loaded when
        // this object wakes, setup runs at once instead of waiting for OnLoad.
        if (!_isLobbyCardVersion)
        {
            SlotMachine.instance.OnLoad += OnSlotMachineLoaded;
            if (SlotMachine.instance._themeLoaded)
            {
                OnSlotMachineLoaded(SlotMachine.instance._themeConfig);
            }
            MasteryStarsModel._onNewStar += OnNewStar;
        }
    }
    
    void Update()
    {
        if(_sliderActive && _timeSliderWasShown.AddSeconds(SECONDS_TO_SHOW_SLIDER) < DateTime.Now)
        {
            HideSlider();
        }
        // Time builds up only while the stars are not marked as shown, so _timeInactive stops
        // growing after that.
        if(MasteryStarsModel._pd != null && !MasteryStarsModel._pd.masteryStarsShown)
        {
            _timeInactive += Time.deltaTime;
        }
    }

    void OnNewStar()
    {
        _gotNewStar = true;
    }

    void OnMasterStarsDataLoaded()
    {
        SetUpMasterStarsPrefab();
    }

    void OnDestroy()
    {
        MasteryStarsModel._onNewStar -= OnNewStar;
        var m = SlotMachine.instance;
        if(m != null)
        {
            m.OnLoad -= OnSlotMachineLoaded;
        }

        // Only the lobby card registered the loaded callback in SetUpLobbyCardPrefab.
        if (_isLobbyCardVersion)
        {
            MasteryStarsModel.RemoveOnMasterStarsDataLoadedCallback(OnMasterStarsDataLoaded);
        }
    }
    void OnSlotMachineLoaded(SlotMachineThemeConfig themeConfig)
    {
        string themeId = themeConfig._id;
        SetUpInGameMasterStarsPrefab(themeId);
    }
    void onBigWinSequenceDone()
    {
        // The flag is cleared even when the object is inactive, so a missed animation is not
        // replayed after a later big win.
        if(_gotNewStar)
        {
            if(this.gameObject.activeInHierarchy)
            {
                int level = MasteryStarsModel.GetLevelForTheme(_themeId);
                int stars = MasteryStarsModel.GetStarsInLevelForTheme(_themeId);
                StartCoroutine(IncreaseStarsAnimation(level, stars));
                PopStarGetInfoSlider(level, stars);
            }
            _gotNewStar = false;
        }
    }

    void OnSlotMachineDisable()
    {
        // Removes both handlers, including this one, so the next theme load through
        // SetUpInGameMasterStarsPrefab adds them again without duplicates.
        SlotMachine.instance.onBigWinSequenceDone -= onBigWinSequenceDone;
        SlotMachine.instance.OnBeforeDisable -= OnSlotMachineDisable;
    }

    public void OpenMasterStarsWindow()
    {
        UiManager.instance.ShowMasterStarsScreen();
    }

    public void SetThemeId(string id)
    {
        _themeId = id;
    }

    public void SetUpLobbyCardPrefab(string themeId)
    {
        SetThemeId(themeId);
        MasteryStarsModel.AddOnMasterStarsDataLoadedCallback(OnMasterStarsDataLoaded);
    }
    void SetUpInGameMasterStarsPrefab(string themeId)
    {
        SetThemeId(themeId);
        SetUpMasterStarsPrefab();
        SlotMachine.instance.onBigWinSequenceDone += onBigWinSequenceDone;
        SlotMachine.instance.OnBeforeDisable += OnSlotMachineDisable;
    }

    void SetUpMasterStarsPrefab()
    {
        _uiRoot.SetActive(true);
        int level = MasteryStarsModel.GetLevelForTheme(_themeId);
        int stars = MasteryStarsModel.GetStarsInLevelForTheme(_themeId);

        // A lobby card at the start of a level with no stars shows the previous level as full
        // instead. For example, level 2 with 0 stars is drawn as level 1 with 3 stars.
        if (_isLobbyCardVersion && stars == 0 && level > 0)
        {
            level -= 1;
            stars = 3;
        }

        ChangeSpritesForLevel(level);
        for (int i = 0, iMax = _starImages.Length; i < iMax; i++)
        {
            if (i < stars)
            {
                _starImages[i].gameObject.SetActive(true);
            }
            else
            {
                _starImages[i].gameObject.SetActive(false);
            }
        }
        _currentLevel = level;
        _currentStars = stars;
    }

    void PopStarGetInfoSlider(int level, int stars)
    {
        _starGetSlider.gameObject.SetActive(true);
        _starGetSlider.localScale = Vector3.one;
        // Killing the tweens tagged "slider" stops a hide that is still running, whose completion
        // would otherwise deactivate the slider just shown.
        DOTween.Kill("slider");
        // From() makes the slider grow from 0.01 up to the scale of one set just above.
        _starGetSlider.DOScale(0.01f, 0.3f).From().SetId("slider");
        bool completeSet = MasteryStarsModel.IsMaxLevelAndStars(_themeId);
        // Zero stars right after a new star means a new level was entered, so the finished level
        // is the previous one. On the full last level, the current level is the finished one.
        if(stars == 0 || completeSet)
        {
            string levelName = completeSet ? MasteryStarsModel.GetLevelName(level) : MasteryStarsModel.GetLevelName(level - 1);
            _starGetSliderText.text = levelName + " Mastery Completed!";
        }
        else
        {
            _starGetSliderText.text = MasteryStarsModel.GetLevelName(level) + " Star " + stars + " Unlocked!";
        }
        _timeSliderWasShown = DateTime.Now;
        _sliderActive = true;
    }

    public void HideSlider()        // Called by button
    {
        // Shrinks the slider, then deactivates it and restores a scale of one for the next pop.
        _starGetSlider.DOScale(0.01f, 0.3f)
            .OnComplete(() => { _starGetSlider.gameObject.SetActive(false); _starGetSlider.localScale = Vector3.one; }).SetId("slider");
        _sliderActive = false;
    }

    /// <summary>
    /// For each level gained, fills the remaining star slots of the drawn level, clears them,
    /// switches to the next level's sprites and starts again from zero; it then fills up to the new
    /// count. Going from level 0 with 2 of 3 stars to level 1 with 1 star animates star 2, clears
    /// the stars, switches to level 1 sprites and animates star 0.
    /// </summary>
    IEnumerator IncreaseStarsAnimation(int level, int stars)
    {
        if(level > _currentLevel)
        {
            for(int i = 0; i < level - _currentLevel; i++)
            {
                for (int j = _currentStars, jMax = _starImages.Length; j < jMax; j++)
                {
                    AnimateStarIn(j);
                    yield return new WaitForSeconds(_delayBetweenStarAnimations);
                }
                yield return new WaitForSeconds(_delayBetweenStarAnimations);
                ClearStars();
                // _currentLevel is updated only at the end, so the level reached on pass i is
                // _currentLevel + i + 1.
                ChangeSpritesForLevel(_currentLevel + i + 1);
                yield return new WaitForSeconds(_delayBetweenStarAnimations);
                _currentStars = 0;
            }
        }
        for (int i = _currentStars; i < stars; i++)
        {
            AnimateStarIn(i);
            yield return new WaitForSeconds(_delayBetweenStarAnimations);
        }
        _currentLevel = level;
        _currentStars = stars;
    }

    /// <summary>
    /// The effect for a slot is optional. It is turned off before the pop and turned on again when
    /// the scale-in tween completes.
    /// </summary>
    void AnimateStarIn(int index)
    {
        if(index < _starGetVfx.Length && _starGetVfx[index] != null)
        {
            _starGetVfx[index].SetActive(false);
        }
        _starImages[index].gameObject.SetActive(true);
        _starImages[index].rectTransform.DOScale(0.0f, _starAnimTime)
            .From().SetEase(Ease.InCubic).OnComplete(() => 
            {
                if (index < _starGetVfx.Length && _starGetVfx[index] != null)
                {
                    _starGetVfx[index].SetActive(true);
                }
            }
        );
    }

    void ClearStars()
    {
        for(int i = 0, iMax = _starImages.Length; i < iMax; i++)
        {
            _starImages[i].gameObject.SetActive(false);
        }
    }
    void ChangeSpritesForLevel(int level)
    {
        Sprite sprite = _starsSpritePerLevel[level];
        for (int i = 0, iMax = _starImages.Length; i < iMax; i++)
        {
            _starImages[i].sprite = sprite;
        }

        // Box sprites are optional. With an empty or missing array, only the star sprites change.
        if (_boxSpritePerLevel != null && _boxSpritePerLevel.Length > 0)
        {
            _boxImage.sprite = _boxSpritePerLevel[level];
        }
    }
}
