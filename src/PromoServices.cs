/*
 * Plain data for promotions: a request listing promo ids, a timer record for each promo, and a
 * user's inactive, active and viewed promo lists.
 */
using System;
using System.Collections.Generic;
using ZENLANIX;

public class PromoRequest
{
	public List<String> _promoIds = new List<string>();
}

public class PromoTimer
{
	/// <summary>
	/// A value of -1 marks a time that has not been set yet.
	/// </summary>
	public long _startTime = -1;
	public long _inactiveStartTime = -1;
	public string _promoProxyGuid;
	public bool _started;
	public int _seasonCount = -1;
	public string _seasonName;
	public DateTime _endTIme;

	public PromoTimer() { }

	public PromoTimer(string promoProxyGuid, bool started)
	{
		_promoProxyGuid = promoProxyGuid;
		_started = started;
		// The start time is stored as local-clock DateTime ticks, in 100 ns units.
		_startTime = DateTime.Now.Ticks;
	}
}

public class UserPromo
{
	public bool _modified;
	public int _promoApiVersion;
	public int _releaseVersion;
	public List<PromoTimer> _inactivePromos = new List<PromoTimer>();
	public List<PromoTimer> _activePromos = new List<PromoTimer>();
	public List<PromoTimer> _viewedPromos = new List<PromoTimer>();
	public string _promoToForceShow = string.Empty;
}
