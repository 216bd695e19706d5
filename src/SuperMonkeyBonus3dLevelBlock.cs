/*
 * One segment of the 3D bonus level. Init instantiates the model prefabs as children, takes the
 * end point from the last model, initializes the DOTween path tweens and the camera tween, and
 * picks a random spawn distance. SpawnObjectOnPath uses that distance to place copies along a
 * chosen path at height _spawnY. AddBallDone counts exiting balls and destroys the block one
 * second after the count reaches the alive ball count.
 */
using DG.Tweening;
using Holoville.HOTween;
using UnityEngine;
using System;


public class SuperMonkeyBonus3dLevelBlock : MonoBehaviour
{
	[Serializable]
	public class ModelInfo
	{
		public GameObject _prefab;
		public Vector3 _localPos;
		public Vector3 _localScale = Vector3.one;
	}

	public ModelInfo[] _models;
	[SerializeField] private DOTweenPath[] _paths;
	[SerializeField] private DOTweenPath _cameraPath;
	public Transform _endTransform;
	public int _turnMod;
	public FloatRange _deathRange, _spawnRange;
	public float _spawnY, _spawnInterval, _normalizedLength;
	public AnimationCurve _cameraFov;
	public SuperMonkeyBonus3dHammer[] _hammers;

	private SuperMonkeyBonus3dLevel _level;
	private int _ballsExited;
	private float _spawnDistance;

	public Tween[] _tweens { get; private set; }
	public Tween _cameraTween { get; private set; }
	public SuperMonkeyBonus3dLevelBlock _nextBlock { get; set; }
	public int _round { get; private set; }
	public int _id { get; private set; }

	public GameObject SpawnObjectOnPath(GameObject go, int pathId, float distanceMod)
	{
		GameObject newObject = Instantiate(go);
		newObject.transform.parent = transform;
		// The distance is the random spawn distance plus distanceMod intervals. For example, with
		// a spawn distance of 4, distanceMod 2 and an interval of 1.5, the object sits 7 units
		// along the path.
		Vector3 point = GetPointOnPath(_tweens[pathId], _spawnDistance + distanceMod * _spawnInterval);
		point.y = _spawnY;
		newObject.transform.localPosition = point;
		newObject.transform.localRotation = Quaternion.identity;
		return newObject;
	}

	Vector3 GetPointOnPath(Tween pathTween, float distance)
	{
		float length = pathTween.PathLength();
		// Converts an absolute distance to the path's 0–1 fraction. For example, 5 units on a path
		// of length 20 gives 0.25.
		return pathTween.PathGetPoint(distance / length);
	}

	public void Init(SuperMonkeyBonus3dLevel level, int id, int round)
	{
		int n = _models.Length;
		for(int i = 0; i < n; ++i)
		{
			ModelInfo info = _models[i];
			Transform model = Instantiate(info._prefab).transform;
			model.SetParent(transform);
			model.localPosition = info._localPos;
			model.localScale = info._localScale;
			model.localRotation = Quaternion.identity;
			model.ChangeLayersRecursively("3DSceneMid");
			// Only the last model's "endPoint" child becomes _endTransform, which the level uses
			// to place the next block.
			if (i == (n - 1))
			{
				_endTransform = model.FindChild("endPoint");
			}
		}
		_level = level;
		_id = id;
		_round = round;
		_tweens = new Tween[_paths.Length];
		_cameraTween = _cameraPath.GetTween();
		// ForceInit builds the path data now, so PathLength and PathGetPoint work before the tween
		// has played.
		_cameraTween.ForceInit();
		for (int i = 0; i < _paths.Length; i++)
		{
			Tween tween = _paths[i].GetTween();
			tween.ForceInit();
			_tweens[i] = tween;
		}
		_spawnDistance = _spawnRange.GetRandomValue();
	}

	

	public void AddBallDone()
	{
		_ballsExited++;
		if (_ballsExited >= SuperMonkeyBonus3d.instance.NumAliveBalls())
		{
			Destroy(gameObject, 1);
		}
	}
}
