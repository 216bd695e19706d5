/*
 * Serializable inspector values for deceleration rates and speed thresholds, with no logic of
 * their own.
 */
using System;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class LobbyMovementSettings
{
	public float _normalDecelerationRate = 0.05f;
	public float _decelerationRateWhenMovingSlow = 0.0001f;
	public float _thresholdSpeedForDecelerationRateChange = 80f;
	public float _thresholdForHighSpeedClicks = 300f;
	public float _thresholdForLowSpeedClicks = 10f;
}
