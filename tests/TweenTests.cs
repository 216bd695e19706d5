using System.Collections;
using UnityEngine;
using Xunit;

public class TweenTests
{
    // A window's custom animator slides its panel in from the hidden position, the way
    // FullScreenWindow yields on it, over frames of the host loop.
    [Fact]
    public void SlideAnimatorSlidesThePanelIn()
    {
        Host.Reset();
        GameObject window = new GameObject("window");
        window.SetActive(false);
        RectTransform panel = (RectTransform)new GameObject("panel", typeof(RectTransform)).transform;
        panel.SetParent(window.transform);
        SlideFSWAnimator animator = window.AddComponent<SlideFSWAnimator>();
        animator._mainPanel = panel;
        animator._hiddenPos = new Vector2(0f, -800f);
        animator._showTime = 0.5f;
        window.SetActive(true);
        Assert.Equal(new Vector2(0f, -800f), panel.anchoredPosition);

        bool called = false, shown = false;
        animator.StartCoroutine(Show(animator, () => called = true, () => shown = true));
        Host.Run(0.25f);
        Assert.False(shown);
        Assert.InRange(panel.anchoredPosition.y, -500f, -300f);

        Assert.True(Host.RunUntil(() => shown, 2f));
        Assert.True(called);
        Assert.Equal(Vector2.zero, panel.anchoredPosition);
    }

    static IEnumerator Show(FullScreenWindowAnimator animator, System.Action cb, System.Action done)
    {
        yield return animator.Show(null, cb);
        done();
    }
}
