// Stand-in for 2D Toolkit (tk2d): the 2D camera. Its screen extents are its native resolution
// divided by the zoom factor, centred on the camera.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	private static tk2dCamera inst;

	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	[SerializeField] private float zoomFactor = 1;

	/// <summary>
	/// The first tk2dCamera awake, or else any found.
	/// </summary>
	public static tk2dCamera Instance
	{
		get
		{
			if (inst == null) inst = FindObjectOfType<tk2dCamera>();
			return inst;
		}
	}

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set { zoomFactor = value; }
	}

	public Camera ScreenCamera
	{
		get { return GetComponent<Camera>(); }
	}

	public Rect ScreenExtents
	{
		get
		{
			float width = nativeResolutionWidth / zoomFactor;
			float height = nativeResolutionHeight / zoomFactor;
			Vector3 p = transform.position;
			return new Rect(p.x - width * 0.5f, p.y - height * 0.5f, width, height);
		}
	}

	void Awake()
	{
		if (inst == null) inst = this;
	}
}
