/*
 * Sets localScale on listed objects once, at wake-up. Widescreen entries apply on widescreen
 * screens and Tablet entries on the others. Custom entries apply when Brain._aspectRatio nearly
 * equals _customSize.x / _customSize.y.
 */
using UnityEngine;
using System;

[Obsolete]
public class CustomAspectRatioScale : MonoBehaviour
{
	public enum TargetAspect
	{
		Widescreen, Tablet, Custom
	}
	[Serializable]
	public class ObjectEntry
	{
		public TargetAspect _aspect;
		public GameObject _gameObject;
		public Vector3 _scale;
		public Vector2 _customSize;

		public float _aspectRatio { get { return _customSize.x / _customSize.y; } }
	}

	[Header("OBSOLETE! Use TransformScaler")]
	public ObjectEntry[] _objects;

	void Awake()
	{
		foreach (ObjectEntry entry in _objects)
		{
			// Every branch skips entries with no object assigned, so an empty slot in the array is
			// harmless.
			if (Brain._widescreen && entry._aspect == TargetAspect.Widescreen && entry._gameObject != null)
			{
				entry._gameObject.transform.localScale = entry._scale;
			}
			if (!Brain._widescreen && entry._aspect == TargetAspect.Tablet && entry._gameObject != null)
			{
				entry._gameObject.transform.localScale = entry._scale;
			}
			if (entry._aspect == TargetAspect.Custom && Mathf.Approximately(Brain._aspectRatio, entry._aspectRatio) && entry._gameObject != null)
			{
				entry._gameObject.transform.localScale = entry._scale;
			}		
		}
	}
}
