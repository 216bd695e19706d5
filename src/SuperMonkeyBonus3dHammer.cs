/*
 * A hammer swings around local Z through `_rotationRange`, following `_curve`, and repeats the
 * cycle forever. It stays idle while `_currentTime` is negative. `SetDeath` marks it to hit a
 * given ball, and then `SetFinalPosition` picks a swing length and starting phase once, using a
 * safe or deadly position list chosen by that mark.
 */
using UnityEngine;

public class SuperMonkeyBonus3dHammer : MonoBehaviour
{
	public SuperMonkeyBonus3dHammerWhoosh _whoosh;
	public AnimationCurve _curve;
	public Vector2 _rotationRange;
	public FloatRange _animTime;
	public float _collisionForce;
	public float _offsetTime;
	public float[] _safePositions;
	public float[] _deathPositions;
	public FloatRange _variance;

	private float _finalAnimTime;
	private float _currentTime;
	private bool _willKill;
	private int _ballId;

	void Start()
	{
		_currentTime = -1;
	}

	float GetAngleAtTime(float time)
	{
		// Maps time to one cycle of 0 to 1 before sampling the curve.
		float normalizedTime = time / _finalAnimTime;
		return _rotationRange.x + _curve.Evaluate(normalizedTime) * (_rotationRange.y - _rotationRange.x);
	}

	float GetRandomSafe()
	{
		return _safePositions[UnityEngine.Random.Range(0, _safePositions.Length)];
	}

	public void SetDeath(int ballId)
	{
		if (_willKill) return;

		_ballId = ballId;
		_currentTime = -1;
		_willKill = true;
		_whoosh.Disable();
	}

	public bool WillKill()
	{
		return _willKill;
	}

	public void SetFinalPosition()
	{
		// A phase is chosen only once; later calls are ignored.
		if (_currentTime >= 0) return;

		_finalAnimTime = _animTime.GetRandomValue();
		if (_willKill)
		{
			float varianceOffset = _variance.GetRandomValue();
			// The two branches offset the phase in opposite directions, the left one mirroring the
			// position around half a cycle.
			if (UnityEngine.Random.value < 0.5f)
			{
				// Death on left
				float t = Mathf.Abs(0.5f - _deathPositions[3 - _ballId] + varianceOffset);

				t *= _finalAnimTime;
				_currentTime = -_offsetTime + t;
			}
			else
			{
				// Death on right
				float t = _deathPositions[_ballId] + varianceOffset;
				t *= _finalAnimTime;
				_currentTime = -_offsetTime - t;
			}
		}
		else
		{
			if (UnityEngine.Random.value < 0.5f)
			{
				float t = Mathf.Abs(0.5f - GetRandomSafe());
				t *= _finalAnimTime;
				_currentTime = -_offsetTime + t;
			}
			else
			{
				float t = GetRandomSafe();
				t *= _finalAnimTime;
				_currentTime = -_offsetTime - t;
			}
		}

		while (_currentTime < 0) _currentTime += _finalAnimTime;
	}

	void FixedUpdate()
	{
		if (_currentTime < 0) return;

		_currentTime += Time.fixedDeltaTime;
		if (_currentTime > _finalAnimTime) _currentTime -= _finalAnimTime;

		float z = GetAngleAtTime(_currentTime);
		transform.localEulerAngles = new Vector3(0, 0, z);
	}
}
