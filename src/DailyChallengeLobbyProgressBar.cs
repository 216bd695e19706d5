/*
 * Shows completed versus total daily challenges as text and bar fill, refreshed when challenges
 * update or reset. It registers through AddOnChallengesUpdatedCb but unsubscribes from the
 * OnChallengesUpdated event directly.
 */
using UnityEngine;

public class DailyChallengeLobbyProgressBar : MonoBehaviour 
{
	public TextBoxProxy _progressText;
	public ProgressBarControl _progressBar;

	void Awake()
	{
		//States the Challgenge Progress bar will check for an update
		DailyChallengeManager.AddOnChallengesUpdatedCb(OnDailyChallengeDataLoaded);
		DailyChallengeManager.OnChallengesReset += OnDailyChallengeDataLoaded;
	}

	void OnDestroy()
	{
		DailyChallengeManager.OnChallengesUpdated -= OnDailyChallengeDataLoaded;
		DailyChallengeManager.OnChallengesReset -= OnDailyChallengeDataLoaded;
	}

	/// <summary>
	/// The manager fills both counts, so 3 of 5 shows "3/5" and a 0.6 fill.
	/// </summary>
	void OnDailyChallengeDataLoaded()
	{
		_progressBar.gameObject.SetActive(true);
		int completedQuests = 0;
		int totalQuests = 0;
		DailyChallengeManager.GetCompleteOthersProgress(out totalQuests, out completedQuests);
		_progressText.text = string.Format("{0:N0}/{1:N0}", completedQuests, totalQuests);
		_progressBar.SetValue((float)completedQuests / (float)totalQuests, false, 0);
	}
}
