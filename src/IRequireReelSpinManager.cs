/// <summary>
/// Lets a component receive a ReelSpinManager through its read-write _reelSpinManager property.
/// </summary>
public interface IRequireReelSpinManager
{
    ReelSpinManager _reelSpinManager
    {
        get;
        set;
    }
}
