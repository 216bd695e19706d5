// Stand-in for Unity's UnityEngine.AssetBundle, its requests, and Caching: the stand-in loads no asset
// bundles. A load ends at once with no bundle and says so in the log; there is no bundle cache to clean.
namespace UnityEngine
{
	public class AssetBundle : Object
	{
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			Debug.LogWarning("AssetBundle.LoadFromFileAsync: the engine stand-in loads no asset bundles: " + path);
			return new AssetBundleCreateRequest();
		}

		public Object LoadAsset(string name)
		{
			return null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return new AssetBundleRequest();
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle
		{
			get { return null; }
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset
		{
			get { return null; }
		}
	}

	public static class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
