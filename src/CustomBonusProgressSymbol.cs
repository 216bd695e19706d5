/// <summary>
/// Pairs a symbol position with its bonus progress kind, points or credits.
/// </summary>
public struct CustomBonusProgressSymbol
{
	public SymbolPosition _position;
	public CustomBonusProgressSymbolType _type;
}
