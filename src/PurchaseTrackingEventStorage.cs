/*
 * Holds one purchase's pending tracking event with its processed and verified flags, and formats
 * them for log output.
 */
using UnityEngine;


public class PurchaseTrackingEventStorage
{
	public bool _processed;
	public bool _verified;
	public TrackingEvent _tracking;

	public override string ToString()
	{
		return $"processed={_processed}, verified={_verified}, date={(_tracking == null ? "null" : _tracking.date.ToUniversalTime().ToString())}, sku={(_tracking == null ? "null" : _tracking.sku)}";
	}
}
