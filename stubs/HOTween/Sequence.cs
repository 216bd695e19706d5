// Stand-in for HOTween (Holoville.HOTween): a sequence of tweeners played one after another; made
// paused, started by Play.
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		public Sequence(SequenceParms p_parms)
		{
			DG.Tweening.Sequence s = DG.Tweening.DOTween.Sequence();
			SetupCore(s, p_parms.loops, LoopType.Restart, 0f);
			s.isPlaying = false;
			TweenDelegate.TweenCallback onStepComplete = p_parms.onStepComplete;
			if (onStepComplete != null) s.onStepComplete = () => onStepComplete();
		}

		/// <summary>Adds a tweener or sequence at the end; returns the sequence's new length.</summary>
		public float Append(ABSTweenComponent p_twMember)
		{
			((DG.Tweening.Sequence)core).DoAppend(p_twMember.core);
			return core.duration;
		}
	}
}
