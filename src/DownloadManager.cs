using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using ZENLANIX;
using System;
using Object = UnityEngine.Object;
using Debug = ZENLANIX.Debug;

public class DownloadManager : MonoBehaviour
{
	public static bool _debugLogs = false;
	public bool _dummy = false;

	public event Action _onEmptyQueue;
	private event Action<DownloadRequest, int>_globalDownloadStatus;

	private FCDiskUtility _disk;
	static public DownloadManager	instance;
	public Queue<DownloadRequest>	_queue		= new Queue<DownloadRequest>();

	public Dictionary<string, DownloadRequest>		_downloads		= new Dictionary<string, DownloadRequest>();

	public DownloadRequest			_currentDownload;

	private bool	_isPaused		= false;
	
	readonly static public int[] DELETE_PACKAGES = {1,2,3,4,5}; // currently, we're storing the old cache in it's entirety and then clearing it out on startup. eventually we might want to clear the incompatable-with-current-version files


	



	public void AddGlobalDownloadStatusCb(Action<DownloadRequest, int>cb)
	{
		_globalDownloadStatus += cb;
	}

	public void RemoveGlobalDownloadStatusCb(Action<DownloadRequest, int>cb)
	{
		_globalDownloadStatus -= cb;
	}

	void Awake()
	{
		_disk = new FCDiskUtility(true);
		instance = this;
		
		DeleteOldCacheFolders();
	}

	/// <summary>
	/// remove cache folders for old and unused packages
	/// </summary>
	void DeleteOldCacheFolders()
	{
		// lowest-level packages
		foreach(var refDelete in DELETE_PACKAGES)
		{
			DeleteDirectory("packages/" + refDelete);
		}
		
		// old promo folders (currently, we're storing the old cache in it's entirety and then clearing it out on startup. eventually we might want to clear the incompatable-with-current-version files)
		for(int i=1; i<4; i++)
		{
			DeleteDirectory(string.Format("{0}/{1:N0}", "promos-2", i));
		}
	}

	/// <summary>
	/// remove cache folders for removed promos. should be called only after claim process is finished
	/// </summary>
	public void DeletePromoFolder()
	{
		DeleteDirectory("promos-2");
	}

	/// <summary>
	/// resets the whole DL manager. stops downloads, clears the queue & download list
	/// </summary>
	///
	/// <param name="alsoClearCache">should clear the cache too?</param>
	public void Reset(bool alsoClearCache = true)
	{
		if(alsoClearCache)
		{
			// An empty path is passed to delete the whole cache root.
			DeleteDirectory(string.Empty);
		}
		
		_queue.Clear();
		_downloads.Clear();
		// Stopping coroutines mid-download leaves its WWW undisposed; only the reference is
		// dropped.
		StopAllCoroutines();
		_currentDownload = null;
	}

	public void Pause()
	{
		// Pause toggles rather than sets, so two calls resume.
		_isPaused = !_isPaused;
		Debug.Log("DownloadManager: paused=" + _isPaused);
	}

	public static string GetThemePackageFilename(string theme)
	{
		if(theme == null)
		{
			Debug.LogError("Theme is null");
			return string.Empty;
		}

		return AssetBundleUtility.GetAssetBundleFileName(theme.ToLowerInvariant().Replace(" ", string.Empty));
	}

	public static string GetPromoPackageFilename(string promo)
	{
		// Always 2x at this point
		return AssetBundleUtility.GetAssetBundleFileName(promo, null, HelperMethods.Platform, true, "2x");
	}

	public static string GetThemePackageDirectory(string theme)
	{
		return AssetBundleUtility.GetAssetBundleFolder(theme.ToLowerInvariant().Replace(" ", string.Empty), false);
	}

	public static string GetPromoPackageDirectory(string promo)
	{
		return AssetBundleUtility.GetAssetBundleFolder(promo, true);
	}
	
	/// <summary>
	/// Check whether there is already a downloaded theme of the given name and platform suffix
	/// </summary>
	///
	/// <param name="theme">theme name</param>
	public bool IsThemeDownloaded(string theme)
	{
		if(string.IsNullOrEmpty(theme))	return false;
		
		string cacheFilename = GetThemePackageFilename(theme);
		if(string.IsNullOrEmpty(cacheFilename))	return false;
		
		return IsFileDownloaded(cacheFilename);
	}

