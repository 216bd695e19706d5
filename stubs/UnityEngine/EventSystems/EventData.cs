// Stand-in for Unity's UnityEngine.EventSystems event data: what a pointer event carries to the handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
