// Stand-in for Unity's UnityEngine.EventSystems event data: what a pointer event carries to the handlers.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public Camera pressEventCamera { get; set; }
	}
}
