/*
 * Full-screen window that shows the player's current tournament rank and winnings, read from the
 * tournament manager when it starts. ShouldShow lets callers check whether the window applies: it
 * returns true only when a manager exists and current winnings are above zero. The play button
 * closes the window; the lobby button goes back through the UI manager.
 */
using TMPro;
using UnityEngine;

public class TournamentIsntOverScreen : FullScreenWindow
{
    public TextMeshProUGUI _rankText;
    public TextMeshProUGUI _coinText;

    public static TournamentIsntOverScreen instance;


    public override void Start()
    {
        base.Start();
        // The static field is set after base.Start runs and cleared in OnDestroy.
        instance = this;

        TournamentDataManager tdm = TournamentDataManager.instance;

        if (tdm != null)
        {
            long playerRank = tdm.GetCurrentPlayerRank();
            ulong winnings = tdm.GetCurrentWinnings();

            if (_rankText != null)
            {
                // Unlike the history row, the rank here is passed to GetEndedRank as is, without
                // adding one.
                _rankText.text = HelperMethods.GetEndedRank(playerRank, false);
            }
            if (_coinText != null)
            {
                // The <sprite=0> tag places the first sprite of the TextMeshPro sprite asset
                // before the number.
                _coinText.text = "<sprite=0>" + winnings.ToString("N0");
            }
        }

        DoneLoading();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        instance = null;
    }

    public void PlayButtonClick()
    {
        CloseButtonOnClick();
    }

    public void LobbyButtonClick()
    {
        UiManager.instance.GoBack(true, false);
    }

    public static bool ShouldShow()
    {
        TournamentDataManager tdm = TournamentDataManager.instance;
        
        if (tdm != null)
        {
            ulong winnings = tdm.GetCurrentWinnings();

            return (winnings > 0);
        }

        return false;
    }
}
