/*
 * Each frame copies _src's world yaw into this object's local rotation, with X and Z held at zero.
 */
using UnityEngine;


public class FollowEuler : MonoBehaviour
{
	#region Serialized Fields

	[SerializeField]
	private Transform				_src;

	#endregion

	private Transform				_t;
	
	#region MonoBehaviour Methods

	private void Start()
	{
		_t = transform;
	}
	
	private void Update()
	{
		_t.localEulerAngles = new Vector3(0, _src.eulerAngles.y, 0);
	}
	#endregion
}
