/*
 * Runs a multi-page review questionnaire that pays a tuned coin reward when the Finish page is
 * reached. The static check decides whether to show it from tuning values, level, payer status and
 * a back-off for each build. Each Submit uploads the chosen star answer and moves on one page,
 * fading the pages and updating the arrow indicators. Closing the screen early lengthens the
 * back-off, while Finished stamps the current build so the back-off and the "later" event are
 * skipped afterwards.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ReviewQuestionnaireScreen : WindowV2
{
    [Serializable]
    public class QuestionnairePage
    {
        public GameObject _pageRoot;
        public string _titleText;
        public QuestionnairePageType _type;
    }

    public QuestionnairePage[] _pages;
	public ReviewQuestionnaireProgressArrow[] _arrows;
	public TextBoxProxy _titleText;
	public TextBoxProxy _coinReward;
	public Transform _chest;

	public GameObject _appStoreReviewArea;
	public int _appStoreFilterPage;

	private int _currentPage = 0;
	private double _giftAmount;
	private string _selectedStar = "0";

	public enum QuestionnairePageType
	{
		Start,
		LuckySlot,
		Quests,
		LuckyPlayer,
		Rewards,
		BestSlot,
		Finish,
		Overall,
	}

	public static ReviewQuestionnaireScreen instance;
	public static bool _showing;

	public static bool ShouldShowReviewQuestionnaireScreen()
	{
		if (TuningDataManager._data == null ||
            TuningDataManager._data.rateAppVersion == 0 ||
			instance != null)
		{
			return false;
		}

		if (TuningDataManager._data.rateAppVersion == 1 && Brain.instance.IsPayer())
		{
			return false;
		}

		if (TuningDataManager._data.incentReviewMinLevel <= 0 ||
			(int)DataPersister.instance._data.xpLevel < TuningDataManager._data.incentReviewMinLevel)
		{
			return false;
		}

		if ((float)TuningDataManager._data.incentReviewCoinAmount <= 0)
		{
			return false;
		}

		PersistedDataLog log = DataPersister.instance._log;
		PersistedData data = DataPersister.instance._data;
		// The screen shows only if this build hasn't been reviewed or muted, and either no time
		// was ever recorded or the stored UTC time plus the interval in days has passed in local
		// time.
		if (data.lastReviewAppVersion < AppVersion.buildDateInt &&
			log.stopPopUpReviewThisVersion < AppVersion.buildDateInt)
		{
			DateTime lastReviewAppTime = log.lastReviewAppTime.ToLocalTime().AddDays(log.currentReviewAppInterval);
			if (log.lastReviewAppTime == DateTime.MinValue ||
				lastReviewAppTime < DateTime.Now)
			{
				return true;
			}
		}

		return false;
	}

	protected override void OnBeforeShow()
	{
		base.OnBeforeShow();

		// N0 adds group separators and drops decimals, so 25000 becomes "25,000 Coins!" under an
		// English culture.
		_giftAmount = (float)TuningDataManager._data.incentReviewCoinAmount;
		_coinReward.text = _giftAmount.ToString("N0") + " Coins!";

		for (int i = 0, n = _arrows.Length; i < n; i++)
		{
			_arrows[i].SetInActive();
		}
	}

	protected override void OnAfterHide()
	{
		base.OnAfterHide();
		PersistedDataLog log = DataPersister.instance._log;
		PersistedData data = DataPersister.instance._data;
		// This is the back-off schedule. An interval below 7 becomes 7, and an interval of exactly
		// 7 mutes this build. For example, after a completed review sets the interval to 2, the
		// first dismissal raises it to 7 and the next mutes the build.
		if (data.lastReviewAppVersion < AppVersion.buildDateInt)
		{
			log.lastReviewAppTime = DateTime.UtcNow;
			if (log.currentReviewAppInterval < 7)
			{
				log.currentReviewAppInterval = 7;
				ZENLANIX.Debug.Log("ReviewScreen: New interval: 7");
			}
			else if (log.currentReviewAppInterval == 7)
			{
				log.stopPopUpReviewThisVersion = AppVersion.buildDateInt;
				ZENLANIX.Debug.Log("ReviewScreen: New interval: NEXT VERSION (or 7 days, whichever is later)");
			}

			TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review)
			{
				dialog = "incentivized review",
				interaction = "later"
			}, true);
		}

		_showing = false;
	}

	public void StarClicked(string trackingEventKey)
	{
		_selectedStar = trackingEventKey;
	}

	public void Submit()
	{
		// "0" means no star has been picked since the last page change, so the press is ignored.
		if (_selectedStar == "0") 
        {
		   return;
		}
        
		// On the filter page, a rating below 5 hides the store review area; the star key must
		// parse as an integer here.
		if (_currentPage == _appStoreFilterPage && 
            int.Parse(_selectedStar) < 5) 
        {
			_appStoreReviewArea.SetActive(false);
		}

		SubmitAnswerAndMoveOn(_selectedStar);
	}

	public void SubmitAnswerAndMoveOn(string trackingEventKey)
	{
        // The answer is tracked against the page being left, before ShowNextPage increments
        // _currentPage.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review)
        {
            dialog = "incentivized review",
            interaction = _pages[_currentPage]._type.ToString(),
            action = trackingEventKey
        }, true);

		ShowNextPage();
	}


	public void ShowNextPage()
	{
		var currPageRoot = _pages[_currentPage]._pageRoot;
		// Input on the outgoing page stops at once, while its 0.2 s fade-out runs before it is
		// deactivated.
		ChangeAcceptInput(currPageRoot, false);
		var c = currPageRoot.GetComponent<CanvasGroup>();
		c.DOFade(0, 0.2f).OnComplete(() =>
		{
			currPageRoot.SetActive(false);
		});


		// The reset means the next page needs its own star pick.
		_selectedStar = "0";
		// There may be fewer arrows than pages; pages beyond the last arrow have no indicator.
		if (_currentPage < _arrows.Length)
		{
			_arrows[_currentPage].SetComplete();
		}
		_currentPage++;


		// Going past the end logs an error and shows the last page again.
		if (_currentPage >= _pages.Length)
		{
			ZENLANIX.Debug.LogError("ReviewQuestionnaireScreen.ShowNextPage: Page number too high: " + _currentPage);
			_currentPage = _pages.Length - 1;
		}

		var pg = _pages[_currentPage];
		pg._pageRoot.SetActive(true);

		var nextCanvas = pg._pageRoot.GetComponent<CanvasGroup>();
		// With alpha set to 1, From fades the page in from 0, and input is turned back on only
		// once the fade completes.
		nextCanvas.alpha = 1;
		nextCanvas.DOFade(0, 0.3f).From().OnComplete(() => {
			ChangeAcceptInput(nextCanvas.gameObject, true);
		});


		if (_currentPage < _arrows.Length)
		{
			_arrows[_currentPage].SetActive();
		}

		SetTitle(pg._titleText);
		if (pg._type == QuestionnairePageType.Finish)
		{
			Finished();
		}
	}

	private void Finished()
	{
		var log = DataPersister.instance._log;
		var data = DataPersister.instance._data;

		Brain.instance._credits.AddCredits(_giftAmount, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);
		log.lastReviewAppTime = DateTime.UtcNow;
		data.lastReviewAppVersion = AppVersion.buildDateInt;
		// A completed review sets the wait for the next build to 2 days.
		log.currentReviewAppInterval = 2;

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review)
		{
			dialog = "incentivized review",
			interaction = "finished",
			coin_source = (ulong)_giftAmount
		}, true);

		UiManager.instance.ShowRewardDialog("Review Reward", _giftAmount, false); ;
	}

	public void ReviewButtonPressed()
	{
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dialog, TrackingEventType.review)
		{
			dialog = "incentivized review",
			interaction = "rate_store"
		}, true);
		// The callback removes itself on the first return from pause and then closes the screen,
		// so the pause caused by the native rating flow triggers just one close.
		BrainForPausing.instance.AddBackFromPauseCallback(BackFromPause);
		ReviewScreen.DoNativeRateAppFlow();
	}

	private void BackFromPause()
	{
		BrainForPausing.instance.RemoveBackFromPauseCallback(BackFromPause);
		ZENLANIX.Debug.Log("ReviewScreen: Back from pause");
		CloseButton();
	}


	private void SetTitle(string title)
	{
		_titleText.text = title;
	}

	/// <summary>
	/// Only the GraphicRaycaster is toggled; a root without one keeps its input unchanged.
	/// </summary>
	private void ChangeAcceptInput(GameObject root, bool val)
	{
		var g = root.GetComponent<GraphicRaycaster>();
		if (g != null)
		{
			g.enabled = val;
		}
	}
}
