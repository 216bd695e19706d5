// Stand-in for the Spine runtime (Spine): one animation playing, or queued, on a track of an
// animation state, with its own Start, End, Complete and Event callbacks.
namespace Spine {

	public class TrackEntry {
		internal TrackEntry next;
		public Animation animation;
		public float endTime, timeScale = 1;
		internal bool loop;
		internal float delay, time, lastTime = -1;
		internal bool completed;

		public event AnimationState.StartEndDelegate Start, End;
		public event AnimationState.EventDelegate Event;
		public event AnimationState.CompleteDelegate Complete;

		public Animation Animation { get { return animation; } }
		/// <summary>
		/// Moving the time back before the end lets the entry complete again.
		/// </summary>
		public float Time {
			get { return time; }
			set {
				time = value;
				if (value < endTime) completed = false;
			}
		}

		internal void OnStart (AnimationState state, int index) { if (Start != null) Start(state, index); }
		internal void OnEnd (AnimationState state, int index) { if (End != null) End(state, index); }
		internal void OnEvent (AnimationState state, int index, Event e) { if (Event != null) Event(state, index, e); }
		internal void OnComplete (AnimationState state, int index, int loopCount) { if (Complete != null) Complete(state, index, loopCount); }
	}
}
