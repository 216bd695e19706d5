/*
 * A guid lookup response. Its hash string joins the guid, hasData, device id and date, then
 * appends the persisted-data JSON only when that JSON is non-empty.
 */
using System;
using System.Text;
public class GuidResponse : ValidatingMessage
{
	public string guid;
	public bool hasData;
	public string deviceId;
	public string pdJson;
	public DateTime date;

	public GuidResponse()
	{
	}

	public static StringBuilder sb = new StringBuilder ();

	public override string GetHashMessage()
	{
		sb.Length = 0;
		sb.Append (guid);
		sb.Append (",");
		sb.Append (hasData);
		sb.Append (",");
		sb.Append (deviceId);
		sb.Append (",");
		sb.AppendSpecial(date);
		if (pdJson.IsNotEmpty())
		{
			sb.Append (",");
			sb.Append (pdJson);
		}
		return sb.ToString ();
	}
}
