/*
 * A validating message describing a shared prize post, filled from persisted player data when it
 * is constructed. GetHashMessage joins the player ids, post time, prize and tracking event into
 * one string with fixed separators. Changing their order or separators changes the string
 * produced.
 */
using System;
using ZENLANIX.DataManagement;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class FacebookPost : ValidatingMessage
{
	public FacebookPost() { }

	public FacebookPost(TreasurePrizeType prize, ulong prizeAmount, string trackingEvent, DateTime postTime)
	{
		// Joining the player guid with the ticks of the post time gives an id that differs for
		// each post time of the same player.
		postGuid = DataPersister.instance._data.guid + "_" + postTime.Ticks.ToString ();
		postDate = postTime; //ACTUALLY IS TIME OF SHARE
		prizeId = (int)prize;
		this.prizeAmount = prizeAmount;
		playerFbId = DataPersister.instance._FacebookUserId;
		playerGuid = DataPersister.instance._data.guid;
		playerFN = DataPersister.instance._FirstName;
		// An empty first name falls back to the Facebook id.
		if (string.IsNullOrEmpty (playerFN))
			playerFN = playerFbId;
		postTrackingEvent = trackingEvent;
	}
	public string postGuid { get; set; }
	public string playerGuid{ get; set; }
	public string playerFbId{ get; set; }
	public string playerFN{ get; set; }
	public DateTime postDate{ get; set; }
	public int prizeId{ get; set; }

	public ObscuredULong prizeAmount{ get; set; }
	public string postTrackingEvent { get; set; }

	public override string ToString ()
	{
		return String.Format ("postGuid({0}) fbName({1}) fbId({2}) prizeAmt({3:N0}) prizeId({4})",
			postGuid, playerFN, playerFbId, prizeAmount, prizeId);
	}

	public override string GetHashMessage ()
	{
		StringBuilder sb = new StringBuilder ();
		sb.Append (playerGuid);
		sb.Append ("-");
		sb.Append (playerFbId);
		sb.Append (",");
		sb.AppendSpecial(postDate);
		sb.Append ("|");
		sb.Append (prizeId);
		sb.Append (",");
		sb.Append ((ulong)prizeAmount);
		sb.Append (".");
		sb.Append (postTrackingEvent);
		return sb.ToString ();
	}
}
