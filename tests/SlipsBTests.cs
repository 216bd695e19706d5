using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Plain slips mended in the files P to Z, each checked through the component's own job.
public class SlipsBTests
{
    // An effect object that pulses another object (its _TargetGameObject), as a prefab sets it up.
    [Fact]
    public void ScalePulseOnAnotherObjectEasesBackFromItsPeak()
    {
        Host.Reset();
        var target = new GameObject("Coin").transform;
        var go = new GameObject("PulseFx");
        go.SetActive(false);
        var fx = go.AddComponent<SD_FX_gameObjects>();
        fx._TargetGameObject = target.gameObject;
        fx._scaleMax = new Vector3(2f, 2f, 2f);
        go.SetActive(true);

        var scales = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            Host.Frame();
            scales.Add(target.localScale.x);
        }

        // The target grows to about twice its size, then shrinks back from there: the first
        // frames after the peak stay close to it instead of snapping to the effect object's scale.
        int peak = scales.IndexOf(Mathf.Max(scales.GetRange(0, 45).ToArray()));
        Assert.True(scales[peak] > 1.9f);
        Assert.True(scales[peak + 1] > 1.8f);
        Assert.True(scales[peak + 2] > 1.8f);
        Assert.True(scales[scales.Count - 1] < scales[peak]);
        Assert.Equal(Vector3.one, go.transform.localScale);
    }
}
