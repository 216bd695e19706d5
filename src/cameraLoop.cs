/*
 * Moves the object by _CameraSpeed every frame, so its speed depends on frame rate. Once its x
 * reaches the end transform's x, it snaps back to the local position captured in Start.
 */
using UnityEngine;

public class cameraLoop : MonoBehaviour {
	public Transform _EndCameraPosition;
	private Vector3 _CameraStartPosition;
	public Vector3 _CameraSpeed=new Vector3(1,0,0);
	void Start () {
		_CameraStartPosition=transform.localPosition;
	}
	void Update () {
		gameObject.transform.localPosition+=_CameraSpeed;
		if(gameObject.transform.localPosition.x>=_EndCameraPosition.transform.localPosition.x)
		gameObject.transform.localPosition=_CameraStartPosition;
	}
}
