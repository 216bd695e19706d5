/*
 * Logs "enter" as an error whenever a collider enters this trigger.
 */
using UnityEngine;

public class PinballCollisionDebug : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		Debug.LogError("enter");
	}
}
