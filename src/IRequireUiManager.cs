/// <summary>
/// Lets a component receive a UiManager through its read-write _uiManager property.
/// </summary>
public interface IRequireUiManager
{
    UiManager _uiManager
    {
        get;
        set;
    }
}
