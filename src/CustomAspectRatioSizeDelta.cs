/*
 * Sets sizeDelta on listed RectTransforms once, at wake-up. Widescreen entries apply on widescreen
 * screens and Tablet entries on the others. Custom entries apply when Brain._aspectRatio nearly
 * equals width over height of _customSize.
 */
using UnityEngine;
using System;

[Obsolete]
public class CustomAspectRatioSizeDelta : MonoBehaviour
{
	public enum TargetAspect
	{
		Widescreen, Tablet, Custom
	}
	[Serializable]
	public class ObjectEntry
	{
		public TargetAspect _aspect;
		public RectTransform _rectTransform;
		public Vector2 _deltaSize;
		public Vector2 _customSize;

		/// <summary>
		/// For example, a _customSize of 16 by 9 gives about 1.778. Mathf.Approximately then
		/// accepts only a near-exact screen ratio, so 16 by 10 would not match.
		/// </summary>
		public float _aspectRatio { get { return _customSize.x / _customSize.y; } }
	}

	[Header("OBSOLETE! Use TransformScaler")]
	public ObjectEntry[] _objects;

	void Awake()
	{
		foreach (ObjectEntry entry in _objects)
		{
			if (Brain._widescreen && entry._aspect == TargetAspect.Widescreen && entry._rectTransform != null)
			{
				entry._rectTransform.sizeDelta = entry._deltaSize;
			}
			if (!Brain._widescreen && entry._aspect == TargetAspect.Tablet && entry._rectTransform != null)
			{
				entry._rectTransform.sizeDelta = entry._deltaSize;
			}
			if (entry._aspect == TargetAspect.Custom && Mathf.Approximately(Brain._aspectRatio, entry._aspectRatio) && entry._rectTransform != null)
			{
				entry._rectTransform.sizeDelta = entry._deltaSize;
			}		
		}
	}
}
