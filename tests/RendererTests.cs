using Spine.Unity;
using UnityEngine;
using Xunit;

// Jobs of the game that run through the renderer libraries' stand-ins (Spine, TextMesh Pro, tk2d).
public class RendererTests
{
    [Fact]
    public void RespinBorderIdlesAfterItsShowAnimationAndIsDestroyedWhenItsHideAnimationEnds()
    {
        Host.Reset();
        var go = new GameObject("RespinBorder");
        var anim = go.AddComponent<SkeletonAnimation>();
        var border = go.AddComponent<RespinBorder>();
        border._anim = anim;
        border._showAnim = "show";
        border._idleAnim = "idle";
        border._hideAnim = "hide";
        go.SetActive(false);

        border.Show();
        Assert.True(go.activeSelf);
        Assert.Equal("show", anim.AnimationName);
        Host.Run(0.2f);
        Assert.Equal("idle", anim.AnimationName);
        Assert.True(border != null);

        border.Hide(destroy: true);
        Host.Run(0.2f);
        Assert.True(border == null);
        Assert.True(go == null);
    }
}
