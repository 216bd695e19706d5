/*
 * Hides objects that don't suit the screen shape when the component wakes. On widescreen it
 * deactivates normal-only entries; on other screens it deactivates widescreen-only entries. It
 * never activates anything.
 */
using UnityEngine;
using System;

public class CustomAspectRatioObjects : MonoBehaviour
{
	public enum TargetAspect
	{
		WidescreenOnly, NormalOnly
	}
	[Serializable]
	public class ObjectEntry
	{
		public TargetAspect _aspect;
		public GameObject _gameObject;
	}

	public ObjectEntry[] _objects;

	void Awake()
	{
		foreach (ObjectEntry entry in _objects)
		{
			if (Brain._widescreen && entry._aspect == TargetAspect.NormalOnly)
			{
				entry._gameObject.SetActive(false);
			}
			else if (!Brain._widescreen && entry._aspect == TargetAspect.WidescreenOnly)
			{
				entry._gameObject.SetActive(false);
			}
		}
	}
}
