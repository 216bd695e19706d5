/// <summary>
/// Custom reel shift replacement modes: Random zero, Wilds one, SingleSymbol two.
/// </summary>
public enum CustomReelShiftReplacementType
{
	Random = 0,
	Wilds,
	SingleSymbol,
}
