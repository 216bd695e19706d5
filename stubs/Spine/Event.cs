// Stand-in for the Spine runtime (Spine): an event keyed in an animation, and its data.
namespace Spine {

	public class EventData {
		public string name;
		public int Int;
		public float Float;
		public string String;

		public EventData (string name) {
			this.name = name;
		}

		public string Name { get { return name; } }
	}

	public class Event {
		public EventData Data { get; private set; }
		public float Time;
		public int Int;
		public float Float;
		public string String;

		public Event (float time, EventData data) {
			Time = time;
			Data = data;
			Int = data.Int;
			Float = data.Float;
			String = data.String;
		}
	}
}
