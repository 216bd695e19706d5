/*
 * Turns this object toward _target every frame after other updates, using world +Z as the up hint;
 * its particles simulate in world space, so ones already emitted keep their place while it turns.
 */
using UnityEngine;

public class LaserController : MonoBehaviour 
{
	public Transform _target;

	private ParticleSystem _ps;
	private ParticleSystem.Particle[] _Particles;

	void Start() 
	{
		_ps = GetComponent<ParticleSystem>();
		_ps.simulationSpace = ParticleSystemSimulationSpace.World;
	}

	void LateUpdate() 
	{
		transform.LookAt(_target, Vector3.forward);
	}
}
