/*
 * Tracks one download and what it produced: the remote file name, flags, the texture, the bytes
 * and the asset bundle, plus callback groups for each requesting source. The asset bundle's
 * lifetime follows per-source counts in _assetBundleUsage. LoadAssetBundle adds a count and either
 * calls back at once or starts LoadAssetBundleCor on DownloadManager. DoneWithAssetBundle removes
 * a count and, once no source is left, starts UnloadAssetBundle. Texture use is counted the same
 * way and the texture is destroyed at zero. The static _unloadRefCount counts unloads in progress
 * across all requests, each holding a "UnloadRefCount" UI block that OnUnload hides once the count
 * falls to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownloadRequest
{
    public WWW _www;						// ref to WWW class from Unity
	
	/// <summary>
	/// When true, GetDownloadUrl returns _filename unchanged; otherwise it prefixes the version
	/// host.
	/// </summary>
	public bool _externalHosted;
	public bool _isLocal;
	public string _filename;				// the remote path to download
	public string _debug;
	public string _path;					// download storage local path
	public string _error;					// download error string or null
	public string _userData;				// user data string or null
	/// <summary>
	/// RunCbLoaded invokes this once and then clears it, so it must be reassigned before
	/// RunCbLoaded can run again.
	/// </summary>
	public event Func<DownloadRequest, bool> _cbLoaded;			// our success callback
	public event Action<DownloadRequest> _cbUnloaded;		// our unloaded callback
	/// <summary>
	/// Tested bit by bit through HasFlag.
	/// </summary>
	public DownloadFlags _flags;
	public bool _complete;					// flag that the download is complete

	public bool _isDownloading;				// flag that the download has started
	
	// BEGIN: unload / usage ref counting
	public bool _isUnloading;
	/// <summary>
	/// Static, so it is shared by every request. Each unload that starts adds one, and each unload
	/// that finishes subtracts one.
	/// </summary>
	public static int _unloadRefCount;

	private bool _loadingAssetBundle;		// flag while the asset bundle is being loaded
	public AssetBundle _assetBundle;		// the asset bundle
	// END: unload / usage ref counting
	
	public int _retryCount;					// retry count
	public bool _old;

	public Texture2D _texture;				// the actual downloaded texture

	/// <summary>
	/// A value of "Global" makes LoadAssetBundleCor use Unity's WWW cache instead of a local file.
	/// It is also the first choice for the _What log label.
	/// </summary>
	public string _theme = string.Empty;						// if nonempty, this is a theme-local resource

	// BEGIN: usage counting
	private int _textureUsageCount;

	/// <summary>
	/// One callback group per source. Once a bundle finishes loading, every distinct loaded
	/// callback across all groups runs.
	/// </summary>
	public Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup> _callbacks = new Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup>();

	/// <summary>
	/// Entries are removed when they reach zero, so Count == 0 means no source still needs the
	/// bundle.
	/// </summary>
	public Dictionary<DownloadRequestSource, int> _assetBundleUsage = new Dictionary<DownloadRequestSource, int>();
	// END: usage counting

	public byte[] _bytes;

	public DownloadRequest()
	{
		_texture = null;
	}

	
	public DownloadRequest(string url, DownloadFlags flags, Func<DownloadRequest, bool> cbLoaded, Action<DownloadRequest> cbUnloaded = null)
	{
		_filename = url;
		_flags = flags;
		_cbLoaded = cbLoaded;
		_cbUnloaded = cbUnloaded;
		_complete = false;
	}

	/// <summary>
	/// Label for log lines: the first non-empty of theme, user data and path, otherwise the literal
	/// "NULL".
	/// </summary>
	public string _What
	{
		get
		{
			if (_theme.IsNotEmpty())
			{
				return _theme;
			}
			else if (_userData.IsNotEmpty())
			{
				return _userData;
			}
			else if (_path.IsNotEmpty())
			{
				return _path;
			}
			return "NULL";
		}
	}

	public bool HasFlag(DownloadFlags flag)
	{
		// All bits of the flag must be set. A combined flag needs every one of its bits, and a
		// zero flag always passes.
		return (_flags & flag) == flag;
	}

	public void RunCbUnloaded()
	{
		if (_cbUnloaded != null)
		{
			_cbUnloaded(this);
		}
	}
	
	public void RunCbLoaded()
	{
		// Clearing after the call makes the success callback one-shot.
		_cbLoaded(this);
		_cbLoaded = null;
	}
	
	public void LoadAssetBundle(DownloadRequestSource source)
	{
		// The count is raised before choosing a path, so both the immediate path and the coroutine
		// path start from a recorded use.
		if (!_assetBundleUsage.ContainsKey(source))
		{
			_assetBundleUsage.Add(source, 1);
		}
		else
		{
			_assetBundleUsage[source]++;
		}

		// A bundle still present while _isUnloading is true is about to be dropped, so that case
		// goes to the coroutine, which waits for the unload.
		if (!_isUnloading && _assetBundle != null)
		{
			// CONTINUE IMMEDIATELY
			ZENLANIX.Debug.Log("LoadAssetBundle: already loaded: " + _What + ", " + source + ", cnt=" + _assetBundleUsage[source]);
			
			// Holds a repeat request from a source that already has the bundle at one count: 1
			// becomes 2 and goes back to 1. A first request stays at 1.
			if (_assetBundleUsage[source] > 1)
			{
				_assetBundleUsage[source]--;
			}
			
			// invoke loaded callback
			if (_callbacks.ContainsKey(source))
			{
				// Only this source's group is notified here. The coroutine path notifies every
				// group.
				_callbacks[source]._assetBundleLoadedCb(this);
			}
		}
		else
		{
			DownloadManager.instance.StartCoroutine(LoadAssetBundleCor(source));
		}
	}
	
	IEnumerator LoadAssetBundleCor(DownloadRequestSource source)
	{
		// A second load started while one is running reverses its extra count the same way and
		// returns. Its source is still called back, because the running coroutine notifies all
		// groups when it finishes.
		if (_loadingAssetBundle)
		{
			if (_assetBundleUsage[source] > 1)
			{
				_assetBundleUsage[source]--;
			}

			ZENLANIX.Debug.Log("LoadAssetBundleCor: error, already loading it. " + _What + ", " + source + ", cnt=" + _assetBundleUsage[source]);
			
			yield break;
		}
		_loadingAssetBundle = true;

		// The bundle must finish unloading first. UnloadAssetBundle nulls _assetBundle, so the
		// check below then loads a fresh copy.
		while (_isUnloading)
		{
			yield return DownloadManager.instance.StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());
		}

		if (_assetBundle == null)
		{
			AssetBundle ret = null;
			string error = null;
			string cachePrefix = DownloadManager.GetFilePrefix();

			if (_theme == "Global")
			{
				ZENLANIX.Debug.Log("LoadAssetBundleCor: from cache or download: " + cachePrefix + _path);
				// The cache version is fixed at 0, so an already cached copy of this URL is
				// reused.
				WWW www = WWW.LoadFromCacheOrDownload(cachePrefix + _path, 0);
				yield return www;
				
				error = www.error;
				if (error.IsEmpty())
				{
					ret = www.assetBundle;
				}
			}
			else
			{
				ZENLANIX.Debug.Log("LoadAssetBundleCor: LoadFromFileAsync: " + _path);
				// Non-global bundles are read straight from the local storage path.
				AssetBundleCreateRequest req = AssetBundle.LoadFromFileAsync(_path);
				yield return req;
				
				ret = req.assetBundle;
			}
			
			// Cleared before error handling so an UnloadAssetBundle waiting on this flag can go
			// on, even after a failure.
			_loadingAssetBundle = false;
			
			if (!String.IsNullOrEmpty(error) || ret == null)
			{
				// error
				if (!String.IsNullOrEmpty(error))
				{
					ZENLANIX.Debug.LogError(error);
				}
				ZENLANIX.Debug.LogError("LoadAssetBundleCor: could not load asset bundle. we should delete it and redownload.");
				
				// The first failure retries silently. From the second attempt on, the user also
				// sees an error dialog.
				if (_retryCount >= 1)
				{
					Brain.instance.ShowGenericErrorMessage("Error: asset bundle download failed. Please ensure you have a working internet connection, or try clearing the app data cache / local storage.", null, "Retry");
				}

				// If this is a global asset, we should clear the cache
				if (_theme == "Global")
				{
					// Clears Unity's asset bundle cache so the retried global download cannot be
					// served the same cached copy.
					Caching.CleanCache();
				}
				
				// Hands the filename, theme, callbacks, flags, user data and the incremented retry
				// count to DownloadManager, so every registered source is notified by the retry.
				DownloadManager.instance.StartCoroutine(DownloadManager.instance.RetryDownloadCor(_filename, _theme, DownloadRequestSource.Retry, _callbacks, _flags, _retryCount + 1, _userData));
				
				yield break;
			}
			else
			{
				_assetBundle = ret;
			}
		}

		ZENLANIX.Debug.Log("LoadAssetBundleCor: done: " + _What + ", " + source + ", cnt=" + (_assetBundleUsage.ContainsKey(source) ? _assetBundleUsage[source] : 0));

		// A HashSet makes a delegate shared by several source groups run only once.
		HashSet<Action<DownloadRequest>> toInvoke = new HashSet<Action<DownloadRequest>>();
		foreach (DownloadRequestCallbackGroup group in _callbacks.Values)
		{
			toInvoke.Add(group._assetBundleLoadedCb);
		}
		foreach (Action<DownloadRequest> cb in toInvoke)
		{
			cb(this);
		}
	}
	
	public void TextureUseStart(DownloadRequestSource source)
	{
		// The source is not used; one total count covers all users.
		_textureUsageCount++;
	}

	public void TextureUseEnd(DownloadRequestSource source)
	{
		_textureUsageCount--;

		// When the last user releases a present texture, the request is marked as unloading, the
		// shared count and UI block are taken, and DestroyTex runs at once.
		if (_textureUsageCount <= 0 && _texture != null)
		{
			// SAFE TO UNLOAD
			if (!_isUnloading ||
			    this == null || BrainForPausing._appIsQuitting) // unloading was interupted and we are shutting down
			{
				_isUnloading = true;
				_unloadRefCount++;
				
				UiManager.instance.AddHideBackToLobbyBlock("UnloadRefCount");

				DestroyTex();
			}
		}
	}
	
	/// <summary>
	/// Always balances its caller's increment: it resets _isUnloading, lowers the shared count and
	/// lets OnUnload hide the block. The texture is only destroyed if it is still unused, and
	/// _complete is then cleared.
	/// </summary>
	void DestroyTex()
	{
		if (_textureUsageCount <= 0 && _texture != null)
		{
			ZENLANIX.Debug.Log("DlMgr: Destroying texture! " + _filename);
			
			UnityEngine.Object.Destroy(_texture);
			
			_texture = null;
			_complete = false;
		}

		_isUnloading = false;
		_unloadRefCount--;
		
		OnUnload();
	}

	
	public void DoneWithAssetBundle(DownloadRequestSource source, bool clearUnusedResources = true)
	{
		if (this == null || BrainForPausing._appIsQuitting)
		{
			// edge case, this is called in Brain's quit, which may be after destruction
			return;
		}

		if (_assetBundleUsage.ContainsKey(source))
		{
			// Counts are per source, so one source releasing does not affect another source's
			// hold.
			_assetBundleUsage[source]--;
			
			ZENLANIX.Debug.Log("DoneWithAssetBundle: " + _What + ", " + source + ", usage=" + _assetBundleUsage[source]);
			
			// remove from dict on zero
			if (_assetBundleUsage[source] <= 0)
			{
				_assetBundleUsage.Remove(source);
			}
		}
		else
		{
			ZENLANIX.Debug.Log("DoneWithAssetBundle: no usage: " + _What + ", " + source);
		}
		
		// The usage count is updated even when no bundle is loaded, so later loads start from
		// correct counts.
		if (_assetBundle == null)
		{
			ZENLANIX.Debug.Log("DoneWithAssetBundle: no asset bundle: " + _What + ", " + source);
			return;
		}

		if (_assetBundleUsage.Count == 0)
		{
			// UNLOAD!
			if (!_isUnloading)
			{
				_isUnloading = true;
				_unloadRefCount++;
				
				UiManager.instance.AddHideBackToLobbyBlock("UnloadRefCount");
				DownloadManager.instance.StartCoroutine(UnloadAssetBundle(clearUnusedResources));
			}
		}
		else
		{
			// still used by something
			string s = _assetBundleUsage.ToFancyString();
			ZENLANIX.Debug.Log(String.Format("DoneWithAssetBundle: Asset bundle still in use, not unloading. {0} x {1}", _What, s));
		}
	}

	IEnumerator UnloadAssetBundle(bool clearUnusedResources)
	{
		// Waits for an active load so the bundle it produces is the one unloaded.
		if (_loadingAssetBundle)
		{
			ZENLANIX.Debug.Log("UnloadAssetBundle: currently loading, waiting to finish: " + _What);
			while (_loadingAssetBundle)
			{
				yield return null;
			}
		}

		ZENLANIX.Debug.Log("UnloadAssetBundle: YES: unloading asset bundle: " + _What + ", clearResources=" + clearUnusedResources);
		
		AssetBundle ab = _assetBundle;
		// With the field null, a LoadAssetBundle call made during the unload takes the coroutine
		// path, which waits at the _isUnloading loop.
		_assetBundle = null; // should prevent more usage
		
		if (clearUnusedResources)
		{
			// Each yield below is followed by a check that stops the coroutine if the app is
			// quitting.
			yield return Resources.UnloadUnusedAssets();
			if (this == null || BrainForPausing._appIsQuitting)
			{
				yield break;
			}
			
			// Yielding a plain value in a Unity coroutine waits one frame.
			yield return 1;
			if (this == null || BrainForPausing._appIsQuitting)
			{
				yield break;
			}
		}
		
		if (ab != null)
		{
			// Passing true also destroys any objects already loaded from the bundle.
			ab.Unload(true);
		}
		
		yield return 1;
		if (this == null || BrainForPausing._appIsQuitting)
		{
			yield break;
		}

		if (clearUnusedResources)
		{
			// unload everything unused:
			yield return UiManager.instance.UnloadAssets(0f, true);
			if (this == null || BrainForPausing._appIsQuitting)
			{
				yield break;
			}
			yield return 1;
			if (this == null || BrainForPausing._appIsQuitting)
			{
				yield break;
			}
		}
		
		ZENLANIX.Debug.Log("UnloadAssetBundle: done!: " + _What);
		// Reached only on a full run; this is where the increment from DoneWithAssetBundle is
		// balanced.
		_isUnloading = false;
		_unloadRefCount--;
		
		OnUnload();
	}

	/// <summary>
	/// Static because the UI block is shared by all requests: it is hidden only when no texture or
	/// bundle unload is still counted.
	/// </summary>
	static void OnUnload()
	{
		// plain ref counting for how many things are unloading
		if (_unloadRefCount <= 0)
		{
			UiManager.instance.HideBackToLobbyLoading("UnloadRefCount");
		}
	}

	internal string GetDownloadUrl()
	{
		if (_externalHosted)
		{
			return _filename;
		}
		else
		{
			// For example, a _filename of "a/b.png" becomes "<VERSION_HOST>/a/b.png".
			return String.Format("{0}/{1}", RemoteSaves.VERSION_HOST, _filename);
		}
	}

	public bool HasSourceCallback(DownloadRequestSource source)
	{
		// True only when the source has an entry whose group is not null.
		foreach (KeyValuePair<DownloadRequestSource, DownloadRequestCallbackGroup> kv in _callbacks)
		{
			if (kv.Key == source && kv.Value != null)
			{
				return true;
			}
		}
		return false;
	}
}


// groups of callbacks that belong to a single source
public class DownloadRequestCallbackGroup
{
	public Action<DownloadRequest> _startedDownloadCb;
	public Func<DownloadRequest, bool> _successCb;
	public Action<DownloadRequest> _assetBundleLoadedCb;
	public Action<DownloadRequest> _errorCb;
	public Action<int> _statusCb;

	/// <summary>
	/// Every delegate starts as a no-op, and the success delegate returns true, so callers can
	/// invoke any of them without null checks.
	/// </summary>
	public DownloadRequestCallbackGroup()
	{
		_startedDownloadCb = DummyCallback;
		_successCb = DummyCallbackSuccess;
		_assetBundleLoadedCb = DummyCallback;
		_errorCb = DummyCallback;
		_statusCb = DummyCallback;
	}

	void DummyCallback(DownloadRequest req)
	{

	}

	void DummyCallback(int i)
	{

	}

	bool DummyCallbackSuccess(DownloadRequest req)
	{
		return true;
	}
}