	/// <summary>
	/// Check if the promo of given name is already downloaded, based on name and platform suffix
	/// </summary>
	public bool IsPromoDownloaded(PromoInfo promoInfo)
	{
		return IsPromoDownloaded(promoInfo._url);
	} 

	public bool IsPromoDownloaded(string promoAb)
	{
		return IsFileDownloaded(GetPromoPackageFilename(promoAb));
	}

	/// <summary>
	/// Check if a given file is downloaded
	/// </summary>
	/// 
	/// <param name="path">filename</param>
	public bool IsFileDownloaded(string path)
	{
		return _disk.GetFullPathIfExists(path) != null;
	}

	#region retry Utility
	
	public IEnumerator RetryDownloadCor(string filename, string theme, DownloadRequestSource source, Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup> callbacks, DownloadFlags downloadType, int retryCount, string userData)
	{
		Debug.Log("RetryDownloadCor: " + theme + ", " + filename + ", retryCount=" + retryCount);
		
		DeleteFile(filename);
		
		// Waits at least 3 seconds and 3 seconds per retry, e.g. retryCount 4 waits 12 seconds.
		yield return new WaitForSeconds(Mathf.Max(3f, retryCount * 3f));
		
		// retries sometimes need to go back to the right theme type
		foreach(var kvp in callbacks)
		{
			if((downloadType & DownloadFlags.Theme) == DownloadFlags.Theme)
			{
				DownloadTheme(theme, kvp.Key, kvp.Value, retryCount);
			}
			else if((downloadType & DownloadFlags.LobbyCard) == DownloadFlags.LobbyCard)
			{
				DownloadLobbyCard(theme, kvp.Key, kvp.Value, retryCount);
			}
			else
			{
				DownloadFile(filename, kvp.Key, kvp.Value, downloadType, theme, false, retryCount, userData);
			}
		}
	}

	#endregion

	#region api

	/// <summary>
	/// returns true if nothing is either currently downloading or queued at the moment
	/// </summary>
	public bool IsAnythingDownloading()
	{
		// True means idle: nothing current and nothing tracked in _downloads, which also keeps
		// finished cached requests until they are removed.
		return _currentDownload == null && _downloads.Count == 0;
	}

	/// <summary>
	/// Returns download request if theme is currently downloading (or in queue)
	/// </summary>
	/// <returns>The theme downloading.</returns>
	public DownloadRequest IsThemeDownloading(string theme)
	{
		foreach(var request in _queue)
		{
			if(request.HasFlag(DownloadFlags.Theme) && request._theme == theme)
			{
				return request;
			}
		}
		
		if(_currentDownload != null && _currentDownload.HasFlag(DownloadFlags.Theme) && _currentDownload._theme == theme)
		{
			return _currentDownload;
		}
		
		return null;
	}

	/// <summary>
	/// Downloads a theme as a dummy request (for precaching/early DL)
	/// </summary>
	/// 
	/// <param name="theme">theme name</param>
	public DownloadRequest DownloadThemeInBackground(string theme, int retryCount=0)
	{
		Debug.Log("DownloadThemeInBackground: " + theme);
		var filename = GetThemePackageFilename(theme);

		var callbacks = new DownloadRequestCallbackGroup();
		callbacks._successCb = DownloadThemeInBackgroundSuccess;
		
		var dlReq = DownloadFile(filename, DownloadRequestSource.Dummy, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Theme | DownloadFlags.Background | DownloadFlags.DeleteOldContent, theme, false, retryCount);
		return dlReq;
	}
	
	bool DownloadThemeInBackgroundSuccess(DownloadRequest downloadRequest)
	{
		Debug.Log("DownloadManager: background download success. file: " + downloadRequest._filename);
		downloadRequest.DoneWithAssetBundle(DownloadRequestSource.Dummy, true);

		return true;
	}
	
