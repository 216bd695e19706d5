// Stand-in for DOTween (DG.Tweening): the tween, its timing (delay, loops, loop types, ease) and
// callbacks. Tweeners move one value; sequences run their parts on one timeline.
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
	public abstract class Tween
	{
		public object id;
		public object target;
		public float timeScale = 1f;

		internal float duration;
		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.OutQuad;
		internal AnimationCurve customEase;
		internal float easeOvershootOrAmplitude = 1.70158f;
		internal float easePeriod;
		internal bool isRelative, isFrom, isIndependentUpdate, autoKill = true;
		internal TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

		internal bool active = true, isPlaying = true, isComplete;
		internal bool startupDone, playedOnce, delayComplete;
		internal float elapsedDelay, position;
		internal int completedLoops;
		internal Sequence sequenceParent;
		// The HOTween stand-in runs its tweens on these; DOTween's own calls leave such tweens alone.
		internal object owner;

		/// <summary>Time of one loop times the loops; a tween with endless loops counts one.</summary>
		internal float FullDuration
		{
			get { return duration * (loops < 0 ? 1 : loops); }
		}

		internal float FullPosition
		{
			get { return completedLoops * duration + position; }
		}

		/// <summary>Reads the start values; false when the tween can't run.</summary>
		internal abstract bool Startup();

		/// <summary>Shows the tween at its current loop and position, coming from the previous ones.</summary>
		internal abstract void Render(int prevLoops, float prevPosition, bool callbacks);

		/// <summary>Advances a playing tween by dt seconds: delay first, then its timeline.</summary>
		internal void Step(float dt)
		{
			if (!delayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
				delayComplete = true;
			}
			Goto(FullPosition + dt, true);
		}

		/// <summary>Moves the tween to a time from the start of its first loop.</summary>
		internal void Goto(float to, bool callbacks)
		{
			if (!startupDone)
			{
				if (!Startup())
				{
					DOTween.Despawn(this, false);
					return;
				}
				startupDone = true;
			}
			if (!playedOnce && callbacks)
			{
				playedOnce = true;
				Fire(onStart);
				if (!active) return;
			}
			int prevLoops = completedLoops;
			float prevPosition = position;
			bool complete = false;
			if (to < 0f) to = 0f;
			if (loops >= 0 && to >= duration * loops)
			{
				complete = true;
				completedLoops = loops;
				position = duration;
			}
			else if (duration <= 0f)
			{
				// Endless loops of no length: one loop a step.
				completedLoops = prevLoops + 1;
				position = 0f;
			}
			else
			{
				completedLoops = (int)(to / duration);
				position = to - completedLoops * duration;
			}
			bool wasComplete = isComplete;
			isComplete = complete;
			Render(prevLoops, prevPosition, callbacks);
			if (!active || !callbacks) return;
			Fire(onUpdate);
			for (int i = prevLoops; i < completedLoops && active; i++)
			{
				Fire(onStepComplete);
			}
			if (complete && !wasComplete && active && isComplete)
			{
				if (sequenceParent == null) isPlaying = false;
				Fire(onComplete);
				// The callback may have restarted the tween.
				if (autoKill && sequenceParent == null && isComplete && active)
				{
					DOTween.Despawn(this, true);
				}
			}
		}

		/// <summary>True on a Yoyo loop that plays backwards.</summary>
		internal bool IsBackwardsLoop
		{
			get
			{
				if (loopType != LoopType.Yoyo) return false;
				return position < duration ? completedLoops % 2 != 0 : completedLoops % 2 == 0;
			}
		}

		internal float EasedFraction(float time)
		{
			return EaseManager.Evaluate(easeType, customEase, time, duration, easeOvershootOrAmplitude, easePeriod);
		}

		/// <summary>Back to the start of the first loop, values and parts included, with no callbacks.</summary>
		internal void RewindToStart(bool includeDelay)
		{
			if (startupDone) Goto(0f, false);
			completedLoops = 0;
			position = 0f;
			isComplete = false;
			if (includeDelay)
			{
				elapsedDelay = 0f;
				delayComplete = delay <= 0f;
			}
		}

		internal static void Fire(TweenCallback callback)
		{
			if (callback == null) return;
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogError("DOTween: an error in a tween callback: " + e);
			}
		}
	}

	public abstract class Tweener : Tween
	{
		/// <summary>Applies the eased fraction: 0 is the start value, 1 the end, 2 a second increment on.</summary>
		internal abstract void Apply(float fraction);

		/// <summary>From: the value is set to the given one at once and the tween goes back to the current one.</summary>
		internal abstract void SetFrom(bool relative);

		internal override void Render(int prevLoops, float prevPosition, bool callbacks)
		{
			float time = IsBackwardsLoop ? duration - position : position;
			float fraction = EasedFraction(time);
			if (loopType == LoopType.Incremental)
			{
				fraction += position < duration ? completedLoops : completedLoops - 1;
			}
			Apply(fraction);
		}
	}
}
