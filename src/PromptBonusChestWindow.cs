/*
 * Window that hands out a bonus chest. Collecting either opens the daily bonus window or asks
 * Bonus for coins and closes the window once collection has finished.
 */
using UnityEngine;
using System.Collections;

public class PromptBonusChestWindow : FullScreenWindow {
    public Transform _coinSpew;

    public override void Start() {
        base.Start();

        DoneLoading();
    }

    public void CheckClose() {
        // Unity's overloaded null check is true for a destroyed object, so no coroutine is started
        // on a window that has been torn down.
        if ((this == null) || (gameObject == null))
            return;

        StartCoroutine(CheckAutoClose());
    }

    public IEnumerator CheckAutoClose() {
        // Waits one frame at a time until Bonus reports that collection is over.
        while (Bonus.instance._CollectingBonus)
            yield return null;

        if ((this == null) || (gameObject == null))
            yield break;

        CloseButtonOnClick();
    }

    public void GoToLobbyClicked() {
        CloseButtonOnClick();
        UiManager.instance.ShowLobby();
    }

    public void CollectGift() {
        if (DailyGiftController.instance._IsGiftReady)
            UiManager.instance.ShowDailyBonusWindow();
        else
            Bonus.instance.GetBonus(_coinSpew, CoinSpewType.Normal, CheckClose);
        
        CloseButtonOnClick();
    }
}
