// Stand-in for DOTween Pro's DOTweenPath (DG.Tweening): a component that moves its object along
// the waypoints set on it; the game reads the points of its path tween.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public class DOTweenPath : MonoBehaviour
	{
		public float duration = 1f;
		public PathType pathType = PathType.Linear;
		public PathMode pathMode = PathMode.Full3D;
		public bool isLocal;
		public bool autoPlay = true;
		public bool autoKill = true;
		public List<Vector3> wps = new List<Vector3>();

		Tween tween;

		void Awake()
		{
			if (wps == null || wps.Count < 1) return;
			Transform t = transform;
			tween = isLocal
				? DOTween.Add(new PathTweener(() => t.localPosition, x => t.localPosition = x, wps.ToArray(), duration, pathType, 10)).SetTarget(t)
				: t.DOPath(wps.ToArray(), duration, pathType, pathMode);
			tween.SetAutoKill(autoKill).Pause();
		}

		void Start()
		{
			if (autoPlay && tween != null) tween.Play();
		}

		public Tween GetTween()
		{
			if (tween == null || !tween.active)
			{
				Debug.LogWarning("DOTweenPath: " + name + " has no path tween");
				return null;
			}
			return tween;
		}
	}
}
