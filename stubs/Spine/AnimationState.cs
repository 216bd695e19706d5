// Stand-in for the Spine runtime (Spine): plays animations on numbered tracks and queues the
// ones added after them. The host loop drives it (SkeletonAnimation.Update), so Start and End
// fire when an entry begins or is replaced or cleared, Complete when its time passes its end (a
// 0 s animation on the first update after it is set), and Event for each event its timelines
// fire.
using System.Collections.Generic;

namespace Spine {

	public class AnimationState {
		public delegate void StartEndDelegate (AnimationState state, int trackIndex);
		public delegate void EventDelegate (AnimationState state, int trackIndex, Event e);
		public delegate void CompleteDelegate (AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate Start, End;
		public event EventDelegate Event;
		public event CompleteDelegate Complete;

		private readonly AnimationStateData data;
		private readonly List<TrackEntry> tracks = new List<TrackEntry>();
		private readonly ExposedList<Event> events = new ExposedList<Event>();

		public AnimationState (AnimationStateData data) {
			this.data = data;
		}

		public AnimationStateData Data { get { return data; } }

		public void Update (float delta) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;

				float time = current.time + delta * current.timeScale;
				float endTime = current.endTime;
				float lastTime = current.lastTime > 0 ? current.lastTime : 0;
				current.time = time;

				// Completed the animation, or one more loop of it.
				bool completed = current.loop
					? endTime > 0 && (int)(time / endTime) > (int)(lastTime / endTime)
					: !current.completed && time >= endTime;
				if (completed) {
					current.completed = true;
					int count = endTime > 0 ? (int)(time / endTime) : 1;
					current.OnComplete(this, i, count);
					if (Complete != null) Complete(this, i, count);
					// A handler that set another animation on this track has replaced this entry.
					if (tracks.Count <= i || tracks[i] != current) continue;
				}

				TrackEntry next = current.next;
				if (next != null) {
					next.time = current.lastTime - next.delay;
					if (next.time >= 0) SetCurrent(i, next);
				} else if (!current.loop && current.completed && current.lastTime >= current.endTime) {
					// A non-looping animation ends once it has reached its end with nothing queued.
					ClearTrack(i);
				}
			}
		}

		public void Apply (Skeleton skeleton) {
			for (int i = 0; i < tracks.Count; i++) {
				TrackEntry current = tracks[i];
				if (current == null) continue;

				events.Clear();
				current.animation.Apply(skeleton, current.lastTime, current.time, current.loop, events, 1);
				for (int ii = 0; ii < events.Count; ii++) {
					Event e = events.Items[ii];
					current.OnEvent(this, i, e);
					if (Event != null) Event(this, i, e);
				}
				// An entry ended by an event handler is not touched again.
				if (i < tracks.Count && tracks[i] == current) current.lastTime = current.time;
			}
		}

		public void ClearTracks () {
			for (int i = 0, n = tracks.Count; i < n; i++)
				ClearTrack(i);
			tracks.Clear();
		}

		public void ClearTrack (int trackIndex) {
			if (trackIndex >= tracks.Count) return;
			TrackEntry current = tracks[trackIndex];
			if (current == null) return;

			current.OnEnd(this, trackIndex);
			if (End != null) End(this, trackIndex);

			tracks[trackIndex] = null;
		}

		private TrackEntry ExpandToIndex (int index) {
			while (tracks.Count <= index) tracks.Add(null);
			return tracks[index];
		}

		private void SetCurrent (int index, TrackEntry entry) {
			TrackEntry current = ExpandToIndex(index);
			if (current != null) {
				current.OnEnd(this, index);
				if (End != null) End(this, index);
			}

			tracks[index] = entry;

			entry.OnStart(this, index);
			if (Start != null) Start(this, index);
		}

		public TrackEntry SetAnimation (int trackIndex, string animationName, bool loop) {
			return SetAnimation(trackIndex, FindAnimation(animationName), loop);
		}

		/// <summary>
		/// Replaces the track's current entry and drops the ones queued after it.
		/// </summary>
		public TrackEntry SetAnimation (int trackIndex, Animation animation, bool loop) {
			TrackEntry entry = NewEntry(animation, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation (int trackIndex, string animationName, bool loop, float delay) {
			return AddAnimation(trackIndex, FindAnimation(animationName), loop, delay);
		}

		/// <summary>
		/// Queues an animation after the track's last entry; a delay of 0 or less counts from the
		/// end of that entry. On an empty track it starts at once.
		/// </summary>
		public TrackEntry AddAnimation (int trackIndex, Animation animation, bool loop, float delay) {
			TrackEntry entry = NewEntry(animation, loop);

			TrackEntry last = ExpandToIndex(trackIndex);
			if (last != null) {
				while (last.next != null)
					last = last.next;
				last.next = entry;
			} else
				tracks[trackIndex] = entry;

			if (delay <= 0) {
				if (last != null)
					delay += last.endTime;
				else
					delay = 0;
			}
			entry.delay = delay;

			if (last == null) {
				entry.OnStart(this, trackIndex);
				if (Start != null) Start(this, trackIndex);
			}
			return entry;
		}

		public TrackEntry GetCurrent (int trackIndex) {
			if (trackIndex >= tracks.Count) return null;
			return tracks[trackIndex];
		}

		private Animation FindAnimation (string animationName) {
			Animation animation = data.skeletonData.FindAnimation(animationName);
			if (animation == null) throw new System.ArgumentException("Animation not found: " + animationName);
			return animation;
		}

		private static TrackEntry NewEntry (Animation animation, bool loop) {
			TrackEntry entry = new TrackEntry();
			entry.animation = animation;
			entry.loop = loop;
			entry.endTime = animation.duration;
			return entry;
		}
	}
}
