// Stand-in for DOTween (DG.Tweening): what is done to a running tween (kill, complete, pause,
// play, restart, rewind), its state, waiting for it, and the points of a path tween.
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active || t.sequenceParent != null) return;
			if (complete)
			{
				t.Complete();
				if (!t.active) return;
			}
			DOTween.Despawn(t, true);
		}

		/// <summary>Goes to the end and fires OnComplete; withCallbacks fires a sequence's own callbacks on the way.</summary>
		public static void Complete(this Tween t, bool withCallbacks = false)
		{
			if (t == null || !t.active || t.sequenceParent != null || t.isComplete) return;
			Sequence s = t as Sequence;
			if (s != null) s.callbacksSuppressed = !withCallbacks;
			t.delayComplete = true;
			// Endless loops end with the one that is playing.
			if (t.loops < 0) t.loops = t.completedLoops + 1;
			t.Goto(t.FullDuration, true);
			if (s != null) s.callbacksSuppressed = false;
		}

		public static void Pause(this Tween t)
		{
			if (t != null && t.active) t.isPlaying = false;
		}

		public static T Play<T>(this T t) where T : Tween
		{
			if (t != null && t.active && t.sequenceParent == null && !t.isComplete) t.isPlaying = true;
			return t;
		}

		public static void Restart(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active || t.sequenceParent != null) return;
			t.RewindToStart(includeDelay);
			t.isPlaying = true;
		}

		/// <summary>Back to the start values, paused.</summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (t == null || !t.active || t.sequenceParent != null) return;
			t.RewindToStart(includeDelay);
			t.isPlaying = false;
		}

		public static bool IsActive(this Tween t)
		{
			return t != null && t.active;
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.active && t.isPlaying;
		}

		public static bool IsComplete(this Tween t)
		{
			return t != null && t.active && t.isComplete;
		}

		/// <summary>The length of the tween, loops included unless told otherwise (endless: infinity).</summary>
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (!includeLoops) return t.duration;
			return t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops;
		}

		/// <summary>A yield instruction for a coroutine, done when the tween completes or is killed.</summary>
		public static YieldInstruction WaitForCompletion(this Tween t)
		{
			if (t == null || !t.active) return null;
			return DOTweenComponent.WaitFor(t);
		}

		/// <summary>Reads the start values now, before the tween first plays.</summary>
		public static void ForceInit(this Tween t)
		{
			if (t == null || !t.active || t.startupDone) return;
			if (t.Startup()) t.startupDone = true;
		}

		/// <summary>The point of a path tween at a fraction (0 to 1) of its length.</summary>
		public static Vector3 PathGetPoint(this Tween t, float pathPercentage)
		{
			PathTweener p = t as PathTweener;
			if (p == null || !t.active)
			{
				Debug.LogWarning("DOTween: PathGetPoint needs an active path tween");
				return Vector3.zero;
			}
			t.ForceInit();
			return p.path.GetPoint(Mathf.Clamp01(pathPercentage));
		}

		public static float PathLength(this Tween t)
		{
			PathTweener p = t as PathTweener;
			if (p == null || !t.active)
			{
				Debug.LogWarning("DOTween: PathLength needs an active path tween");
				return -1f;
			}
			t.ForceInit();
			return p.path.length;
		}
	}
}
