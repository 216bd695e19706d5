/*
 * Stores byte files under the app's persistent data path, either directly or in a cache subfolder.
 * The constructor picks the mode and sets the matching static instance. In cache mode, names
 * already written or found on disk are kept in a HashSet, so repeated Add and GetFullPathIfExists
 * calls skip the disk. Add creates the parent folder, deletes any old file, then writes. An
 * exception at any step stops the later steps and goes to HandleDiskFullException, which shows an
 * error message and uploads an error report.
 */
using System;
using System.IO;
using String = System.String;

public class FCDiskUtility
{
	/// <summary>
	/// Set by the constructor: the last cache-mode instance goes in instanceCache, the last
	/// non-cache one in instance.
	/// </summary>
	public static FCDiskUtility instanceCache = null;
	public static FCDiskUtility instance = null;
	
	private string _rootFolder = null;
	private bool _isCache = false;

	/// <summary>
	/// Names, relative as passed to Add, known to exist in the cache folder; the set is created
	/// only in cache mode.
	/// </summary>
	public System.Collections.Generic.HashSet<string> _onDisk;
	
	public FCDiskUtility(bool isCache)
	{
		_isCache = isCache;
		if (isCache)
		{
			instanceCache = this;
			_onDisk = new System.Collections.Generic.HashSet<string>();
			// The trailing slash matters because GetFullPath joins root and filename with no
			// separator, so "a/b.png" becomes persistentDataPath + "/cache/a/b.png".
			_rootFolder = string.Format("{0}/cache/", UnityEngine.Application.persistentDataPath);
			CreateRootFolder();
		}
		else
		{
			instance = this;
			_rootFolder = string.Format("{0}/", UnityEngine.Application.persistentDataPath);
		}
	}

	// returns whether the file was successfully written, or file already exists
	public bool Add(String filename, byte[] bytes)
	{
		String fullPath = GetFullPath(filename);
		// A name already recorded returns true without touching the disk, so new bytes for the
		// same name are not written.
		if (_isCache && _onDisk.Contains(filename))
		{
			return true;
		}

		// success gates each later step in order: folder creation, deletion of the old file, then
		// the write; the first exception skips the rest.
		bool success = true;
		
		try
		{
			// just in case, make folder if it doesn't exist
			String folderPath = Path.GetDirectoryName(fullPath);
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
		}
		catch(Exception e)
		{
			success = false;
			HandleDiskFullException(e, fullPath);
		}

		// only proceed if everything's good so far
		if (success)
		{
			// delete existing file first in case it's old
			FileInfo fileInfo = new FileInfo(fullPath);
			if (fileInfo == null)
			{
				ZENLANIX.Debug.LogError("FCCacheDisk: Add: get file info for writing failed: " + fullPath);
			}
			else
			{
				try
				{
					if (fileInfo.Exists)
					{
						fileInfo.Delete();
					}
				}
				catch(Exception e)
				{
					success = false;
					HandleDiskFullException(e, fullPath);
				}
			}
		}

		// only proceed if everything's good so far
		if (success)
		{
			// actually write the file
			try
			{
				FileStream file = File.Create(fullPath);
				file.Write(bytes, 0, bytes.Length);
				file.Close();
			}
			catch(Exception e)
			{
				success = false;
				HandleDiskFullException(e, fullPath);
			}
		}

		// keep track of the file if it's a successful cache write
		if (success && _isCache)
		{
			// The name is recorded only after a successful write, so a failed Add goes to disk
			// again on the next call.
			_onDisk.Add(filename);
		}

		return success;
	}

	public byte[] Get(String filename)
	{
		String fullPath = GetFullPath(filename);
		if (DoesFileExist(fullPath))
		{
			return File.ReadAllBytes(fullPath);
		}

		return null;
	}

	public String GetFullPathIfExists(String filename)
	{
		String fullPath = GetFullPath(filename);
		// A known name skips the File.Exists check; a name found on disk but not yet recorded is
		// added, so later calls take the fast path.
		if (_onDisk.Contains(filename))
		{
			return fullPath;
		}
		if (DoesFileExist(fullPath))
		{
			_onDisk.Add(filename);
			return fullPath;
		}
		return null;
	}

	public void Delete(String filename)
	{
		DeleteFile(filename);
	}

	private void CreateRootFolder()
	{
		// just in case the root folder doesn't exist, try to create it
		if (!Directory.Exists(GetFullPath(String.Empty)))
		{
			// GetFullPath(String.Empty) is the root folder itself.
			Directory.CreateDirectory(GetFullPath(String.Empty));
		}
	}

	public String GetFullPath(String filename)
	{
		return string.Format("{0}{1}", _rootFolder, filename);
	}
		
	private bool DoesFileExist(String fullPath)
	{
		return File.Exists(fullPath);
	}
		
	private void HandleDiskFullException(Exception ex, String extraInfo = null)
	{
		// Running out of storage is detected by searching the exception text for "Disk full"; any
		// other failure shows the message with a Retry button and logs the details.
		if (ex.ToString().Contains("Disk full"))
		{
			Brain.instance.ShowGenericErrorMessage("Error: Your device is out of storage space. Free up space on your device to enable DORBETOR Slots to load faster.", null, "OK");
			RemoteSaves.instance.UploadUserError("download_error", "device out of storage space", false);
		}
		else
		{
			Brain.instance.ShowGenericErrorMessage("Error: " + ex.Message, null, "Retry");
			ZENLANIX.Debug.Log(ex.ToString());
			if (extraInfo != null)
			{
				ZENLANIX.Debug.Log("ExtraInfo: " + extraInfo);
			}
			// The uploaded text is cut to at most 200 characters.
			RemoteSaves.instance.UploadUserError("disk_error", ex.ToString().Substring(0, Math.Min(200, ex.ToString().Length)), false);
		}
	}
	
	private void DeleteFile(String filename)
	{
		if (_isCache)
		{
			// The name is forgotten before the existence check, so it leaves the set even if the
			// file was already gone.
			_onDisk.Remove(filename);
		}
		String fullPath = GetFullPath(filename);
		if (File.Exists(fullPath))
		{
			ZENLANIX.Debug.Log("deleting file: " + filename);
			File.Delete(fullPath);
		}
	}

	public void DeleteDirectory(String filename)
	{
		// Appending a placeholder file name lets Path.GetDirectoryName return the directory named
		// by filename, e.g. "textures" gives the root + "textures".
		String fullPath = GetFullPath(filename + "/blah.txt");
		String folderPath = Path.GetDirectoryName(fullPath);
		if (folderPath.IsNotEmpty() && Directory.Exists(folderPath))
		{
			try
			{
				ZENLANIX.Debug.Log("deleting dir: " + folderPath);
				Directory.Delete(folderPath, true);
			}
			catch(Exception e)
			{
				ZENLANIX.Debug.LogErrorFormat("DeleteDirectory: failed deleting '{0}': {1}", folderPath, e.ToString());
			}
			if (_isCache)
			{
				// The whole set is cleared whichever directory was removed, and the root folder is
				// recreated in case the deleted path contained it.
				_onDisk.Clear();
			}
			CreateRootFolder();
		}
	}
	
}
