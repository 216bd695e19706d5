using UnityEngine;

/// <summary>
/// An object whose size follows the screen: per axis, _customModifiers blends its own size (0) into
/// the screen's (1). UpdateValues computes _dimensions.
/// </summary>
public class SizedObject : MonoBehaviour
{
	public Vector2 _size;
	public Vector2 _customModifiers;

	public Vector2 _dimensions { get; private set; }

	public void UpdateValues()
	{
		Vector2 screen = new Vector2(Screen.width, Screen.height);
		_dimensions = new Vector2(Mathf.Lerp(_size.x, screen.x, _customModifiers.x), Mathf.Lerp(_size.y, screen.y, _customModifiers.y));
		RectTransform rect = transform as RectTransform;
		if (rect != null)
		{
			rect.sizeDelta = _dimensions;
		}
	}
}
