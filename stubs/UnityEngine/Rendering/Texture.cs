// Stand-in for Unity's UnityEngine.Texture, Texture2D and RenderTexture: a size and, for a Texture2D,
// its pixels. Nothing is uploaded or drawn. An image file is read for its size only (PNG, JPEG); one
// that can't be read leaves the 8x8 placeholder Unity leaves. A texture or sprite asked of Resources
// and never registered is a blank 4x4 placeholder.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGBA32 = 4,
		ARGB32 = 5,
		ETC_RGB4 = 34,
		ETC2_RGBA1 = 46,
		ETC2_RGBA8 = 47
	}

	public enum TextureWrapMode
	{
		Repeat
	}

	public class Texture : Object
	{
		static Texture()
		{
			InstallPlaceholders();
		}

		// A sprite or texture that Resources.Load is asked for and the host never registered is a blank placeholder.
		internal static void InstallPlaceholders()
		{
			Resources.fallback = (path, type) =>
			{
				string name = System.IO.Path.GetFileName(path);
				if (type == typeof(Sprite))
				{
					return Sprite.Placeholder(name);
				}
				if (type == typeof(Texture2D) || type == typeof(Texture))
				{
					return Texture2D.Placeholder(name);
				}
				return null;
			};
		}

		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color32[] _pixels;

		static Texture2D()
		{
			InstallPlaceholders();
		}

		internal static Texture2D Placeholder(string name)
		{
			var texture = new Texture2D(4, 4);
			texture.name = name;
			return texture;
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixels32(Color32[] colors)
		{
			_pixels = (Color32[])colors.Clone();
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		// Takes the size of a PNG or JPEG image; the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize.TryRead(data, out w, out h))
			{
				width = 8;
				height = 8;
				return false;
			}
			width = w;
			height = h;
			_pixels = null;
			return true;
		}
	}

	public class RenderTexture : Texture
	{
	}

	// Reads the width and height from the header of a PNG or JPEG file.
	static class ImageSize
	{
		public static bool TryRead(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null)
			{
				return false;
			}
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				return width > 0 && height > 0;
			}
			if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					int marker = data[i + 1];
					int length = BigEndian(data, i + 2, 2);
					// Start-of-frame markers C0..CF, less C4 (huffman), C8 and CC (arithmetic coding).
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(data, i + 5, 2);
						width = BigEndian(data, i + 7, 2);
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}

		static int BigEndian(byte[] data, int offset, int count)
		{
			int value = 0;
			for (int i = 0; i < count; i++)
			{
				value = (value << 8) | data[offset + i];
			}
			return value;
		}
	}
}
