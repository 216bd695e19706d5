/*
 * Runs a springboard as its world X falls. When it passes the runner's X, it fires one collision;
 * when it passes the off-screen X, it destroys itself. Init supplies both thresholds.
 */
using System;
using UnityEngine;

public class SpringBoardController : MonoBehaviour
{
	public Animator _animator;

	public int _collisionAdjustment;

	private RunningAnimationController _rac;

	private float _runnerXPos;

	private float _offScreenXPos;

	private bool _triggered;

	private Transform _t;

	public Transform _root;

	public Action _overrideOnCollide;

	private void Awake()
	{
		_t = base.transform;
	}

	public void Init(RunningAnimationController rac, float offScreenXPos, float runnerXPos)
	{
		_rac = rac;
		// The adjustment shifts the trigger point; a runner X of 2 with an adjustment of 1
		// triggers below 3.
		_runnerXPos = runnerXPos + (float)_collisionAdjustment;
		_offScreenXPos = offScreenXPos;
	}

	private void Update()
	{
		// _triggered makes the collision fire at most once.
		if (!_triggered && _t.position.x < _runnerXPos)
		{
			_triggered = true;
			OnCollideWithRunner();
		}
		if (_t.position.x < _offScreenXPos)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void OnCollideWithRunner()
	{
		// An override replaces the default high jump of 26, but the Bounce trigger still fires.
		if (_overrideOnCollide != null)
		{
			_overrideOnCollide();
		}
		else
		{
			_rac.Jump(highJump: true, 26f);
		}
		_animator.SetTrigger("Bounce");
	}
}
