/*
 * Moves its object around its starting local position on a looping path and pulses its x/y scale,
 * all driven by one accumulated time value.
 */
using UnityEngine;
using Holoville.HOTween;
using DG.Tweening;
using DG.Tweening.Core;

public class HoveringAnimation : MonoBehaviour
{
	public bool randomTime = true;
	public float _amplitude = 1;
	public Vector3 _hoveringSpeed;
	public float _scaleAmplitude = 0.1f;

	[HideInInspector]public Transform _t;

	float _time;
	Vector3 _finalPos;

	void Awake()
	{
		_t = transform;
		_finalPos = _t.localPosition;
		if(randomTime)
		{
			// The int overload of Range gives a whole-second start phase from 0 to 29, which
			// staggers otherwise identical copies.
			_time = UnityEngine.Random.Range(0, 30);
		}
		
	}
	void Update()
	{
		_time+= Time.deltaTime;
		
		Vector3 finalPos = _finalPos;
		finalPos.x += _amplitude * Mathf.Cos(_hoveringSpeed.x * _time);
		finalPos.y += _amplitude * Mathf.Sin(_hoveringSpeed.y * _time);

		_t.localPosition = finalPos;

		var scale = 1 + _scaleAmplitude * Mathf.Sin(_hoveringSpeed.z * _time);
		_t.localScale = new Vector3(scale, scale, 1);

	}
	
}
