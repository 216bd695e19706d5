// Stand-in for DOTween (DG.Tweening): the shortcut tweens on Transform and components (move,
// scale, rotate, punch, shake, jump, path), Material and AudioSource, each with its object as target.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.position, x => target.position = Snap(x, snapping), endValue, duration).SetTarget(target);
		}

		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.position.x, x => { Vector3 p = target.position; p.x = Snap(x, snapping); target.position = p; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.position.y, y => { Vector3 p = target.position; p.y = Snap(y, snapping); target.position = p; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.localPosition, x => target.localPosition = Snap(x, snapping), endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration).SetTarget(target);
		}

		/// <summary>Moves by an offset, adding only its own change each step, so several such tweens add up.</summary>
		public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
		{
			Vector3 applied = Vector3.zero;
			return DOTween.To(() => Vector3.zero, x =>
			{
				Vector3 diff = x - applied;
				applied = x;
				target.localPosition = Snap(target.localPosition + diff, snapping);
			}, byValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, x => target.localScale = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration).SetTarget(target);
		}

		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
		{
			return DOTween.To(() => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration).SetTarget(target);
		}

		/// <summary>Rotates to Euler angles; Fast takes the shortest way round, FastBeyond360 the given one.</summary>
		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(() => target.eulerAngles, x => target.rotation = Quaternion.Euler(x), endValue, duration, mode).SetTarget(target);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return Rotate(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), endValue, duration, mode).SetTarget(target);
		}

		static Tweener Rotate(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration, RotateMode mode)
		{
			ValueOps<Vector3> ops = mode == RotateMode.Fast ? ValueOps.EulerShortest : ValueOps.Vector3;
			return DOTween.Add(new TweenerCore<Vector3, Vector3, Plugins.Options.VectorOptions>(getter, setter, endValue, duration, ops));
		}

		public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
		{
			return DOTween.Add(new TweenerCore<Quaternion, Quaternion, Plugins.Options.NoOptions>(() => target.rotation, x => target.rotation = x, endValue, duration, ValueOps.Quaternion)).SetTarget(target);
		}

		public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
		{
			return DOTween.Punch(() => target.localPosition, x => target.localPosition = Snap(x, snapping), punch, duration, vibrato, elasticity).SetTarget(target);
		}

		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return DOTween.Punch(() => target.localScale, x => target.localScale = x, punch, duration, vibrato, elasticity).SetTarget(target);
		}

		public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			return DOTween.Punch(() => target.localEulerAngles, x => target.localRotation = Quaternion.Euler(x), punch, duration, vibrato, elasticity).SetTarget(target);
		}

		/// <summary>
		/// randomness is ignored in this stub, while DOTween uses it to vary the direction of each
		/// shake step.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			return Shake(() => target.localPosition, x => target.localPosition = Snap(x, snapping), duration, strength, vibrato, fadeOut).SetTarget(target);
		}

		/// <summary>
		/// Here too randomness is unused, unlike DOTween.
		/// </summary>
		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			return Shake(() => target.localScale, x => target.localScale = x, duration, new Vector3(strength, strength, strength), vibrato, fadeOut).SetTarget(target);
		}

		/// <summary>Random offsets up to strength, vibrato a second, faded out (if fadeOut), back to the start at the end.</summary>
		static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, bool fadeOut)
		{
			int n = Math.Max(2, (int)(vibrato * duration));
			Vector3[] offsets = new Vector3[n + 1];
			for (int i = 1; i < n; i++)
			{
				float fade = fadeOut ? 1f - (float)i / n : 1f;
				offsets[i] = new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x, UnityEngine.Random.Range(-1f, 1f) * strength.y, UnityEngine.Random.Range(-1f, 1f) * strength.z) * fade;
			}
			Vector3 start = Vector3.zero;
			bool started = false;
			return DOTween.To(() => 0f, t =>
			{
				if (!started)
				{
					start = getter();
					started = true;
				}
				float k = Mathf.Clamp01(t) * n;
				int i = Math.Min((int)k, n - 1);
				setter(start + Vector3.Lerp(offsets[i], offsets[i + 1], k - i));
			}, 1f, duration);
		}

		/// <summary>Moves to endValue in numJumps hops of jumpPower height; a sequence, so it eases as one.</summary>
		public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			if (numJumps < 1) numJumps = 1;
			Vector3 start = Vector3.zero;
			bool started = false;
			Sequence s = DOTween.Sequence().SetTarget(target);
			s.Append(DOTween.To(() => 0f, f =>
			{
				if (!started)
				{
					start = target.position;
					started = true;
				}
				float hop = f * numJumps - Mathf.Floor(f * numJumps);
				Vector3 p = start + (endValue - start) * f;
				p.y += jumpPower * 4f * hop * (1f - hop);
				target.position = Snap(p, snapping);
			}, 1f, duration).SetEase(Ease.Linear));
			return s;
		}

		/// <summary>Moves along a path from where the object is through the waypoints.</summary>
		public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// pathMode and gizmoColor are dropped in this stub; DOTween uses the mode to orient
			// the target and the color for editor gizmos.
			return DOTween.Add(new PathTweener(() => target.position, x => target.position = x, path, duration, pathType, resolution)).SetTarget(target);
		}

		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return DOTween.To(() => target.GetColor(property), x => target.SetColor(property, x), endValue, duration).SetTarget(target);
		}

		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return DOTween.To(() => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration).SetTarget(target);
		}

		public static Tweener DOOffset(this Material target, Vector2 endValue, string property, float duration)
		{
			return DOTween.To(() => target.GetTextureOffset(property), x => target.SetTextureOffset(property, x), endValue, duration).SetTarget(target);
		}

		public static Tweener DOTiling(this Material target, Vector2 endValue, string property, float duration)
		{
			return DOTween.To(() => target.GetTextureScale(property), x => target.SetTextureScale(property, x), endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			return DOTween.To(() => target.volume, x => target.volume = x, Mathf.Clamp01(endValue), duration).SetTarget(target);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		static float Snap(float v, bool snapping)
		{
			return snapping ? (float)Math.Round(v) : v;
		}

		static Vector3 Snap(Vector3 v, bool snapping)
		{
			return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
		}
	}
}
