// Stand-in for DOTween (DG.Tweening): a tween that moves a position along a path at constant speed.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

namespace DG.Tweening
{
	internal sealed class PathTweener : Tweener
	{
		internal Path path;
		readonly DOGetter<Vector3> getter;
		readonly DOSetter<Vector3> setter;
		readonly Vector3[] waypoints;
		readonly PathType pathType;
		readonly int resolution;

		internal PathTweener(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] waypoints, float duration, PathType pathType, int resolution)
		{
			this.getter = getter;
			this.setter = setter;
			this.waypoints = waypoints;
			this.duration = duration;
			this.pathType = pathType;
			this.resolution = resolution;
		}

		/// <summary>The path starts where the target is and goes through the waypoints (relative: offsets from there).</summary>
		internal override bool Startup()
		{
			if (path != null) return true;
			if (waypoints == null || waypoints.Length == 0) return false;
			Vector3 start = getter();
			Vector3[] points = new Vector3[waypoints.Length + 1];
			points[0] = start;
			for (int i = 0; i < waypoints.Length; i++)
			{
				points[i + 1] = isRelative ? start + waypoints[i] : waypoints[i];
			}
			path = new Path(pathType, points, resolution);
			return true;
		}

		internal override void SetFrom(bool relative)
		{
			Debug.LogWarning("DOTween: From is not supported on path tweens");
		}

		internal override void Apply(float fraction)
		{
			setter(path.GetPoint(fraction));
		}
	}
}
