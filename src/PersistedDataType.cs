/// <summary>
/// Kinds of persisted data, numbered 0 to 6, with None as the default.
/// </summary>
public enum PersistedDataType
{
	None,
	PersistedData,
	UserTrackingData,
	SocialNetworkIdToGuidMap,
	DeviceIdToGuidMap,
	DeletedGuids,
	GuidResponse
}
