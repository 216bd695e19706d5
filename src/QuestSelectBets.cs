/*
 * Fills a selection panel for bet-type quests, where each row offers a bet index together with its
 * bonus. Init finds the bet index of the quest's minimum bet. MaxBet quests use only the first
 * row, set to the highest bet index. Other quests map the rows in reverse order onto
 * QuestManager's bonus progress levels, and the last row uses a custom level built from the
 * player's current bet. Rows whose bonus level needs more bet steps than remain above the minimum
 * are hidden. Fill stores each row's bet index, and RowSelected applies it before closing the
 * overview screen.
 */
using UnityEngine;

/// <summary>
/// Quest selection screen for when the quest is a bets type.
/// </summary>
public class QuestSelectBets : MonoBehaviour
{
    public TextBoxProxy _questLevel;
    public TextBoxProxy _questTitle;
    public QuestSelectBets.Row[] _rows;

    private Quest _quest;
    private QuestOverviewScreen _overviewScreen;

    public void Init(Quest quest, QuestOverviewScreen overviewScreen)
    {
        _quest = quest;
        _questLevel.text = _quest._level.ToString();
        _questTitle.text = _quest.GetTitleText();
        _overviewScreen = overviewScreen;

        int minBetIndex = SlotMachine.instance._model.GetBetIndexForAmount(_quest.GetMinBet());
        // This is the array length, one past the last valid index. With 10 bet amounts and the
        // minimum at index 6, maxAvailableCount is 4.
        int lastMinBetIndex = SlotMachine.instance._model._betAmounts.Length;

        //This is used to limit the available options top down incase the user is betting higher than a bonus level's min bet.
        int maxAvailableCount = lastMinBetIndex - minBetIndex;

        QuestManager.BonusProgressLevel[] bonusLevelConfigs = QuestManager.instance._progressLevels;
        QuestManager.BonusProgressLevel bonusLevel = bonusLevelConfigs[QuestManager.instance.GetBonusProgressLevelForQuest(_quest)];

        // The current bet index, raised to at least the minimum bet's index.
        int customBetIndex = Mathf.Max(SlotMachine.instance._model._currentBetAmountIndex, minBetIndex);

        // The custom level starts at offset 0 and takes its percent from the bonus between the
        // minimum and the custom bet index.
        QuestManager.BonusProgressLevel customBonusProgressLevel = new QuestManager.BonusProgressLevel
        {
            _baseBetIndex = 0,
            _basePercent = bonusLevel.GetBonusPercent(minBetIndex, customBetIndex),
            _addPercent = bonusLevel._addPercent
        };
        
        for (int i = 0; i < _rows.Length; ++i)
        {
            QuestSelectBets.Row row = _rows[i];
            if (_quest._type == Quest.Type.MaxBet)
            {
                if (i == 0)
                {
                    row.Fill(_quest, null, SlotMachine.instance._model._betAmounts.Length - 1);
                }
                else
                {
                    row._root.SetActive(false);
                }
                continue;
            }

            bool isFirstRow = i == _rows.Length - 1;
            // Rows map to configs in reverse. With 4 rows, row 0 uses config 3 and row 2 uses
            // config 1, while row 3 uses the custom level.
            var bonusLevelConfig = isFirstRow ? customBonusProgressLevel : bonusLevelConfigs[_rows.Length - 1 - i];
            
            // Continuing the example, a config with a base index of 4 or more is hidden, because
            // minBetIndex + 4 would pass the last bet.
            if (bonusLevelConfig._baseBetIndex >= maxAvailableCount)
            {
                row._root.SetActive(false);
                continue;
            }
            // Other rows bet at the minimum index plus the config's base offset.
            row.Fill(_quest, bonusLevelConfig, isFirstRow ? customBetIndex : minBetIndex + bonusLevelConfig._baseBetIndex);
        }
    }

    public void RowSelected(int index)
    {
        // This reads the bet index that Fill stored on the row.
        SlotMachine.instance.SetBetIndex(_rows[index]._betIndex);
        _overviewScreen.OnCloseClick();
    }

    [System.Serializable]
    public class Row
    {
        public GameObject _root;
        public TextBoxProxy _quest;
        public TextBoxProxy _bonusPercent;
        public TextBoxProxy _minBet;
        public UnityEngine.UI.Image _symbolImage;

        public int _betIndex { get; private set; }

        public void Fill(Quest quest, QuestManager.BonusProgressLevel bonusLevel, int betIndex)
        {
            _betIndex = betIndex;

            if (bonusLevel != null)
            {
                //Remaining balls
                double quantity = System.Math.Ceiling(quest._quantity / bonusLevel._basePercent);
                // The target shrinks by the bonus: a quantity of 100 with _basePercent 1.25
                // becomes Ceiling(80) = 80.
                _quest.text = quest.GetInstructionTextSimpleForQuantity(quantity);

                float extraPercent = bonusLevel._basePercent - 1f;
                // A percent of exactly 1 means no bonus; 1.25 displays "+25%".
                if (extraPercent == 0f)
                {
                    _bonusPercent.gameObject.SetActive(false);
                }
                else
                {
                    _bonusPercent.text = string.Format("+{0:N0}%", extraPercent * 100f);
                }
            }
            else
            {
                //MaxBet quest start with max bet ball sequence
                _quest.text = quest.GetInstructionTextSimple();
                _bonusPercent.gameObject.SetActive(false);
            }

            // betIndex must be a valid index into _betAmounts.
            double amount = SlotMachine.instance._model._betAmounts[betIndex];
            _minBet.text = HelperMethods.ConvertToShortNumberNotation3(amount, true);

            var symbolSprite = quest.GetSymbolSprite();
            if (symbolSprite != null)
            {
                _symbolImage.sprite = symbolSprite;
                _symbolImage.transform.parent.gameObject.SetActive(true);
            }
        }
    }
}
