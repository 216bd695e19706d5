/*
 * Places listed objects once, at wake-up, according to screen shape. Tablet entries apply on
 * non-widescreen screens, Widescreen entries on widescreen, and Custom entries when the screen's
 * aspect ratio nearly equals their own. Each entry can match at most one branch. If several
 * matching entries share an object, the last one in the array wins.
 */
using UnityEngine;
using System;

[Obsolete]
public class CustomAspectRatioPosition : MonoBehaviour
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
		public bool _useRectTransform;
		public Vector3 _position;
		public Vector2 _customSize;

		/// <summary>
		/// Width over height of _customSize. For example, 1024 by 768 gives about 1.333, the same
		/// as 4 by 3. A zero height gives infinity or NaN, which matches no ordinary screen ratio.
		/// </summary>
		public float _aspectRatio { get { return _customSize.x / _customSize.y; } }
	}

	[Header("OBSOLETE! Use TransformScaler")]
	public ObjectEntry[] _objects;

	void Awake()
	{
		foreach (ObjectEntry entry in _objects)
		{
			if (!Brain._widescreen && entry._aspect == TargetAspect.Tablet)
			{
				if (entry._useRectTransform)
				{
					RectTransform rc = entry._gameObject.GetComponent <RectTransform>();
					if (rc != null)
					{
						// Only x and y reach the anchored position, because the Vector3 to Vector2
						// conversion drops z. An object without a RectTransform is left unchanged.
						rc.anchoredPosition = entry._position;
					}
				}
				else
				{
					entry._gameObject.transform.localPosition = entry._position;
				}
			}
			if (Brain._widescreen &&  entry._aspect == TargetAspect.Widescreen)
			{
				if (entry._useRectTransform)
				{
					RectTransform rc = entry._gameObject.GetComponent <RectTransform>();
					if (rc != null)
					{
						rc.anchoredPosition = entry._position;
					}
				}
				else
				{
					entry._gameObject.transform.localPosition = entry._position;
				}
			}
			if (entry._aspect == TargetAspect.Custom && Mathf.Approximately(Brain._aspectRatio, entry._aspectRatio))
			{
				if (entry._useRectTransform)
				{
					RectTransform rc = entry._gameObject.GetComponent <RectTransform>();
					if (rc != null)
					{
						rc.anchoredPosition = entry._position;
					}
				}
				else
				{
					entry._gameObject.transform.localPosition = entry._position;
				}
			}
		}
	}
}
