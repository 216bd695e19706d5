using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player's key balance in persisted data and unlocks machine themes, either by paying
/// keys or by reaching a level.
/// </summary>
public sealed class KeyManager : MonoBehaviour
{
	public Action OnStart;

	public static Action<int> OnMachineUnlock;
	public Action<bool> OnDataChange;

	private Brain _brain;

	void Awake()
	{
		_brain = Brain.instance;
		// Registers itself on Brain in Awake so other components can reach it by their own Start.
		_brain._keyManager = this;
	}

	void Start()
	{
		DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
	}

	private void OnDataLoaded(PersistedData data)
	{
		// Assigning to the same store the getter reads mainly serves to fire OnDataChange, so the
		// view refreshes after load.
		_keys = (int)data.keyCount;
		OnKeyAmountChange();
	}

	public int _keys
	{
		get
		{
			// keyCount is stored as a non-integer type; reads round to the nearest whole key.
			return Mathf.RoundToInt(_brain._pd.keyCount);
		}
		private set
		{
			_brain._pd.keyCount = value;
		}
	}

	public void DelayedStart()
	{
		if (OnStart != null)
		{
			OnStart();
		}
	}

	#region Keys
	public void ResetKeys()
	{
		_keys = _brain._gameConsts.START_KEYS;
	}

	public void AddKeys(int amount, bool updateView = true)
	{
		// Negative amounts are clamped to 0, so AddKeys can never lower the balance.
		amount = Mathf.Max(0, amount);
		FC.Debug.LogFormat ("KeyManager.AddKeys: {0} + {1}", _keys, amount);
		_keys += amount;
		OnKeyAmountChange (updateView);
	}

	public bool SubtractKeys(int amount, bool updateView = true)
	{
		// Fails without change when the balance is short. A negative amount passes this check and
		// raises the balance.
		if (_keys < amount)
		{
			return false;
		}
		_keys -= amount;
		OnKeyAmountChange (updateView);
		return true;
	}

	public void SetKeys(int amount, bool updateView = true)
	{
		_keys = amount;
		OnKeyAmountChange (updateView);
	}

	private void OnKeyAmountChange(bool updateView = true)
	{
		if (OnDataChange != null)
		{
			OnDataChange(updateView);
		}
	}
	#endregion

	#region Theme Locking/Unlocking
	/// <summary>
	/// Pays the key cost for and attempts to unlock the theme provided. Reverts the key transaction if unlocking fails.
	/// </summary>
	public bool PayAndUnlockTheme(string themeId, Action onThemeUnlock = null)
	{
		int keyCost = NextMachineUnlockKeyCost(themeId);
		// A cost of 0, as for level-only themes, always succeeds here.
		if (!SubtractKeys(keyCost))  // Returns false if can't subtract keys
		{
			return false;
		}

		// Unlock the theme: if for some reason no theme was unlocked, revert the key cost from above
		var didUnlock = UnlockTheme(themeId, onThemeUnlock);
		if (!didUnlock)
		{
			// Refunds the keys when the theme was already unlocked, so a failed purchase costs
			// nothing.
			AddKeys(keyCost);
		}

		return didUnlock;
	}

	/// <summary>
	/// Attempts to unlock a theme using the provided themeId.
	/// </summary>
	public bool UnlockTheme(string themeId, Action onThemeUnlock = null, bool runCallbacks = true)
	{
		PersistedData data = _brain._pd;
		string str = themeId;
		
		// Already unlocked
		if (data.unlockedMachines.Contains(str))
		{
			return false;
		}
		
		FC.Debug.Log("KeyManager.UnlockTheme: " + themeId);
		if (runCallbacks && OnMachineUnlock != null)
		{
			// Fires with the count from before this theme is added.
			OnMachineUnlock(data.unlockedMachines.Count);
		}

		data.unlockedMachines.Add(str);

		if (onThemeUnlock != null)
		{
			onThemeUnlock();
		}
		if (runCallbacks)
		{
			OnThemeUnlocked ();
		}

		// Persistence, tag reset and tracking below run even when runCallbacks is false.
		ServerSpinsManager.OnNewThemeUnlocked(themeId);
		
		TrackingEvent e = new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.unlock_machine) { action = "unlock", sub3 = themeId, val = DataPersister.instance._data.unlockedMachines.Count };
		TrackingEngine.UploadEvent(e);
		
