/*
 * Shows download progress on two stepped bars with a blinking status label. Awake gives each bar a
 * 0–50 range and starts FlashAnim, which hides and shows the label every half second until
 * progress reaches 100, then changes its text. SyncView, run by the base setter on each change,
 * fills the left bar first: progress 70 gives left 50 and right 20.
 */
using UnityEngine;
using System.Collections;

public class ClassicDownloadAnimationController : DownloadAnimationControllerBase {

    public ProgressBarControlStepped _leftProgressBar;
    public ProgressBarControlStepped _rightProgressBar;
    public TextBoxProxy _downloadText;

    void Awake()
    {
        _downloadText.text = "DOWNLOADING";

        _leftProgressBar.SetValueRange(0f, 50f);
        _rightProgressBar.SetValueRange(0f, 50f);

        StartCoroutine(FlashAnim());
    }

    IEnumerator FlashAnim()
    {
        _downloadText.gameObject.SetActive(true);

        while (true)
        {
            yield return new WaitForSeconds(0.5f);
            if (progress >= 100) break;
            _downloadText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            _downloadText.gameObject.SetActive(true);
            if (progress >= 100) break;
        }

        _downloadText.text = "COMPLETE";
    }

    public override void SyncView()
    {
        _leftProgressBar.SetValue(Mathf.Min(50f, progress), false, 0f);
        _rightProgressBar.SetValue(Mathf.Max(0f, progress - 50f), false, 0f);
    }

    public override void ShowError(string title)
    {
        
    }

    public override void OnHide()
    {

    }

    public override void AnimateOnUnlock()
    {

    }
}
