/*
 * Shows a quest bet hint while the expanding bet UI is open and the current bet does not satisfy
 * the active quest. Expanding the UI tries to show the hint, collapsing hides it, and bet changes
 * while it is expanded check again. The hint is instantiated on its first show and reused after
 * that.
 */
using UnityEngine;

public class UEQuestsBetHint : MonoBehaviour
{
    [SerializeField] AnimatedBehaviour _hintPrefab;
    [SerializeField] AnimatedBehaviour _hintPrefabTablet;

    private SlotMachine _sm;
    private SlotMachineModel _smModel;
    private BetExpandingUI _betUI;
    private AnimatedBehaviour _hint;
    private bool _expanded = false;

    /// <summary>
    /// If no BetExpandingUI is found, an error is logged and _expanded never becomes true, so the
    /// hint never shows.
    /// </summary>
    private void Start()
    {
        _sm = SlotMachine.instance;
        _smModel = _sm._model;
        _sm.OnBetAmountChange += OnBetAmountChange;

        _betUI = _sm._uiManagerSlotMachine.GetComponentInChildren<BetExpandingUI>();
        if (_betUI != null)
        {
            _betUI.OnExpand += BetOnExpand;
            _betUI.OnCollapse += BetOnCollapse;
        }
        else
        {
            FC.Debug.LogError("Expanding bet ui not found");
        }
    }

    private void OnDestroy()
    {
        // _sm is null if Start never ran, so unsubscribing is skipped.
        if (_sm != null)
        {
            _sm.OnBetAmountChange -= OnBetAmountChange;
        }

        if (_betUI != null)
        {
            _betUI.OnExpand -= BetOnExpand;
            _betUI.OnCollapse -= BetOnCollapse;
        }

        Hide();
    }

    private void BetOnExpand()
    {
        _expanded = true;
        Show();
    }

    private void BetOnCollapse()
    {
        _expanded = false;
        Hide();
    }

    private void OnBetAmountChange(double d)
    {
        if (_expanded)
        {
            if (ShouldShow())
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
    }

    private void Show()
    {
        // Show checks ShouldShow itself, so BetOnExpand can call it without checking first.
        if (!ShouldShow())
        {
            return;
        }

        if (_hint == null)
        {
            AnimatedBehaviour prefab = Brain._widescreen ? _hintPrefab : _hintPrefabTablet;
            if (prefab != null)
            {
                _hint = Instantiate(prefab);
            }
        }

        if (_hint != null)
        {
            _hint.Show(null);
        }
    }

    private void Hide()
    {
        if (_hint != null)
        {
            _hint.Hide(null);
        }
    }

    /// <summary>
    /// False with no quest, with a None type, or when the bet already satisfies the quest.
    /// </summary>
    private bool ShouldShow()
    {
        double d = _smModel.GetBetAmount();
        Quest quest = QuestManager.instance.GetCurrentQuest();
        if (quest == null || quest._type == Quest.Type.None || quest.IsValidBet(d))
        {
            return false;
        }

        return true;
    }
}
