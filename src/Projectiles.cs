/*
 * Spawns copies of a prefab at a start point and flies each one to a target through a
 * ProjectileAnimator. Live projectiles are kept in a set so they can be destroyed together. Emit
 * starts a coroutine that waits out the delay, calls the start callback, then creates one
 * projectile per tick until a time or count limit is reached, and then calls the complete
 * callback. The default animator adds each projectile to the set at launch and removes it when its
 * tween ends, and disabling this component destroys whatever is still in the set. ProjectileParams
 * describes how a projectile moves, and EmitParams describes how many are sent, when, and with
 * which callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Behaviour responsible for sharing singleton store of projectiles
/// Functions emit parametrized projectile from A to B
/// </summary>
public class Projectiles : MonoBehaviour
{
	/// <summary>
	/// Settings shared by every projectile this component emits.
	/// </summary>
	public ProjectileParams _projectileParams;
	
	#region Unique stuff
	
	/// <summary>
	/// Projectiles in flight; the default animator adds each one at launch and removes it when its
	/// tween completes or is killed.
	/// </summary>
	private HashSet<GameObject> _projectiles = new HashSet<GameObject>();
	
	public void AddNewParticle(GameObject go)
	{
		_projectiles.Add(go);
	}
	
	public void DoneWithParticle(GameObject go)
	{
		_projectiles.Remove(go);
	}
	
	/// <summary>
	/// Destroys each tracked projectile that still exists, skipping entries already destroyed, then
	/// empties the set.
	/// </summary>
	public void Cleanup()
	{
		foreach(var go in _projectiles)
		{
			if (go != null)
				Object.Destroy(go);
		}
		
		_projectiles.Clear();
	}
	
	#endregion
	
	/// <summary>
	/// Without animOvr, each call gets a new CurvedProjectileAnimator.
	/// </summary>
	public void Emit(Vector3 startPos, Vector3 targetPos, EmitParams parms, ProjectileAnimator animOvr = null)
	{
		StartCoroutine(EmitCor(startPos, targetPos, parms, animOvr == null ? GetDefaultAnimator() : animOvr));
	}

    private IEnumerator EmitCor(Vector3 startPos, Vector3 targetPos, EmitParams parms, ProjectileAnimator anim)
    {
        if (parms._delay > 0)
        {
            var endTime = Time.time + parms._delay;
            while (Time.time < endTime)
                yield return null;
        }

        if (parms._onStart != null)
            parms._onStart();

        bool first = true;
        bool last = false;

        // The time limit counts from after the delay and the start callback. With _time 0 and
        // _emitCount 0, neither limit applies and emission keeps going.
        var stopTime = Time.time + parms._time;
        float stopCount = parms._emitCount;
        while (true)
        {
            bool doBreak = false;

            var projT = Create(startPos, _projectileParams);
            stopCount--;

            // The limit is checked after creation, so the emission that reaches it is still sent
            // and becomes the last one. Example: _emitCount 3 sends a first, a middle and a last
            // projectile; _emitCount 1 sends one projectile marked last, so _onFirstHit never
            // fires.
            if ((parms._time > 0 && Time.time >= stopTime) || (parms._emitCount > 0 && stopCount <= 0))
            {
                doBreak = true;
                last = true;
                first = false;
            }

            // Without a prefab nothing is animated, so no hit callbacks run, although counting and
            // timing continue.
            if (projT != null)
            {
                System.Action onHit = null;

                // Avoiding on hit singalling delegates to allocate memory for creation in each case
                if (first)
                {
                    onHit = () =>
                    {
                        if (parms._onFirstHit != null)
                            parms._onFirstHit();
                        if (parms._onHit != null)
                            parms._onHit();
                    };
                }
                else if (last)
                {
                    onHit = () =>
                    {
                        if (parms._onLastHit != null)
                            parms._onLastHit();
                        if (parms._onHit != null)
                            parms._onHit();
                    };
                }
                else
                {
                    onHit = () =>
                    {
                        if (parms._onHit != null)
                            parms._onHit();
                    };
                }

                anim.Animate(this, projT, targetPos, _projectileParams, onHit);
            }
            first = false;

            if (doBreak)
                break;

            // Example: an _emitRate of 10 waits 0.1 s between emissions.
            yield return new WaitForSeconds(1.0f / parms._emitRate);
        }

        // Runs once the last projectile has been launched, not when it hits.
        if (parms._onComplete != null)
            parms._onComplete();
    }
	
	class Projectile
	{
		public Transform _t;
	}
	
	private Transform Create(Vector3 position, ProjectileParams projParams)
	{
		if (projParams._prefab == null)
		{
			return null;
		}
		var rotation = Quaternion.identity;
		var instance = Object.Instantiate(projParams._prefab, position, rotation);
		return instance;
	}
	
	private ProjectileAnimator GetDefaultAnimator()
	{
		return new CurvedProjectileAnimator();
	}
	
	[System.Serializable]
	public class ProjectileParams
	{
		public Transform _prefab;
		public bool _hasProjectileHelper = false;
		// Lifetime of particle
		public float _lifetime = 1.0f;
		// Scale variation of particle from min to max
		public Vector2 _scaleVariation = new Vector2(1.0f, 1.0f);
		/// <summary>
		/// The range for the random curve power: each Animate call draws a value between x and y,
		/// so the default (1,1) always gives 1.
		/// </summary>
		public Vector2 _curveVariation = new Vector2(1.0f, 1.0f);
		public bool _destroyOnHit = true;
		
		public float GetRandomCurveVariation()
		{
			return GetRandom(_curveVariation);
		}
		
		public float GetRandomScaleVariation()
		{
			return GetRandom(_scaleVariation);
		}
		
		private float GetRandom(Vector2 v)
		{
			return Random.Range(v.x, v.y);
		}
	}
	
	/// <summary>
	/// Built with chained setters. Unset values stay 0 or null, and null callbacks are skipped.
	/// </summary>
	public class EmitParams
	{
		public float _time { get; private set; }
		public float _delay { get; private set; }
		public float _emitRate { get; private set; }
		public float _emitCount { get; private set; }
		public System.Action _onStart { get; private set; }
		public System.Action _onFirstHit { get; private set; }
		public System.Action _onLastHit { get; private set; }
		public System.Action _onHit { get; private set; }
		public System.Action _onComplete { get; private set; }
		public EmitParams SetTime(float val)
		{
			_time = val;
			return this;
		}
		public EmitParams SetDelay(float val)
		{
			_delay = val;
			return this;
		}
		public EmitParams SetEmitRate(float val)
		{
			_emitRate = val;
			return this;
		}
		public EmitParams SetEmitCount(int val)
		{
			_emitCount = val;
			return this;
		}
		public EmitParams OnStart(System.Action val)
		{
			_onStart = val;
			return this;
		}
		public EmitParams OnComplete(System.Action val)
		{
			_onComplete = val;
			return this;
		}
		public EmitParams OnHit(System.Action val)
		{
			_onHit = val;
			return this;
		}
		public EmitParams OnFirstHit(System.Action val)
		{
			_onFirstHit = val;
			return this;
		}
		public EmitParams OnLastHit(System.Action val)
		{
			_onLastHit = val;
			return this;
		}
    }

    /// <summary>
    /// Destroys in-flight projectiles so that none outlive the component.
    /// </summary>
    void OnDisable()
    {
        Cleanup();
    }
}
