// Stand-in for HOTween (Holoville.HOTween): the settings of a tweener — the named fields or
// properties of the target and their end values, ease, delay, loops, id and callbacks.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal sealed class PropEntry
		{
			public string name;
			public object value;
			public bool relative;
		}

		internal readonly List<PropEntry> props = new List<PropEntry>();
		internal EaseType? easeType;
		internal float overshoot = 1.70158f;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal string id;
		internal TweenDelegate.TweenCallback onStart, onUpdate, onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
		internal object[] onCompleteParms;

		/// <summary>p_endVal may be a value or a plugin (PlugVector3Path, PlugQuaternion).</summary>
		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			props.Add(new PropEntry { name = p_propName, value = p_endVal, relative = p_isRelative });
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			easeType = p_easeType;
			return this;
		}

		public TweenParms Ease(EaseType p_easeType, float p_overshoot)
		{
			easeType = p_easeType;
			overshoot = p_overshoot;
			return this;
		}

		public TweenParms Delay(float p_delay)
		{
			delay = p_delay;
			return this;
		}

		public TweenParms Loops(int p_loops, LoopType p_loopType)
		{
			loops = p_loops;
			loopType = p_loopType;
			return this;
		}

		public TweenParms Id(string p_id)
		{
			id = p_id;
			return this;
		}

		public TweenParms OnStart(TweenDelegate.TweenCallback p_function)
		{
			onStart = p_function;
			return this;
		}

		public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
		{
			onUpdate = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, params object[] p_funcParms)
		{
			onCompleteWParms = p_function;
			onCompleteParms = p_funcParms;
			return this;
		}
	}

	public class SequenceParms
	{
		internal int loops = 1;
		internal TweenDelegate.TweenCallback onStepComplete;

		public SequenceParms Loops(int p_loops)
		{
			loops = p_loops;
			return this;
		}

		public SequenceParms OnStepComplete(TweenDelegate.TweenCallback p_function)
		{
			onStepComplete = p_function;
			return this;
		}
	}
}
