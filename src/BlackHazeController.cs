/*
 * Fades the haze sprite in from transparent to its set alpha over 0.5 seconds on Awake.
 */
using DG.Tweening;
using UnityEngine;

public class BlackHazeController : MonoBehaviour
{
	public SpriteRenderer _blackHaze;

	private void Awake()
	{
		DOTween.ToAlpha(() => _blackHaze.color, delegate(Color x)
		{
			_blackHaze.color = x;
		}, 0f, 0.5f).From();
	}
}
