using UnityEngine;
using System.Collections;

/// <summary>
/// Helper class to aid cleaning up parameterized particle RS animation effects (RS - ReelSpinner)
/// </summary>
public class ProjectileHelper : MonoBehaviour 
{
	public ParticleSystem[] _disableOnHitParticleSystems;
	public ParticleSystem[] _enableOnHitParticleSystems;

	public bool _disableRendererOnHit = false;
	public float _stopTime = 0;
	public float _killTime = 0;

	public void OnHit()
	{
		// Disable everything that was set to disable
		for (int i = 0, n = _disableOnHitParticleSystems.Length; i < n; ++ i)
		{
			_disableOnHitParticleSystems[i].Stop(false);
			_disableOnHitParticleSystems[i].enableEmission = false;
			if (_disableRendererOnHit)
				_disableOnHitParticleSystems[i].GetComponent<Renderer>().enabled = false;
		}
		
		// Enable everything that was for enable on hit
		for (int i = 0, n = _enableOnHitParticleSystems.Length; i < n; ++ i)
			_enableOnHitParticleSystems[i].gameObject.SetActive(true);

		// The cleanup coroutine is needed only when a delay is set.
		if (_stopTime > 0 || _killTime > 0)
			this.StartCoroutine(OnHitCleanup());
	}

	private IEnumerator OnHitCleanup()
	{
		
		if (_stopTime > 0)
		{
			// Kill time counts from after the stop time, so stop 1 and kill 2 destroy the object 3
			// seconds after the hit.
			yield return new WaitForSeconds(_stopTime);
			for (int i = 0, n = _enableOnHitParticleSystems.Length; i < n; ++ i)
			{
				_enableOnHitParticleSystems[i].Stop(false);
				_enableOnHitParticleSystems[i].enableEmission = false;
			}
		}
		
		if (_killTime > 0)
		{
			yield return new WaitForSeconds(_killTime);
			Destroy(this.gameObject);
		}
	}
}
