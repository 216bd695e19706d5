// Stand-in for HOTween (Holoville.HOTween): a tweener that moves named fields or properties of its
// target (found by reflection) from their values to the ones given, with its own ease per step.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening.Core.Easing;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		sealed class PropTween
		{
			public string name;
			public Func<object> get;
			public Action<object> set;
			public Type type;
			public object endInput;
			public bool relative;
			public ABSTweenPlugin plugin;
			public object start, end;

			public void Startup()
			{
				start = get();
				if (plugin != null)
				{
					plugin.Startup(start);
					return;
				}
				object input = ToType(endInput, type);
				end = relative ? Add(start, input, type) : input;
			}

			public void Apply(float fraction)
			{
				set(plugin != null ? plugin.Evaluate(fraction) : Lerp(start, end, fraction, type));
			}
		}

		static readonly DG.Tweening.Ease[] eases = MapEases();

		readonly List<PropTween> props = new List<PropTween>();
		readonly EaseType easeType;
		readonly float overshoot;
		bool started;

		internal Tweener(object p_target, float duration, TweenParms parms, bool isFrom)
		{
			target = p_target;
			id = parms.id;
			easeType = parms.easeType ?? HOTween.defEaseType;
			overshoot = parms.overshoot;
			foreach (TweenParms.PropEntry entry in parms.props)
			{
				PropTween p = Find(p_target, entry.name);
				if (p == null)
				{
					Debug.LogWarning("HOTween: " + p_target + " has no field or property named " + entry.name);
					continue;
				}
				p.plugin = entry.value as ABSTweenPlugin;
				p.endInput = entry.value;
				p.relative = entry.relative;
				props.Add(p);
			}
			DG.Tweening.Tween t = DG.Tweening.DOTween.To(() => 0f, Render, 1f, duration);
			t.easeType = DG.Tweening.Ease.Linear;
			SetupCore(t, parms.loops, parms.loopType, parms.delay);
			TweenDelegate.TweenCallback onStart = parms.onStart, onUpdate = parms.onUpdate, onComplete = parms.onComplete;
			TweenDelegate.TweenCallbackWParms onCompleteWParms = parms.onCompleteWParms;
			object[] onCompleteParms = parms.onCompleteParms;
			if (onStart != null) t.onStart = () => onStart();
			if (onUpdate != null) t.onUpdate = () => onUpdate();
			if (onComplete != null || onCompleteWParms != null)
			{
				t.onComplete = () =>
				{
					if (onComplete != null) onComplete();
					if (onCompleteWParms != null) onCompleteWParms(new TweenEvent(onCompleteParms));
				};
			}
			if (isFrom)
			{
				// The target jumps to the given values now and goes back to the ones it had.
				StartProps();
				foreach (PropTween p in props)
				{
					if (p.plugin != null) continue;
					object from = p.end;
					p.end = p.start;
					p.start = from;
					p.set(from);
				}
			}
		}

		void StartProps()
		{
			started = true;
			HOTween.Overwrite(this);
			foreach (PropTween p in props) p.Startup();
		}

		// value: the linear fraction of the tween, plus one for each loop done on Incremental.
		void Render(float value)
		{
			if (!started) StartProps();
			float loopsDone = Mathf.Floor(value);
			float fraction = value - loopsDone;
			if (fraction == 0f && value > 0f)
			{
				loopsDone -= 1f;
				fraction = 1f;
			}
			foreach (PropTween p in props)
			{
				EaseType ease = p.plugin != null && p.plugin.easeType.HasValue ? p.plugin.easeType.Value : easeType;
				p.Apply(loopsDone + EaseManager.Evaluate(eases[(int)ease], null, fraction, 1f, overshoot, 0f));
			}
		}

		/// <summary>Takes the given tweener's properties from this one, which is killed if none are left.</summary>
		internal void Overwritten(Tweener by)
		{
			if (!started) return;
			props.RemoveAll(p => by.props.Exists(q => q.name == p.name));
			if (props.Count == 0) Kill();
		}

		static PropTween Find(object target, string name)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			for (Type type = target == null ? null : target.GetType(); type != null; type = type.BaseType)
			{
				PropertyInfo property = type.GetProperty(name, flags | BindingFlags.DeclaredOnly);
				if (property != null && property.CanRead && property.CanWrite)
				{
					return new PropTween { name = name, type = property.PropertyType, get = () => property.GetValue(target), set = v => property.SetValue(target, v) };
				}
				FieldInfo field = type.GetField(name, flags | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return new PropTween { name = name, type = field.FieldType, get = () => field.GetValue(target), set = v => field.SetValue(target, v) };
				}
			}
			return null;
		}

		static object ToType(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value)) return value;
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(value, type);
			return value;
		}

		static object Lerp(object a, object b, float t, Type type)
		{
			if (a is Vector3) return (Vector3)a + ((Vector3)b - (Vector3)a) * t;
			if (a is Color) return (Color)a + ((Color)b - (Color)a) * t;
			if (a is Quaternion) return Quaternion.LerpUnclamped((Quaternion)a, (Quaternion)b, t);
			double from = Convert.ToDouble(a);
			return FromDouble(from + (Convert.ToDouble(b) - from) * t, type);
		}

		static object Add(object a, object b, Type type)
		{
			if (a is Vector3) return (Vector3)a + (Vector3)b;
			if (a is Color) return (Color)a + (Color)b;
			if (a is Quaternion) return (Quaternion)a * (Quaternion)b;
			return FromDouble(Convert.ToDouble(a) + Convert.ToDouble(b), type);
		}

		static object FromDouble(double d, Type type)
		{
			if (type == typeof(float)) return (float)d;
			if (type == typeof(double)) return d;
			return Convert.ChangeType(Math.Round(d), type);
		}

		// The same eases under DOTween's names: EaseOutBack is OutBack.
		static DG.Tweening.Ease[] MapEases()
		{
			string[] names = Enum.GetNames(typeof(EaseType));
			DG.Tweening.Ease[] map = new DG.Tweening.Ease[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i].StartsWith("Ease") ? names[i].Substring(4) : names[i];
				map[(int)Enum.Parse(typeof(EaseType), names[i])] = (DG.Tweening.Ease)Enum.Parse(typeof(DG.Tweening.Ease), name);
			}
			return map;
		}
	}
}
