using UnityEngine;

/// <summary>
/// Copies the world position of _posToFollow onto this object every frame, using a transform cached
/// in Awake.
/// </summary>
public class FollowPosition : MonoBehaviour
{
	public Transform _posToFollow;
	private Transform _t;
	
	void Awake()
	{
		_t = transform;
	}
	
	void Update()
	{
		if (_posToFollow != null)
		{
			_t.position = _posToFollow.position;
		}
	}
}
