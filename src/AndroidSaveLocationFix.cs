/*
 * Copies save data from the Android activity's files directory into Unity's persistent data path
 * when the two paths differ. The copy runs only if the log file exists at the source and not yet
 * at the destination. In that case the log is copied, then save slots 0 to 4, skipping any slot
 * already present. Originals are left in place.
 */
using System.IO;

using UnityEngine;


// Moves existing save files from the internal files directory to the expected location
public static class AndroidSaveLocationFix {

	public static bool Fix() {

		string unityPath = Application.persistentDataPath;
		string internalPath = GetInternalPath();

		ZENLANIX.Debug.Log("AndroidSaveLocationFix: unityPath=" + unityPath + ", internalPath=" + internalPath);

		// When both paths are the same directory, there is nothing to copy.
		if( unityPath == internalPath ) {
			return false;
		}

		try {
			// The log file is the gate: if it is already at the destination, no slot is copied
			// either, so repeated calls do nothing.
			if( File.Exists( GetLogFilename( internalPath ) ) && !File.Exists( GetLogFilename( unityPath ) ) ) {
				File.Copy( GetLogFilename( internalPath ), GetLogFilename( unityPath ) );
				for( int i = 0; i < 5; i++ ) {
					// Each slot has its own try, so one failing copy is logged and the remaining
					// slots are still tried.
					try {
						if( File.Exists( GetSaveFilename( internalPath, i ) ) && !File.Exists( GetSaveFilename( unityPath, i ) ) ) {
							File.Copy( GetSaveFilename( internalPath, i ), GetSaveFilename( unityPath, i ) );
						}
					}
					catch( System.Exception e ) {
						ZENLANIX.Debug.LogWarning( "AndroidSaveLocationFix: SaveLog error, i=" + i + ". " + e.ToString() );
					}
				}
				ZENLANIX.Debug.Log( "AndroidSaveLocationFix: success!" );
				// True is returned once the log copy succeeded, even if some slot copies failed.
				return true;
			}
		}
		catch( System.Exception e ) {
			ZENLANIX.Debug.LogWarning( "AndroidSaveLocationFix: DataLog error. " + e.ToString() );
		}
		return false;
	}

	private static string GetInternalPath() {
		AndroidJavaClass contextClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject applicationContext = contextClass.GetStatic<AndroidJavaObject>("currentActivity");
		return applicationContext.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
	}
	private static string GetSaveFilename( string path, int id ) {
		// For example, slot 3 maps to path/Save_3.exe.
		return string.Format( "{0}/Save_{1}.exe", path, id );
	}
	private static string GetLogFilename( string path ) {
		return string.Format( "{0}/Save_Log.exe", path );
	}
}
