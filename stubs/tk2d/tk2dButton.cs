// Stand-in for 2D Toolkit (tk2d): a sprite button. Nothing hit-tests touches, so Press is how a
// caller taps it: an enabled button then raises ButtonDownEvent.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public event ButtonHandlerDelegate ButtonDownEvent;

	public Camera viewCamera;
	public string buttonDownSprite;
	public string buttonUpSprite;
	public string buttonPressedSprite;

	private int buttonDownSpriteId = -1, buttonUpSpriteId = -1, buttonPressedSpriteId = -1;

	/// <summary>
	/// Shows the given sprite in every state of the button.
	/// </summary>
	public void UpdateSpriteIds(int spriteId, string spriteName)
	{
		buttonDownSprite = buttonUpSprite = buttonPressedSprite = spriteName;
		buttonDownSpriteId = buttonUpSpriteId = buttonPressedSpriteId = spriteId;
	}

	public void Press()
	{
		if (!enabled || !gameObject.activeInHierarchy) return;
		if (ButtonDownEvent != null) ButtonDownEvent(this);
	}
}
