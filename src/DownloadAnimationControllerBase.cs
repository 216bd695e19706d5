/*
 * Base for download progress views: each assignment to progress clamps it to 0–100, so 120 stores
 * 100, then calls the subclass's SyncView to redraw.
 */
using UnityEngine;

public abstract class DownloadAnimationControllerBase : MonoBehaviour
{
    private float _progress;
    public float progress
    {
        get { return _progress; }
        set
        {
            _progress = Mathf.Clamp(value, 0f, 100f);
            SyncView();
        }
    }

    public UITileNew _parentTile { get; set; }

    public abstract void AnimateOnUnlock();
    public abstract void SyncView();
    public abstract void ShowError(string title);
    public abstract void OnHide();
}
