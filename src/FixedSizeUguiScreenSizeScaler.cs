using System.Collections;
using UnityEngine;

/// <summary>
/// For fixed size objects, used below 1x.
/// Will scale the bounding UI down so that it fits on the screen,
/// while not being larger than the given size.
/// </summary>
public class FixedSizeUguiScreenSizeScaler : MonoBehaviour
{
	[Tooltip("the parent object or canvas that shows the full canvas height")]
	public RectTransform _fullSizeObject;

	[Tooltip("the UGUI object that is your object's height")]
	public RectTransform _ourSizeObject;

	[Tooltip("if > 0, will set the scale to this if on an iPad aspect ratio")]
	public float _overrideIpadScale;

	public float _minScale = 0.5f;

	public float _maxScale = 1f;

	/// <summary>
	/// Will be bound by height, we give preference to making sure our object doesn't
	/// clip off the top.
	/// </summary>
	public bool _doHeight = true;

	/// <summary>
	/// Will be bound by width, making sure our object doesn't
	/// clip off the sides.
	/// </summary>
	public bool _doWidth = true;

	public void Awake()
	{
		StartCoroutine(AwakeCor());
	}

	private IEnumerator AwakeCor()
	{
		// Waiting for the end of the frame lets layout settle so rect sizes are final.
		yield return new WaitForEndOfFrame();
		float screenHeight = _fullSizeObject.rect.height;
		float screenWidth = _fullSizeObject.rect.width;
		float ourHeight = _ourSizeObject.rect.height;
		float ourWidth = _ourSizeObject.rect.width;

		// this might not be the actual ratio of the monitor, but if it is
		// close to 1:1.3333 then it should be ok for scaling purposes.
		float screenAr = screenWidth / screenHeight;
		// The iPad override applies only within 0.01 of a 4:3 ratio, such as 1024x768 giving
		// 1.3333.
		if (_overrideIpadScale > 0 && Mathf.Abs(screenAr - 1.3333f) < 0.01f)
		{
			transform.localScale = new Vector3(_overrideIpadScale, _overrideIpadScale, 1);
			yield break;
		}

		if (_doHeight || _doWidth)
		{
			bool badHeight = ourHeight > screenHeight;
			bool badWidth = ourWidth > screenWidth;

			// Scaling happens only when the object overflows; an object that fits keeps its scale.
			if (badHeight || badWidth)
			{
				// For example, screen height 600 and object height 800 give a ratio of 0.75,
				// clamped between _minScale and _maxScale.
				float heightRatio = screenHeight / ourHeight;
				float widthRatio = screenWidth / ourWidth;
				
				float ratio = _doHeight && _doWidth 
					? Mathf.Min(heightRatio, widthRatio)
					: _doHeight ? heightRatio : widthRatio;

				float scale = Mathf.Min(_maxScale, Mathf.Max(_minScale, ratio));
				transform.localScale = new Vector3(scale, scale, transform.localScale.z);
			}
		}
	}
}
