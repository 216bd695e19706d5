/*
 * Builds one shop package from a promo combo entry and holds the derived amounts that IAPPackage
 * displays. For coin packages the constructor splits the combo's coin amount into a base and a
 * VIP-boosted final amount; for gem packages it takes the gem bonus instead. The rest is read-only
 * accessors, a one-time card grant and value equality.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IAPPackageData : IEquatable<IAPPackageData>
{
	public LoyaltyStar 			_loyaltyStar;
	[NonSerialized]
	public PromoInfo			_promoInfo;
	
	/// <summary>
	/// Coins that the VIP multiplier adds above the combo amount. It stays 0 for gem packages.
	/// </summary>
	double						_vipAddAmount;

	public IAPPackageData(PromoInfo.ComboInfo combo)
	{
		gemAmount					= combo._gemAmount;
		vipPoints					= combo._vipPoints;
		loyaltyStars				= combo._stamps;
		percentBonus				= combo._bonusPercent;
		cardData					= combo._cardData;
		numCards					= combo._numCards;
		_doubleXpMinutes			= combo.GetBuffMinutes(PromoAction.GiftType.QuestExp);

		baseSku						= combo._sku;
		sku							= string.Empty + baseSku;

		dollarPrice					= IAPManager.instance.GetUsdPriceForSku(baseSku);

		// A sku starting with "sub" marks a subscription, whose coin amount is not split by the
		// bonus.
		if (baseSku.StartsWith("sub"))
		{
			_isSubscription = true;
		}

		// A percentBonus of 30 gives a multiplier of 1.3.
		double percentCoinIncrease = 1f + (percentBonus / 100f);

		if (_isSubscription)
		{
			percentCoinIncrease = 1f;
		}

		// Gem packages leave the base and final credit amounts at 0 and replace percentBonus with
		// the gem bonus percent.
		if (gemAmount > 0)
		{
			percentBonus			= combo._gemBonusPercent;
		}
		else
		{
			// E.g. 130000 coins at 30% gives a base of 100000. With a VIP multiplier of 0.35 the
			// increase becomes 1.65.
			baseCreditAmount		= percentBonus > 0 ? combo._coinAmount / percentCoinIncrease : combo._coinAmount;

			percentCoinIncrease += Brain.instance._vipManagerModel.GetCurrentCoinPackageMultiplier();

			// Continuing the example: the final amount is 165000, percentBonus becomes 0.65 and
			// _vipAddAmount 35000. Rounding to three decimals before the long cast drops any
			// fraction.
			finalCreditAmount		= (long)(Math.Round(baseCreditAmount * percentCoinIncrease * 1000d) / 1000d);

			percentBonus            = percentCoinIncrease - 1; // remove base multiplier

			_vipAddAmount			= finalCreditAmount - combo._coinAmount;
		}

		if (combo._tag == PromoInfo.Tag.BestValue)
		{
			bestValueTag			= true;
		}
		
		if (combo._tag == PromoInfo.Tag.Hot)
		{
			hotTag					= true;
		}
	}

	public double			baseCreditAmount			{ get; private set; }
	public double			finalCreditAmount			{ get; private set; }
	public double			percentBonus				{ get; private set; }
	public float			dollarPrice					{ get; private set; }
	public string			sku							{ get; private set; }
	public string			baseSku						{ get; private set; }
	public float			vipPoints					{ get; private set; }
	public bool				hotTag						{ get; private set; }
	public bool				bestValueTag				{ get; private set; }
	public double			gemAmount					{ get; private set; }
	public int				loyaltyStars				{ get; private set; }
	public int				numCards					{ get; private set; }
	public bool				_isSubscription				{ get; private set; }
	
	public bool				_grantedCards				{ get; private set; }

	public double			_doubleXpMinutes			{ get; private set; }
	
	public KeyValuePair<int, string>[]			cardData	{ get; private set; }

	public void GrantCards()
	{
		// Grants only once. A null or empty cardData returns without setting the flag.
		if (_grantedCards || cardData == null || cardData.Length == 0)
		{
			return;
		}

		for (int i = 0; i < cardData.Length; ++i)
		{
			KeyValuePair<int, string> d = cardData[i];
			// Only the first entry passes true.
			CardManagerModel.GetRandomCards(d.Key, d.Value, i == 0);
		}

		_grantedCards = true;
	}

	public override string ToString()
	{
		return string.Format("{0:N0} {1:N0} {2} {3}", baseCreditAmount, finalCreditAmount, sku, vipPoints);
	}

	#region API
	
	public double FinalCoinAmount()
	{
		return finalCreditAmount;
	}

	public float GetFinalVIPPointsAmount()
	{
		VipManagerModel	vipModel	= Brain.instance._vipManagerModel;
		
		return Mathf.Round(vipPoints * vipModel.GetCurrentVipPointMultiplier());
	}

	public double GetVipAddCoinAmount()
	{
		return _vipAddAmount;
	}
	
	#endregion

	#region IEquatable
	
	public override int GetHashCode()
	{
		// The hash leaves out loyaltyStars, which is consistent because Equals compares every
		// field hashed here.
		return 	baseCreditAmount.GetHashCode() ^ percentBonus.GetHashCode() ^ dollarPrice.GetHashCode() ^ 
			(sku==null ? 0 : sku.GetHashCode()) ^ (baseSku == null ? 0 : baseSku.GetHashCode()) ^ vipPoints.GetHashCode(); 
	}
	
	public override bool Equals(System.Object obj)
    {
        // If parameter is null return false.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
       
        // The exact type match above means an instance of a derived type never equals a base
        // instance.
        IAPPackageData data = (IAPPackageData)obj;
		return Equals(data);
    }
	
	public bool Equals(IAPPackageData data)
	{
		if(data == null)
		{
			return false;
		}

		// finalCreditAmount, gemAmount, tags and cards take no part in equality.
		return  data.baseCreditAmount == baseCreditAmount && data.percentBonus == percentBonus && data.dollarPrice == dollarPrice && string.Equals(data.sku, sku) &&
				string.Equals(data.baseSku, baseSku) && data.vipPoints == vipPoints && data.loyaltyStars == loyaltyStars;
	}
	
	#endregion
}
