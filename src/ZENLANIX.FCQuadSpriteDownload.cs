/*
 * Extends FCQuadSprite to fill its RawImage from a downloaded texture, with IconDoneDownloading as
 * the load callback. External URLs go through FCDownloadManagerSimple. Internal files also use it,
 * unless DownloadOneAtATime is set, which routes them to DownloadManager. For disk-cached requests
 * it calls TextureUseStart on its source and pairs it with TextureUseEnd when the file changes or
 * the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FCQuadSpriteDownload : FCQuadSprite
{
	string _filename;
	DownloadFlags _flags;
	public string _debug;
	public bool _useNativeSize = false;
	public bool _preserveAspectRatio = true;
	DownloadRequest _req;
	DownloadRequestSource _source;

	/// <summary>
	/// Because base Awake is skipped, an inspector-assigned _tex is not loaded, and textures arrive
	/// only through the download path.
	/// </summary>
	protected override void Awake()
	{
		// don't call base !!!!
	}

	/// <summary>
	/// Tells the memory cache the current file is still in use; returns false if no file has been
	/// requested yet.
	/// </summary>
	public bool MarkAsStillUsedForCache()
	{
		if (!string.IsNullOrEmpty(_filename))
		{
			return FCDownloadManagerSimple.instance.CacheAccess(_filename);
		}
		return false;
	}

	public void DownloadAndReplaceExternalTextureCacheToMemory(string filename, System.Action onUnload = null, string debug = null)
	{
		if (filename == null)
		{
			return;
		}
		_debug = debug;
		DownloadAndReplace(filename, DownloadRequestSource.Dummy, DownloadFlags.Texture | DownloadFlags.External | DownloadFlags.CacheToMemory, onUnload);
	}

	public void DownloadAndReplaceInternalTextureCacheToDisk(string filename, DownloadRequestSource source, System.Action onUnload = null)
	{
		DownloadAndReplace(filename, source, DownloadFlags.Texture | DownloadFlags.CacheToDisk, onUnload);
	}

	void DownloadAndReplace(string filename, DownloadRequestSource source, DownloadFlags flags, System.Action onUnload = null)
	{
		bool toggleOffNeeded = false;
		// Only a disk-cached previous request holds a use on its source. Asking for the same file
		// again keeps that use and sets toggleOffNeeded, so TextureUseStart is not called twice; a
		// different file ends the old use first.
		if ((_flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk && _req != null)
		{
			if (filename == _filename)
			{
				// don't stop current source, but also keep a reference to it
				toggleOffNeeded = true;
			}
			else
			{
				// stop current source
				_req.TextureUseEnd(_source);
			}
		}
		// Marks the previous request as no longer wanted, so a DownloadCor still waiting for a
		// slot drops it; the flag is cleared below if the manager hands back the same request
		// object.
		if (_req != null && filename != _filename)
		{
			_req._old = true;
		}
		
		// cbs is used only on the DownloadManager path.
		DownloadRequestCallbackGroup cbs = new DownloadRequestCallbackGroup();
		cbs._successCb = IconDoneDownloading;
		cbs._errorCb = IconDownloadingError;

		_filename = filename;
		_flags = flags;
		_source = source;

		if ((_flags & DownloadFlags.External) != DownloadFlags.External)
		{
			if ((_flags & DownloadFlags.DownloadOneAtATime) == DownloadFlags.DownloadOneAtATime)
			{
				_req = DownloadManager.instance.DownloadFile(filename, source, cbs, flags, null, false, 0, null);
			}
			else
			{
				_req = FCDownloadManagerSimple.instance.Download(filename, flags, IconDoneDownloading);
			}
		}
		else
		{
			// The lambda adapts the caller's parameterless onUnload to the manager's
			// Action<DownloadRequest>; the internal path does not pass onUnload.
			System.Action<DownloadRequest> cbUnloaded = (DownloadRequest r) =>
			{
				if (onUnload != null)
				{
					onUnload();
				}
				return;
			};
			_req = FCDownloadManagerSimple.instance.Download(filename, flags, IconDoneDownloading, cbUnloaded, _debug);
		}
		_req._old = false;
		
		// keep desired source alive until OnDestroy
		if ((_flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk && !toggleOffNeeded)
		{
			_req.TextureUseStart(source);
		}
	}

	bool IconDoneDownloading(DownloadRequest req)
	{
		// this == null relies on Unity's overloaded equality to spot a destroyed component, since
		// the callback can fire after the sprite is gone.
		if ((this == null || gameObject == null || _image == null || _image.gameObject == null))
		{
			ZENLANIX.Debug.LogWarning("IconDoneDownloading: ERROR! something is null: " + _filename);
			return false;
		}
		// A callback for an earlier file that arrives after a newer request is ignored.
		if (req._filename != _filename)
		{
			ZENLANIX.Debug.LogWarning("IconDoneDownloading: ERROR! filename doesn't match. got(" + req._filename + ") expected(" + _filename + ")");
			return false;
		}
		if (req._texture == null)
		{
			ZENLANIX.Debug.LogWarning("IconDoneDownloading: ERROR! texture is null. filename(" + _filename + ")");
			return false;
		}

		bool preserveAspectRatio = _preserveAspectRatio;
		bool useNativeSize = _useNativeSize;
		LoadTexture(req._texture, 0, 0, preserveAspectRatio, useNativeSize);
		
		_image.gameObject.SetActive(true);
		gameObject.SetActive(true);
		
		return true;
	}
	
	void IconDownloadingError(DownloadRequest obj)
	{
		ZENLANIX.Debug.LogError("Error downloading FCQuadSpriteDownload icon: " + obj._error + ": " + obj._filename);
	}
	
	protected override void OnDestroy()
	{
		if (BrainForPausing._appIsQuitting)
		{
			// static objects can include RedrawDuplicateObject which sometimes destroys other objects from OnDestroy, and crashes eg the DownloadManager on application quit
			return;
		}
		base.OnDestroy();
		// Releases the source use taken in DownloadAndReplace.
		if ((_flags & DownloadFlags.CacheToDisk) == DownloadFlags.CacheToDisk)
		{
			if (_req != null)
			{
				_req.TextureUseEnd(_source);
			}
		}
	}
}
