/*
 * Shows one of two child objects, dark or light, to match a style that is applied from the
 * inspector in Awake and can be changed later through SetStyle; the other object is hidden.
 */
using UnityEngine;

public class Spinner : MonoBehaviour 
{
	public enum Style { Dark, Light };

	[HideInInspector] public Transform t;

	public Style _style;
	public GameObject _dark;
	public GameObject _light;

	void Awake()
	{
		t = transform;
		SetStyle( _style);
	}

	public void SetStyle( Style newStyle)
	{
		_style = newStyle;

		switch( _style)
		{
		case Style.Dark:
			FCUtils.SafeSetStatus( _dark, true);
			FCUtils.SafeSetStatus( _light, false);
			break;
		case Style.Light:
			FCUtils.SafeSetStatus( _dark, false);
			FCUtils.SafeSetStatus( _light, true);
			break;
		}
	}
}
