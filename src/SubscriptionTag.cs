/*
 * Shows or hides the lock on a subscription theme tag and, when the locked tag is clicked, opens
 * the VIP subscription window with a tooltip for the tag's VIP level. VipLevelInfo holds one VIP
 * level's thresholds, multipliers and subscription sku, and turns its multipliers into percentage
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionTag : MonoBehaviour
{
	public Image 	_lockImage;
	/// <summary>
	/// Level index handed to the window's tooltip.
	/// </summary>
	public int 		_vipLevelIndex;

	/// <summary>
	/// Stops repeated clicks from opening more windows; cleared only when the opened window hides.
	/// </summary>
	bool 			_handlingClick = false;

	public void UpdateLock(bool active)
	{
		_lockImage.gameObject.SetActive(active);
	}

	/// <summary>
	/// Arg is the subscription lobby config this tag is attached to
	/// </summary>
	public void OnLockedClick(SlotMachineLobbyConfig theme)
	{
		if(_handlingClick)
			return;
		_handlingClick = true;

		string message = "Subscribe to unlock {0}!".F(theme._name);
		UiManager.instance.ShowVipSubscriptionWindow(
			(window) => 
			{
				window.ShowTooltip(_vipLevelIndex, 0f, message);
				window.AddOnHideCallback((w) => _handlingClick=false);
			});
	}
}

/// <summary>
/// A value type, so each copy holds its own fields and changes to one don't reach another.
/// </summary>
public struct VipLevelInfo
{
	public string 	_name;
	public int		_pointsToNextLevel;
	public int		_totalPointsRequired;
	public float	_coinPackageMultiplier;
	public float	_vipPointMultiplier;
	public float	_xpMultiplier;
	public bool		_vipService;
	public int		_bonusKeys;
	public float	_dailyGiftMultiplier;
	public string	_subscriptionSku;
	public int		_levelIndex;

	public VipLevelInfo(string name, int levelIndex, int totalPointsRequired, int pointsToNextLevel, float coinPackageMult, float vipPointMult, string subscriptionSku, float xpMult, bool vipService, int bonusKeys = 0, float dailyGiftMultiplier = 0f)
	{
		_name 					= name;
		_levelIndex				= levelIndex;
		_totalPointsRequired 	= totalPointsRequired;
		_pointsToNextLevel 		= pointsToNextLevel;
		_coinPackageMultiplier 	= coinPackageMult;
		_vipPointMultiplier		= vipPointMult;
		_subscriptionSku 		= subscriptionSku;
		_xpMultiplier 			= xpMult;
		_vipService 			= vipService;
		_bonusKeys = bonusKeys;
		_dailyGiftMultiplier 	= dailyGiftMultiplier;
	}

	public PrefabFootprintConfig.VipLevelSettings GetSettings()
	{
		// _levelIndex must be a valid index into the footprint's VIP settings.
		return GameSettings.instance._footprint._vipLevelSettings[_levelIndex];
	}

	public string GetCoinMultiplierText()
	{
		// The coin multiplier is shown as it is: 0.5 gives "50%".
		return "{0:N0}%".F(_coinPackageMultiplier*100);
	}

	public string GetVipMultiplierText()
	{
		// VIP and daily gift multipliers are shown as the bonus over 1: 1.25 gives "25%". N0
		// rounds to a whole percent with group separators.
		return "{0:N0}%".F((_vipPointMultiplier-1)*100);
	}

	public string GetDailyBonusMultiplierText()
	{
		return "{0:N0}%".F((_dailyGiftMultiplier-1)*100);
	}

	public string ReplaceWithData(string text, string coin, string vip, string dailyBonus)
	{
		// Every occurrence of each placeholder is replaced, in the order coin, vip, daily bonus,
		// so if one placeholder contains another, the earlier replacement changes it.
		text = text.Replace(coin, GetCoinMultiplierText());
		text = text.Replace(vip, GetVipMultiplierText());
		text = text.Replace(dailyBonus, GetDailyBonusMultiplierText());
		return text;
	}
}
