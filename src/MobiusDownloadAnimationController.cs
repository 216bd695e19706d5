/*
 * Drives a download progress view: Awake labels the text and sets a 0–100 bar range, and SyncView
 * pushes the inherited progress to the bar and relabels it once it reaches 100.
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MobiusDownloadAnimationController : DownloadAnimationControllerBase
{
    public ProgressBarControl _progressBar;

    public TextBoxProxy _downloadText;

    private void Awake()
    {
        this._downloadText.text = "DOWNLOADING";
        this._progressBar._valueCur = 0f;
        this._progressBar.SetValueRange(0f, 100f);
    }

    public override void SyncView()
    {
        this._progressBar.SetValue(this.progress, false, 0f);
        // Reaching 100 or more only changes the label, and nothing here sets the text back.
        if (this.progress >= 100f)
        {
            this._downloadText.text = "COMPLETE";
        }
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
