/*
 * Shows a VIP badge sprite and an optional uppercase level name, taken from the footprint's
 * per-level settings and the VIP model. With _autoSet, Start polls every frame until Brain is
 * loaded and tuning data exists, waits two more frames, then shows the current level and
 * subscribes to level-up and points-changed events, which both re-read the current level;
 * OnDestroy removes both handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class VipLevelBadge : MonoBehaviour
{
	/// <summary>
	/// Starts at -1 and is overwritten with the current level only on the auto-set path.
	/// </summary>
	private int _currentViewLevel = -1;

	public void SetVipLevelBadge(int level)
	{
		PrefabFootprintConfig.VipLevelSettings[] levelsSettings = GameSettings.instance._footprint._vipLevelSettings;
		// Invalid input logs a warning and returns, leaving the previous sprite and text on
		// screen.
		if (level < 0 || levelsSettings == null || levelsSettings.Length <= level || levelsSettings[level] == null)
		{
			FC.Debug.LogWarning("VipLevelBadge: vip level error! level="+level);
			return;
		}

		_vipLevelImage.sprite = levelsSettings[level]._badge;
		if (_vipLevelText != null)
		{
			_vipLevelText.text = Brain.instance._vipManagerModel.GetNameForVipLevel(level).ToUpper();
		}
	}

	public Image _vipLevelImage;
	public TextBoxProxy _vipLevelText;
	public bool _autoSet;

	private void Start()
	{
		StartCoroutine(WaitForLoaded());
	}

	private IEnumerator WaitForLoaded()
	{
		while (Brain.instance == null || !Brain._fullyLoaded || TuningDataManager._data == null)
		{
			yield return 1;
		}
		yield return 1;
		yield return 1;
		
		if(_autoSet)
		{
			_currentViewLevel = Brain.instance._vipManagerModel.GetCurrentLevel();
			SetVipLevelBadge(_currentViewLevel);		
			Brain.instance._vipManagerModel._onVipLevelUp += OnVipLevelUp;

			Brain.instance._vipManagerModel._onVipPointsAmountChanged += OnVipPointsAmountChanged;
		}
	}

	private void OnVipPointsAmountChanged()
	{
		SetVipLevelBadge(Brain.instance._vipManagerModel.GetCurrentLevel());
	}

	private void OnVipLevelUp(int diff)
	{
		SetVipLevelBadge(Brain.instance._vipManagerModel.GetCurrentLevel());
	}

	private void OnDestroy()
	{
		if (Brain.instance != null && Brain.instance._vipManagerModel != null)
		{
			Brain.instance._vipManagerModel._onVipLevelUp -= OnVipLevelUp;
			Brain.instance._vipManagerModel._onVipPointsAmountChanged -= OnVipPointsAmountChanged;
		}
	}
}
