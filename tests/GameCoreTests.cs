using UnityEngine;
using Xunit;

// Jobs that run on the game's own shared classes (HelperMethods, CallAfterDelayObj, ...).
public class GameCoreTests
{
    // The slot machine's object for delayed calls, as SlotMachine.Awake builds it.
    static CallAfterDelayObj NewMachine()
    {
        var machine = new GameObject("SlotMachine");
        var go = new GameObject();
        go.transform.parent = machine.transform;
        go.name = "CallAfterDelay";
        return go.AddComponent<CallAfterDelayObj>();
    }

    [Fact]
    public void DelayedSetParentMovesItsObjectUnderTheNewParentAfterTheDelay()
    {
        Host.Reset();
        var newParent = new GameObject("Reels").transform;
        var symbol = new GameObject("Symbol");
        symbol.SetActive(false);
        var reparent = symbol.AddComponent<DelayedSetParent>();
        reparent._newParent = newParent;
        reparent._delaySeconds = 0.5f;
        symbol.SetActive(true);

        Host.Run(0.4f);
        Assert.Null(symbol.transform.parent);
        Host.Run(0.2f);
        Assert.Same(newParent, symbol.transform.parent);
    }

    // A symbol's effect comes back after its delay while the machine runs; leaving the machine
    // (UiManager.ShowLobby stops the machine's delayed calls) cancels the pending one.
    [Fact]
    public void LeavingTheMachineCancelsItsPendingDelayedCalls()
    {
        Host.Reset();
        CallAfterDelayObj machineCalls = NewMachine();
        var vfx = new GameObject("Vfx");

        var symbol = new GameObject("GoldenAxe");
        symbol.SetActive(false);
        var controller = symbol.AddComponent<GoldenAxeFreeSpinsSymbolController>();
        controller._vfx = vfx;
        controller._vfxDelay = 0.5f;
        symbol.SetActive(true);
        Assert.False(vfx.activeSelf);
        Host.Run(0.6f);
        Assert.True(vfx.activeSelf);

        symbol.SetActive(false);
        symbol.SetActive(true);
        Assert.False(vfx.activeSelf);
        Host.Run(0.2f);
        machineCalls.StopAllCoroutines();
        Host.Run(0.6f);
        Assert.False(vfx.activeSelf);
    }
}
