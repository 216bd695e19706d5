/*
 * Shows the trophy-card tutorial or grant window when the spin produced cards, then waits until no
 * window is showing.
 */
using System.Collections;

public class TrophyCardsFlow : FlowMechanics
{
  public override bool ShouldRun()
  {
    return CardManagerModel.GotRandomSpinCards || CardManagerModel.GotTutorialCards;
  }

  public override IEnumerator ReelsHaveStopped()
  {
    if (CardManagerModel.GotTutorialCards)
    {
      UiManager.instance.ShowTrophyCardTutorialWindow(force: false, giveCardPack: true, overrideBlackLayerName: string.Empty, overrideBlackLayerOrder: -1);
    }
    else
    {
      // Random spin cards select the SpinCards grant type; otherwise the Event type is used.
      UiManager.instance.ShowTrophyCardGrantWindow(CardManagerModel.GotRandomSpinCards ? TrophyCardGrantWindow.GrantType.SpinCards : TrophyCardGrantWindow.GrantType.Event, false, false);
    }

    // Waits while any window is showing, not only the one opened above.
    while (WindowManager.instance.IsShowingWindow())
    {
      yield return null;
    }
  }
}
