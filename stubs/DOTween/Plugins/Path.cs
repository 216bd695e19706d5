// Stand-in for DOTween (DG.Tweening.Plugins.Core.PathCore): a path through waypoints, straight or
// Catmull-Rom curved, read by fraction of its length. The HOTween stand-in's curved paths use it too.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Plugins.Core.PathCore
{
	public class Path
	{
		public float length;
		readonly Vector3[] samples;
		readonly float[] distances;

		public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment)
		{
			List<Vector3> points = new List<Vector3>();
			int n = waypoints.Length;
			if (n > 0) points.Add(waypoints[0]);
			int steps = type == PathType.Linear ? 1 : Mathf.Max(subdivisionsXSegment, 1) * 4;
			for (int i = 0; i < n - 1; i++)
			{
				Vector3 p1 = waypoints[i], p2 = waypoints[i + 1];
				Vector3 p0 = i > 0 ? waypoints[i - 1] : p1 + (p1 - p2);
				Vector3 p3 = i + 2 < n ? waypoints[i + 2] : p2 + (p2 - p1);
				for (int s = 1; s <= steps; s++)
				{
					float t = (float)s / steps;
					points.Add(type == PathType.Linear ? p2 : CatmullRom(p0, p1, p2, p3, t));
				}
			}
			samples = points.ToArray();
			distances = new float[samples.Length];
			for (int i = 1; i < samples.Length; i++)
			{
				distances[i] = distances[i - 1] + Vector3.Distance(samples[i - 1], samples[i]);
			}
			length = samples.Length > 0 ? distances[samples.Length - 1] : 0f;
		}

		static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float t2 = t * t, t3 = t2 * t;
			return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
		}

		/// <summary>The point at a fraction (0 to 1) of the path's length.</summary>
		public Vector3 GetPoint(float perc)
		{
			if (samples.Length == 0) return Vector3.zero;
			if (samples.Length == 1 || length <= 0f) return samples[0];
			float d = Mathf.Clamp01(perc) * length;
			int lo = 0, hi = samples.Length - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) / 2;
				if (distances[mid] < d) lo = mid;
				else hi = mid;
			}
			float span = distances[hi] - distances[lo];
			return span <= 0f ? samples[lo] : Vector3.Lerp(samples[lo], samples[hi], (d - distances[lo]) / span);
		}
	}
}
