using Spine.Unity;
using UnityEngine;
using Xunit;

// Jobs of the game that run through the renderer libraries' stand-ins (Spine, 2D Toolkit).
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
        // Starting inactive lets the assertion after Show prove that Show itself turns the object
        // on.
        go.SetActive(false);

        border.Show();
        Assert.True(go.activeSelf);
        Assert.Equal("show", anim.AnimationName);
        // 0.2 s of frames must outlast the show animation, after which the border is expected in
        // its idle loop.
        Host.Run(0.2f);
        Assert.Equal("idle", anim.AnimationName);
        Assert.True(border != null);

        border.Hide(destroy: true);
        Host.Run(0.2f);
        // Unity's overloaded == makes a destroyed object compare equal to null, so these lines
        // check destruction, not a cleared reference.
        Assert.True(border == null);
        Assert.True(go == null);
    }

    [Fact]
    public void TextMeshResizerShrinksALabelToFitItsWidthWhenItsTextChanges()
    {
        Host.Reset();
        var go = new GameObject("Label");
        var label = go.AddComponent<tk2dTextMesh>();
        var resizer = go.AddComponent<tk2dTextMeshResizer>();
        resizer._text = label;
        resizer._fitWidth = 6;
        resizer._maxSize = Vector3.one;
        Host.Frame();

        label.text = "123456789012";
        // The expected half scale is the fit width over the twelve-character text, 6 / 12, and the
        // width check allows three decimal places.
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), label.scale);
        Assert.Equal(6f, label._currentTextWidth, 3);

        label.text = "1234";
        // Four characters fit, so the scale returns to _maxSize instead of staying at the last
        // shrink.
        Assert.Equal(Vector3.one, label.scale);
    }
}
