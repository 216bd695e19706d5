/*
 * When a collider leaves this trigger, it disables the force field's collider and, after 0.2 s,
 * activates a gate that Start hid.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(PinballForceField))]
public class SafePlunger : MonoBehaviour
{
	[SerializeField] Transform _gate;
	

	private PinballForceField _force;

	void Start()
	{
		_force = GetComponent<PinballForceField>();
		if (_gate != null)
		{
			_gate.gameObject.SetActive(false);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (_gate != null)
		{
			DOVirtual.DelayedCall(0.2f, () => {_gate.gameObject.SetActive(true);});
		}

	    _force._collider.enabled = false;
	}
}
