/*
 * Shows the current quest's reward tier. It draws once when enabled and subscribes to OnQuestStart
 * so later quests redraw it, then unsubscribes when disabled. The root is hidden when there is no
 * quest or its type is None. Otherwise only the chest that matches the star index is shown, along
 * with optional difficulty and minimum-bet texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestStarSelect : MonoBehaviour
{
    public GameObject[] _chests;
    public TextBoxProxy _difficultyText;
    public TextBoxProxy _betText;

    public GameObject _root;

    void OnEnable()
    {
        UpdateQuestInfo(QuestManager.instance.GetCurrentQuest());
        QuestManager.instance.OnQuestStart += UpdateQuestInfo;
    }

    void OnDisable()
    {
        QuestManager.instance.OnQuestStart -= UpdateQuestInfo;
    }

    public void UpdateQuestInfo(Quest quest)
    {
        bool isOnQuest = quest != null && quest._type != Quest.Type.None;
        _root.SetActive(isOnQuest);

        if (isOnQuest)
        {
            if (_chests != null)
            {
                for (int i = 0, count = _chests.Length; i < count; i++)
                {
                    // If the star index is outside the array, every chest is hidden.
                    _chests[i].SetActive(i == quest._starIndex);
                }
            }

            if (_difficultyText != null)
            {
                _difficultyText.text = string.Format("You're going for {0} Tier rewards!", quest.GetDifficultyText());
            }

            if (_betText != null)
            {
                _betText.text = string.Format("Requires bets of {0:N0} or higher", quest.GetMinBet());
            }
        }
    }

    public void ShowDifficultyWindow()
    {
        // The difficulty window is requested with BusyBehaviour.ForceShow.
        WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.questDifficultyWindow, null, BusyBehaviour.ForceShow, 0);
    }
}
