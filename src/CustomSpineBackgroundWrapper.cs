/*
 * Replaces the referenced prefab with a child instance and points _bg at that instance's
 * component.
 */
using UnityEngine;

public class CustomSpineBackgroundWrapper : MonoBehaviour 
{
	public CustomSpineBackground _bg;

	private void Awake()
	{
		Transform child = FCUtils.InstantiateAsChild(_bg.transform, transform);
		_bg = child.GetComponent<CustomSpineBackground>();
	}
}
