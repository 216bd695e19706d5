// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture, with its pivot and pixels per unit.
namespace UnityEngine
{
	public class Sprite : Object
	{
		static Sprite()
		{
			Texture.InstallPlaceholders();
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public Rect textureRect
		{
			get { return rect; }
		}

		// The pivot is given normalized (0..1 of the rectangle), as Unity's callers give it.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			var sprite = new Sprite();
			sprite.texture = texture;
			sprite.rect = rect;
			sprite.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			sprite.pixelsPerUnit = pixelsPerUnit;
			return sprite;
		}

		// The blank stand-in for a sprite that the host never registered: a blank 4x4 texture, named as asked.
		internal static Sprite Placeholder(string name)
		{
			var texture = Texture2D.Placeholder(name);
			var sprite = Create(texture, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f), 100f);
			sprite.name = name;
			return sprite;
		}
	}
}
