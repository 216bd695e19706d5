/*
 * Drives the in-game quest progress bar. It sizes a fill rect from the quest's progress, switches
 * between a normal look and a "bet too low" look as the bet changes, and slides a bonus-percent
 * panel in and out. Start waits for tuning data, caches the fill's full width and registers for
 * quest start. OnQuestStart then subscribes to quest updates, quest end and bet changes, and
 * OnQuestEnd removes those subscriptions again. The shared fields _currentQuest, _sliderShowing
 * and _doubleXpActive decide whether effects play and whether the bonus panel may hide.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;

public class QuestBar : MonoBehaviour
{
    public GameObject _root;
    public RectTransform _normalBg;
    public RectTransform _progressBarFill;
    public RectTransform _progressBarFillSizeRef;
    public ParticleSystem _progressBarFillFX;
    public ParticleSystem _progressBarFillFXTip;
    public Transform _progressBarFillFxScale;
    public TextBoxProxy _description;
    public GameObject _disabledOverlay;
    public TextBoxProxy _disabledDescription;
    public TextBoxProxy _levelText;
    public float _minFillWidth;
    public TextBoxProxy _debugText;
    [SerializeField]
    private Transform _levelCompletePrefab;
    [SerializeField]
    private Transform _betUpVfxPrefab;
    [SerializeField]
    private Transform _betUpVfxBigPrefab;
    [SerializeField]
    private Transform _betDownVfxPrefab;
    [SerializeField]
    private Transform _betDownVfxBigPrefab;
    public RectTransform _bonusPercentRoot;
    public TextBoxProxy _bonusPercentText;
    public RectTransform _doubleXpRoot;

    /// <summary>
    /// Width of the fill at 100% progress. It is read from the size-reference rect once layout has
    /// run, and read again when the letterbox state changes.
    /// </summary>
    private float _maxFill;
    private Quest _currentQuest;
    /// <summary>
    /// Hidden Y position of the bonus panel; the shown position is 0.
    /// </summary>
    private float _bonusSlideStartY;
    /// <summary>
    /// Bonus level index recorded at the last bet effect or quest start. The next bet effect
    /// compares the current index against it to choose the big or the small prefab.
    /// </summary>
    private int _previousBonusLevel;
    private bool _wasDisabled;
    private bool _sliderShowing;
    /// <summary>
    /// Handle to the pending auto-hide coroutine, kept so that showing the panel again can restart
    /// the timer.
    /// </summary>
    private Coroutine _autoHideCor;
    private bool _doubleXpActive;

    public static QuestBar instance;

    /// <summary>
    /// Last bet-up effect spawned. While it is null (never set, or destroyed), the next effect's
    /// DelayedActivation is triggered immediately.
    /// </summary>
    private Transform _betUpVfx;
    /// <summary>
    /// Bonus expressed as percent above 1x; for example, GetBonusPercent returning 1.25 stores 25.
    /// </summary>
    private double _bonusPercent;

    /// <summary>
    /// Spawns a copy of the template under the same parent and copies its local position. For UI
    /// objects it also copies the rect size, so the copy sits exactly over the template.
    /// </summary>
    public void PlayLevelCompleteFX()
    {
        Transform fx = Instantiate<Transform>(_levelCompletePrefab);
        fx.gameObject.SetActive(true);
        fx.SetParent(_levelCompletePrefab.parent, true);
        fx.localPosition = _levelCompletePrefab.localPosition;
        RectTransform prefabRect = _levelCompletePrefab as RectTransform;
        if (prefabRect != null)
        {
            RectTransform fxRect = fx as RectTransform;
            if (fxRect != null)
            {
                fxRect.sizeDelta = prefabRect.sizeDelta;
            }
        }
    }

    private void OnDisable()
    {
        _wasDisabled = true;
        if (LetterboxWidescreen.IsEnabled)
        {
            LetterboxWidescreen._instance._afterChangeState -= OnLetterboxEnable;
        }
    }

    private void OnEnable()
    {
        if (_wasDisabled)
        {
            // Forces a layout pass after re-enabling, so rect sizes read afterwards are current.
            Canvas.ForceUpdateCanvases();
        }
        if (LetterboxWidescreen.IsEnabled)
        {
            LetterboxWidescreen._instance._afterChangeState += OnLetterboxEnable;
        }
    }

    private void OnLetterboxEnable(bool state)
    {
        // A letterbox change resizes the layout, so the reference width is re-read and the fill is
        // redrawn against it.
        _maxFill = _progressBarFillSizeRef.rect.width;
        if (_currentQuest != null)
        {
            UpdateProgress(_currentQuest);
        }
    }

    public void PlayBetUpFx()
    {
        // Bet effects are skipped while the round9 flag is set, while the panel is hidden, or when
        // there is no real quest.
        if (QuestManager.instance._round9 || !_sliderShowing || _currentQuest == null || _currentQuest._type == Quest.Type.None)
        {
            return;
        }
        // Example: a bonus level going from 2 to 3 picks the big prefab. A further bet change
        // while still at 3 picks the small one, because the level is recorded on the next line.
        Transform prefab = QuestManager.instance._bonusProgressLevelIndex > _previousBonusLevel ? _betUpVfxBigPrefab : _betUpVfxPrefab;
        _previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;
        Transform fx = Instantiate(prefab, prefab.position, prefab.rotation);
        fx.gameObject.SetActive(true);
        fx.SetParent(prefab.parent, true);
        fx.localScale = prefab.localScale;
        if (_betUpVfx == null)
        {
            DelayedActivation activation = fx.GetComponent<DelayedActivation>();
            if (activation != null)
            {
                activation.Activate();
            }
        }
        _betUpVfx = fx;
    }

    public void PlayBetDownFx()
    {
        if (QuestManager.instance._round9 || !_sliderShowing || _currentQuest == null || _currentQuest._type == Quest.Type.None)
        {
            return;
        }
        // Mirror of the bet-up case: only a drop to a lower bonus level picks the big prefab.
        Transform prefab = QuestManager.instance._bonusProgressLevelIndex < _previousBonusLevel ? _betDownVfxBigPrefab : _betDownVfxPrefab;
        _previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;
        Transform fx = Instantiate(prefab, prefab.position, prefab.rotation);
        fx.gameObject.SetActive(true);
        fx.SetParent(prefab.parent, true);
        fx.localScale = prefab.localScale;
    }

    private void Start()
    {
        instance = this;
        // The bar stays hidden until a quest start turns it on.
        _root.SetActive(false);
        StartCoroutine(WaitForLoaded());
    }

    private IEnumerator WaitForLoaded()
    {
        // Waits for tuning data, then one more frame so layout has sized the reference rect before
        // its width is read.
        while (TuningDataManager._data == null)
        {
            yield return null;
        }
        yield return null;
        _maxFill = _progressBarFillSizeRef.rect.width;
        _bonusSlideStartY = 60f;
        _bonusPercentRoot.anchoredPosition = new Vector2(_bonusPercentRoot.anchoredPosition.x, _bonusSlideStartY);
        _previousBonusLevel = -1;
        // Handlers are registered here, after loading, so they only run once tuning data exists.
        QuestManager.instance.AddStartCallback(OnQuestStart);
        OptionsScreenDebugButtons.AddAdminUiStatusCallback(SetAdminUiActive);
        UiManager.instance._onLobbyShow += OnLobbyShow;
        PromoAction.OnPassiveActionsUpdated += HandleDoubleXp;
    }

    private void OnDestroy()
    {
        QuestManager.instance.OnQuestStart -= OnQuestStart;
        OptionsScreenDebugButtons.RemoveAdminUiStatusCallback(SetAdminUiActive);
        UiManager.instance._onLobbyShow -= OnLobbyShow;
        PromoAction.OnPassiveActionsUpdated -= HandleDoubleXp;
    }

    private void OnQuestEnd(Quest quest)
    {
        // Detaches the per-quest handlers; OnQuestStart attaches them again for the next quest.
        _currentQuest = null;
        QuestManager.instance.OnQuestUpdate -= UpdateProgress;
        QuestManager.instance.OnQuestEnd -= OnQuestEnd;
        SlotMachine.instance.OnBetAmountChange -= OnBetAmountChange;
        if (!_doubleXpActive)
        {
            _bonusPercentRoot.DOAnchorPosY(_bonusSlideStartY, 0.5f);
        }
    }

    private void OnQuestStart(Quest quest)
    {
        if (quest._type == Quest.Type.None)
        {
            _root.SetActive(false);
        }
        else
        {
            // In the scatter flow the bar is shown only inside the slot machine.
            _root.SetActive(UiManager.instance.InSlotMachine || !QuestManager.instance._scatterFlow);
            _currentQuest = quest;
            // Text for the disabled overlay, which appears when the bet is below the quest's
            // required amount.
            _disabledDescription.text = string.Format("Bet {0} or higher to continue", HelperMethods.ConvertToShortNumberNotation(_currentQuest.GetBetAmount(), true));
            _levelText.text = _currentQuest._level.ToString("N0");
            _previousBonusLevel = QuestManager.instance._bonusProgressLevelIndex;
            QuestManager.instance.OnQuestUpdate += UpdateProgress;
            QuestManager.instance.OnQuestEnd += OnQuestEnd;
            SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;
            // Order matters: the fill is drawn first, then the double-XP state is settled, then
            // the current bet sets the enabled look and the slider.
            UpdateProgress(_currentQuest);
            HandleDoubleXp();
            OnBetAmountChange(SlotMachine.instance._model._currentBetAmount);
            if (!SlotMachine.instance.isActiveAndEnabled)
            {
                SetEnabled(true);
            }
        }
    }

    private void OnLobbyShow()
    {
        if (QuestManager.instance._scatterFlow)
        {
            _root.SetActive(false);
        }
        HandleDoubleXp();
    }

    private void SetAdminUiActive(bool active)
    {
        _debugText.gameObject.SetActive(active);
        if (_currentQuest != null)
        {
            _debugText.text = _currentQuest.GetDebugText();
        }
    }

    /// <summary>
    /// Acts only inside the slot machine. If the reels are spinning or ending a spin,
    /// SpinReels(true) is called first. If UiManager accepts this method as a cached click, nothing
    /// more happens now. Otherwise the overview opens for an unfinished, real quest.
    /// </summary>
    public void OpenOverviewWindow()
    {
        if (UiManager.instance.InSlotMachine)
        {
            if (SlotMachine.instance.IsSpinningOrEndOfSpin)
            {
                SlotMachine.instance.SpinReels(true);
            }
            if (UiManager.instance.CacheSlotMachineButtonClick(OpenOverviewWindow))
            {
                FC.Debug.Log("Cached button click, quest overview window");
                return;
            }
            Quest quest = QuestManager.instance.GetCurrentQuest();
            if (quest._type != Quest.Type.None && !quest.IsComplete())
            {
                QuestManager.instance.ShowQuestOverview();
            }
        }
    }

    private void UpdateProgress(Quest quest)
    {
        // The fill width runs from _minFillWidth to _maxFill. Example: min 20, max 420 and percent
        // 0.5 give 20 + 0.5 × 400 = 220.
        float percent = (float)quest.GetProgressPercent(true);
        Vector2 targetSize = new Vector2(_minFillWidth + percent * (_maxFill - _minFillWidth), _progressBarFill.sizeDelta.y);
        // Particles play only when the bar grows, not when it shrinks or stays the same.
        bool animateFX = !Mathf.Approximately(targetSize.x, _progressBarFill.sizeDelta.x) && targetSize.x > _progressBarFill.sizeDelta.x;
        _progressBarFill.DOSizeDelta(targetSize, 0.25f)
            .OnStart(() =>
            {
                // The FX container is stretched horizontally to the progress fraction, so the
                // particles cover only the filled part.
                _progressBarFillFxScale.localScale = new Vector3(percent, 1f, 1f);
                if (animateFX)
                {
                    if (_progressBarFillFX != null)
                    {
                        _progressBarFillFX.Play(true);
                    }
                    _progressBarFillFXTip.Play(true);
                }
            })
            .OnComplete(() =>
            {
                if (animateFX)
                {
                    if (_progressBarFillFX != null)
                    {
                        _progressBarFillFX.Stop(true);
                    }
                    _progressBarFillFXTip.Stop(true);
                }
            })
            .SetEase(Ease.InOutQuad);

        string description = string.Empty;
        // Inside the slot machine the quest's own progress text is used. Elsewhere the percent is
        // formatted with P2, for example 0.4567 shows as 45.67% in en-US.
        description = UiManager.instance.InSlotMachine ? quest.GetProgressText() : string.Format("{0:P2} Complete", quest.GetProgressPercent(false));
        _description.text = description;
        // Outside the slot machine the bonus panel is tweened to its hidden position unless double
        // XP is active.
        if (!_doubleXpActive && !UiManager.instance.InSlotMachine)
        {
            _bonusPercentRoot.DOAnchorPosY(_bonusSlideStartY, 0.5f);
        }
        if (OptionsScreenDebugButtons._showAdminUI)
        {
            _debugText.text = quest.GetDebugText();
        }
    }

    private void OnBetAmountChange(double betAmount)
    {
        if (_currentQuest != null)
        {
            // The bar's enabled or disabled look follows whether the current bet qualifies for the
            // quest.
            bool validBet = _currentQuest.IsValidBet(betAmount);
            SetEnabled(validBet);
            if (UiManager.instance.InSlotMachine)
            {
                // Example: a bonus multiplier of 1.5 gives 50, shown as "+50% Quest Progress!".
                // The slider appears only for a valid bet with a positive bonus.
                _bonusPercent = (QuestManager.instance.GetBonusPercent() - 1d) * 100d;
                SetSliderVisible(validBet && _bonusPercent > 0d);
                if (validBet)
                {
                    _bonusPercentText.text = string.Format("+{0:N0}% Quest Progress!", _bonusPercent);
                    _description.text = _currentQuest.GetProgressText();
                }
                HandleDoubleXp();
            }
        }
    }

    /// <summary>
    /// The buff counts as active when its modifier is above 1. When the state changes, progress is
    /// redrawn and the slider is shown or hidden. When the state is unchanged and inactive, the
    /// method returns early, so the badge and text update only while the buff is on or just after
    /// it turns off.
    /// </summary>
    private void HandleDoubleXp()
    {
        bool active = PromoAction.GetPassiveBuffMod(PromoAction.GiftType.QuestExp) > 1d;
        if (active != _doubleXpActive)
        {
            _doubleXpActive = active;
            if (_currentQuest != null)
            {
                UpdateProgress(_currentQuest);
            }
            // _doubleXpActive is updated before this call, so turning the buff off lets
            // SetSliderVisible hide the panel.
            SetSliderVisible(_doubleXpActive);
        }
        else if (!_doubleXpActive)
        {
            return;
        }
        _doubleXpRoot.gameObject.SetActive(_doubleXpActive);
        if (_bonusPercent == 0d || !UiManager.instance.InSlotMachine)
        {
            _bonusPercentText.text = "Double XP Active!";
        }
    }

    private IEnumerator AutoHideCor(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        // The handle is cleared before hiding, so SetSliderVisible does not try to stop the
        // coroutine that is calling it.
        _autoHideCor = null;
        SetSliderVisible(false);
    }

    private void SetSliderVisible(bool show)
    {
        // While double XP is active the panel cannot be hidden, and this includes the auto-hide
        // timer.
        if (!show && _doubleXpActive)
        {
            return;
        }
        _sliderShowing = show;
        _bonusPercentRoot.DOAnchorPosY(_sliderShowing ? 0f : _bonusSlideStartY, 0.5f);
        // Any pending timer is cancelled, and each show starts a fresh 10 second timer, so
        // repeated shows extend the visible time.
        if (_autoHideCor != null)
        {
            StopCoroutine(_autoHideCor);
            _autoHideCor = null;
        }
        if (_sliderShowing)
        {
            _autoHideCor = StartCoroutine(AutoHideCor(10f));
        }
    }

    /// <summary>
    /// A valid bet shows the description and the normal background. An invalid bet shows the
    /// overlay instead.
    /// </summary>
    private void SetEnabled(bool enable)
    {
        _description.gameObject.SetActive(enable);
        _normalBg.gameObject.SetActive(enable);
        _disabledOverlay.SetActive(!enable);
    }

    /// <summary>
    /// Editor context-menu helper. It tweens the panel to its current shown or hidden position and
    /// fills both texts with placeholder strings.
    /// </summary>
    [ContextMenu("Show Slider")]
    private void ShowSlider()
    {
        _bonusPercentRoot.DOAnchorPosY(_sliderShowing ? 0f : _bonusSlideStartY, 0.5f);
        _bonusPercentText.text = "test";
        _description.text = "test";
    }
}
