/*
 * Turns the sky dome about its local Y axis as the ground moves and keeps its world X on the lower
 * 3D scene camera's X.
 */
using UnityEngine;

public class SkyDomeController : MonoBehaviour
{
	private Transform _t;
	public float _rotationSpeedMod = 1f;
	public bool _rotate = true;

	private void Start()
	{
		_t = base.transform;
		RunningAnimationController.instance._onGroundMoved += OnGroundMoved;
	}

	private void OnGroundMoved(float distance)
	{
		if (_rotate)
		{
			// Each unit of distance adds _rotationSpeedMod degrees, so 350 plus 20 gives 10 after
			// the modulo.
			float yaw = (_t.localEulerAngles.y + distance * _rotationSpeedMod) % 360f;
			_t.localEulerAngles = new Vector3(_t.localEulerAngles.x, yaw, _t.localEulerAngles.z);
		}
		Vector3 position = base.transform.position;
		position.x = RunningAnimationController.instance._cameras3D._3DSceneBelow.transform.position.x;
		base.transform.position = position;
	}
}
