/*
 * Flies an object in from one end of a randomly chosen spawn path to its resting position, holds
 * it there, then flies it out to the other end and destroys it. Each Spawn supplies two endpoints,
 * which may be swapped at random, so the text can enter from either side.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class FlyingText : MonoBehaviour
{
	[Serializable]
	public class Spawn
	{
		public Transform _start;
		public Transform _end;
		public bool _canReverse;

		public Vector3[] GetPoints()
		{
			Vector3[] points = new Vector3[2];
			// With _canReverse set, the order is swapped about half the time.
			if (!_canReverse || UnityEngine.Random.value < 0.5f)
			{
				points[0] = _start.localPosition;
				points[1] = _end.localPosition;
			}
			else
			{
				points[0] = _end.localPosition;
				points[1] = _start.localPosition;
			}

			return points;
		}
	}

	public Transform _animRoot;
	public Spawn[] _spawnPoints;
	public float _holdTime;
	public float _animTime;
	public Ease _easeTypeIn;
	public Ease _easeTypeOut;

	private Vector3 _startPos;

	private void Start()
	{
		if(_animRoot == null)
		{
			_animRoot = transform;
		}

		// The resting position is captured once here, so PlayAnimation called before Start would
		// tween toward the zero vector.
		_startPos = _animRoot.localPosition;
	}

	public void PlayAnimation(Action onAnimHold = null, Action onComplete = null)
	{
		StartCoroutine(PlayAnimationCor(onAnimHold, onComplete));
	}

	private IEnumerator PlayAnimationCor(Action onAnimHold, Action onComplete)
	{
		//get a random spawn from our list...
		Spawn spawn = GetRandomSpawn();
		Vector3[] points = spawn.GetPoints();

		//reposition and move in...
		_animRoot.position = points[0];
		_animRoot.gameObject.SetActive(true);
		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._textWooshIn);
		// The getter always returns the first point, so the tween interpolates from that point
		// regardless of where the root currently sits.
		Tween tween = DOTween.To(() => points[0], (pos) => { _animRoot.localPosition = pos; }, _startPos, _animTime).SetEase(_easeTypeIn);
		yield return tween.WaitForCompletion();

		//animation is on screen..hold it for a sec...
		if (onAnimHold != null) onAnimHold();
		yield return new WaitForSeconds(_holdTime);

		//move out...
		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._textWooshOut);
		// This tween is not awaited. onComplete runs right after it starts, and the object is
		// destroyed only when the tween ends.
		DOTween.To(() => _animRoot.localPosition, (pos) => { _animRoot.localPosition = pos; }, points[1], _animTime)
			.SetEase(_easeTypeOut)
			.OnComplete(() => Destroy(gameObject));

		//if there is a delegate left to call, lets call it!
		if (onComplete != null) onComplete();
	}

	public Spawn GetRandomSpawn()
	{
		// The int overload of Random.Range excludes its upper bound, so each spawn can be picked;
		// an empty array throws.
		return _spawnPoints[UnityEngine.Random.Range(0, _spawnPoints.Length)];
	}
}
