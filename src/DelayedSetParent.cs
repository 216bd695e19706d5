using UnityEngine;

/// <summary>
/// Reparents this transform to _newParent in Awake or in Start, depending on _onAwake. A positive
/// _delaySeconds delays the change through HelperMethods.CallAfterDelay.
/// </summary>
public class DelayedSetParent : MonoBehaviour
{
	public Transform _newParent;
	public float _delaySeconds;
	public bool _onAwake;
	public bool _worldPositionStays;

	void Awake()
	{		
		if (_onAwake)
		{
			DoReparent();
		}
	}

	void Start()
	{
		if (!_onAwake)
		{
			DoReparent();
		}
	}

	private void DoReparent()
	{
		if (_delaySeconds > 0)
		{
			HelperMethods.CallAfterDelay(() => {
				// When _worldPositionStays is true, SetParent keeps the world position and
				// rotation; otherwise it keeps the local values.
				transform.SetParent(_newParent, _worldPositionStays);
			}, _delaySeconds );
		}
		else
		{
			transform.SetParent(_newParent, _worldPositionStays);
		}
	}
}
