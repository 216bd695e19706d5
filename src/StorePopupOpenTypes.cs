/// <summary>
/// Where a store popup was opened from, as reported in purchase tracking events.
/// </summary>
public enum StorePopupOpenTypes
{
	tournament_pack,
}
