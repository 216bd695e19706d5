using TMPro;
using UnityEngine;
using Xunit;
using static TestScene;

// Jobs of the reels' effects: a score that pops up in a 3D scene, and a scripted move of an effect.
public class ReelsTests
{

    // A score as the pinball bonus shows it (PinballGame.ShowScore): the prefab is instantiated at
    // the hit and animated with the overlay camera; it fades in, rises, faces that camera and goes.
    [Fact]
    public void ScorePopupRisesFacingTheCameraAndDestroysItself()
    {
        Host.Reset();
        var prefabGo = new GameObject("Score");
        prefabGo.SetActive(false);
        var textGo = new GameObject("Text");
        textGo.transform.SetParent(prefabGo.transform, false);
        var box = textGo.AddComponent<TextBoxProxy>();
        box._tmpro = textGo.AddComponent<TextMeshPro>();
        var prefab = prefabGo.AddComponent<ScoreAnimator>();
        SetField(prefab, "_text", box);
        SetField(prefab, "_y", 3f);
        SetField(prefab, "_animTime", 2f);
        prefabGo.AddComponent<CameraFacing>();

        var cam = new GameObject("Overlay camera").AddComponent<Camera>();
        cam.transform.rotation = Quaternion.Euler(0f, 30f, 0f);

        var score = Object.Instantiate(prefab, new Vector3(5f, 1f, 0f), Quaternion.identity);
        score.gameObject.SetActive(true);
        score.Animate("1,000", cam);
        Host.Frame();
        Assert.Equal("1,000", score.GetComponentInChildren<TextMeshPro>().text);
        Assert.Equal(1f, Mathf.Abs(Quaternion.Dot(cam.transform.rotation, score.transform.rotation)), 3);

        Host.Run(1f);
        TextMeshPro shown = score.GetComponentInChildren<TextMeshPro>();
        Assert.Equal(1f, shown.color.a, 3);
        Assert.True(shown.transform.localPosition.y > 0f);

        Host.Run(1f);
        Assert.True(score == null);
    }

    // A scripted back-and-forth move in world coordinates (FCScriptedAnimBehavior): the effect goes
    // out by the offset and comes back to where it started, over and over.
    [Fact]
    public void ScriptedBackAndForthMoveReturnsToItsStart()
    {
        Host.Reset();
        var parent = new GameObject("Reels");
        parent.transform.position = new Vector3(10f, 0f, 0f);
        parent.transform.localScale = new Vector3(2f, 2f, 2f);
        var glow = new GameObject("Glow");
        glow.transform.SetParent(parent.transform, false);
        glow.SetActive(false);
        var behavior = glow.AddComponent<FCScriptedAnimBehavior>();
        behavior._anims = new[]
        {
            new FCScriptedAnim
            {
                _t = glow.transform,
                _time = 1f,
                _loopType = FCScriptAnimLoopType.BackAndForth,
                _coordinatesType = FCScriptAnimCoordinatesType.Global,
                _position = new Vector3(0f, 2f, 0f),
                _curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)),
            },
        };
        glow.SetActive(true);

        Host.Run(0.5f);
        Assert.InRange(glow.transform.position.y, 0.5f, 1.5f);
        Assert.True(Host.RunUntil(() => glow.transform.position.y >= 2f, 1f));
        Assert.Equal(new Vector3(10f, 2f, 0f), glow.transform.position);
        Assert.True(Host.RunUntil(() => glow.transform.position.y <= 0f, 1.5f));
        Assert.Equal(new Vector3(10f, 0f, 0f), glow.transform.position);
        Host.Run(0.5f);
        Assert.InRange(glow.transform.position.y, 0.5f, 1.5f);
    }
}
