/*
 * Holds inspector references to a runner's transform, animator and effect objects, read by other
 * components such as RingController.
 */
using UnityEngine;

public class RunnerPrefabController : MonoBehaviour {
	public Transform _t;
	public Animator _runner;

	public ParticleSystem[] _runnerSpeedParticles;
	public GameObject[] _runnerSpeedVfx;

	public ParticleSystem[] _effectsCollect;
	public GameObject _effectsImpactPrefab;
	public Transform _DamagePositionHolder;

	public ParticleSystem _invincibilityEffect;

}
