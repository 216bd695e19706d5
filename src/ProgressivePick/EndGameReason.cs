namespace ProgressivePick
{
	/// <summary>
	/// Why did we end the game? Did we reveal the prize or did we wait too long?
	/// </summary>
	public enum EndGameReason
	{
		/// <summary>
		/// Unknown is zero, so an unset reason reads as Unknown.
		/// </summary>
		Unknown,
		OutOfLives,
		JackpotWin
	}
}
