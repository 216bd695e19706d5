/*
 * A popup that registers itself as the static instance. It fades out and slides upward, then
 * destroys its canvas group object, either when clicked or after a countdown that pauses while a
 * window is showing.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class QuestPopup : MonoBehaviour
{
    public CanvasGroup _cg;
    bool _doingDestroy;

    public static QuestPopup instance;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A negative value, the default, means no auto-close; with 0 the coroutine calls OnClick at
    /// once, before its first yield.
    /// </summary>
    public void SetAutoDesroy(float autoDestroy = -1f)
    {
        if (autoDestroy >= 0f)
        {
            StartCoroutine(AutoDestroyCor(autoDestroy));
        }
    }

    IEnumerator AutoDestroyCor(float autoDestroy)
    {
        while (autoDestroy > 0f)
        {
            if (!WindowManager.instance.IsShowingWindow())
            {
                autoDestroy -= Time.deltaTime;
            }
            yield return null;
        }
        OnClick();
    }

    public void OnClick()
    {
        // Stops the timer and further clicks from starting a second close tween.
        if (_doingDestroy)
        {
            return;
        }
        _doingDestroy = true;
        // Cleared as soon as closing starts, so other code no longer finds a popup that is
        // leaving.
        instance = null;
        
        _cg.DOFade(0f, 0.3f);
        _cg.transform.DOMoveY(_cg.transform.position.y + 300, 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
        {
            Destroy(_cg.gameObject);
        });
    }
}
