using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Downloads files with at most 10 transfers at once, merges duplicate requests by URL, retries
/// failures, and keeps results in a memory cache and an in-memory index of disk-cached requests.
/// </summary>
public class FCDownloadManagerSimple : MonoBehaviour
{
	public static FCDownloadManagerSimple instance;
	static int _currentDownloadCount = 0;
	Dictionary<string, DownloadRequest> _currentDownloads = new Dictionary<string, DownloadRequest>();
	/// <summary>
	/// Memory entries evicted from the cache run their unload callbacks and free their texture.
	/// </summary>
	public FCCacheMemory<DownloadRequest> _cache = new FCCacheMemory<DownloadRequest>(60, 10, CacheObjectRemoved);
	Dictionary<string, DownloadRequest> _diskCache = new Dictionary<string, DownloadRequest>();
	
	void Awake()
	{
		instance = this;
	}

	static void CacheObjectRemoved(DownloadRequest obj)
	{
		obj.RunCbUnloaded();
		if (obj._texture != null)
		{
			Destroy(obj._texture);
		}
	}

	public void FileIsBad(string url)
	{
		_cache.Delete(url);
	}

	// returns whether CacheAccess succeeded
	public bool CacheAccess(string url)
	{
		return _cache.Access(url);
	}

	public DownloadRequest Download(string url, DownloadFlags flags, Func<DownloadRequest, bool> cbLoaded, Action<DownloadRequest> cbUnloaded = null, string debug = null)
	{
		DownloadRequest dl = null;
		
		// first, check if it's already cached in processed form in memory
		if ((flags & DownloadFlags.CacheToMemory) == DownloadFlags.CacheToMemory)
		{
			dl = _cache.Get(url);
			if (dl != null)
			{
				// Removing before adding keeps a callback from being registered twice when the
				// same caller asks again.
				dl._cbUnloaded -= cbUnloaded;
				dl._cbUnloaded += cbUnloaded;
				cbLoaded(dl);
				return dl;
			}
		}

		// second, check if it's already currently downloading
		if (_currentDownloads.TryGetValue(url, out dl))
		{
			dl._cbUnloaded -= cbUnloaded;
			dl._cbUnloaded += cbUnloaded;
			dl._cbLoaded -= cbLoaded;
			dl._cbLoaded += cbLoaded;
			return dl;
		}

		// third, check if it's in the disk cache
		if ((flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk)
		{
			if (_diskCache.TryGetValue(url, out dl))
			{
				// Disk-index entries without a finished texture are ignored and a fresh download
				// starts.
				if (dl._complete && dl._texture != null)
				{
					cbLoaded(dl);
					return dl;
				}
				else
				{
					dl = null;
				}
			}
		}

		// finally, need to actually download it
		dl = new DownloadRequest(url, flags, cbLoaded, cbUnloaded);
		dl._debug = debug;
		// Add throws on a duplicate URL, which the in-flight check above prevents.
		_currentDownloads.Add(url, dl);
		
		StartCoroutine(DownloadCor(dl));
		return dl;
	}

	IEnumerator DownloadCor(DownloadRequest dl, int retry = 0)
	{
		string url = null;
		bool cached = false;

		dl._retryCount = retry;
		dl._isDownloading = true;
		dl._complete = false;
		
		// Polls every five frames until a download slot is free; the count is shared by all
		// instances.
		while (_currentDownloadCount >= 10)
		{
			yield return 1;
			yield return 1;
			yield return 1;
			yield return 1;
			yield return 1;
		}

		// A request replaced by its owner while waiting is dropped without downloading.
		if (dl._old)
		{
			_currentDownloads.Remove(dl._filename);
			yield break;
		}

		// check if the file already exists on disk (eg downloaded previously)
		if ((dl._flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk)
		{
			string existingPath = FCDiskUtility.instanceCache.GetFullPathIfExists(dl._filename);
			if (existingPath != null)
			{
				// A file already in the disk cache is loaded through a local file URL instead of
				// the network.
				url = string.Format("{0}{1}", DownloadManager.GetFilePrefix(), existingPath);
				cached = true;
			}
		}
		
		// get the full URL
		if (url == null)
		{
			if ((dl._flags & DownloadFlags.External) != DownloadFlags.External)
			{
				url = string.Format("{0}/{1}", RemoteSaves.VERSION_HOST, dl._filename);
			}
			else
			{
				url = dl._filename;
			}
		}
		
		// download
		FCWWW www = new FCWWW();
		FCWWW.FCWWWResult post = new FCWWW.FCWWWResult();
		float startTime = Time.time;
		// The counter is raised only around the actual transfer, so waiting or retrying requests
		// hold no slot.
		_currentDownloadCount++;
		yield return StartCoroutine(www.Post(post, url, null, null, 10.0f, 60.0f));
		_currentDownloadCount--;
		float downloadTime = Time.time - startTime;

		// disable some flags now that downloading has completed
		dl._isDownloading = false;
		
		// check for success
		bool success = true;
		Texture2D tex = null;
		string errMsg = null;
		if (!string.IsNullOrEmpty(post.error))
		{
			errMsg = post.error;
			success = false;
		}
		else if ((dl._flags & DownloadFlags.Texture) == DownloadFlags.Texture)
		{
			tex = new Texture2D(0, 0, TextureFormat.ARGB32, false);
			tex.hideFlags = HideFlags.HideAndDontSave;
			post.www.LoadImageIntoTexture(tex);

			// ensure this stupid texture actually has something
			if (tex.width <= 8 && tex.height <= 8) // can't handle really small textures
			{
				errMsg = "bad texture";
				success = false;
				Destroy(tex);
				tex = null;
			}
		}

		if (!success)
		{
			// big problem! retry
			dl._error = errMsg;
			
			// Up to 5 retries, each after 3 to 5 whole seconds, so six attempts in all.
			if (retry < 5)
			{
				yield return new WaitForSeconds((float)UnityEngine.Random.Range(3, 6));
				StartCoroutine(DownloadCor(dl, retry+1));
			}
			else
			{
				// fail
				ZENLANIX.Debug.LogWarning("FCDownloadManagerSimple: failed (no more retries). error(" + errMsg + ") retries(" + retry + ") url(" + dl._filename + ")");
				_currentDownloads.Remove(dl._filename);
				if (cached)
				{
					// A cached file that failed every time is deleted so the next request
					// downloads it again.
					FCDiskUtility.instanceCache.Delete(dl._filename);
				}
			}
			yield break;
		}

		// 2% chance to upload a download tracking event
		if (UnityEngine.Random.value <= 0.02f)
		{
			TrackingEvent e = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf);
			e.sub1 = TrackingEventSub1.download_time;
			e.sub4 = "external";
			e.sub5 = Application.internetReachability.ToString();
			e.sub6 = dl._filename;
			e.val = downloadTime;
			e.cnt = 1;
			TrackingEngine.UploadEvent(e, true);
		}
		
		// success!
		dl._complete = true;
		dl._error = null;
		
		// cache it in memory if desired
		if ((dl._flags & DownloadFlags.CacheToMemory) == DownloadFlags.CacheToMemory)
		{
			_cache.Add(dl._filename, dl, dl._debug);
		}

		// cache it on disk if desired
		if ((dl._flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk)
		{
			if (!cached)
			{
				FCDiskUtility.instanceCache.Add(dl._filename, post.www.bytes);
			}
			if (_diskCache.ContainsKey(dl._filename))
			{
				DownloadRequest oldReq = _diskCache[dl._filename];
				// An older indexed request is replaced only if it never finished and holds no
				// texture.
				if (!oldReq._complete && oldReq._texture == null)
				{
					_diskCache.Remove(dl._filename);
					_diskCache.Add(dl._filename, dl);
				}
			}
			else
			{
				_diskCache.Add(dl._filename, dl);
			}
		}
		
		// remove from the current download list
		_currentDownloads.Remove(dl._filename);

		// put stuff in the DownloadRequest, and run callbacks
		if ((dl._flags & DownloadFlags.AssetBundle) == DownloadFlags.AssetBundle)
		{
			dl._assetBundle = post.www.assetBundle;
		}
		else if ((dl._flags & DownloadFlags.Texture) == DownloadFlags.Texture)
		{
			dl._texture = tex;
		}
		
		// call all requestor's callbacks
		dl.RunCbLoaded();
	}

}
