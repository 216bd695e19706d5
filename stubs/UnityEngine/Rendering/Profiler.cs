// Stand-in for Unity's UnityEngine.Profiler.GetRuntimeMemorySize: what an asset would take in memory,
// from its size (4 bytes a texture pixel, 4 bytes an audio sample); other objects count 0.
namespace UnityEngine
{
	public static class Profiler
	{
		public static int GetRuntimeMemorySize(Object o)
		{
			var texture = o as Texture;
			if (texture != null)
			{
				return texture.width * texture.height * 4;
			}
			var clip = o as AudioClip;
			if (clip != null)
			{
				return clip.samples * 4;
			}
			return 0;
		}
	}
}
