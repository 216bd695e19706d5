/*
 * Maps asset bundle names to CRC strings read from a per-platform manifest, and builds the
 * relative bundle paths that contain those CRCs. The static constructor loads the manifest once.
 * In play mode the manifest comes from a Resources text asset, and in the editor it is read from
 * the file under the project's Resources folder; the two modes key the map differently. The
 * one-argument GetAssetBundleFileName looks up the CRC and passes it to the overload that formats
 * the path. Promo bundles use a fixed CRC of "0" and their own versioned folder.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;

public static class AssetBundleUtility
{
    public const string ASSET_BUNDLE_FOLDER_NAME = "bundles-3";
    public const string PROMO_BUNDLE_VERSION = "4";
    public const int PROMO_BUNDLE_VERSION_INT = 4;
    public const string ASSET_BUNDLE_FOLDER_NAME_PROMOS_ROOT = "promos-2";
    /// <summary>
    /// Resolves to "promos-2/4".
    /// </summary>
    public const string ASSET_BUNDLE_FOLDER_NAME_PROMOS = ASSET_BUNDLE_FOLDER_NAME_PROMOS_ROOT + "/" + PROMO_BUNDLE_VERSION;

    /// <summary>
    /// Maps bundle name to CRC string; each ReadLocalManifest call replaces it with a new
    /// dictionary.
    /// </summary>
    static Dictionary<string, string> _assetBundleMap;

    static AssetBundleUtility()
    {
        ReadLocalManifest();
    }

    private static string Filename
    {
        get
        {
            return string.Format("{0}/Resources/assetBundleManifest.{1}.txt", Application.dataPath, HelperMethods.Platform);
        }
    }

    public static void ReadLocalManifest()
    {
        _assetBundleMap = new Dictionary<string, string>();
        string full = null;

        if (Application.isPlaying)
        {
            string resourceFilename = string.Format("assetBundleManifest.{0}", HelperMethods.Platform);
            TextAsset textAsset = Resources.Load<TextAsset>(resourceFilename);
            if (textAsset != null)
            {
                full = textAsset.text;
            }
            else
            {
                // With no resource the map stays empty, so every lookup falls back to "CrcError".
                return;
            }
        }
        else
        {
            // File.ReadAllText throws if the file is absent, and here that happens inside the
            // static constructor.
            full = File.ReadAllText(Filename);
        }

        // Each match is three dot-separated runs of word characters or hyphens, and any trailing
        // newlines go into group 4; e.g. "lobby.2x.1234" gives groups "lobby", "2x" and "1234".
        foreach (Match match in Regex.Matches(full, @"([\w-]+)\.([\w-]+)\.([\w-]+)([\n\r]*)"))
        {
            string bundleName;
            // In play mode the key is only the first group, while the editor key joins the first
            // two groups with a dot, so the same entry needs a different name in each mode.
            if (Application.isPlaying)
                bundleName = match.Groups[1].Value;
            else
                bundleName = string.Format("{0}.{1}", match.Groups[1].Value, match.Groups[2].Value);

            string crc = match.Groups[3].Value;
            // On a duplicate key the first CRC is kept and an error is logged.
            if (!_assetBundleMap.ContainsKey(bundleName))
                _assetBundleMap.Add(bundleName, crc);
            else
                ZENLANIX.Debug.LogError("Key is already present in map: " + bundleName);
        }
    }

    public static string GetAssetBundleFileName(string bundleName)
    {
        string crc;

        // A missing map or name only logs a warning, and the literal "CrcError" goes into the
        // returned path.
        if (_assetBundleMap == null || !_assetBundleMap.TryGetValue(bundleName, out crc))
        {
            ZENLANIX.Debug.LogWarningFormat("AssetBundleUtility.GetAssetBundleFileName: '{0}' not found in bundle manifest. If running without asset bundles, this is acceptable.", bundleName);
            crc = "CrcError";
        }

        return GetAssetBundleFileName(bundleName, crc, HelperMethods.Platform);
    }

    public static string GetAssetBundleFileName(string bundleName, string crc, string platform, bool isPromo = false, string resolution = "2x")
    {
        if (isPromo)
        {
            crc = "0";
        }
        // The bundle name is both the folder and the file prefix; e.g. "lobby", resolution "2x",
        // platform "Android" and crc "abc" give "bundles-3/lobby/lobby.2x.Android.abc.unity3d".
        return string.Format("{0}/{1}/{1}.{2}.{3}.{4}.unity3d", isPromo ? ASSET_BUNDLE_FOLDER_NAME_PROMOS : ASSET_BUNDLE_FOLDER_NAME, bundleName, resolution, platform, crc);
    }

    public static string GetAssetBundleFolder(string bundleName, bool isPromo = false)
    {
        // Gives the same folder as the path from GetAssetBundleFileName, without the file name.
        return string.Format("{0}/{1}", isPromo ? ASSET_BUNDLE_FOLDER_NAME_PROMOS : ASSET_BUNDLE_FOLDER_NAME, bundleName);
    }
}
