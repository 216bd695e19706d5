// Stand-in for DOTween (DG.Tweening.Core): the tweener of one value read by a getter and written by a setter.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public class TweenerCore<T1, T2, TPlugOptions> : Tweener
	{
		public T2 startValue, endValue;

		internal readonly DOGetter<T1> getter;
		internal readonly DOSetter<T1> setter;
		readonly ValueOps<T2> ops;
		readonly T2 endInput;

		internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, ValueOps<T2> ops)
		{
			this.getter = getter;
			this.setter = setter;
			this.endInput = endValue;
			this.duration = duration;
			this.ops = ops;
		}

		T2 Read()
		{
			return (T2)(object)getter();
		}

		void Write(T2 value)
		{
			setter((T1)(object)value);
		}

		internal override bool Startup()
		{
			if (isFrom) return true;
			startValue = Read();
			endValue = isRelative ? ops.Add(startValue, endInput) : ops.Target(startValue, endInput);
			return true;
		}

		internal override void SetFrom(bool relative)
		{
			T2 current = Read();
			startValue = relative ? ops.Add(current, endInput) : ops.Target(current, endInput);
			endValue = current;
			isFrom = true;
			startupDone = true;
			Write(startValue);
		}

		internal override void Apply(float fraction)
		{
			Write(ops.Lerp(startValue, endValue, fraction));
		}
	}

	/// <summary>How a value type is interpolated (unclamped) and added.</summary>
	internal sealed class ValueOps<T>
	{
		public readonly Func<T, T, float, T> Lerp;
		public readonly Func<T, T, T> Add;
		// The end reached from a start for an absolute end input (the input itself, or only some of it).
		public readonly Func<T, T, T> Target;

		public ValueOps(Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, T> target = null)
		{
			Lerp = lerp;
			Add = add;
			Target = target ?? ((start, end) => end);
		}
	}

	internal static class ValueOps
	{
		public static readonly ValueOps<float> Float = new ValueOps<float>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
		public static readonly ValueOps<double> Double = new ValueOps<double>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
		public static readonly ValueOps<int> Int = new ValueOps<int>((a, b, t) => (int)Math.Round(a + (b - a) * (double)t), (a, b) => a + b);
		public static readonly ValueOps<long> Long = new ValueOps<long>((a, b, t) => (long)Math.Round(a + (b - a) * (double)t), (a, b) => a + b);
		public static readonly ValueOps<Vector2> Vector2 = new ValueOps<Vector2>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
		public static readonly ValueOps<Vector3> Vector3 = new ValueOps<Vector3>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
		public static readonly ValueOps<Color> Color = new ValueOps<Color>((a, b, t) => a + (b - a) * t, (a, b) => a + b);
		// Only the alpha of the end input counts; the setter of such a tween writes only the alpha.
		public static readonly ValueOps<Color> Alpha = new ValueOps<Color>((a, b, t) => a + (b - a) * t,
			(a, b) => new UnityEngine.Color(a.r, a.g, a.b, a.a + b.a),
			(a, b) => new UnityEngine.Color(a.r, a.g, a.b, b.a));
		// Euler angles that turn the shortest way round to the end.
		public static readonly ValueOps<Vector3> EulerShortest = new ValueOps<Vector3>((a, b, t) => a + (b - a) * t, (a, b) => a + b,
			(a, b) => a + new UnityEngine.Vector3(Wrap180(b.x - a.x), Wrap180(b.y - a.y), Wrap180(b.z - a.z)));
		public static readonly ValueOps<Quaternion> Quaternion = new ValueOps<Quaternion>(UnityEngine.Quaternion.LerpUnclamped, (a, b) => a * b);

		internal static float Wrap180(float degrees)
		{
			degrees %= 360f;
			if (degrees > 180f) degrees -= 360f;
			else if (degrees < -180f) degrees += 360f;
			return degrees;
		}
	}
}
