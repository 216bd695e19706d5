using System.Collections;
using UnityEngine;

/// <summary>
/// Base class for a step run after the reels stop. By default it runs every spin, but not during
/// bankroll, and it blocks the flow.
/// </summary>
public class FlowMechanics : MonoBehaviour {
    public SlotMachineFlow _flow { get; protected set; }
    public virtual bool _blocksFlow { get { return true; } }

    /// <summary>
    /// Sort key the flow uses to order the steps.
    /// </summary>
    public int executionOrder;
    
    public virtual void Init(SlotMachineFlow flow) {
        _flow = flow;
    }

    public virtual void Unload() {
        
    }

    // Execution of ReelsHaveStopped on multiple FlowMechanics is sequential, not concurrent
    // So please don't use for coroutines that take significant time to detach from the scene
    public virtual IEnumerator ReelsHaveStopped() {
        yield break;
    }

    public virtual bool _runDuringBankroll { get { return false; } }
    
    /// <summary>
    /// Some subclasses do work inside this check, so it runs once per stop, before
    /// ReelsHaveStopped.
    /// </summary>
    public virtual bool ShouldRun() {
        return true;
    }
}
