/// <summary>
/// Chooses what a popup does when another popup is already open.
/// </summary>
public enum BusyBehaviour
{
	Queue = 0,		// Will wait for currently opened popup to finish and then show 
	ForceShow = 1,	// box
	ThrowAway = 2,
}
