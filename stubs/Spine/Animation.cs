// Stand-in for the Spine runtime (Spine): an animation of a skeleton. The stand-in loads no
// skeleton files, so an animation holds no timelines and lasts 0 s unless given a duration.
namespace Spine {

	public class Animation {
		public string name;
		public float duration;
		public ExposedList<Timeline> timelines = new ExposedList<Timeline>();

		public Animation (string name, float duration) {
			this.name = name;
			this.duration = duration;
		}

		public string Name { get { return name; } }

		/// <summary>
		/// Applies every timeline between lastTime and time; a looping animation wraps both into
		/// its duration first.
		/// </summary>
		public void Apply (Skeleton skeleton, float lastTime, float time, bool loop, ExposedList<Event> events, float alpha) {
			if (loop && duration != 0) {
				time %= duration;
				if (lastTime > 0) lastTime %= duration;
			}
			for (int i = 0; i < timelines.Count; i++)
				timelines.Items[i].Apply(skeleton, lastTime, time, events, alpha);
		}
	}
}
