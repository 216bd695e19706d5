/// <summary>
/// Lets a component receive a SlotMachine through its read-write _slotMachine property.
/// </summary>
public interface IRequireSlotMachine
{
    SlotMachine _slotMachine
    {
        get;
        set;
    }
}
