/*
 * Component carrying a PromoInfo set on a game object.
 */
using UnityEngine;

public class PromoTesterData : MonoBehaviour {
	public PromoInfo _promoInfo;
}
