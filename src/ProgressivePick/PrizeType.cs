namespace ProgressivePick
{
	/// <summary>
	/// Types of prizes in the Progressive Pick bonus game.
	/// </summary>
	public enum PrizeType
	{
		Grail,
		Coins,
		Skull,
		/// <summary>
		/// None is 3, not zero, so Grail is this enum's default value.
		/// </summary>
		None,       // -1 outcome score
		FreeSpins,
		RevealAll,
		Diamonds,
		Multiplier
	}
}
