/*
 * Admin panel for starting any quest. It builds one button per configured theme. Clicking a theme
 * rebuilds a list of that theme's quests, clicking a quest selects it and shows its details, and
 * StartQuest launches the selection. Buttons carry no data: clicks are mapped back by sibling
 * index, so child order must match _themes and _quests.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestDebugSelect : MonoBehaviour
{
    public Button _toggleButton;
    public Button _buttonPrefab;
    public GameObject _root;
    public Transform _themeRoot;
    public Transform _questRoot;
    public TextBoxProxy _questInfo;

    private Quest[] _quests;
    private Quest _currentQuest;

    private void Awake()
    {
        // The toggle button is visible only while the admin UI is on.
        OptionsScreenDebugButtons.AddAdminUiStatusCallback(SetAdminUiActive);
        _root.SetActive(false);
    }

    private void Start()
    {
        foreach (SlotMachineLobbyConfig theme in GameSettings.instance._themes)
        {
            MakeButton(_themeRoot, theme._id);
        }
    }

    private void OnDestroy()
    {
        OptionsScreenDebugButtons.RemoveAdminUiStatusCallback(SetAdminUiActive);
    }

    private void SetAdminUiActive(bool active)
    {
        _toggleButton.gameObject.SetActive(active);
    }

    private void MakeButton(Transform parent, string text)
    {
        Button button = Instantiate<Button>(_buttonPrefab);
        button.transform.SetParent(parent);
        button.GetComponent<TextBoxProxy>().text = text;
        button.onClick.AddListener(() => ButtonClicked(button));
        button.gameObject.SetActive(true);
    }

    private void ButtonClicked(Button button)
    {
        Transform parent = button.transform.parent;
        if (parent == _themeRoot)
        {
            int themeIndex = button.transform.GetSiblingIndex();
            // Removes the previous theme's quest buttons before building the new list.
            for (int i = _questRoot.childCount - 1; i >= 0; i--)
            {
                Destroy(_questRoot.GetChild(i).gameObject);
            }
            _quests = QuestManager.instance.GetQuestsForTheme(GameSettings.instance._themes[themeIndex]._id);
            foreach (Quest quest in _quests)
            {
                MakeButton(_questRoot, string.Format("{0}: {1}", quest._level, quest.GetInstructionsText(true)));
            }
        }
        if (parent == _questRoot)
        {
            int questIndex = button.transform.GetSiblingIndex();
            SelectQuest(_quests[questIndex]);
        }
    }

    private void SelectQuest(Quest quest)
    {
        _currentQuest = quest;
        _questInfo.text = quest.ToStringNewLine();
    }

    /// <summary>
    /// With restart false, the current quest's raw progress is copied into the selected quest; with
    /// restart true, the quest starts fresh. The level index is zero-based: level 5 sets index 4.
    /// </summary>
    public void StartQuest(bool restart)
    {
        if (_currentQuest != null)
        {
            if (!restart)
            {
                Quest current = QuestManager.instance.GetCurrentQuest();
                _currentQuest.DebugDeserializeProgress(current.GetProgressPercent(false));
            }
            QuestManager.instance.SetLevelIndex(_currentQuest._level - 1);
            QuestManager.instance.StartNewQuest(_currentQuest);
        }
    }

    public void ToggleQuestSelect()
    {
        _root.SetActive(!_root.activeSelf);
    }
}
