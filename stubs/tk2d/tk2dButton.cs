// Stand-in for 2D Toolkit (tk2d): a sprite button. Nothing hit-tests touches or draws its sprites,
// so ButtonDownEvent is never raised and UpdateSpriteIds changes nothing.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public event ButtonHandlerDelegate ButtonDownEvent;

	public Camera viewCamera;

	public void UpdateSpriteIds(int spriteId, string spriteName)
	{
	}
}
