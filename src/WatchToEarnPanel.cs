/*
 * Shows or hides a rewarded-video button and its reward amount based on IronSourceIncentVideo,
 * exposing the live panel through a static instance that OnDestroy clears.
 */
using UnityEngine;

public class WatchToEarnPanel : MonoBehaviour
{
    public GameObject _watchToEarnRoot;
    public TextBoxProxy _watchToEarnButtonText;

    // Awake
    public static WatchToEarnPanel instance;
    void Awake()
    {
        instance = this;
        SetWatchToEarnStatus();
    }

    void OnDestroy()
    {
        instance = null;
    }

    // SetWatchToEarnStatus
    public void SetWatchToEarnStatus()
    {
        // With no root assigned nothing is toggled and the button text is left unchanged.
        if (_watchToEarnRoot == null)
        {
            return;
        }

        if (IronSourceIncentVideo.IsVideoAllowed())
        {
            _watchToEarnRoot.SetActive(true);
            _watchToEarnButtonText.text = IronSourceIncentVideo.GetRewardAmount().ToString("N0");
        }
        else
        {
            _watchToEarnRoot.SetActive(false);
        }
    }

    // WatchToEarnClicked
    public void WatchToEarnClicked()
    {
        IronSourceIncentVideo.ShowIncentVideo();

    }
}
