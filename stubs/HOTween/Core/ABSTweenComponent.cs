// Stand-in for HOTween (Holoville.HOTween.Core): what tweeners and sequences share. Each runs on a
// tween of the DOTween stand-in, advanced by its hidden updater; DOTween's own calls leave it alone.
using System.Collections;

namespace Holoville.HOTween.Core
{
	public abstract class ABSTweenComponent
	{
		internal DG.Tweening.Tween core;
		internal string id;
		internal object target;

		public bool isComplete
		{
			get { return core.isComplete; }
		}

		public float timeScale
		{
			get { return core.timeScale; }
			set { core.timeScale = value; }
		}

		public void Play()
		{
			Play(false);
		}

		/// <summary>Plays; p_skipDelay drops what is left of the delay.</summary>
		public void Play(bool p_skipDelay)
		{
			if (!core.active || core.isComplete) return;
			if (p_skipDelay)
			{
				core.elapsedDelay = core.delay;
				core.delayComplete = true;
			}
			if (core.sequenceParent == null) core.isPlaying = true;
		}

		public void Pause()
		{
			if (core.active) core.isPlaying = false;
		}

		public void Restart()
		{
			if (!core.active || core.sequenceParent != null) return;
			core.RewindToStart(true);
			core.isPlaying = true;
		}

		/// <summary>Back to the start values (loops and delay included), paused.</summary>
		public void Rewind()
		{
			if (!core.active || core.sequenceParent != null) return;
			core.RewindToStart(true);
			core.isPlaying = false;
		}

		/// <summary>Goes to the end, firing OnComplete, and is killed.</summary>
		public void Complete()
		{
			if (!core.active || core.sequenceParent != null || core.isComplete) return;
			core.delayComplete = true;
			if (core.loops < 0) core.loops = core.completedLoops + 1;
			core.Goto(core.FullDuration, true);
		}

		public void Kill()
		{
			if (!core.active || core.sequenceParent != null) return;
			DG.Tweening.DOTween.Despawn(core, true);
		}

		/// <summary>For a coroutine: ends when the tween completes or is killed.</summary>
		public IEnumerator WaitForCompletion()
		{
			while (!core.isComplete && core.active)
			{
				yield return null;
			}
		}

		/// <summary>Loops, delay and callbacks; a HOTween tween is killed once complete.</summary>
		internal void SetupCore(DG.Tweening.Tween t, int loops, LoopType loopType, float delay)
		{
			core = t;
			t.owner = this;
			t.target = target;
			t.id = null;
			t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
			t.loopType = loopType == LoopType.Yoyo ? DG.Tweening.LoopType.Yoyo
				: loopType == LoopType.Incremental ? DG.Tweening.LoopType.Incremental : DG.Tweening.LoopType.Restart;
			t.delay = delay;
			t.delayComplete = delay <= 0f;
		}
	}
}
