// Stand-in for the Spine runtime (Spine): an event keyed in an animation, and its data.
namespace Spine {

	public class EventData {
		public string name;

		public string Name { get { return name; } }
	}

	public class Event {
		public EventData Data { get; private set; }
	}
}
