/*
 * Holds one scripted animation step: target transform, delay, duration, looping, coordinate space,
 * offset, rotation, scale and curve.
 */
using System;
using UnityEngine;

[System.Serializable]
public class FCScriptedAnim
{
	public Transform _t;

	public float _delay = 0;
	public float _time;
	
	public FCScriptAnimLoopType _loopType;
	public FCScriptAnimCoordinatesType _coordinatesType;

	public Vector3 _position = Vector3.zero;
	public Quaternion _rotation;
	public Vector3 _scale = Vector3.zero;
	public AnimationCurve _curve = null;
}
