/*
 * Fills a quest-selection panel from one quest and the chest tiers in QuestManager. Init writes
 * the quest's level and title, then treats each row's position as a chest index: rows whose chest
 * unlocks above the quest level are hidden, and the first such row that has an unlock-info object
 * lists upcoming unlock levels instead. RowSelected handles a tier pick and may route through the
 * overview screen's confirm popup first. Applying a pick stores the star index on both the quest
 * and QuestManager, saves the level for persistence, adjusts the bet and closes the overview
 * screen.
 */
using UnityEngine;

/// <summary>
/// Normal quest selection screen (at the moment).
/// </summary>
public class QuestSelect : MonoBehaviour
{
    public TextBoxProxy _questLevel;
    public TextBoxProxy _questTitle;
    public QuestSelect.Row[] _rows;
    public GameObject[] _unlockInfo;

    private Quest _quest;
    private QuestOverviewScreen _overviewScreen;

    public void Init(Quest quest, QuestOverviewScreen overviewScreen)
    {
        _quest = quest;
        _questLevel.text = _quest._level.ToString();
        _questTitle.text = _quest.GetTitleText();
        _overviewScreen = overviewScreen;

        bool unlockInfoShown = false;
        for (int i = 0; i < _rows.Length; ++i)
        {
            QuestSelect.Row row = _rows[i];
            QuestChestInfo chestInfo = QuestManager.instance.GetChestInfo(i);
            // The row position doubles as the chest index: with an unlock level of 10 and a quest
            // level of 8, the row is hidden.
            if (chestInfo._unlockLevel > quest._level)
            {
                row._root.SetActive(false);
                //Only shows the first row that's locked
                if (!unlockInfoShown && _unlockInfo[i] != null)
                {
                    unlockInfoShown = true;
                    _unlockInfo[i].SetActive(true);
                    // FillUnlockLevels labels this row's unlock texts with the chests at i, i+1
                    // and so on.
                    row.FillUnlockLevels(i);
                }
            }
            else
            {
                row.Fill(_quest, i);
            }
        }
    }

    public void RowSelected(int index)
    {
        // This is read before the popup can delay the action, so the lambda compares against the
        // tier that was active when the row was clicked.
        int currentSelectedStarIndex = QuestManager.instance.GetStarIndex();
        System.Action optionSelected = () =>
        {
            if (currentSelectedStarIndex != index)
            {
                // Progress is reset only when switching to a different tier.
                _quest.Reset();
            }

            DataPersister.instance._data.questSelectLastShownLevel = _quest._level;
            _quest.SetStarIndex(index);
            QuestManager.instance.SetStarIndex(index);

            // Set bet accordingly..
            double minBet = _quest.GetBetAmount(index);

            var currentBet = SlotMachine.instance._model._currentBetAmount;

            // With a minimum bet of 500 and a current bet of 200, the bet is raised to 500; with a
            // current bet of 1000, ChangeBetIndex(0, false) runs instead.
            if (currentBet < minBet)
            {
                SlotMachine.instance.SetBetIndexByAmount(minBet);
            }
            else
            {
                SlotMachine.instance.ChangeBetIndex(0, false);
            }

            _overviewScreen.OnCloseClick();
        };

        // With progress, picking another tier needs confirmation, and picking the same tier just
        // closes the screen. Without progress, the pick is applied at once.
        if (_quest._progress > 0)
        {
            if (currentSelectedStarIndex != index)
            {
                _overviewScreen.ShowConfirmPopup(optionSelected);
            }
            else
            {
                _overviewScreen.OnCloseClick();
            }
        }
        else
        {
            optionSelected();
        }
    }

    [System.Serializable]
    public class Row
    {
        public GameObject _root;
        public TextBoxProxy _quest;
        public TextBoxProxy _coins;
        public TextBoxProxy _gems;
        public TextBoxProxy _pinata;
        public TextBoxProxy _minBet;
        public TextBoxProxy[] _unlockLevel;
        public UnityEngine.UI.Image _symbolImage;

        /// <summary>
        /// Coin rewards come from the quest's _rewards at this index, and gems and pinata points
        /// come from the chest info. The pinata text is hidden when the chest has zero points.
        /// </summary>
        public void Fill(Quest quest, int index)
        {
            _quest.text = quest.GetInstructionTextSimple();
            _coins.text = HelperMethods.ConvertToShortNumberNotation3(quest._rewards[index], true);
            var chestInfo = QuestManager.instance.GetChestInfo(index);
            _gems.text = chestInfo._gemReward.ToString("N0");
            _pinata.text = chestInfo._pinataPoints.ToString();
            _pinata.gameObject.SetActive(chestInfo._pinataPoints > 0);
            _minBet.text = HelperMethods.ConvertToShortNumberNotation3(quest.GetBetAmount(index), true);

            var symbolSprite = quest.GetSymbolSprite();
            // The symbol's parent is only switched on here, never off, so it keeps its previous
            // state when there is no sprite.
            if (symbolSprite != null)
            {
                _symbolImage.sprite = symbolSprite;
                _symbolImage.transform.parent.gameObject.SetActive(true);
            }
        }

        //Extra info
        public void FillUnlockLevels(int startIndex)
        {
            // Each unlock text i shows the chest at startIndex + i, so GetChestInfo must accept
            // indices beyond the row's own.
            for (int i = 0; i < _unlockLevel.Length; ++i)
            {
                QuestChestInfo chestInfo = QuestManager.instance.GetChestInfo(startIndex + i);
                _unlockLevel[i].text = string.Format("Unlock at level {0:N0}", chestInfo._unlockLevel);
            }
        }
    }
    
    
}
