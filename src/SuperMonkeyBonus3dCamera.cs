/*
 * Moves a camera rig along each block's camera path by travelled distance, as the balls do on
 * theirs, and sets the field of view from a per-block curve. Position is the average of the last
 * 10 look points and yaw the average of the last 10 angles, which smooths corners.
 * `SetCurrentBlock` starts the follow, `SlowToStop` eases speed to zero and freezes the transform,
 * and at the end of the chain the rig glides to the final point.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SuperMonkeyBonus3dCamera : MonoBehaviour
{
	public float _speed;
	public Camera _camera;
	public Vector3 _followPos;

	public float _baseFov;

	public float _introAnimStartDelay;
	public float _introAnimTime;

	private SuperMonkeyBonus3dLevelBlock _currentBlock;
	private float _distance;
	private Tween _pathTween;
	private List<Vector3> _prevPositions;
	private List<float> _prevAngles;
	private bool _stopping;

	public void Start()
	{
		_prevPositions = new List<Vector3>();
		_prevAngles = new List<float>();

		// Both buffers start at zero, so early frames average in the world origin and 0-degree
		// angles.
		for (int i = 0; i < 10; i++)
		{
			_prevPositions.Add(Vector3.zero);
			_prevAngles.Add(0);
		}
	}

	public void IntroAnimation()
	{
		_camera.transform.DOLocalMove(_followPos, _introAnimTime).SetEase(Ease.InQuad);
	}

	public void SetCurrentBlock(SuperMonkeyBonus3dLevelBlock block)
	{
		_currentBlock = block;

		// Ramps from 0 to whatever `_speed` held at the time of the call, over 2 seconds.
		DOTween.To(() => 0f, speed => _speed = speed, _speed, 2f).SetEase(Ease.InOutQuad);
	}

	public void StartRotateLoop()
	{
		float startRot = transform.localEulerAngles.y;
		// Turns a full 360 degrees every 10 seconds and restarts endlessly.
		DOTween.To(() => startRot, y => transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, y, transform.localEulerAngles.z),
			startRot + 360f, 10f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);
	}

	public void SlowToStop(float slowTime)
	{
		_stopping = true;

		// Once `_stopping` is set the transform is no longer written; only the speed keeps easing
		// down.
		DOTween.To(() => _speed, s => _speed = s, 0f, slowTime);
	}

	void FixedUpdate()
	{
		if (_currentBlock != null)
		{
			if (_pathTween == null) _pathTween = _currentBlock._cameraTween;

			float length = _pathTween.PathLength();

			_distance += _speed * Time.fixedDeltaTime;
			bool moveToFinalPos = false;
			if (_distance > length)
			{
				// Moved to the next block? Need to fetch the next block, decrement distance by block length
				SuperMonkeyBonus3dLevelBlock nextBlock = _currentBlock._nextBlock;
				if (nextBlock == null)
				{
					// Distance is clamped to the block's end so progress reads exactly 1.
					moveToFinalPos = true;
					_distance = length;
				}
				else
				{
					_distance -= length;
					_currentBlock = nextBlock;
					_pathTween = _currentBlock._cameraTween;
					length = _pathTween.PathLength();
				}
			}
			float blockProgress = _distance / length;

			Vector3 lookPos = _pathTween.PathGetPoint(blockProgress);
			lookPos = _currentBlock.transform.forward * lookPos.z + _currentBlock.transform.right * lookPos.x;
			lookPos += _currentBlock.transform.localPosition;

			// Update fov to the target for this block
			_camera.fieldOfView = _baseFov + _currentBlock._cameraFov.Evaluate(blockProgress);

			if (moveToFinalPos)
			{
				_currentBlock = null;
				// Clearing the block ends all further path work in later steps.
				transform.DOMove(lookPos, 0.5f);
				return;
			}

			Vector3 pos = Vector3.zero;
			for (int i = 0; i < _prevPositions.Count; i++) pos += _prevPositions[i];
			pos /= _prevPositions.Count;
			Vector3 dir = lookPos - pos;
			dir.y = 0; //Reset the height cos we dont need it
			float angleAdjust = 90f;
			// Yaw toward the look point, turned by 180 and wrapped into the range -180 to 180; for
			// example, travel along +Z gives 90 - 90 - 180 = -180.
			float newAngle = angleAdjust - Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg - 180;
			while (newAngle > 180f) newAngle -= 360f;
			while (newAngle < -180f) newAngle += 360f;

			_prevPositions.RemoveAt(0);
			_prevPositions.Add(lookPos);

			if (!_stopping)
			{
				_prevAngles.RemoveAt(0);
				_prevAngles.Add(newAngle);
				float avg = 0;
				for (int i = 0; i < _prevAngles.Count; i++) avg += _prevAngles[i];
				avg /= _prevAngles.Count;

				// Stick it in the centre then rotate on opposite facing
				transform.position = pos;
				// Adds back the 180 removed earlier, so the rig faces along the direction of
				// travel.
				transform.eulerAngles = new Vector3(0f, avg + 180f, 0f);
			}
		}
	}
}