	/// <summary>
	/// Downloads a theme for the given source
	/// </summary>
	/// 
	/// <param name="theme">theme name</param>
	public DownloadRequest DownloadTheme(string theme, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount=0)
	{
		var filename = GetThemePackageFilename(theme);
		var dlReq = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Theme | DownloadFlags.DeleteOldContent, theme, false, retryCount);
		return dlReq;
	}
	
	public DownloadRequest DownloadLobbyCard(string theme, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount=0)
	{
		var filename = GetThemePackageFilename("lobbycard-" + theme);
		var dlReq = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.LobbyCard, theme, false, retryCount);
		return dlReq;
	}
	
	public DownloadRequest DownloadPromo(string promo, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount=0, string userData=null)
	{
		var filename = GetPromoPackageFilename(promo);
		var dlReq = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Promo, string.Empty, false, retryCount, userData);
		return dlReq;
	}
	
	public DownloadRequest DownloadPromoInBackground(string promo)
	{
		var filename = GetPromoPackageFilename(promo);
		var callbacks = new DownloadRequestCallbackGroup();
		callbacks._successCb = DownloadThemeInBackgroundSuccess;
		
		var dlReq = DownloadFile(filename, DownloadRequestSource.Dummy, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Promo | DownloadFlags.Background, string.Empty);
		return dlReq;
	}
	
	public DownloadRequest DownloadPromoTile(string tile, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, int retryCount=0, string userData=null)
	{
		var filename = GetPromoPackageFilename(tile);
		var dlReq = DownloadFile(filename, source, callbacks, DownloadFlags.AssetBundle | DownloadFlags.Promo, string.Empty, false, retryCount, userData);
		return dlReq;
	}

	IEnumerator LoadTextureFromCache(DownloadRequest req, DownloadRequestSource source)
	{
		var dl = new WWW(GetFilePrefix() + req._path);
		yield return dl;
		
		var success = true;
		
		if(!string.IsNullOrEmpty(dl.error))
		{
			success = false;
			Debug.LogError("LoadTextureFromCache: error: " + dl.error);
		}
		
		if(success)
		{
			if((req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
			{
				req._texture = dl.texture;
			}
			else
			{
				req._texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
				dl.LoadImageIntoTexture(req._texture);
			}

			// Images of 8x8 pixels or smaller count as failed loads; an image that does not decode
			// leaves a tiny placeholder texture, so such files are destroyed and retried.
			if(req._texture.width <= 8 && req._texture.height <= 8)
			{
				success = false;
				Object.Destroy(req._texture);
				req._texture = null;
			}
		}
		
		if(!success)
		{
			// Retries from a cache load use source Retry for logging, but the stored callbacks are
			// replayed with their own sources.
			StartCoroutine(RetryDownloadCor(req._filename, req._theme, DownloadRequestSource.Retry, req._callbacks, req._flags, req._retryCount+1, req._userData));
			yield break;
		}

		DownloadRequestCallbackGroup callbacks = null;
		if(req._callbacks.TryGetValue(source, out callbacks))
		{
			// These callbacks are called without null checks, so each group reached here must have
			// start, status and success callbacks set.
			callbacks._startedDownloadCb(req);
			callbacks._statusCb(100);
			success = callbacks._successCb(req);
		}
		
		if(!success)
		{
			Debug.Log("LoadTextureFromCache: success cb failed. " + req._filename);
			StartCoroutine(RetryDownloadCor(req._filename, req._theme, DownloadRequestSource.Retry, req._callbacks, req._flags, req._retryCount+1, req._userData));
			yield break;
		}
	}
	
	/// <summary>
	/// master download function. puts download into queue, dowloads a texture or asset bundle, and then call respective cb on finish
	/// </summary>
	///
	/// <param name="filename">filename.ext or filename (in which case .ext is inferred from flags)</param>
	/// <param name="source">which call method or instance owns this download. used to remove stale cbs. if using a source that is used for multiple instances, ensure to add a _userdata that uniquely identifies the calling instance!</param>
	/// <param name="callbacks">group of 3 callbacks for start/progress/success status. good for multiple components wanting part of the same download.</param>
	/// <param name="downloadType">asset bundle or texture flag. determines whether to load a texture instance or an asset bundle instance</param>
	public DownloadRequest DownloadFile(string filename, DownloadRequestSource source, DownloadRequestCallbackGroup callbacks, DownloadFlags downloadType, string theme=null, bool isLocal=false, int retryCount=0, string userData=null)
	{
		Debug.Log("DownloadFile: new download request. source(" + source + ") file(" + filename + ")");
		
		// current download has priority
		if(_currentDownload != null && _currentDownload._filename == filename)
		{
			Debug.Log(string.Format("DownloadFile: currently downloading this file. source({0}) file({1})", source, filename));
			
			if(callbacks != null)
			{
				if(_currentDownload._callbacks.ContainsKey(source))
				{
					_currentDownload._callbacks[source] = callbacks;
				}
				else
				{
					_currentDownload._callbacks.Add(source, callbacks);
				}
			}
			
			if(!string.IsNullOrEmpty(theme))
			{
				_currentDownload._theme = theme;
			}
			
			_currentDownload._retryCount = retryCount;
			
			
			// "Hey, we wanted to download that thing we requested but didn't before.
			// Oh wait, but now we're downloading it so let's just use that."
			if(_currentDownload._userData.IsEmpty())
			{
				_currentDownload._userData = userData;
			}
			
			ClearBackgroundFlag(downloadType, _currentDownload);

			return _currentDownload;
		}
		
		
		// does file already exist? do not double download
		var path = _disk.GetFullPath(filename);
		DownloadRequest req;
		
		// Local files and files already on disk skip the network; their request is marked complete
		// and kept in _downloads so later calls reuse it.
		if(isLocal || IsFileDownloaded(filename))
		{
			var success = true;
			Debug.Log(string.Format("DownloadFile: already downloaded. source({0})", source));

			if(_downloads.ContainsKey(filename))
			{
				req = _downloads[filename];
				
				// Promos take the newest userData because the same promo file can serve several
				// callers.
				if((req._flags & DownloadFlags.Promo) == DownloadFlags.Promo)
				{
					req._userData = userData;
				}
			}
			else
			{
				req = new DownloadRequest();
				req._texture			= null;
				req._isLocal 			= isLocal; 
				req._filename			= filename;
				req._path				= path;	
				req._flags				= downloadType;
				req._userData			= userData;
				req._complete			= true;
				req._isDownloading 		= false;

				_downloads.Add(req._filename, req);
			}
			
			if(!string.IsNullOrEmpty(theme))
			{
				req._theme = theme;
			}
			
			if(callbacks != null)
			{
				if(req._callbacks.ContainsKey(source))
				{
					req._callbacks[source] = callbacks;
				}
				else
				{
					req._callbacks.Add(source, callbacks);
				}
			}
			
			req._retryCount				= retryCount;

			// load texture or asset bundle
			if((req._flags & DownloadFlags.Texture) == DownloadFlags.Texture && req._texture == null)
			{
				if(isLocal)
				{
					var localDl = Resources.Load("download/"+req._filename, typeof(TextAsset)) as TextAsset;
					req._texture			= new Texture2D(0, 0, TextureFormat.ARGB32, false);
					success = req._texture.LoadImage(localDl.bytes);
					req._texture.hideFlags	= HideFlags.HideAndDontSave;
					Resources.UnloadAsset(localDl);
				}
				else
				{
					// Cached textures load asynchronously, so the callbacks run later from the
					// coroutine, and a failure there is retried instead of falling through to a
					// new download.
					StartCoroutine(LoadTextureFromCache(req, source));
					return req;
				}
			}
			else if((req._flags & DownloadFlags.RawBytes) == DownloadFlags.RawBytes && req._bytes == null)
			{
				req._bytes = _disk.Get(req._filename);
			}

			if(success)
			{
				if(callbacks != null)
				{
					callbacks._startedDownloadCb(req);	
					callbacks._statusCb(100);	
					success = callbacks._successCb(req);
				}
			}
			
			// When a cached copy fails its callback, the file is deleted and the code goes on to
			// queue a fresh download.
			if(!success)
			{
				Debug.Log("DownloadFile: found in cache but success cb failed. source(" + source + ") file(" + filename + ")");
				DeleteFile(req._filename);
				req = null;
			}
			else
			{
				return req;
			}
		}
		

		// already in queue?
		foreach(var thisReq in _queue)
		{
			if(thisReq._filename == filename)
			{	
				Debug.Log(string.Format("DownloadFile: already in queue. source({0}) file({1})", source, filename));
				
				if(callbacks != null)
				{
					if(thisReq._callbacks.ContainsKey(source))
					{
						thisReq._callbacks[source] = callbacks;
					}
					else
					{
						thisReq._callbacks.Add(source, callbacks);
					}
				}
				
				if(!string.IsNullOrEmpty(theme))
				{
					thisReq._theme = theme;
				}
				
				thisReq._retryCount = retryCount;
				
				
				// "Hey, we wanted to download that thing we requested but didn't before.
				// Oh wait, but now we're downloading it so let's just use that."
				if(thisReq._userData.IsEmpty())
				{
					thisReq._userData = userData;
				}
				
				ClearBackgroundFlag(downloadType, thisReq);

				return thisReq;
			}
		}
		

		// create new request
		req = new DownloadRequest();
		req._filename			= filename;
		req._path				= path;	
		req._flags				= downloadType;
		req._isLocal 			= isLocal; 
		req._userData			= userData;

		if(callbacks != null)
		{
			if(req._callbacks.ContainsKey(source))
			{
				req._callbacks[source] = callbacks;
			}
			else
			{
				req._callbacks.Add(source, callbacks);
			}
		}
		
		req._retryCount			= retryCount;

		if(!string.IsNullOrEmpty(theme))
		{
			req._theme			= theme;
		}
		
		// don't interoping foreground downloads
		if(_currentDownload != null && _currentDownload._www != null && (_currentDownload._flags & DownloadFlags.Background) == DownloadFlags.Background)
		{
			_currentDownload._www.Dispose();
			_currentDownload._www = null;
		}
		
		if(_currentDownload == null)
		{
			Debug.Log(string.Format("DownloadFile: starting new DL immediately. source({0}) file({1}) retries({2})", source, filename, req._retryCount));
			StartCoroutine(DownloadFileCor(req));
		}
		else
		{
			bool shouldQueue = true;
			
			if(_currentDownload._www != null && req.HasFlag(DownloadFlags.Background))
			{
				// While a background theme or lobby card is running, or one is waiting in the
				// queue, a new background request is neither started nor queued and is only returned; the
				// caller holds a request that nothing will process unless it asks again.
				if((_currentDownload.HasFlag(DownloadFlags.Theme) || _currentDownload.HasFlag(DownloadFlags.LobbyCard)) && _currentDownload.HasFlag(DownloadFlags.Background))
				{
					shouldQueue = false;
				}
				else
				{
					foreach(var queuedReq in _queue)
					{
						if(queuedReq.HasFlag(DownloadFlags.Theme) || queuedReq.HasFlag(DownloadFlags.LobbyCard))
						{
							if(queuedReq.HasFlag(DownloadFlags.Background))
							{
								shouldQueue = false;
								break;
							}
						}
					}
				}
			}

			if(shouldQueue)
			{
				Debug.Log(string.Format("DownloadFile: queued DL. source({0}) file({1}) retries({2})", source, filename, req._retryCount));
				
				// Queued callers get a 0% status at once so their screens show pending progress.
				if(callbacks != null && callbacks._statusCb != null)
				{
					callbacks._statusCb(0);
				}
				
				_queue.Enqueue(req);
			}
			else
			{
				Debug.Log(string.Format("DownloadFile: NOT QUEING! source({0}) file({1}) retries({2})", source, filename, req._retryCount));
			}
		}

		return req;
	}

	void ClearBackgroundFlag(DownloadFlags newDownload, DownloadRequest oldDownload)
	{
		// A request loses its Background flag once any foreground caller asks for the same file;
		// the flag is never added back.
		if((newDownload & DownloadFlags.Background) != DownloadFlags.Background && (oldDownload._flags & DownloadFlags.Background) == DownloadFlags.Background)
		{
			oldDownload._flags = oldDownload._flags & ~DownloadFlags.Background;
		}
	}

	void ProcessQueue()
	{
		// bail if all of them are downloading
		if(_currentDownload != null)
		{
			return;
		}
		// process next download in queue
		if(_queue.Count > 0)
		{
			var nextDl = _queue.Dequeue();
			Debug.Log(string.Format("DownloadFile: got next item off queue. file({0}) retries({1})", nextDl._filename, nextDl._retryCount));

			bool didStartCorrectly = false;
			// Queued requests are replayed through DownloadFile once per source so caching and
			// merging run again; without callbacks a Dummy source starts it alone.
			foreach(var kvp in nextDl._callbacks)
			{
				didStartCorrectly = true;
				DownloadFile(nextDl._filename, kvp.Key, kvp.Value, nextDl._flags, nextDl._theme, nextDl._isLocal, nextDl._retryCount, nextDl._userData);
			}
			if(!didStartCorrectly)
			{
				DownloadFile(nextDl._filename, DownloadRequestSource.Dummy, null, nextDl._flags, nextDl._theme, nextDl._isLocal, nextDl._retryCount, nextDl._userData);
			}
		}
		else 
		{
			Debug.Log("DownloadFile: queue is empty.");
			
			// _onEmptyQueue fires each time a download ends with nothing queued, not only once.
			if(_onEmptyQueue != null)
			{
				_onEmptyQueue();
			}
		}
	}

	/// <summary>
	/// The workhorse of the download process. Handles the creation and caching of the Texture or AssetBundle file after a previously uncached download
	/// </summary>
	IEnumerator DownloadFileCor(DownloadRequest req)
	{
		// Each file must be in _downloads at most once; Dictionary.Add would throw on a duplicate
		// key, so a stale entry whose file is no longer on disk is dropped before this one is added.
		if(_downloads.ContainsKey(req._filename))
		{
			Debug.LogError("BIG PROBLEM! Download manager already has this file in the queue: " + req._filename);
			_downloads.Remove(req._filename);
		}
		
		// set request as current
		_currentDownload = req;
		req._isDownloading = true;
		
		// add to downloads
		_downloads.Add(req._filename, req);

		if(req._callbacks != null)
		{
			foreach(var callbacks in req._callbacks.Values)
			{
				try
				{
					if(callbacks == null)
					{
						continue;
					}
					
					if(callbacks._startedDownloadCb != null)
					{
						callbacks._startedDownloadCb(req);
					}
					
					if(callbacks._statusCb != null)
					{
						callbacks._statusCb(0);
					}
				}
				catch(Exception e)
				{
					Debug.LogError("Error in starting download callback / status cb: " + e.ToString());
				}
		    }
		}

		// A download for the "Global" theme wipes Unity's whole asset bundle cache first.
		if(req._theme == "Global")
		{
			Debug.Log("clearing cache because downloading global file");
			UnityEngine.Caching.CleanCache();
		}

		var start = Time.time;		
		var downloadUrl = req.GetDownloadUrl();
		req._www = new WWW(downloadUrl);
		Debug.Log("DownloadFile: started download. " + downloadUrl);

		
		// wait until it's OK to download (e.g., waiting for unloads to finish)
		yield return StartCoroutine(WaitForAssetBundleUnloaded());

		var dlStarting = false;
		
		// The loop exits on completion, on a www error, or when req._www is set to null by a
		// foreground DownloadFile disposing this background download; the null case is handled
		// below as a cancel.
		while(req._www != null && !req._www.isDone)
		{
			if(!string.IsNullOrEmpty(req._www.error))
			{
				break;
			}
			
			if(!dlStarting)
			{
				// some boost products might return 0 or 0.5 much later into download being in progress => check to see if there something at least once
				if(req._www.progress >= 0f && req._www.progress != 0.5f)
				{
					dlStarting = true;
				}
			}
			
			if(DownloadManager._debugLogs && Time.frameCount % 60 == 0)
			{
				Debug.Log("DownloadFile: " + req._filename + ": isDone =" + req._www.isDone  + ", progress=" + req._www.progress.ToString("N4") + ", bytesDl=" + req._www.bytesDownloaded);
				
			}

			if(!dlStarting)
			{
				yield return 1;
				continue;
			}

			// The 0..1 progress becomes a percentage, e.g. 0.374 gives 37.
			var progress = Mathf.RoundToInt(req._www.progress * 100);

			foreach(var callbacks in req._callbacks.Values)
			{
				if(callbacks == null || callbacks._statusCb == null)
				{
					Debug.LogError("req status cb was null");
					continue;
				}
				
				try
				{
					callbacks._statusCb(progress);
				}
				catch(Exception e)
				{
					Debug.LogError("DownloadManager: exception in status cb: " + e.GetType() + ": " + e.Message);
				}
			}
			
			if(_globalDownloadStatus != null)
			{
				_globalDownloadStatus(req, progress);
			}
			
			// Progress is reported about every third frame to keep callback cost down.
			yield return 1;
			yield return 1;
			yield return 1;
		}
		
		// Pause only holds a finished download here; it does not stop the transfer itself, and
		// toggling Pause again releases it.
		while(_isPaused)
		{
			yield return 1;
		}

		if(req._www == null)
		{
			// Dispose called from the outside
			Debug.Log("DownloadManager: DL cancelled! " + req._path);
			_downloads.Remove(req._filename);
			req._isDownloading	= false;
			DownloadFileEnd();
			yield break;
		}
		
		foreach(var callbacks in req._callbacks.Values)
		{
			if(callbacks == null || callbacks._statusCb == null)
			{
				Debug.LogError("req status cb was null");
				continue;
			}
			
			try
			{
				callbacks._statusCb(100);
			}
			catch(Exception e)
			{
				Debug.LogError("DownloadManager: exception in status cb: " + e.GetType() + ": " + e.Message);
			}
		}
		
		req._isDownloading = false;	

		string error = null;
		var success = true;
		var retry = false;
		
		if(!req._isLocal && !string.IsNullOrEmpty(req._www.error))
		{
			error = req._www.error;
		}
		
		if(!string.IsNullOrEmpty(error))
		{
			success = false;
			
			if(RemoteSaves.instance != null)
			{
				RemoteSaves.instance.CheckConnection();
			}
		
			req._error = error;
		}
		else if(req._www.bytes == null || req._www.bytes.Length <= 0)
		{
			success = false;
			req._error = "download bytes is null or 0 length";
		}
		
		if(!success)
		{
			Debug.Log("DownloadFile: error! file(" + downloadUrl + ") error(" + req._error + ")");
			retry = true;
		}
		
		// we don't want to report timing for retries, because we come back as a new req and we don't know what the retry count was or anything
		else if(!req._isLocal && RemoteSaves.instance != null)
		{
			var downloadTime = Time.time - start;
			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
			{ 
				  sub1 = TrackingEventSub1.download_time
				, sub4 = RemoteSaves._s3Server.ToString()
				, sub5 = Application.internetReachability.ToString()
				, sub6 = req._filename
				, val = downloadTime
				, cnt = 1
			});
		}
		
		if(success)
		{
			// cache in memory/unity
			if((req._flags & DownloadFlags.Texture)==DownloadFlags.Texture || (req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
			{
				if((req._flags & DownloadFlags.SpritePacking) == DownloadFlags.SpritePacking)
				{
					req._texture = req._www.texture;
				}
				else
				{
					req._texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
					req._www.LoadImageIntoTexture(req._texture);
				}
				
				if(req._texture == null)
				{
					success = false;
					Debug.LogError("DownloadFile: texture is null. " + req._filename + ", " + req._flags);
				}
				else if(req._texture.width <= 8 && req._texture.height <= 8)
				{
					success = false;
					Object.Destroy(req._texture);
					req._texture = null;
					Debug.LogError("DownloadFile: texture is invalid. " + req._filename + ", " + req._flags);
				}
			}
			else if((req._flags & DownloadFlags.AssetBundle) == DownloadFlags.AssetBundle)
			{
				req._assetBundle = req._www.assetBundle;
			}
			else if((req._flags & DownloadFlags.RawBytes) == DownloadFlags.RawBytes)
			{
				req._bytes = req._www.bytes;
			}
			else
			{
				Debug.LogError("Download request: no flag for texture or asset bundle! " + req._flags);
			}
		}		
		
		// cache to disk
		if(success)
		{
			req._complete = true;

			// The theme's package folder is cleared before the new file is written, so an older
			// package of the same theme does not stay on disk beside it.
			if(req.HasFlag(DownloadFlags.DeleteOldContent) && req._theme.IsNotEmpty())
			{
				DeleteThemePackageDirectory(req._theme);
			}
			// Raw-bytes requests store the copy taken above; every other type stores the www bytes
			// as they came.
			_disk.Add(req._filename, req._bytes != null ? req._bytes : req._www.bytes);
		}
		else
		{
			Debug.Log("DownloadFile: fail! file(" + req._filename + ")");
			success = false;
		}
		
		yield return 1;
		
		// fire success
		if(success)
		{
			// Success callbacks are iterated over a copy because a callback may call DownloadFile
			// again, which can change req._callbacks during the loop.
			var successCallbacks = new Dictionary<DownloadRequestSource, DownloadRequestCallbackGroup>();
			foreach(var kvp in req._callbacks)
			{
				successCallbacks.Add(kvp.Key, kvp.Value);
			}
			
			foreach(var kvp in successCallbacks)
			{
				try
				{
					// The loop stops at the first callback that returns false or throws, so later
					// sources do not get a success call, and the whole request is retried.
					success = kvp.Value._successCb(req);
				}
				catch(Exception e)
				{
					success = false;
					Debug.LogError("DownloadManager: exception in success cb: " + e.GetType() + ": " + e.Message);
				}
				
				if(!success)
				{
					req._error = "couldn't load downloaded image. " + kvp.Key;
					break;
				}
		    }
		}
		

		// fail?
		if(!success)
		{
			// Retries are capped: a request that has failed with _retryCount 5 or more gets its
			// error callbacks fired and its cached file deleted, and is not queued again.
			if(req._retryCount >= 5)
			{
				Debug.LogError("DownloadManager: failed dl and no more retries. " + req._filename);
				DeleteFile(req._filename);
				
				foreach(var callbacks in req._callbacks.Values)
				{
					try
					{
						callbacks._errorCb(req);
					}
					catch(Exception e)
					{
						Debug.LogError("DownloadManager: exception in error cb: " + e.GetType() + ": " + e.Message);
					}
				}
			}
			else
			{
				if(!retry)
				{
					Debug.LogError("DownloadManager: success cb failed or file was zero bytes. retrying. " + req._filename);

					// The error dialog only appears from the second failure of a non-network
					// problem on; network errors set retry and retry silently.
					if(req._retryCount >= 1)
					{
						Brain.instance.ShowGenericErrorMessage("Error: Could not load a downloaded file. Please ensure you have a working internet connection and have free space on your device.", null, "Retry");	
					}
				}

				// retry
				yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));
				
				// The same request object goes back into the queue with one more retry;
				// ProcessQueue replays it through DownloadFile, which creates a fresh request
				// because DeleteFile has removed it from _downloads and from disk.
				req._retryCount++;
				DeleteFile(req._filename);
				
				// add back into queue
				_queue.Enqueue(req);
			}
		}

		// cleanup
		req._www = null;
		
		DownloadFileEnd();
	}
	

	private void DownloadFileEnd()
	{
		// Clearing the current download before ProcessQueue is required, since ProcessQueue does
		// nothing while one is set.
		_currentDownload = null;
		
		ProcessQueue();
	}
	
	private void DeleteThemePackageDirectory(string themeId)
	{
		_disk.DeleteDirectory(GetThemePackageDirectory(themeId));
	}

	/// <summary>
	/// returns true if there are no pending or in progress callbacks in the given source
	/// </summary>
	public bool SourceIsReady(DownloadRequestSource source)
	{
		if(_currentDownload != null && _currentDownload.HasSourceCallback(source))
		{
			return false;
		}
		
		foreach(var req in _queue)
		{
			if(req.HasSourceCallback(source))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Waits until all asset bundles queued for unloading through the download manager are finished unloading.
	/// </summary>
	static public IEnumerator WaitForAssetBundleUnloaded()
	{
		// _unloadRefCount is a static shared by all requests; this waits frame by frame until it
		// reaches 0.
		if(DownloadRequest._unloadRefCount > 0)
		{
			Debug.Log("WaitForAssetBundleUnloaded: waiting for our unload ref count to go to 0: " + DownloadRequest._unloadRefCount.ToString("N0"));

			while(DownloadRequest._unloadRefCount > 0)
			{
				yield return 1;
			}
		}
	}

	#endregion
	
	#region Utilities
	// Deletes a file with the specified name from disk.
	public void DeleteFile(string filename)
	{
		_downloads.Remove(filename);
		
		_disk.Delete(filename);
	}

	/// <summary>
	/// remove a request from the downloads collection. used after a DL is completed and the request is transferred between game objects
	/// </summary>
	public void RemoveFileFromDownloads(string filename)
	{
		_downloads.Remove(filename);
	}
	
	public void DeleteDirectory(string filename)
	{
		_disk.DeleteDirectory(filename);
	}

	#endregion

	public static string GetFilePrefix()
	{
		return "file://";
	}

	#region OnDisable
	void OnApplicationQuit()
	{
		StopAllCoroutines();
	}
	#endregion

}
