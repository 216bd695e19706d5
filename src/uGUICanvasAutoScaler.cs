using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales a uGUI canvas to the screen: the canvas keeps its reference resolution and matches the
/// screen's height on screens wider than the reference, its width on narrower ones. Bars that place
/// themselves by the scaled size wait for _onInitialized.
/// </summary>
public class uGUICanvasAutoScaler : MonoBehaviour
{
	public event Action _onInitialized;

	public Vector2 _referenceResolution = new Vector2(1024, 768);

	public bool IsInitialized { get; private set; }

	void Start()
	{
		CanvasScaler scaler = GetComponent<CanvasScaler>();
		if (scaler == null)
		{
			scaler = gameObject.AddComponent<CanvasScaler>();
		}
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		scaler.referenceResolution = _referenceResolution;
		float screenAspect = (float)Screen.width / Screen.height;
		scaler.matchWidthOrHeight = screenAspect >= _referenceResolution.x / _referenceResolution.y ? 1f : 0f;

		IsInitialized = true;
		if (_onInitialized != null)
		{
			_onInitialized();
		}
	}
}
