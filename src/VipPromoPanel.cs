/*
 * Fills a VIP promo panel from the VIP manager model. When the promo is active it shows the
 * purchased view with the days left; otherwise it shows the offer view with the full promo length
 * and the store price. Both views fill their reward amounts by matching prize type. The purchase
 * button opens the VIP promo and hides the nearest enclosing WindowV2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class VipPromoPanel : MonoBehaviour
{
	[Serializable]
	public class Reward
	{
		public TreasurePrizeType _type;

		public GameObject _root;

		public TextBoxProxy _amount;

		public Image _icon;
	}

	[Serializable]
	public class AvailablePanel
	{
		public GameObject _root;

		public TextBoxProxy _daysLeft;

		public TextBoxProxy _price;

		public Button _purchaseButton;

		public string _pricePrefix = "Only ";

		public List<VipPromoPanel.Reward> _rewards = new List<VipPromoPanel.Reward>();
	}

	[Serializable]
	public class PurchasedPanel
	{
		public GameObject _root;

		public TextBoxProxy _daysLeft;

		public List<VipPromoPanel.Reward> _rewards = new List<VipPromoPanel.Reward>();
	}

	[SerializeField]
	private VipPromoPanel.AvailablePanel _availablePanel;

	[SerializeField]
	private VipPromoPanel.PurchasedPanel _purchasedPanel;

	private void Awake()
	{
		this._availablePanel._purchaseButton.onClick.AddListener(new UnityAction(this.OnPurchase));
		this.Init();
	}

	private void Init()
	{
		VipManagerModel vipManagerModel = Brain.instance._vipManagerModel;
		List<VipManagerModel.PromoReward> promoRewards = vipManagerModel.GetPromoRewards();
		if (vipManagerModel._promoActive)
		{
			FCUtils.SafeSetStatusInv(this._purchasedPanel._root, this._availablePanel._root);
			TextBoxProxy.SafeSetText(this._purchasedPanel._daysLeft, vipManagerModel._promoDaysLeft.ToString("N0"));
			this.SetupRewards(this._purchasedPanel._rewards, promoRewards);
		}
		else
		{
			FCUtils.SafeSetStatusInv(this._availablePanel._root, this._purchasedPanel._root);
			// The offer shows the whole promo length, so a 30-day duration displays "30"; N0
			// rounds fractional days and adds group separators.
			TextBoxProxy.SafeSetText(this._availablePanel._daysLeft, vipManagerModel._promoDuration.TotalDays.ToString("N0"));
			TextBoxProxy.SafeSetText(this._availablePanel._price, this._availablePanel._pricePrefix + this.GetVipPromoPrice());
			this.SetupRewards(this._availablePanel._rewards, promoRewards);
		}
	}

	private void SetupRewards(List<VipPromoPanel.Reward> rewardViews, List<VipManagerModel.PromoReward> rewards)
	{
		// Only types present in the model are written, and Find takes the first view of that type.
		// A view with no matching reward keeps its current amount, and a reward with no matching
		// view is logged as an error.
		foreach (VipManagerModel.PromoReward reward in rewards)
		{
			VipManagerModel.PromoReward r = reward;
			VipPromoPanel.Reward reward2 = rewardViews.Find((VipPromoPanel.Reward rv) => rv._type == r._type);
			if (reward2 != null)
			{
				reward2._amount.text = r._amount.ToString("N0");
			}
			else
			{
				FC.Debug.LogError("Reward view not found for " + r._type);
			}
		}
	}

	private void OnPurchase()
	{
		PromoInfo vipDataPromo = PromoManager.GetVipDataPromo();
		if (vipDataPromo != null)
		{
			PromoManager.DownloadAndShowPromo(vipDataPromo);
			// The walk starts at the parent, so a WindowV2 on this object itself is never checked.
			// Only the first ancestor window is asked to hide, and TryHide may refuse while it is
			// blocked.
			for (Transform transform = base.transform.parent; transform != null; transform = transform.parent)
			{
				WindowV2 component = transform.GetComponent<WindowV2>();
				if (component != null)
				{
					component.TryHide(false);
					break;
				}
			}
		}
	}

	private string GetVipPromoPrice()
	{
		PromoInfo vipDataPromo = PromoManager.GetVipDataPromo();
		if (vipDataPromo == null)
		{
			return string.Empty;
		}
		// The price is looked up from the SKU of the first combo entry. When there is no promo, an
		// empty string leaves the label showing only the prefix.
		return IAPManager.instance.GetPriceForSku(vipDataPromo._comboInfo[0].GetFullSku());
	}
}
