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

    // The rays effect tweens its own alpha field and its scale with HOTween, and starts again each
    // time the scale tween completes; FixedUpdate hands the alpha to the material.
    [Fact]
    public void RaysTweenTheirAlphaAndScaleAgainAndAgain()
    {
        Host.Reset();
        Random.InitState(7);
        GameObject go = new GameObject("rays");
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        ZeusRaysScrips rays = go.AddComponent<ZeusRaysScrips>();

        Host.Run(0.3f);
        Assert.InRange(rays.alpha, 0.55f, 0.99f);
        Assert.InRange(go.transform.localScale.z, 0.5f, 0.7f);

        Host.Run(1.0f);
        Assert.InRange(rays.alpha, 0.5f, 0.8f);
        Vector3 scale = go.transform.localScale;
        Assert.Equal(0f, scale.z);
        // The material takes the alpha in FixedUpdate, so it lags the tween by at most a frame.
        Assert.Equal(rays.alpha, go.GetComponent<Renderer>().material.color.a, 0.02f);

        // The completed scale tween chained a new one to a new random size.
        Host.Run(0.4f);
        Assert.NotEqual(scale, go.transform.localScale);
    }

    static IEnumerator Show(FullScreenWindowAnimator animator, System.Action cb, System.Action done)
    {
        yield return animator.Show(null, cb);
        done();
    }
}
