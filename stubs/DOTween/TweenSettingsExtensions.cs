// Stand-in for DOTween (DG.Tweening): the chained settings of a tween (ease, delay, loops, ids,
// callbacks, From) and the building of sequences.
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.easeType = ease;
			t.customEase = null;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			t.easeType = ease;
			t.customEase = null;
			t.easeOvershootOrAmplitude = overshoot;
			return t;
		}

		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			t.easeType = Ease.INTERNAL_Custom;
			t.customEase = animCurve;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t.delayComplete && t.playedOnce) return t;
			t.delay = delay;
			t.delayComplete = delay <= 0f;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween
		{
			return t.SetLoops(loops, t.loopType);
		}

		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t.sequenceParent != null) return t;
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetId<T>(this T t, object id) where T : Tween
		{
			t.id = id;
			return t;
		}

		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (!t.isFrom && !t.startupDone) t.isRelative = isRelative;
			return t;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
		{
			t.autoKill = autoKillOnCompletion;
			return t;
		}

		/// <summary>True: the tween runs on unscaled time, not slowed or stopped by Time.timeScale.</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			t.isIndependentUpdate = isIndependentUpdate;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onUpdate = action;
			return t;
		}

		public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStepComplete = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}

		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onKill = action;
			return t;
		}

		/// <summary>The target jumps to the given value now and the tween goes back to where it was.</summary>
		public static T From<T>(this T t, bool isRelative = false) where T : Tweener
		{
			if (!t.active || t.startupDone) return t;
			t.SetFrom(isRelative || t.isRelative);
			return t;
		}

		public static Sequence Append(this Sequence s, Tween t)
		{
			s.DoAppend(t);
			return s;
		}

		public static Sequence Join(this Sequence s, Tween t)
		{
			s.DoJoin(t);
			return s;
		}

		public static Sequence Insert(this Sequence s, float atPosition, Tween t)
		{
			s.DoInsert(atPosition, t);
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			s.duration += interval;
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			s.DoInsertCallback(s.duration, callback);
			return s;
		}

		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
		{
			s.DoInsertCallback(atPosition, callback);
			return s;
		}
	}
}
