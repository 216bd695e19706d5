/*
 * Holds one promotion's id, active time window, asset bundle URL, passive actions and lobby card.
 * GetHashMessage joins these fields into a comma-separated string; readiness is a flag subclasses
 * may set.
 */
using UnityEngine;
using System;
using System.Text;

public class PromoResponse : EncryptedMessage {
	public string _id;
	public DateTime _startDate;
	public DateTime _endDate;
	public string _assetBundleURL;
	public PromoActionType[] _passivePromoActions;
	protected bool _isPromoReady = false;
	public GameObject _lobbyCard;
	
	/// <summary>
	/// Static, so one buffer serves every instance; GetHashMessage clears it before each use.
	/// </summary>
	public static StringBuilder sb = new StringBuilder();

	public override string ToString ()										{
        return string.Format ("PROMO _startDate:{0} _endDate:{1} _assetBundleURL:{2} _passivePromoActions:{3}",_startDate,_endDate,_assetBundleURL,_passivePromoActions);
    }
	
	public virtual string GetUniquePromoId()								{
		return string.Format ("{0}", _id);
	}

	/// <summary>
	/// Both bounds are inclusive, checked against local time.
	/// </summary>
	public virtual bool IsValidTime()										{
		if (DateTime.Now > _endDate) 										{
			return false;
		}
		
		if (DateTime.Now < _startDate) 										{
			return false;
		}
		
		return true;
	}

    public override string GetHashMessage ()								{
		sb.Length = 0;
		sb.Append(_id);
		sb.Append(",");
		sb.Append(_startDate);
		sb.Append(",");
		sb.Append(_endDate);
		sb.Append(",");
		sb.Append(_assetBundleURL);
		sb.Append(",");
		// A null array adds nothing, so the string ends after the URL's comma; each action adds
		// its text and a trailing comma.
		if (_passivePromoActions != null)										{
			for(int i=0;i<_passivePromoActions.Length;i++)						{
				sb.Append("" + _passivePromoActions[i]);
				sb.Append(",");
			}
		}
		
	return sb.ToString();
    }
	
	public virtual bool IsPromoReady() 										{
		return _isPromoReady;
	}
}
