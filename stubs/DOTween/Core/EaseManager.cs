// Stand-in for DOTween (DG.Tweening): the easing equations (Robert Penner's), shared by the HOTween stand-in.
using System;
using UnityEngine;

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		const float HalfPi = (float)(Math.PI / 2);
		const float TwoPi = (float)(Math.PI * 2);

		/// <summary>The eased fraction (0 to 1, past either end for back and elastic) at time of duration.</summary>
		public static float Evaluate(Ease ease, AnimationCurve curve, float time, float duration, float overshootOrAmplitude, float period)
		{
			// A duration of zero or less gives 1 in this stub; DOTween's Evaluate divides by the
			// duration without such a check.
			if (duration <= 0f) return 1f;
			float t = time / duration;
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
				case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InQuad: return t * t;
				case Ease.OutQuad: return -t * (t - 2f);
				case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -2f * t * t + 4f * t - 1f;
				case Ease.InCubic: return t * t * t;
				case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
				case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: t -= 1f; return 1f - t * t * t * t;
				case Ease.InOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
				case Ease.InQuint: return t * t * t * t * t;
				case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
				case Ease.InOutQuint: return t < 0.5f ? 16f * t * t * t * t * t : 1f + 16f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
				case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
				case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
				case Ease.InOutExpo:
					if (t <= 0f) return 0f;
					if (t >= 1f) return 1f;
					return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
				case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
				case Ease.InOutCirc:
					t *= 2f;
					if (t < 1f) return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
					t -= 2f;
					return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
				case Ease.InElastic: return Elastic(t, overshootOrAmplitude, period <= 0f ? 0.3f : period, -1);
				case Ease.OutElastic: return Elastic(t, overshootOrAmplitude, period <= 0f ? 0.3f : period, 1);
				case Ease.InOutElastic: return Elastic(t, overshootOrAmplitude, period <= 0f ? 0.45f : period, 0);
				case Ease.InBack: return t * t * ((overshootOrAmplitude + 1f) * t - overshootOrAmplitude);
				case Ease.OutBack: t -= 1f; return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
				case Ease.InOutBack:
				{
					float s = overshootOrAmplitude * 1.525f;
					t *= 2f;
					if (t < 1f) return 0.5f * (t * t * ((s + 1f) * t - s));
					t -= 2f;
					return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
				}
				case Ease.InBounce: return 1f - OutBounce(1f - t);
				case Ease.OutBounce: return OutBounce(t);
				case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
				// A null curve falls back to linear in this stub, while DOTween calls its custom
				// ease function with no fallback.
				case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
				default: return -t * (t - 2f); // Unset: DOTween's default, OutQuad
			}
		}

		static float OutBounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		// side: -1 in, 1 out, 0 in-out.
		static float Elastic(float t, float amplitude, float period, int side)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			float s;
			if (amplitude < 1f) { amplitude = 1f; s = period / 4f; }
			else s = period / TwoPi * (float)Math.Asin(1f / amplitude);
			if (side < 0)
			{
				t -= 1f;
				return -(amplitude * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * TwoPi / period));
			}
			if (side > 0)
				return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) + 1f;
			t = t * 2f - 1f;
			if (t < 0f)
				return -0.5f * (amplitude * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s) * TwoPi / period));
			return amplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * TwoPi / period) * 0.5f + 1f;
		}
	}
}
