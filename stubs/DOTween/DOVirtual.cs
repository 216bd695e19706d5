// Stand-in for DOTween (DG.Tweening): tweens with no target, a delayed call and a float handed to a callback.
namespace DG.Tweening
{
	public static class DOVirtual
	{
		/// <summary>Calls callback after delay seconds, of unscaled time unless ignoreTimeScale is false.</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			return DOTween.Sequence().AppendInterval(delay).OnStepComplete(callback).SetUpdate(ignoreTimeScale);
		}

		/// <summary>Hands the value from 'from' to 'to' to onVirtualUpdate each step.</summary>
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			float v = from;
			return DOTween.To(() => v, x => v = x, to, duration).OnUpdate(() => onVirtualUpdate(v));
		}
	}
}
