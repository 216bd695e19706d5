/// <summary>
/// Holds a player's fbId and a name cleaned by CleanFromNonAscii.
/// </summary>
public class SocialSlotsPlayer
{
	private string _name;

	public string fbId { get; set; }
	public string name {
		get{return _name;}
		set{ _name = value.CleanFromNonAscii();}
	}

	public SocialSlotsPlayer()
	{
	}
}
