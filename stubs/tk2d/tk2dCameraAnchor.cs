// Stand-in for 2D Toolkit (tk2d): keeps an object at an anchor of a camera's view. It keeps the
// camera it is given; nothing positions it.
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] private Camera _anchorCamera;

	public Camera AnchorCamera
	{
		get { return _anchorCamera; }
		set { _anchorCamera = value; }
	}
}
