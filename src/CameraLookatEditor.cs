/*
 * Runs in edit and play mode, turning its own transform toward a target each frame with the Y
 * angle then forced to zero.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CameraLookatEditor : MonoBehaviour 
{
	public Transform _camera;
	public Transform _objectToLookAt;

	private void OnEnable()
	{
		_camera = transform;
	}

	private void Update () 
	{
		if (_objectToLookAt != null) 
		{
			_camera.LookAt(_objectToLookAt);
			_camera.rotation = Quaternion.Euler(_camera.localEulerAngles.x, 0f, _camera.localEulerAngles.z);
		}
	}
}
