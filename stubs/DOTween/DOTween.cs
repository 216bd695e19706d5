// Stand-in for DOTween (DG.Tweening): the DOTween front (generic tweens, sequences, kill and
// complete by id or target) and the list of running tweens that the hidden updater advances.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		internal static readonly List<Tween> activeTweens = new List<Tween>();

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, ValueOps.Float));
		}

		public static TweenerCore<double, double, NoOptions> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
		{
			return Add(new TweenerCore<double, double, NoOptions>(getter, setter, endValue, duration, ValueOps.Double));
		}

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{
			return Add(new TweenerCore<int, int, NoOptions>(getter, setter, endValue, duration, ValueOps.Int));
		}

		public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
		{
			return Add(new TweenerCore<long, long, NoOptions>(getter, setter, endValue, duration, ValueOps.Long));
		}

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{
			return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, endValue, duration, ValueOps.Vector2));
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, ValueOps.Vector3));
		}

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, ValueOps.Color));
		}

		/// <summary>A tween with no getter: the setter gets the value from startValue to endValue.</summary>
		public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
		{
			float v = startValue;
			return To(() => v, x => { v = x; setter(x); }, endValue, duration);
		}

		/// <summary>Tweens only the alpha of a colour to endValue.</summary>
		public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			DOSetter<Color> alphaSetter = c =>
			{
				Color current = getter();
				current.a = c.a;
				setter(current);
			};
			return Add(new TweenerCore<Color, Color, ColorOptions>(getter, alphaSetter, new Color(0f, 0f, 0f, endValue), duration, ValueOps.Alpha));
		}

		/// <summary>Shakes a vector in direction and back, vibrato times a second, ending where it started.</summary>
		public static Tweener Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return Oscillate(getter, setter, duration, vibrato, (t, wave) => direction * (wave >= 0f ? wave : wave * Mathf.Clamp01(elasticity)));
		}

		internal static Tweener Oscillate(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, int vibrato, Func<float, float, Vector3> offset)
		{
			// Half waves over the tween, fading out to nothing at the end.
			int halfWaves = Math.Max(2, (int)(vibrato * duration) * 2);
			Vector3 start = Vector3.zero;
			bool started = false;
			return To(() => 0f, t =>
			{
				if (!started)
				{
					start = getter();
					started = true;
				}
				float wave = Mathf.Sin(t * halfWaves * Mathf.PI) * (1f - t);
				setter(start + offset(t, wave));
			}, 1f, duration).SetEase(Ease.OutQuad);
		}

		public static Sequence Sequence()
		{
			return Add(new Sequence());
		}

		public static int Kill(object targetOrId, bool complete = false)
		{
			int count = 0;
			foreach (Tween t in Matching(targetOrId))
			{
				t.Kill(complete);
				count++;
			}
			return count;
		}

		public static int KillAll(bool complete = false, params object[] idsOrTargetsToExclude)
		{
			int count = 0;
			foreach (Tween t in activeTweens.ToArray())
			{
				if (!t.active || t.owner != null) continue;
				if (idsOrTargetsToExclude != null && Array.Exists(idsOrTargetsToExclude, x => IsMatch(t, x))) continue;
				t.Kill(complete);
				count++;
			}
			return count;
		}

		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			int count = 0;
			foreach (Tween t in Matching(targetOrId))
			{
				if (t.isComplete) continue;
				t.Complete(withCallbacks);
				count++;
			}
			return count;
		}

		static List<Tween> Matching(object targetOrId)
		{
			List<Tween> found = new List<Tween>();
			if (targetOrId == null) return found;
			foreach (Tween t in activeTweens)
			{
				if (t.active && t.owner == null && IsMatch(t, targetOrId)) found.Add(t);
			}
			return found;
		}

		static bool IsMatch(Tween t, object targetOrId)
		{
			return Equals(targetOrId, t.id) || Equals(targetOrId, t.target);
		}

		internal static T Add<T>(T t) where T : Tween
		{
			DOTweenComponent.Ensure();
			activeTweens.Add(t);
			return t;
		}

		internal static void RemoveFromActive(Tween t)
		{
			activeTweens.Remove(t);
		}

		/// <summary>Ends a tween: off the list, its parts with it, OnKill fired.</summary>
		internal static void Despawn(Tween t, bool fireOnKill)
		{
			if (!t.active) return;
			t.active = false;
			t.isPlaying = false;
			activeTweens.Remove(t);
			Sequence s = t as Sequence;
			if (s != null) s.KillParts();
			if (fireOnKill) Tween.Fire(t.onKill);
		}

		/// <summary>Drops every tween with no callbacks, as when the engine's objects are all gone.</summary>
		internal static void Clear()
		{
			foreach (Tween t in activeTweens)
			{
				t.active = false;
				t.isPlaying = false;
			}
			activeTweens.Clear();
		}

		/// <summary>One frame of the updater: each playing tween moves by its time.</summary>
		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			if (activeTweens.Count == 0) return;
			foreach (Tween t in activeTweens.ToArray())
			{
				if (!t.active || !t.isPlaying || t.sequenceParent != null) continue;
				// A tween whose target object was destroyed is dropped, as DOTween's safe mode does.
				UnityEngine.Object unityTarget = t.target as UnityEngine.Object;
				if (t.target is UnityEngine.Object && unityTarget == null)
				{
					Despawn(t, false);
					continue;
				}
				try
				{
					t.Step((t.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * t.timeScale);
				}
				catch (Exception e)
				{
					Debug.LogWarning("DOTween: a tween was killed after an error in it: " + e);
					Despawn(t, false);
				}
			}
		}
	}
}
