// Stand-in for DOTween (DG.Tweening): a sequence, one timeline of tweens, intervals and callbacks.
using System.Collections.Generic;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float at;
			public Tween tween;
			public TweenCallback callback;
		}

		readonly List<Item> items = new List<Item>();
		float lastTweenInsertTime;
		internal bool callbacksSuppressed;
		// The last timeline point shown in this loop; -1 before the first.
		float timelinePos = -1f;

		internal Sequence()
		{
			easeType = Ease.Linear;
		}

		internal void DoInsert(float at, Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null) return;
			DOTween.RemoveFromActive(t);
			t.sequenceParent = this;
			t.isPlaying = true;
			if (t.loops < 0) t.loops = 1;
			items.Add(new Item { at = at, tween = t });
			lastTweenInsertTime = at;
			float end = at + t.delay + t.FullDuration;
			if (end > duration) duration = end;
		}

		internal void DoAppend(Tween t)
		{
			DoInsert(duration, t);
		}

		internal void DoJoin(Tween t)
		{
			DoInsert(lastTweenInsertTime, t);
		}

		internal void DoInsertCallback(float at, TweenCallback callback)
		{
			items.Add(new Item { at = at, callback = callback });
			if (at > duration) duration = at;
		}

		internal override bool Startup()
		{
			return true;
		}

		// The point on the timeline for a loop and position: backwards on Yoyo's odd loops, then eased.
		float Timeline(int loop, float pos)
		{
			if (duration <= 0f) return 0f;
			bool backwards = loopType == LoopType.Yoyo && (pos < duration ? loop % 2 != 0 : loop % 2 == 0);
			float t = backwards ? duration - pos : pos;
			float eased = EaseManager.Evaluate(easeType, customEase, t, duration, easeOvershootOrAmplitude, easePeriod) * duration;
			return eased < 0f ? 0f : eased > duration ? duration : eased;
		}

		internal override void Render(int prevLoops, float prevPosition, bool callbacks)
		{
			callbacks = callbacks && !callbacksSuppressed;
			float to = Timeline(completedLoops, position);
			if (completedLoops < prevLoops || (completedLoops == prevLoops && position < prevPosition))
			{
				// Moved back: a rewind.
				if (timelinePos >= 0f) RenderRange(timelinePos, to, callbacks);
				timelinePos = completedLoops == 0 && position == 0f ? -1f : to;
				return;
			}
			int wraps = isComplete ? completedLoops - 1 : completedLoops;
			for (int loop = prevLoops; loop < wraps && active; loop++)
			{
				// Finish this loop; Restart puts everything back for the next, Yoyo turns round.
				float end = Timeline(loop, duration);
				RenderRange(timelinePos, end, callbacks);
				timelinePos = end;
				if (loopType != LoopType.Yoyo)
				{
					RenderRange(end, 0f, false);
					timelinePos = -1f;
				}
			}
			if (!active) return;
			RenderRange(timelinePos, to, callbacks);
			timelinePos = to;
		}

		/// <summary>
		/// Runs the parts from one timeline point to another (from -1: nothing shown yet), firing the
		/// callbacks passed on the way.
		/// </summary>
		void RenderRange(float from, float to, bool callbacks)
		{
			if (to >= from)
			{
				for (int i = 0; i < items.Count && active; i++)
				{
					Item item = items[i];
					if (item.callback != null)
					{
						if (callbacks && item.at > from && item.at <= to) Fire(item.callback);
						continue;
					}
					Tween t = item.tween;
					float start = item.at + t.delay;
					if (to < start || (t.isComplete && to >= start + t.FullDuration)) continue;
					t.Goto(to - start, callbacks);
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0 && active; i--)
				{
					Item item = items[i];
					if (item.callback != null)
					{
						if (callbacks && item.at >= to && item.at < from) Fire(item.callback);
						continue;
					}
					Tween t = item.tween;
					float start = item.at + t.delay;
					if (!t.startupDone || from < start) continue;
					t.Goto(to - start, callbacks);
					if (to < start)
					{
						t.completedLoops = 0;
						t.position = 0f;
						t.isComplete = false;
					}
				}
			}
		}

		internal void KillParts()
		{
			foreach (Item item in items)
			{
				if (item.tween == null) continue;
				item.tween.active = false;
				item.tween.isPlaying = false;
				Sequence nested = item.tween as Sequence;
				if (nested != null) nested.KillParts();
			}
		}
	}
}
