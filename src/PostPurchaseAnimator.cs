using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Flies the prizes of a purchase or reward from where they are shown to where they go (the credit
/// balance, the bonus button): each prize's projectiles fly from its view, and its die prefab plays
/// where the last one lands.
/// </summary>
public static class PostPurchaseAnimator
{
	private const int PROJECTILES_PER_PRIZE = 10;

	public class PrizeEntry
	{
		public double _amount;
		public TreasurePrizeType _type;

		public PrizeEntry(double amount, TreasurePrizeType type)
		{
			_amount = amount;
			_type = type;
		}
	}

	public class PrizeView
	{
		public Projectiles _projectiles;
		public Transform _diePrefab;
		public TreasurePrizeType _type;
		public Vector3 from;
		public Vector3 to;
	}

	/// <summary>
	/// Animates each prize that has a view of its type and a positive amount. With giveCoins the coin
	/// prizes are credited as their projectiles land; otherwise the caller credits them.
	/// </summary>
	public static void AnimatePrizes(List<PrizeEntry> prizes, List<PrizeView> views, bool giveCoins)
	{
		foreach (PrizeEntry prize in prizes)
		{
			PrizeView view = views.Find(v => v._type == prize._type);
			if (view == null || view._projectiles == null || prize._amount <= 0)
			{
				continue;
			}

			PrizeEntry entry = prize;
			view._projectiles.Emit(view.from, view.to, new Projectiles.EmitParams()
				.SetEmitCount(PROJECTILES_PER_PRIZE)
				.OnLastHit(() =>
				{
					if (view._diePrefab != null)
					{
						Object.Instantiate(view._diePrefab, view.to, Quaternion.identity);
					}
					if (giveCoins && entry._type == TreasurePrizeType.CoinVariableAmount)
					{
						Brain.instance._credits.AddCredits(entry._amount, false, CreditBalanceModel.Giver.Other);
					}
				}));
		}
	}
}
