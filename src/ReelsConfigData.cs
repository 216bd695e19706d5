/*
 * Loads and caches one ReelsConfig per reels configuration type from Resources assets. Start
 * registers the component as the static instance and starts a coroutine that creates the empty
 * cache only once Brain.FullyLoaded is true, so GetConfig must not be called before then.
 * GetConfig checks the cache, then takes a resource path from the game settings footprint
 * overrides, falls back to the serialized defaults, and loads, initializes and caches that asset's
 * config.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReelsConfigData : MonoBehaviour
{
	[SerializeField]
	private PrefabFootprintConfig.CustomReelsConfigs[] _defaultReelsConfigs;

	private Dictionary<ReelsConfig.ReelsConfiguration, ReelsConfig> _configDict;

	public static ReelsConfigData instance;
	
	private void Start()
	{
		// A second instance logs an error but still replaces the static reference, so the last one
		// to start wins.
		if (instance != null)
		{
			Debug.LogError("Multiple ReelsConfigData instances");
		}
		instance = this;
		this.StartCoroutine(WaitForLoaded());
	}

	private IEnumerator WaitForLoaded()
	{
		while (!Brain.FullyLoaded)
		{
			// Yielding any value other than null resumes the loop on the next frame, so the flag
			// is polled once per frame.
			yield return 1;
		}
		this._configDict = new Dictionary<ReelsConfig.ReelsConfiguration, ReelsConfig>();
		yield break;
	}

	public ReelsConfig GetConfig(ReelsConfig.ReelsConfiguration configType)
	{
		if (this._configDict.ContainsKey(configType))
		{
			return this._configDict[configType];
		}
		string resourcePath = string.Empty;
		PrefabFootprintConfig.CustomReelsConfigs[] customReelsConfigs = GameSettings.instance._footprint.customReelsConfigs;
		if (customReelsConfigs != null)
		{
			// There is no break, so when several overrides share a type the last matching entry's
			// path is used.
			for (int i = 0; i < customReelsConfigs.Length; i++)
			{
				PrefabFootprintConfig.CustomReelsConfigs overrideEntry = customReelsConfigs[i];
				if (overrideEntry.configType == configType)
				{
					resourcePath = overrideEntry.reelsConfigResourcePath;
				}
			}
		}
		// Defaults are searched only when no override supplied a non-empty path.
		if (string.IsNullOrEmpty(resourcePath))
		{
			for (int j = 0; j < this._defaultReelsConfigs.Length; j++)
			{
				PrefabFootprintConfig.CustomReelsConfigs defaultEntry = this._defaultReelsConfigs[j];
				if (defaultEntry.configType == configType)
				{
					resourcePath = defaultEntry.reelsConfigResourcePath;
				}
			}
		}
		if (!string.IsNullOrEmpty(resourcePath))
		{
			ReelsConfigAsset reelsConfigAsset = Resources.Load(resourcePath) as ReelsConfigAsset;
			if (reelsConfigAsset == null)
			{
				Debug.LogError("Cannot find reels config for type in resources " + configType);
			}
			else
			{
				Debug.Log("Loading reels config: " + resourcePath);
				reelsConfigAsset._reelsConfig.Init();
				if (this._configDict.ContainsKey(configType))
				{
					this._configDict[configType] = reelsConfigAsset._reelsConfig;
				}
				else
				{
					// Keyed by the requested type, so a later lookup for that type hits the cache.
					this._configDict.Add(configType, reelsConfigAsset._reelsConfig);
				}
				return reelsConfigAsset._reelsConfig;
			}
		}
		else
		{
			Debug.LogError("Cannot find reels config for type " + configType);
			return null;
		}
		return this._configDict[configType];
	}
}
