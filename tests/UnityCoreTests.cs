using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

// Jobs of small game components that run on the engine stand-in's core alone.
public class UnityCoreTests
{

    [Fact]
    public void DelayedDestructionDestroysItsObjectAndTheListedOnesAfterTheDelay()
    {
        Host.Reset();
        var effect = new GameObject("Effect");
        var trail = new GameObject("Trail");
        var destruction = effect.AddComponent<DelayedDestruction>();
        destruction._delay = 0.5f;
        destruction._objects.Add(trail);

        // 0.4 s stays under the 0.5 s delay and the next 0.2 s passes it, bracketing the moment of
        // destruction.
        Host.Run(0.4f);
        Assert.True(effect != null);
        Assert.True(trail != null);

        Host.Run(0.2f);
        Assert.True(effect == null);
        // The listed trail goes with the effect even though it carries no component of its own.
        Assert.True(trail == null);
    }

    [Fact]
    public void DelayedActivationAccActivatesItsObjectsOneAfterAnother()
    {
        Host.Reset();
        var objects = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            var light = new GameObject("Light" + i);
            light.SetActive(false);
            objects.Add(light);
        }
        var sequence = new GameObject("Lights");
        // The sequence stays inactive while its fields are set, so it starts only once the list
        // and delay are in place.
        sequence.SetActive(false);
        var activation = sequence.AddComponent<DelayedActivationAcc>();
        SetField(activation, "_objects", objects);
        SetField(activation, "_delay", 0.2f);
        sequence.SetActive(true);

        // The first object comes on within one frame of activation; each further 0.2 s, equal to
        // _delay, turns on the next.
        Host.Frame();
        Assert.Equal(new[] { true, false, false }, objects.ConvertAll(o => o.activeSelf));
        Host.Run(0.2f);
        Assert.Equal(new[] { true, true, false }, objects.ConvertAll(o => o.activeSelf));
        Host.Run(0.2f);
        Assert.Equal(new[] { true, true, true }, objects.ConvertAll(o => o.activeSelf));
    }
}
