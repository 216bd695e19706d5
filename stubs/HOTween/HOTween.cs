// Stand-in for HOTween (Holoville.HOTween): the HOTween front — To/From tweeners on a target's
// named fields and properties, kill and complete by id or target, defaults, overwrite manager.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public static class HOTween
	{
		public static EaseType defEaseType = EaseType.EaseOutQuad;
		public static UpdateType defUpdateType = UpdateType.Update;
		static bool overwriteManager;

		/// <summary>The updater is made when first needed; the third flag turns the overwrite manager on.</summary>
		public static void Init(bool p_permanentInstance, bool p_renameInstanceToCountTweens, bool p_allowOverwriteManager)
		{
			overwriteManager = p_allowOverwriteManager;
		}

		/// <summary>
		/// From then on a tweener that starts takes over the same properties of the same target from
		/// the ones running (its warnings are not logged here).
		/// </summary>
		public static void EnableOverwriteManager(bool p_logWarnings = true)
		{
			overwriteManager = true;
		}

		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			return new Tweener(p_target, p_duration, p_parms, false);
		}

		/// <summary>The target is set to the given values now and tweens back to its current ones.</summary>
		public static Tweener From(object p_target, float p_duration, TweenParms p_parms)
		{
			return new Tweener(p_target, p_duration, p_parms, true);
		}

		public static Tweener From(object p_target, float p_duration, string p_propName, object p_fromVal)
		{
			return From(p_target, p_duration, new TweenParms().Prop(p_propName, p_fromVal));
		}

		/// <summary>Kills the tweeners and sequences with this id or target; returns how many.</summary>
		public static int Kill(object p_idOrTarget)
		{
			List<ABSTweenComponent> found = Matching(p_idOrTarget);
			foreach (ABSTweenComponent c in found) c.Kill();
			return found.Count;
		}

		public static int Complete(string p_id)
		{
			List<ABSTweenComponent> found = Matching(p_id);
			foreach (ABSTweenComponent c in found) c.Complete();
			return found.Count;
		}

		static List<ABSTweenComponent> Matching(object idOrTarget)
		{
			List<ABSTweenComponent> found = new List<ABSTweenComponent>();
			foreach (DG.Tweening.Tween t in DG.Tweening.DOTween.activeTweens)
			{
				ABSTweenComponent c = t.owner as ABSTweenComponent;
				if (c != null && t.active && idOrTarget != null && (Equals(idOrTarget, c.id) || Equals(idOrTarget, c.target))) found.Add(c);
			}
			return found;
		}

		internal static void Overwrite(Tweener starting)
		{
			if (!overwriteManager || starting.target == null) return;
			foreach (DG.Tweening.Tween t in DG.Tweening.DOTween.activeTweens.ToArray())
			{
				Tweener other = t.owner as Tweener;
				if (other != null && other != starting && t.active && ReferenceEquals(other.target, starting.target))
				{
					other.Overwritten(starting);
				}
			}
		}
	}
}
