/*
 * Each time the object is enabled, spawns a copy of uppercut at its position and rotation.
 */
using UnityEngine;

public class SonicUppercutInstantiate : MonoBehaviour {

	public GameObject uppercut;
	
	void OnEnable()
	{
		Instantiate(uppercut, transform.position, transform.rotation);
	}

}
