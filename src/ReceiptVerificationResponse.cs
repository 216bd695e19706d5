/*
 * A receipt check response whose hash joins the receipt id, validity, guid and device id with
 * commas.
 */
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class ReceiptVerificationResponse : ValidatingMessage
{
	public string guid;
	public bool valid;
	public string deviceId;
	public string receiptId;

	public bool sandbox;

	public ReceiptVerificationResponse()
	{
	}

	public static StringBuilder sb = new StringBuilder ();

	public override string GetHashMessage()
	{
		sb.Length = 0;
		sb.Append (receiptId);
		sb.Append (",");
		sb.Append (valid);
		sb.Append (",");
		sb.Append (guid);
		sb.Append (",");
		sb.Append (deviceId);
		// The sandbox flag is appended only when it is true and with no separator, so a
		// non-sandbox hash ends at the device id.
		if (sandbox)
		{
			sb.Append (sandbox);
		}
		return sb.ToString();
	}
}
