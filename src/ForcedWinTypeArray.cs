/// <summary>
/// Each value is the bit position of the matching ForcedWinType flag: BigWin 1&lt;&lt;0, Scatter
/// 1&lt;&lt;1, Bonus 1&lt;&lt;2, Win 1&lt;&lt;3.
/// </summary>
public enum ForcedWinTypeArray
{
    BigWin = 0,            // The first gameplay type
    Scatter =1,
    Bonus =2,
    Win = 3,
}
