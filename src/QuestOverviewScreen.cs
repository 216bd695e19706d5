/*
 * Shows the upcoming quest before it starts, with a level timeline, layout details for the
 * difficulty mode, optional bet buttons and a confirm popup for changing difficulty. Init fills
 * the timeline and starts SetupForVariant. That coroutine waits until AnimStarted sets
 * _animStarted, either from the animation or directly on the non-animated path, before it switches
 * panels. Closing goes through OnCloseClick, which may tween the description toward the quest bar,
 * then TryHide. OnAfterHide then starts _nextQuest and restores the slot UI alpha, so Init has to
 * run before the window hides.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QuestOverviewScreen : WindowV2, IRequireQuestManager, IRequireSlotMachine, IRequireUiManager
{
    /// <summary>
    /// One timeline slot: _root is toggled to show or hide it, and _level shows its level number.
    /// </summary>
    [Serializable]
    public class LevelButton
    {
        public Transform _root;
        public TextBoxProxy _level;
    }

    [SerializeField]
    private GenericAnimation _animator;

    [SerializeField]
    private CanvasGroup _levelsAlpha;

    [SerializeField]
    private LevelButton _prevPrevLevel;

    [SerializeField]
    private LevelButton _prevLevel;

    [SerializeField]
    private LevelButton _currLevel;

    [SerializeField]
    private LevelButton _nextLevel;

    [SerializeField]
    private QuestSelect _questSelect;

    [SerializeField]
    private QuestSelectBets _questSelectBets;

    [SerializeField]
    private GameObject _confirmPopupRoot;

    [SerializeField]
    private TextBoxProxy _confirmPopupText;

    [SerializeField]
    private TextBoxProxy _questDescription;

    [SerializeField]
    private GameObject _singleInfo, _multiRowChests, _multiRowBonusPercent;
    [SerializeField]
    private TextBoxProxy _questDescriptionMultiRow;

    [SerializeField]
    [Header("Single Difficulty")]
    private TextBoxProxy _title;
    [SerializeField]
    private TextBoxProxy _questDescription2;
    [SerializeField]
    private TextBoxProxy _minBet;
    [SerializeField]
    private GameObject _dividerImage;
    [SerializeField]
    private GameObject _betButtons;
    [SerializeField]
    private GameObject _overlayButton;
    [SerializeField]
    private Image _symbolImage;
    [SerializeField]
    private GameObject _freeMaxBetImage;

    /// <summary>
    /// _nextQuest is shown here and started in OnAfterHide, _animated selects the tweened close,
    /// _closing blocks repeated close clicks, and _multiRow selects the bonus-percent layout over
    /// the single info panel.
    /// </summary>
    private Quest _nextQuest;
    private bool _animated;
    /// <summary>
    /// Stored by ShowConfirmPopup and run at most once, by HideConfirmPopup(true).
    /// </summary>
    private System.Action _onPopupConfirm;
    private bool _closing;
    private bool _multiRow;

    public SlotMachine _slotMachine { get; set; }
    public QuestManager _questManager { get; set; }
    public UiManager _uiManager { get; set; }

    /// <summary>
    /// Assigns the manager references and _nextQuest that SetupForVariant, the buttons and
    /// OnAfterHide all use later.
    /// </summary>
    public void Init(Quest quest, bool onLevelUp)
    {
        _slotMachine = SlotMachine.instance;
        _questManager = QuestManager.instance;
        _uiManager = UiManager.instance;
        _animator._animator.SetBool("SingleDifficulty", _questManager._singleDifficulty);

        _animated = onLevelUp;

        _nextQuest = quest;
        _currLevel._level.text = quest._level.ToString("N0");

        // hide prev levels for levels 1 and 2
        if (quest._level == 1)
        {
            FCUtils.SafeSetStatus(_prevLevel._root, false);
            FCUtils.SafeSetStatus(_prevPrevLevel._root, false);
        }

        if (quest._level == 2)
        {
            FCUtils.SafeSetStatus(_prevPrevLevel._root, false);
        }

        // setting upcoming levels in the timeline
        _nextLevel._level.text = (quest._level + 1).ToString("N0");
        // For example, level 5 shows 3, 4, 5, 6; at levels 1 and 2 the values 0 or -1 are written
        // to roots hidden above.
        _prevLevel._level.text = (quest._level - 1).ToString("N0");
        _prevPrevLevel._level.text = (quest._level - 2).ToString("N0");

        // The coroutine fills text at once but pauses before showing panels until _animStarted is
        // set.
        StartCoroutine(SetupForVariant(onLevelUp));

        // On level-up the animation plays, and the coroutine stays paused until the animation
        // reaches AnimStarted.
        if (_animated)
        {
            _animator.Play();

            UiManager.instance
                .AddBlackLayer(UiManager.BlackLayer.Style.Textured, 0f, 0f, 1f);
        }
        else
        {
            // Without animation, the neighbouring levels are hidden, the animator skips ahead, and
            // AnimStarted is called directly so the coroutine can continue while the root fades in
            // over .3 seconds.
            _animator._animator.enabled = true;

            FCUtils.SafeSetStatus(_nextLevel._root, false);
            FCUtils.SafeSetStatus(_prevLevel._root, false);
            FCUtils.SafeSetStatus(_prevPrevLevel._root, false);

            UiManager.instance
                .AddBlackLayer(UiManager.BlackLayer.Style.Textured, .2f, 0f, 1f);

            _animator._animator.SetTrigger("Skip");
            AnimStarted();
            _rootCg.DOFade(1f, .3f);

            if (_questManager._singleDifficulty)
            {
                _title.text = "CURRENT QUEST";
                _title.Size = 72;
            }

        }
    }

    // called by animation
    private bool _animStarted;
    public void AnimStarted() {
        _animStarted = true;
    }

    /// <summary>
    /// All three layout panels start hidden. Single-difficulty mode fills its text right away, and
    /// multi-difficulty mode defers everything until the animation starts.
    /// </summary>
    private IEnumerator SetupForVariant(bool onLevelUp)
    {
        _singleInfo.SetActive(false);
        _multiRowBonusPercent.SetActive(false);
        _multiRowChests.SetActive(false);

        if (_questManager._singleDifficulty)
        {
            _questDescription2.text = _nextQuest.GetInstructionsText();
            if (_questManager._scatterFlow)
            {
                _minBet.gameObject.SetActive(false);
                _dividerImage.SetActive(false);
            }
            else
            {
                _minBet.text = $"Requires bets of {HelperMethods.ConvertToShortNumberNotation(_nextQuest.GetMinBet())} or higher";
            }
            // For example, a quest minimum of 1000 with a current bet of 500 and small bets
            // disabled gives underBet true, which shows the bet buttons instead of the overlay
            // button.
            var underBet = !BetAmountManager._smallBetsEnabled &&  // small bets disabled
                SlotMachine.instance._model._currentBetAmount < _nextQuest.GetMinBet();  // current bet is less than the bet required by quest

            _betButtons.SetActive(underBet);
            _overlayButton.SetActive(!underBet);

            var symbol = _nextQuest.GetSymbolSprite();
            if (symbol != null)
            {
                _symbolImage.sprite = symbol;
                _symbolImage.gameObject.SetActive(true);
            }

            if (_nextQuest._type == Quest.Type.FreeMaxBet)
            {
                _freeMaxBetImage.SetActive(true);
            }

            // Overrides the SingleDifficulty flag set in Init. MaxBet quests always use the
            // multi-row layout. Otherwise multi-row needs bonus percent, more than one bonus level
            // and bonus progress level 0, unless _noBetUpsell is set, in which case _multiRow
            // keeps its value.
            if(_questManager._round5Ian)
            {

                _questSelectBets.Init(_nextQuest, this);
                if (_nextQuest._type == Quest.Type.MaxBet)
                    _multiRow = true;

                else if (!BetAmountManager._noBetUpsell)
                    _multiRow = _nextQuest.ShouldApplyBonusPercent() && _questManager.NumBonusLevelsAvailable(_nextQuest) > 1 && _questManager.GetBonusProgressLevelForQuest(_nextQuest) == 0;
                _animator._animator.SetBool("SingleDifficulty", !_multiRow);
                if(!_multiRow)
                    _questDescription2.text = _nextQuest.GetInstructionsText();

            }
            while (!_animStarted)//Wait for the animation to start before changing anything
                yield return 1;
            // Exactly one of the single info and bonus-percent panels ends up visible.
            _singleInfo.SetActive(!_multiRow);
            _multiRowBonusPercent.SetActive(_multiRow);

        }
        else
        {
            while (!_animStarted)//Wait for the animation to start before changing anything
                yield return 1;
            _multiRowChests.SetActive(true);
            _questSelect.Init(_nextQuest, this);            
        }

    }

    /// <summary>
    /// Raises the bet to the quest minimum and closes, keeping the animated close if one was set.
    /// </summary>
    public void IncreaseBetButton()
    {
        SlotMachine.instance.SetBetIndexByAmount(_nextQuest.GetMinBet());
        OnCloseClick();
    }

    /// <summary>
    /// Clearing _animated makes OnCloseClick hide at once, without the description tween.
    /// </summary>
    public void KeepBetButton()
    {
        _animated = false;
        OnCloseClick();
    }

    public void ShowConfirmPopup(Action onConfirm)
    {
        _onPopupConfirm = onConfirm;
        _confirmPopupText.text =
            $"You are playing on {_nextQuest.GetDifficultyText()}.\nChanging difficulty resets current progress!";
        _confirmPopupRoot.SetActive(true);
    }

    /// <summary>
    /// Cancelling leaves the stored callback in place, so a later confirm still runs it.
    /// </summary>
    public void HideConfirmPopup(bool confirm)
    {
        _confirmPopupRoot.SetActive(false);
        if (confirm && _onPopupConfirm != null)
        {
            _onPopupConfirm();
            _onPopupConfirm = null;
        }
    }

    /// <summary>
    /// Hides the slot machine UI at once while this screen shows; OnAfterHide brings it back.
    /// </summary>
    protected override void OnBeforeShow()
    {
        _slotMachine = SlotMachine.instance;
        _slotMachine._uiManagerSlotMachine.SetUIAlpha(0f, 0f);
    }

    /// <summary>
    /// The quest starts only once the window is fully hidden, whichever close path was taken.
    /// </summary>
    protected override void OnAfterHide()
    {
        UiManager.instance.RemoveBlackLayer(.4f, 0f);
        _questManager.StartNewQuest(_nextQuest);
        _slotMachine._uiManagerSlotMachine.SetUIAlpha(1f, .5f);
    }

    public void OnCloseClick()
    {
        // Nothing here resets _closing, so later clicks are ignored once closing has begun.
        if (_closing) return;
        _closing = true;

        if (_animated)
        {
            _closing = true;
            TweenCallback mov = () =>
            {
                TryHide();
                QuestBar.instance.PlayLevelCompleteFX();
            };
            Vector3 pos = QuestBar.instance._description.transform.position + new Vector3(0f,0f,0f);

            // Picks the description text visible in the current layout: _questDescription in
            // multi-difficulty mode, otherwise the multi-row or single text.
            var descText = QuestManager.instance._singleDifficulty ? 
                _multiRow ? _questDescriptionMultiRow : _questDescription2
                : _questDescription;

            // The text moves to the quest bar in .5 s while shrinking to .5 scale, then pulses to
            // .7 and back to .5. After about .8 s in all, the callback hides the window and plays
            // the quest bar effect.
            DOTween.Sequence()
                .Append(descText.transform.DOMove(pos, .5f))
                .Insert(0f, descText.transform.DOScale(.5f, .5f).SetEase(Ease.InQuint))
                .Append(descText.transform.DOScale(.7f, .2f))
                .Append(descText.transform.DOScale(.5f, .1f))
                .OnComplete(mov);
        }
        else
        {
            TryHide();
        }
    }
}
