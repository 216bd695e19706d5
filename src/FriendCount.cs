/// <summary>
/// A validating message carrying a friend count and a device id as plain fields.
/// </summary>
public class FriendCount : ValidatingMessage
{
	public int cnt;
	public string deviceId;

	public FriendCount()
	{
	}
}
