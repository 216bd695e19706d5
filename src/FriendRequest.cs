/*
 * A friend request message whose GetHashMessage joins its five properties with commas, with the
 * date written by AppendSpecial.
 */
using System;
using System.Text;
public class FriendRequest : ValidatingMessage
{
	public FriendRequest()
	{
	}

	/// <summary>
	/// Shared by all instances and cleared at the start of each GetHashMessage call.
	/// </summary>
	public static StringBuilder sb = new StringBuilder ();

	public string senderGuid{ get; set; }
	public string receiverIpOrId{ get; set; }
	public string userData{ get; set; }
	public int friendRequestType{ get; set; }
	public DateTime createdDate{ get; set; }

	public override string GetHashMessage()
	{
		sb.Length = 0;
		sb.Append (senderGuid);
		sb.Append (",");
		sb.Append (receiverIpOrId);
		sb.Append (",");
		sb.Append (userData);
		sb.Append (",");
		sb.Append (friendRequestType);
		sb.Append (",");
		sb.AppendSpecial(createdDate);
		return sb.ToString ();
	}
}
