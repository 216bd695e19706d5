/*
 * Holds a serialized array of GameObjects assigned in the Unity inspector.
 */
using UnityEngine;

public class SlotMachineExtras : MonoBehaviour
{
	public GameObject[] _objects;
}
