/// <summary>
/// Lets a component receive a BigWinText through its read-write _bigWin property.
/// </summary>
public interface IRequireBigWin
{
    BigWinText _bigWin
    {
        get;
        set;
    }
}
