using UnityEngine;
using System.Collections.Generic;

// Base class for a projectile animator
public abstract class ProjectileAnimator
{
	// Generic particle emit interface
	// For prefab creation specify it in the "Projectiles" class, here we should concern only about parametrized animation
	// Basically it means that we need to get projectile transform, where it's currently
	// animate in some way in targer pos and call onHit in the end
	public abstract void Animate(Projectiles projectiles, Transform projT, Vector3 targetPos, Projectiles.ProjectileParams parms, System.Action onHit);

	#region singletone

	/// <summary>
	/// Shared by all animators, so Cleanup destroys projectiles from every emitter.
	/// </summary>
	private static HashSet<GameObject> _projectiles = new HashSet<GameObject>();

	protected static void AddNewParticle(GameObject go)
	{
		_projectiles.Add(go);
	}

	protected static void DoneWithParticle(GameObject go)
	{
		_projectiles.Remove(go);
	}

	public static void Cleanup()
	{
		// Null checks cover objects already destroyed elsewhere.
		foreach(var go in _projectiles)
		{
			if (go != null)
				Object.Destroy(go);
		}

		_projectiles.Clear();
	}

	#endregion
}
