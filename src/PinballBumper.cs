/*
 * Raises OnHit on each collision; PinballBall reads _force to size its kick.
 */
using System;
using UnityEngine;

public class PinballBumper : MonoBehaviour
{
	public Action<PinballBumper, Collision>		OnHit;

	public float								_force;

	void OnCollisionEnter(Collision collision)
	{
		if (OnHit != null)
			OnHit(this, collision);
	}
}
