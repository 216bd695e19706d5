// Stand-in for HOTween (Holoville.HOTween.Plugins): moves a Vector3 from where it is through a path.
using DG.Tweening.Plugins.Core.PathCore;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] points;
		readonly PathType pathType;
		Path path;

		public PlugVector3Path(Vector3[] p_path, PathType p_type)
		{
			points = p_path;
			pathType = p_type;
		}

		internal override void Startup(object startValue)
		{
			Vector3[] all = new Vector3[points.Length + 1];
			all[0] = (Vector3)startValue;
			points.CopyTo(all, 1);
			path = new Path(pathType == PathType.Curved ? DG.Tweening.PathType.CatmullRom : DG.Tweening.PathType.Linear, all, 10);
		}

		internal override object Evaluate(float fraction)
		{
			return path.GetPoint(fraction);
		}
	}
}
