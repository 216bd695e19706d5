// Stand-in for Unity's UnityEngine.UI.Image: a sprite shown on the UI, with its fill kept as a value.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		float _fillAmount = 1f;

		public Sprite sprite { get; set; }
		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get { return _fillAmount; }
			set { _fillAmount = Mathf.Clamp01(value); }
		}

		// The size of the sprite in pixels, as Unity's own sets it.
		public void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
			{
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}
}
