// Stand-in for Unity's UnityEngine.UI.ScrollRect: its content, scroll position and motion settings
// kept as values; nothing scrolls by itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType
		{
			Unrestricted,
			Elastic
		}

		public RectTransform content { get; set; }
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public float decelerationRate { get; set; } = 0.135f;
		public Vector2 velocity { get; set; }
		public Vector2 normalizedPosition { get; set; }

		public float horizontalNormalizedPosition
		{
			get { return normalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, normalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return normalizedPosition.y; }
			set { normalizedPosition = new Vector2(normalizedPosition.x, value); }
		}
	}
}
