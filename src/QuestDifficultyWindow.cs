/*
 * Lets the player choose the difficulty (star index) of the current quest level. Start fills one
 * row per difficulty with its bet amount and marks it locked, selected or selectable. Clicks only
 * change _selectedStarIndex, sometimes after a confirm popup. OnBeforeHide applies the choice when
 * the window hides, by setting the star index and restarting the quest.
 */
using UnityEngine;

public class QuestDifficultyWindow : WindowV2
{
    public QuestInfo[] _questInfo;
    public GameObject _confirmPopup;
    public GameObject _rewardPopup;
    public TextBoxProxy _rewardTitle;
    public QuestChestInfo.View _rewardInfo;
    public TextBoxProxy _unlock2;
    public TextBoxProxy _unlock3;

    private System.Action _onConfirm;
    private int _selectedStarIndex;

    private void Start()
    {
        _confirmPopup.SetActive(false);
        _rewardPopup.SetActive(false);
        Quest quest = QuestManager.instance.GetCurrentQuest();
        _selectedStarIndex = quest._starIndex;
        int maxStars = QuestManager.instance.GetMaxStarsForLevel(quest._level);
        for (int i = 0; i < _questInfo.Length; i++)
        {
            QuestInfo info = _questInfo[i];
            info._diffictultyText.text = Quest.GetDifficultyText(i);
            info._betText.text = quest.GetBetAmount(i).ToString("N0");
            // Rows past the level's star limit are locked; for example, with maxStars 2 the third
            // row (index 2) is locked.
            info.SetState(i + 1 > maxStars ? QuestInfo.State.Locked : quest._starIndex == i ? QuestInfo.State.Selected : QuestInfo.State.Selectable);
        }
        string unlockFormat = "Unlock at Level {0:N0}";
        _unlock2.text = string.Format(unlockFormat, QuestManager.instance._unlockLevel2);
        _unlock3.text = string.Format(unlockFormat, QuestManager.instance._unlockLevel3);
    }

    protected override void OnBeforeHide()
    {
        Quest quest = QuestManager.instance.GetCurrentQuest();
        // The quest is restarted only when the pending choice differs from the quest's current
        // star index.
        if (quest._starIndex != _selectedStarIndex)
        {
            QuestManager.instance.SetStarIndex(_selectedStarIndex, true);
            QuestManager.instance.StartNewQuest(QuestManager.instance.GetCurrentQuest());
        }
    }

    /// <summary>
    /// The confirm action is built first. Choosing a star other than the quest's own waits for
    /// ConfirmDifficultyChange if the quest already has progress; otherwise it applies at once.
    /// Choosing the quest's own star again while a different one is pending reverts the choice
    /// without a popup.
    /// </summary>
    public void SetQuestDifficulty(int starIndex)
    {
        _onConfirm = () =>
        {
            // Cleared so that a second confirm does nothing.
            _onConfirm = null;
            for (int i = 0; i < _questInfo.Length; i++)
            {
                _questInfo[i].SetState(starIndex == i ? QuestInfo.State.Selected : QuestInfo.State.Selectable);
            }
            _selectedStarIndex = starIndex;
        };
        Quest quest = QuestManager.instance.GetCurrentQuest();
        if (quest._starIndex != starIndex)
        {
            if (quest._progress > 0d)
            {
                SetConfirmPopupActive(true);
            }
            else
            {
                _onConfirm();
            }
        }
        else if (_selectedStarIndex != starIndex)
        {
            _onConfirm();
        }
    }

    public void SetConfirmPopupActive(bool active)
    {
        _confirmPopup.SetActive(active);
    }

    public void ShowRewardPopup(int starIndex)
    {
        QuestChestInfo chestInfo = QuestManager.instance.GetChestInfo(starIndex);
        _rewardTitle.text = chestInfo._name + " Reward Chest";
        _rewardInfo.Fill(chestInfo);
        _rewardPopup.SetActive(true);
    }

    public void ConfirmDifficultyChange()
    {
        if (_onConfirm != null)
        {
            _onConfirm();
        }
        SetConfirmPopupActive(false);
    }

    [System.Serializable]
    public class QuestInfo
    {
        public TextBoxProxy _diffictultyText;
        public TextBoxProxy _betText;
        public GameObject _selectable;
        public GameObject _selected;
        public GameObject _locked;

        private State _state;

        /// <summary>
        /// Once a row is Locked it ignores every later state. New rows start as Selectable, the
        /// enum's default value.
        /// </summary>
        public void SetState(State state)
        {
            if (_state == State.Locked)
            {
                return;
            }
            _selectable.SetActive(state == State.Selectable);
            _selected.SetActive(state == State.Selected);
            _locked.SetActive(state == State.Locked);
            _state = state;
        }

        public enum State
        {
            Selectable = 0,
            Selected = 1,
            Locked = 2,
        }
    }
}
