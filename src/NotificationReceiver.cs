/*
 * Persists across scene loads and turns the coin amount from a tapped Android notification into a
 * credit reward. The reward waits until tuning data has loaded and no window is blocking. A click
 * tracking event is uploaded whether or not a reward is given.
 */
using UnityEngine;
using System.Collections;

public class NotificationReceiver : MonoBehaviour {
	
	public static NotificationReceiver instance;
	
	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void OnAndroidNotification(string coinRewardText)
	{
		Debug.Log("OnAndroidNotification: " + coinRewardText);
		double coinReward = 0;
		if(coinRewardText.IsNotEmpty())
		{
			// When the text is empty or cannot be parsed, the reward stays 0, so no reward is
			// shown.
			double.TryParse(coinRewardText, out coinReward);
		}
		GiveCoinRewardForNotif(coinReward);

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel)
			{ 
				sub1 = TrackingEventSub1.notification,
				sub6 = TrackingEventSub6.click.ToString(),
				coin_source = (ulong)coinReward,
				cnt = 1
			});
	}

	public void GiveCoinRewardForNotif(double coinReward)
	{
		if(coinReward > 0)
		{
			StartCoroutine(ShowRewardAfterLoaded(coinReward));
		}
	}

	IEnumerator ShowRewardAfterLoaded(double coinReward)
	{
		// This checks once per frame until the data is loaded and windows are free.
		while(TuningDataManager._data == null || WindowManager.instance.IsBlocked())
		{
			yield return null;
		}

		// The VIP multiplier is added to 1. For example, a multiplier of 0.5 and a reward of 1000
		// give 1500 coins.
		double finalCoinAmount = (Brain.instance._vipManagerModel.GetCurrentCoinPackageMultiplier() + 1.0f) * coinReward;
		Brain.instance._credits.AddCredits(finalCoinAmount, giver: CreditBalanceModel.Giver.SlotMachineWin);
		
		UiManager.instance.ShowRewardDialog("Notification Gift", finalCoinAmount);
	}

}
