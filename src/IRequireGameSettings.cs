/// <summary>
/// Lets a component receive GameSettings through its read-write _gameSettings property.
/// </summary>
public interface IRequireGameSettings
{
    GameSettings _gameSettings
    {
        get;
        set;
    }
}