		return true;
	}

	/// <summary>
	/// Checks all the themes and unlocks available ones. 
	/// Emits an OnMachineUnlock event only for the last machine unlocked; this method should only be called on level up.
	/// Additionally returns a boolean indicating if any themes where unlocked.
	/// </summary>
	public bool UnlockThemesOnLevelUp(out SlotMachineLobbyConfig themeConfig)
	{
		bool didUnlockTheme = false;
		themeConfig = null;

		SlotMachineLobbyConfig[] themes = GameSettings.instance.LobbyThemes;
		PersistedData data = _brain._pd;
		
		// Find all the themes that should be unlocked
		List<int> themesToUnlock = new List<int>();
		// Themes are matched to their settings by array index, so LobbyThemes and the theme
		// settings must share the same order.
		for (int i = 0, n = themes.Length; i < n; i++)
		{
			SlotMachineLobbyConfig cfg = themes[i];
			
			// Skip vip themes and coming soon themes, as they shouldn't be unlocked by level
            if (ThemeSelectorTags.IsVipTag(cfg._TagType)
                || cfg._TagType == ThemeSelectorTags.TagType.ComingSoon
                || cfg._SecondaryTagType == ThemeSelectorTags.TagType.ComingSoon)
            {
				continue;
			}

			ThemeSpecificSettings themeSettings = GameSettings.instance.GetThemeSettings(i);
			if (themeSettings != null)
			{
				if (themeSettings.RequiresLevel()
					&& !themeSettings.RequiresKeys()
					&& (int)data.xpLevel >= themeSettings._unlockLevel
					&& !data.unlockedMachines.Contains(cfg._id))
				{
					themesToUnlock.Add(i);

					// Only a theme whose unlock level equals the current level is reported back.
					// Themes caught up from lower levels unlock silently, and if several match,
					// the last one in order wins.
					if (data.xpLevel == themeSettings._unlockLevel)
					{
						themeConfig = cfg;
					}
				}
			}
		}
		
		// Unlock all the themes
		for (int i = 0, n = themesToUnlock.Count; i < n; i++)
		{
			int themeIndex = themesToUnlock[i];
			SlotMachineLobbyConfig tilePrefab = themes[themeIndex];

			// Only the last unlock fires OnMachineUnlock and the save; earlier ones skip
			// callbacks.
			bool addedReward = i == (n - 1);

			//INFO using OR'd bool expression to prevent short circut execution
			didUnlockTheme |= UnlockTheme(tilePrefab._id, null, addedReward);
		}

		return didUnlockTheme;
	}
	public bool UnlockThemesOnLevelUp()
	{
		SlotMachineLobbyConfig themeConfig;
		return UnlockThemesOnLevelUp(out themeConfig);
	}

	private void OnThemeUnlocked()
	{
		//INFO if we unlock a theme on a level up, then that level up will happen before
		//     the theme is downloaded. The result is that we will save we gained the level
		//     then if the user kills the process before the download is complete we
		//     will be stuck thinking we have a lvl and wont have a theme.
		//     saving after the unlock, prevents this from happening.
		DataPersister.instance.SaveData(forceUploadSave: true);

        if (UILobby.instance != null)
        {
            UILobby.instance.ResetTags();
        }
    }
	#endregion

	#region Theme Unlock Key Costs
	public int NextMachineUnlockKeyCost(string themeId)
	{
        ThemeSpecificSettings themeSettings = GameSettings.instance.GetThemeSettings(themeId);
        if (themeSettings != null)
        {
            if (themeSettings.RequiresKeys())
            {
                return themeSettings._unlockKeys;
            }
            else
            {
                return 0;
            }
        }
		// Fallback for themes with no settings: cost rises with the unlocks beyond the initial
		// themes. At 0 extra it costs 2 keys, at 1 extra 3, and at 2 or more, or with a negative
		// difference, 5.
		int numToAdd = 0;
		PersistedData data = _brain._pd;
		int offset = _brain._gameConsts.INITIAL_THEMES.Count;
		switch (data.unlockedMachines.Count - offset)
		{
		case 0:
			numToAdd = 2;
			break;
		case 1:
			numToAdd = 3;
			break;
		default:
			numToAdd = 5;
			break;
		}
		return numToAdd;
	}
	#endregion
}
