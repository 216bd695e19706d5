#pragma warning disable 618, 1591

/// <summary>
/// Represents a symbol that should be expanded.
/// </summary>
public sealed class SymbolToExpand
{
	/// <summary>
	/// The value of the symbol to expand.
	/// </summary>
	public SymbolValue _symbolValue;

	/// <summary>
	/// Should the associated _symbolValue be expanded during a final animation?
	/// </summary>
	/// <remarks>
	/// The symbol can be expanded, but the animation deactivated.
	/// </remarks>
	public bool _willExpand;

	/// <summary>
	/// The willExpand flag may be false while a symbol value is still recorded, meaning the symbol
	/// was found but not expanded.
	/// </summary>
	public SymbolToExpand(SymbolValue symbolValue, bool willExpand)
	{
		_symbolValue = symbolValue;
		_willExpand = willExpand;
	}

	public SymbolToExpand()
	{
		_symbolValue = SymbolValue.None;
		_willExpand = false;
	}
}
