/// <summary>
/// Names shared by the spin resolver's results (SlotMachineSpinResolverModel).
/// </summary>
public static class SlotMachineSpinResolver
{
	public enum PaylineResultAlgorithm
	{
		/// <summary>
		/// The symbols are matched as they landed.
		/// </summary>
		Direct,
		/// <summary>
		/// Substitutes (wilds) stand for the symbol they matched; the landed symbols are kept in
		/// ProcessPaylineData._originalSymbols.
		/// </summary>
		Substitution,
	}
}
