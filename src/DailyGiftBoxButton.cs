using UnityEngine;
using DG.Tweening;

/* DailyGiftBoxButton class:
 * 
 * Controlls the button for triggering the daily gift display. When the user clicks the button a parent window slides down over it
 * to present the daily gift and its info.
 */
public class DailyGiftBoxButton : MonoBehaviour
{
    public Transform _giftStatic;
    public Transform _giftAnim;
    Transform _displayButton;

    void Start()
    {
        _displayButton = transform;
        // Needs FreeGiftManager alive before this Start; these handlers are never removed.
        FreeGiftManager.instance._onFreeGiftsListUpdated += OnGiftListUpdated;
        FreeGiftManager.instance._onFreeGiftRemoved += OnGiftRemoved;
    }

    /* Called by the window icon's button
     * 
     * Tells the UI Manager to trigger the window to display the daily gifts that the user has earned.
     */
    public void ClickGiftBoxButton()
    {
        // Clicks during a UI state change are dropped, so no second window opens mid-transition.
        if (!UiManager.instance._inStateTransition)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick);
            UiManager.instance.ShowGiftBoxWindow();
        }
    }

    void OnGiftListUpdated()
    {
        // Only ever switches to the animated gift; the reverse happens on removal.
        if (FreeGiftManager.instance._freeGifts != null && FreeGiftManager.instance._freeGifts.Count > 0)
        {
            _giftAnim.gameObject.SetActive(true);
            _giftStatic.gameObject.SetActive(false);
        }
    }

    void OnGiftRemoved(string guid)
    {
        // Switches back to the static gift only when the list is null or empty after a removal.
        if (FreeGiftManager.instance._freeGifts == null || FreeGiftManager.instance._freeGifts.Count <= 0)
        {
            _giftAnim.gameObject.SetActive(false);
            _giftStatic.gameObject.SetActive(true);
        }
    }
}
