// Stand-in for Unity's UnityEngine.AssetBundle, its requests, and Caching: a bundle holds the assets
// that the host registered for its name (Host.RegisterBundleAsset); its name is its file's name up
// to the first dot. Loading a file of any other name ends at once with no bundle and says so in the
// log; there is no bundle cache to clean.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		Dictionary<string, Object> _assets;

		// The bundle that a file or address of this name holds, or null when the host registered none.
		internal static AssetBundle ForFile(string path)
		{
			string bundle = Path.GetFileName(path).Split('.')[0];
			Dictionary<string, Object> assets = Host.RegisteredBundle(bundle);
			return assets == null ? null : new AssetBundle { name = bundle, _assets = assets };
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var request = new AssetBundleCreateRequest { _bundle = ForFile(path) };
			if (request._bundle == null)
			{
				Debug.LogWarning("AssetBundle.LoadFromFileAsync: no asset bundle is registered for " + path);
			}
			request.Complete();
			return request;
		}

		public Object LoadAsset(string name)
		{
			Object asset;
			return _assets.TryGetValue(name, out asset) ? asset : null;
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			Object asset = LoadAsset(name);
			if (asset is GameObject && typeof(Component).IsAssignableFrom(typeof(T)))
			{
				return ((GameObject)asset).GetComponent(typeof(T)) as T;
			}
			return asset as T;
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			var request = new AssetBundleRequest { _asset = LoadAsset(name) };
			request.Complete();
			return request;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle _bundle;

		public AssetBundle assetBundle
		{
			get { return _bundle; }
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object _asset;

		public Object asset
		{
			get { return _asset; }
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
