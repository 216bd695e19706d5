// Stand-in for Unity's UnityEngine.UI.Selectable: the base of the UI controls, with the interactable
// flag, the graphic it tints and its colours kept as values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[System.Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color disabledColor;
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation
		}

		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Transition transition { get; set; } = Transition.ColorTint;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) };

		// Interactable only when no CanvasGroup above it turns interaction off.
		public virtual bool IsInteractable()
		{
			if (!interactable)
			{
				return false;
			}
			for (var t = transform; t != null; t = t.parent)
			{
				var group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable)
				{
					return false;
				}
			}
			return true;
		}
	}
}
