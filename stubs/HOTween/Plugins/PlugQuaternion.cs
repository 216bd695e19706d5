// Stand-in for HOTween (Holoville.HOTween.Plugins): turns a rotation to Euler angles, the shortest
// way round unless Beyond360, optionally relative and with its own ease.
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 endInput;
		readonly bool relative;
		bool beyond360;
		Vector3 start, end;

		public PlugQuaternion(Vector3 p_endVal)
		{
			endInput = p_endVal;
		}

		public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative)
		{
			endInput = p_endVal;
			easeType = p_easeType;
			relative = p_isRelative;
		}

		public PlugQuaternion Beyond360(bool p_beyond360)
		{
			beyond360 = p_beyond360;
			return this;
		}

		internal override void Startup(object startValue)
		{
			start = ((Quaternion)startValue).eulerAngles;
			end = relative ? start + endInput : endInput;
			if (!beyond360)
			{
				end = start + new Vector3(DG.Tweening.Core.ValueOps.Wrap180(end.x - start.x), DG.Tweening.Core.ValueOps.Wrap180(end.y - start.y), DG.Tweening.Core.ValueOps.Wrap180(end.z - start.z));
			}
		}

		internal override object Evaluate(float fraction)
		{
			return Quaternion.Euler(start + (end - start) * fraction);
		}
	}
}
