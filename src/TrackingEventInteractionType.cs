/// <summary>
/// The interaction a tracking event reports (TrackingEvent.interaction).
/// </summary>
public enum TrackingEventInteractionType
{
	purchase,
}
