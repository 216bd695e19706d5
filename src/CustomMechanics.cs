/*
 * Base class for slot-machine rules bound to a Brain. The public Init(Brain) stores the brain
 * before calling the protected Init, so overrides can already reach _model. LateInit, Unload and
 * RewardLiteral do nothing unless overridden.
 */
using UnityEngine;

public class CustomMechanics : MonoBehaviour
{
    [Multiline]
    public string devNotes = string.Empty;

    public bool _triggered { get; protected set; }

    public int executionOrder = 0;

    protected SlotMachineModel _model
    {
        // Read through the brain on each access, so it is only valid after Init(Brain).
        get { return _brain._slotMachineModel; }
    }
    protected Brain _brain { get; private set; }

    public void Init(Brain brain)
    {
        _brain = brain;
        Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void LateInit()
    {
    }

    public virtual void Unload()
    {
    }

    public virtual string RewardLiteral()
    {
        return string.Empty;
    }
}
