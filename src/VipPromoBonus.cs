/*
 * Polls about every two seconds from Update and, once the game is fully loaded, IAP tuning data
 * has arrived and the VIP promo is active with a claimable reward, asks the UI manager to show the
 * VIP promo reward dialog.
 */
using System;
using UnityEngine;

public class VipPromoBonus : MonoBehaviour
{
	private float _lastCheck;

	private void Awake()
	{
		DataPersister.instance.AddOnDataLoadedCallback(new Action<PersistedData>(this.DataLoaded));
	}

	private void DataLoaded(PersistedData data)
	{
	}

	private void Update()
	{
		// Unscaled time keeps this two-second poll running even while the time scale is zero.
		if (Time.unscaledTime - this._lastCheck > 2f)
		{
			this.CheckForPromoReward();
			this._lastCheck = Time.unscaledTime;
		}
	}

	public void CheckForPromoReward()
	{
		if (!Brain.FullyLoaded || IAPManager.instance == null || !IAPManager.instance._gotTuningData)
		{
			return;
		}
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		if (!vipManagerModel._promoActive)
		{
			return;
		}
		if (vipManagerModel.PromoCanClaimReward())
		{
			this.ShowRewardDialog();
		}
	}

	private void ShowRewardDialog()
	{
		if (Brain.FullyLoaded && IAPManager.instance._gotTuningData)
		{
			UiManager.instance.ShowVipPromoReward();
		}
	}
}
