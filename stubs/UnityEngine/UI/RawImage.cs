// Stand-in for Unity's UnityEngine.UI.RawImage: a texture shown on the UI.
namespace UnityEngine.UI
{
	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public void SetNativeSize()
		{
			if (texture != null && rectTransform != null)
			{
				rectTransform.sizeDelta = new Vector2(texture.width * uvRect.width, texture.height * uvRect.height);
			}
		}
	}
}
