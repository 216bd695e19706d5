using UnityEngine;

/// <summary>
/// Base of the views that report the place in the game they are shown at; the place names are used
/// as store and promo names in tracking events.
/// </summary>
public abstract class ALocationSignalisableView : MonoBehaviour
{
	public enum Location
	{
		StoreSubscriptionPanel,
	}
}
