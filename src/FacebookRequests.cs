/*
 * Carries gift data through Facebook app requests and turns incoming request JSON into checked
 * gift records. FacebookRequestData packs a prize type, quantity and sender id into a
 * pipe-separated string followed by its hash, and CreateFromCsv reads that same layout back. The
 * FacebookRequest constructor pulls the id, sender, time and data string out of the JSON. It then
 * parses the data, runs the inherited ValidateMessage check and compares the embedded sender with
 * the JSON sender. Only when all of these pass is isValid set and the prize copied in, and
 * ClaimGiftComplete later uploads a tracking event for a successful claim.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class FacebookRequestData : ValidatingMessage {
	/// <summary>
	/// Shared by every instance and cleared at the start of each GetHashMessage call, so two
	/// hash-message builds must not run at the same time.
	/// </summary>
	public static StringBuilder sb = new StringBuilder();
	public TreasurePrizeType _prizeType;
	public ulong _quantity;
	public string _senderFbId;
	
	public override string ToString() {
		return String.Format("{0}-{1}", _prizeType, _senderFbId);
	}
	
	/// <summary>
	/// Builds the text the hash covers: numeric prize type, quantity and sender id joined by pipes,
	/// e.g. type 4, quantity 500, sender "123" gives "4|500|123".
	/// </summary>
	public override string GetHashMessage() {
		sb.Length = 0;
		sb.Append((int)_prizeType);
		sb.Append("|");
		sb.Append(_quantity);
		sb.Append("|");
		sb.Append(_senderFbId);
		return sb.ToString();
	}
	
	/// <summary>
	/// Expects at least four pipe-separated fields (prize type, quantity, sender id, hash); extra
	/// fields are ignored, and any malformed number logs and yields null. A sender id containing a
	/// pipe would shift the hash into the wrong field.
	/// </summary>
	public static FacebookRequestData CreateFromCsv(string csv) {
		string[] split = csv.Split('|');
		if (split.Length < 4) {
			FC.Debug.LogError("FacebookRequestData.CreateFromCsv: error 1: "+csv);
			return null;
		}
		var newFreeGift = new FacebookRequestData();
		
		int pId = 0;
		// Any integer is accepted and cast to the enum, whether or not a member has that value.
		if (int.TryParse(split[0], out pId))
			newFreeGift._prizeType = (TreasurePrizeType)pId;
		else {
			FC.Debug.LogError("FacebookRequestData.CreateFromCsv: error 2: "+csv);
			return null;
		}
		
		if (ulong.TryParse(split[1], out newFreeGift._quantity)) {
		}
		else {
			FC.Debug.LogError("FacebookRequestData.CreateFromCsv: error 3: "+csv);
			return null;
		}
		
		newFreeGift._senderFbId = split[2];
		newFreeGift.hash = split[3];
		
		return newFreeGift;
	}
	
	/// <summary>
	/// Output is the hash message plus "|" plus hash, the exact layout CreateFromCsv reads back;
	/// the inherited SetHash is called before hash is read.
	/// </summary>
	public string HashAndSerializeToCsv() {
		SetHash();
		string s = String.Format(
			"{0}|{1}",
			GetHashMessage(),
			hash
		);
		// Results over 255 characters are not returned; the literal string "error" comes back
		// instead, so callers must check for it.
		if(s.Length > 255) {
			FC.Debug.LogError("FacebookRequestData.HashAndSerializeToCsv: FB only supports 255 chars and we're "+s.Length+"! "+s);
			return "error";
		}
		
		return s;
	}
}


public class FacebookRequest {
	public SocialNetworkActionType actionType;
	public TreasurePrizeType prizeType;
	public ulong quantity;
	public string fromUserName;
    public string fromUserId;
    public string requestId;
    public string objectId;
    public string message;
    public string data;
    public DateTime createdTime;
    public bool isValid;
    public bool dummyGift;

	
	public FacebookRequest() { }
	
	/// <summary>
	/// isValid stays false on every early return and on each failed data check; it turns true only
	/// in the final branch.
	/// </summary>
	public FacebookRequest(Dictionary<string, object> json) {
		isValid = false;
		
		// parse id
		requestId = json.SafeGet<string>("id");
		if (requestId == null) {
			FC.Debug.LogWarning("FacebookRequest: could not parse request id");
			isValid = false;
			return;
		}
		
		// parse action_type
		string actionType_str = json.SafeGet<string>("action_type");
		// The JSON value has its first letter upper-cased to match the enum name; Enum.Parse
		// throws for a name with no matching member.
		if (actionType_str != null)
			actionType = (SocialNetworkActionType)Enum.Parse(typeof(SocialNetworkActionType), UppercaseFirstLetter(actionType_str));

		// parse from
		var from = json.SafeGet<Dictionary<string, object>>("from");
		if (from != null) {
			fromUserName = from["name"] as string;
            fromUserId = from["id"] as string;
		}

		// parse message
		message = json.SafeGet<string>("message");

		// parse created_time
		string createdTime_str = json.SafeGet<string>("created_time");
		// The parsed time is converted to UTC; a missing or unparsable time ends construction with
		// the request invalid and no data read.
		if (!string.IsNullOrEmpty(createdTime_str) && DateTime.TryParse(createdTime_str, out createdTime)) {
			createdTime = createdTime.ToUniversalTime();
		}
		else {
			isValid = false;
			FC.Debug.LogWarning("FacebookRequest: not a valid request because "
				+"date is missing or invalid. "
				+requestId+", "+createdTime_str);
			return;
		}

		// parse data
		data = json.SafeGet<string>("data");
		if (data != null) {
			FacebookRequestData freeGift = FacebookRequestData.CreateFromCsv(data);
			if(freeGift == null) {
				FC.Debug.LogWarning("FacebookRequest: not a valid request because "
					+"data failed to parse. "
					+requestId+", "+data);
			}
			else if(!freeGift.ValidateMessage(0)) {
				FC.Debug.LogWarning("FacebookRequest: not a valid request because "
					+"data failed security check. "
					+requestId+", "+data);
			}
            else if(freeGift._senderFbId != fromUserId) {
				FC.Debug.LogWarning("FacebookRequest: not a valid request because "
					+"request sender id's dont match. "
					+fromUserId+", "+data);
            }
			else {
				prizeType = freeGift._prizeType;;
				quantity = freeGift._quantity;
				isValid = true;
			}
		}
		else {
			FC.Debug.LogWarning("FacebookRequest: not a valid request because "
				+"data is missing. "+requestId);
		}
	} // FacebookRequest c'tor

    /// <summary>
    /// Coin prizes show their amount, e.g. quantity 500 gives "gold x500"; other types show the
    /// enum name.
    /// </summary>
    public string prizeName {
        get {
            switch(prizeType) {
                case TreasurePrizeType.CoinVariableAmount:
                    return $"gold x{quantity}";
                default:
                    return prizeType.ToString();
            }
        }
    }

	/// <summary>
	/// Only the first character changes: "abc" becomes "Abc"; null or empty gives an empty string.
	/// </summary>
	private string UppercaseFirstLetter(string str) {
		if (string.IsNullOrEmpty(str))
			return string.Empty;

		if (str.Length == 1)
			return char.ToUpper(str[0]).ToString();
		
		return char.ToUpper(str[0]) + str.Substring(1);
	}
	
    public override string ToString() {
		return string.Format("Request <{0}> of type {1} from {2} : {3} with data: {4}", requestId, actionType, fromUserName, message, data);
	}
	
	/// <summary>
	/// Logs every call but uploads a tracking event only when the claim succeeded; prizeId is
	/// passed in rather than read from prizeType.
	/// </summary>
	public void ClaimGiftComplete(bool claimSuccess, TreasurePrizeType prizeId) {
		FC.Debug.Log(string.Format("FacebookRequest.ClaimGiftComplete: reqId({0}) success({1})", requestId, claimSuccess));
		// track purchase event
		if (claimSuccess) {
			var trackEvent = new TrackingEvent(TrackingEventCategory.channel) {
				sub2 = TrackingEventSub2.gift,
				sub3 = prizeId.ToString(),
				sub5 = "facebook",
				sub4 = "client",
				sub6 = TrackingEventSub6.claim.ToString(),
				val = quantity,
				cnt = 1,
				txt_val = message,
				target_fbId = fromUserId,
				fb_req_id = requestId,
				playerFbId = DataPersister.instance._FacebookUserId,
			};
			TrackingEngine.UploadEvent(trackEvent, true);
		} // claimSuccess
	} // ClaimGiftComplete
	
	
} // FacebookRequest
