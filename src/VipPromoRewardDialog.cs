/*
 * Shows the VIP promo rewards, waits for the player to claim them, then animates, grants and
 * records them. Awake fills each reward view's amount and the days left. OnAfterShow starts the
 * Animate coroutine, which enables the claim button and polls the flag that the button sets. After
 * the claim it grants credits or VIP points, marks the promo claimed, uploads tracking, fades out
 * and hides. CanHide blocks hiding until that sequence has finished.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class VipPromoRewardDialog : WindowV2
{
	/// <summary>
	/// Set in Awake, so the most recently awakened dialog replaces any earlier one.
	/// </summary>
	public static VipPromoRewardDialog instance = null;
	public Button _claimReward;
	public TextBoxProxy _daysLeft;

	/// <summary>
	/// Returned by CanHide, so the window refuses to hide until Animate sets this at its end.
	/// </summary>
	bool _done = false;
	/// <summary>
	/// Set by the button listener and polled each frame by Animate.
	/// </summary>
	bool _claimTrigger = false;

	[System.Serializable]
	public class Reward
	{
		public TreasurePrizeType _type;
		public GameObject _root;
		public TextBoxProxy _amount;
		public Image _icon;
		public Projectiles _projectiles;
		public Transform _diePrefab;
	}

	[Header("Sounds")]
	public FCSoundClip _soundIntro;
	public FCSoundClip _soundGiftPrizePop;

	[Header("UI")]
	public List<Reward> _rewards = new List<Reward>();

	void Awake()
	{
		instance = this;
		_done = false;
		_claimReward.onClick.AddListener(ClaimRewards);
		// Stays disabled until Animate enables it one second after the show, so a claim cannot be
		// registered during the intro.
		_claimReward.interactable = false;
		SetData();
	}

	public void SetData()
	{
		VipManagerModel _vipManagerModel = Brain.instance._vipManagerModel;
		var rewards = _vipManagerModel.GetPromoRewards();
		SetupRewards(_rewards, rewards);

		TextBoxProxy.SafeSetText(_daysLeft, _vipManagerModel._promoDaysLeft.ToString("N0"));
	}

	protected override void OnAfterShow()
	{
		base.OnAfterShow();
		StartCoroutine(Animate());
	}

	private IEnumerator Animate()
	{
		FadeMusicWithLowPassFiler();
		PlaySound(_soundIntro);

		yield return new WaitForSeconds(1f);
		_claimReward.interactable = true;
		PlaySound(_soundGiftPrizePop);

		// Yields one frame per check until ClaimRewards sets the flag.
		while (!_claimTrigger)
		{
			yield return null;
		}

		VipManagerModel _vipManagerModel = Brain.instance._vipManagerModel;
		var rewards = _vipManagerModel.GetPromoRewards();

		List<PostPurchaseAnimator.PrizeEntry> prizeEntries = new List<PostPurchaseAnimator.PrizeEntry>();
		rewards.Map(r => { prizeEntries.Add(new PostPurchaseAnimator.PrizeEntry(r._amount, r._type)); });
		PostPurchaseAnimator.AnimatePrizes(prizeEntries, GetPrizeViews(), false);

		// Only CoinVariableAmount and VIPPoints are granted; any other type is logged and skipped,
		// and the promo is still marked claimed below.
		foreach (var r in rewards)
		{
			switch (r._type)
			{
				case TreasurePrizeType.CoinVariableAmount:
				{
					Brain.instance._credits.AddCredits(r._amount, false, CreditBalanceModel.Giver.Other);
				}
				break;
				case TreasurePrizeType.VIPPoints:
				{
					var pointsAdded = Brain.instance._vipManagerModel.AddPointsNoMult((float) r._amount, TrackingEventSub2.vippromo, ServerTimeManager.instance.GetServerTimeUtcNow(), true);
				}
				break;
				default:
					ZENLANIX.Debug.LogError("Reward not supported " + r._type);
					break;
			}
		}
		_vipManagerModel.PromoClaimReward();

		// GetTrackingEvent reads the promo data's fields directly, so it is only called when that
		// data exists.
		if (PromoManager.GetVipDataPromo() != null)
		{
			TrackingEngine.UploadEvent(GetTrackingEvent(), true);
		}

		yield return _rootCg.DOFade(0, 0.2f).WaitForCompletion();

		RemoveMusicLowPassFilter();

		// Must be set before TryHide, because CanHide returns this flag.
		_done = true;

		TryHide(false);
	}

	public TrackingEvent GetTrackingEvent()
	{
		var vipInfo = PromoManager.GetVipDataPromo();

		// The reported coin, gem and VIP-point amounts come from combo index 0 only.
		PromoInfo.ComboInfo comboInfo = vipInfo.GetCombo(0);
		TrackingEvent e = new TrackingEvent(TrackingEventCategory.collect, TrackingEventType.promo)
		{
			promo = vipInfo._id,
			asset_bundle = vipInfo._url,
			store = vipInfo._type,
			segment = vipInfo._segmentName,
			refer = "VipPromoRewardDialog",
			interaction = "collect",
			coin_source = (ulong)comboInfo._coinAmount,
			gem_source = (ulong)comboInfo._gemAmount,
			vip_exp_source = (ulong)comboInfo._vipPoints,
			val = 1,
			sub3 = vipInfo._tokenName,
			sub4 = vipInfo._tokenState,
			sub5 = vipInfo._tokenName2,
			sub6 = vipInfo._tokenState2
		};

		return e;
	}

	protected override bool CanHide()
	{
		return _done;
	}

	void SetupRewards(List<Reward> rewardViews, List<VipManagerModel.PromoReward> rewards)
	{
		foreach (var r in rewards)
		{
			// Find returns the first view whose type matches. A reward with no view is logged and
			// skipped, and a view with no reward keeps its existing text.
			Reward reward = rewardViews.Find(rv => { return rv._type == r._type; });
			if (reward != null)
			{
				reward._amount.text = r._amount.ToString("N0");
			}
			else
			{
				ZENLANIX.Debug.LogError("Reward view not found for " + r._type);
			}
		}
	}

	void ClaimRewards()
	{
		_claimTrigger = true;
	}

	//============================================================================================
	// SFX and VFX
	//============================================================================================

	void FadeMusicWithLowPassFiler()
	{
		if (AudioPlayer.instance != null)
		{
			AudioPlayer.instance.FadeMusicWithLowPassFiler();
		}
	}

	void RemoveMusicLowPassFilter()
	{
		if (AudioPlayer.instance != null)
		{
			AudioPlayer.instance.RemoveMusicLowPassFilter();
		}
	}

	void PlaySound(FCSoundClip clip, float delay = 0, float duration = 0)
	{
		if (AudioPlayer.instance != null && FCSoundClip.IsValid(clip))
		{
			// A zero duration uses the short overload; any other duration is passed through the
			// long overload in the Important sound group.
			if (Mathf.Approximately(duration, 0))
			{
				AudioPlayer.instance.PlaySoundEffect(clip, delay);
			}
			else
			{
				AudioPlayer.instance.PlaySoundEffect(clip, delay, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, duration);
			}
		}
	}

	//============================================================================================
	// Particle Animation
	//============================================================================================

	List<PostPurchaseAnimator.PrizeView> GetPrizeViews()
	{
		List<PostPurchaseAnimator.PrizeView> rv = new List<PostPurchaseAnimator.PrizeView>();

		// Builds one view for every configured reward slot, not only the ones in the current
		// reward list.
		_rewards.Map(r =>
		{
			// Prizes fly to the coin balance target, except Pinata, which flies to the Bonus coin
			// source.
			Vector3 to = CreditBalance.instanceTotalCredits._coinTarget.position;
			if (r._type == TreasurePrizeType.Pinata)
			{
				to = Bonus.instance._coinSource.transform.position;
			}
			rv.Add(new PostPurchaseAnimator.PrizeView()
			{
				_projectiles = r._projectiles,
				_diePrefab = r._diePrefab,
				_type = r._type,
				from = r._root.transform.position,
				to = to
			});
		});

		return rv;
	}
}
