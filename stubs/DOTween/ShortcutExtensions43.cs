// Stand-in for DOTween (DG.Tweening): the shortcut tweens on SpriteRenderer, with it as target.
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions43
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			return DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}

		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
		}
	}
}
