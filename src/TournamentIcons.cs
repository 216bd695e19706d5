using UnityEngine;

//This class holds all the tournament related icons and changes them at startup
public class TournamentIcons : MonoBehaviour
{
	//Which guest is this tournament running for?
	public Sprite[] _tournamentGuestSprites;
	/// <summary>
	/// Sprites to swap in for the tournament visuals.
	/// </summary>
	public Sprite _tournamentDiamondSmall;
	public Sprite _tournamentDiamondBig;
}
