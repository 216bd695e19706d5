namespace AnimationOrTween
{
	/// <summary>
	/// Action to take when 'enable' is called.
	/// </summary>
	
	public enum EnableCondition
	{
		/// <summary>
		/// Explicit values fix each member's number. DoNothing (0) is the default.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,  // Enables the game object, disables all colliders, and then plays the animation
		IgnoreDisabledState = 2,
	}
}
