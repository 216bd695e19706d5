/*
 * Shows the review questionnaire after a large win, unless a free max-bet quest or an active
 * tournament is in progress. ReelsHaveStopped waits until the screen clears its static _showing
 * flag.
 */
using System.Collections;

public class ReviewPopupFlow : FlowMechanics, IRequireSlotMachine
{
  public SlotMachine _slotMachine { get; set; }

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);
    _slotMachine = _flow._slotMachine;
  }

  public override bool ShouldRun()
  {
    if (QuestManager.instance.IsFreeMaxBetQuest() || TournamentDataManager.instance.TournamentActive(true))
    {
      return false;
    }

    // && binds tighter than ||, so any one holds: a big win outside free spins, bonus winnings of
    // at least the big-win amount outside free spins, or a free-spin payout above the big-win
    // amount once free spinning is done.
    if (_slotMachine._model._gotBigWin && !_slotMachine._isFreeSpinningOrWonFreeSpins ||
        _slotMachine._bonusGameWinnings >= _slotMachine._model.bigWinAmount && !_slotMachine._isFreeSpinningOrWonFreeSpins ||
        (_slotMachine._model._freeSpinPayout > _slotMachine._model.bigWinAmount && _slotMachine._doneFreeSpinning))
    {
      return ReviewQuestionnaireScreen.ShouldShowReviewQuestionnaireScreen();
    }
    else
    {
      return false;
    }
  }

  public override IEnumerator ReelsHaveStopped()
  {
    // The flag is set before the screen is shown; the loop below ends when it is cleared.
    ReviewQuestionnaireScreen._showing = true;
    UiManager.instance.ShowReviewQuestionnaireScreen();

    while (ReviewQuestionnaireScreen._showing)
    {
      yield return null;
    }
  }
}
