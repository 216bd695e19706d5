/*
 * Shows a player's final tournament result in a window. After the window appears, a coroutine
 * waits briefly and then either uses a score already handed in through SetData or polls
 * TournamentDataManager until a final score arrives. Initialize then fills the texts, rank, avatar
 * and theme icon. The static _data is shared by Initialize, the claim coroutine, tracking and the
 * ranking button, so it must be set before any of them run. _canHide keeps the window open until
 * Initialize runs or the wait times out. Claiming credits the coin gift and asks the window to
 * hide, and hiding sends tracking and resumes auto-spin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class TournamentResultsScreenFCE : WindowV2
{
	public static TournamentResultsScreenFCE instance = null;

	public RawImage _fbImage;

	public TextBoxProxy _playerName;
	public TextBoxProxy _coinWinnings;
	public TextBoxProxy _coinWinningsDescription;
	public TextBoxProxy _pointsText;
	public TextBoxProxy _trophies;

	public string _pointsTextPrefix;

	public TextBoxProxy _rankText;
	public TextBoxProxy _debugText;

	public TreasurePrizeAnimator _coinAnimator;
	public TreasurePrizeAnimator _expAnimator;

	public GameObject _calculatingResultsText;
	public GameObject _highRankText;
	public GameObject _checkLaterText;
	public Transform _coinTransform;
	public Transform _xpTransform;

	public GameObject _dataLoadedSection;
	public GameObject _dataLoadingSection;

	public TextBoxProxy _continueButtonText;
	public TextBoxProxy _rankingButtonText;

	public GameObject _closeButton;//used if the data has not loaded

	public bool _useInternalThemeIcon;
	public RawImage _themeImage;
	public TextBoxProxy _themeName;

	public Image _guestImage;

	/// <summary>
	/// Static, so a score passed to SetData outlives the instance; nothing here clears it, so a
	/// later show reuses the last score unless SetData is called again.
	/// </summary>
	static TournamentUserScore _data = null;
	public bool _coinsSpewing = false;
	public bool _xpSpewing = false;

	/// <summary>
	/// Stops ClaimRewards from starting a second claim; it is set back to true on each show and
	/// when the claim finds no data.
	/// </summary>
	bool _buttonsActive = true;

	FreeGifts _coinGift;

	/// <summary>
	/// Cleared on show and set by Initialize or by the wait timing out, so the window can't be
	/// dismissed while results are still loading.
	/// </summary>
	bool _canHide = false;

	/// <summary>
	/// Hiding needs both this window's flag and whatever the base window requires.
	/// </summary>
	protected override bool CanHide()
	{
		return _canHide && base.CanHide();
	}

	/// <summary>
	/// Resets to the loading state before the window appears: loading section visible, results and
	/// close button hidden, countdown invisible until SetDataCor fades it in.
	/// </summary>
	protected override void OnBeforeShow()
	{
		instance = this;
		_canHide = false;
		_debugText.gameObject.SetActive(false);
		_dataLoadedSection.gameObject.SetActive(false);
		_dataLoadingSection.gameObject.SetActive(true);
		if (_closeButton != null) {
			_closeButton.gameObject.SetActive(false);
		}
		_buttonsActive = true;
		_waitingForResults.alpha = 0;
	}

	protected override void OnAfterShow()
	{
		// Cleared again in OnBeforeHide.
		TournamentDataManager._showingResults = true;
		StartCoroutine(SetDataCor());
	}
	
	public void SetData(TournamentUserScore data)
	{
		_data = data;
	}

	public CanvasGroup _dataLoadingCg;
	public CanvasGroup _waitingForResults;
	public TextBoxProxy _waitingForResultsText;

	public void Initialize()
	{
		// Set before the null check so the window can be closed even when there is nothing to
		// show.
		_canHide = true;
		if (_data == null) {
			ZENLANIX.Debug.LogError("BIG PROBLEM! DATA IS NULL!");
			return;
		}
		// A non-final score only shows the close button and the check-later message; the results
		// section stays hidden.
		if (!_data.final) {
			if (_closeButton != null) {
				_closeButton.gameObject.SetActive(true);
			}
			if (_checkLaterText != null) {
				_checkLaterText.gameObject.SetActive(true);
				_calculatingResultsText.gameObject.SetActive(false);
			}
		} else {
			if (_closeButton != null) {
				_closeButton.gameObject.SetActive(false);
			}

			// Starts the results section 500 units below its rest position and slides it up over
			// 0.3 s after a 0.15 s delay, while the loading section fades out.
			RectTransform rt = _dataLoadedSection.GetComponent<RectTransform>();
			rt.anchoredPosition = new Vector2(0, -500);

			_dataLoadingCg.DOFade(0, 0.3f);
			rt.DOAnchorPosY(0, 0.3f).SetDelay(0.15f);

			_dataLoadedSection.gameObject.SetActive(true);

			SetThemeIcon();

			_coinWinnings.text = _data.coinPrize.ToString("N0");
			if (_coinWinningsDescription != null) {
				_coinWinningsDescription.text = (_data.coinPrize > 0) ? ("COINS WON!") : ("NO COINS WON");
			}
			// With neither coins nor XP won, the buttons are relabelled, since there is nothing to
			// collect.
			if (_data.coinPrize == 0 && _data.xpPrize == 0) {
				_continueButtonText.text = "Close Dialog";
				_rankingButtonText.text = "See Results";
			}
			if (_trophies != null) {
				_trophies.text = _data.trophies.ToString("N0");
				// A trophy count of zero or less hides the label entirely.
				if (_data.trophies <= 0) {
					_trophies.gameObject.SetActive(false);
				}
			}

			_playerName.text = TournamentDataManagerModel.GetGuestName(DataPersister.instance._data.guid);
			if (_pointsText != null) {
				_pointsText.text = _data.score.ToString("N0");
			}
			// Rank is zero-based, so rank 0 shows as "#1".
			_rankText.text = string.Format("#{0}", _data.rank + 1);

			string id = DataPersister.instance._FacebookUserId;
			// With a Facebook id, the profile picture is downloaded and the first name replaces
			// the guest name set just above; otherwise a guest sprite is shown, and it is hidden
			// if the sprite is null.
			if (!(string.IsNullOrEmpty(id))) {
				_guestImage.gameObject.SetActive(false);
				_fbImage.gameObject.SetActive(true);
				FCQuadSpriteDownload fbDownload = _fbImage.GetComponent<FCQuadSpriteDownload>();
				// The downloader component is added once and reused on later shows.
				if (fbDownload == null) {
					fbDownload = _fbImage.gameObject.AddComponent<FCQuadSpriteDownload>();
					fbDownload._image = _fbImage;
				}
				fbDownload.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(id, true), null, null);
				_playerName.text = DataPersister.instance._FirstName;
			} else {
				_guestImage.sprite = TournamentDataManager.instance.GetGuestSprite(_data.guid);
				_guestImage.gameObject.SetActive(_guestImage.sprite != null);
				_fbImage.gameObject.SetActive(false);
			}
		}
	}

	void SetThemeIcon()
	{
		// Internal mode loads a local sprite and falls back to the machine id as text when there
		// is no sprite or no image to put it on.
		if (_useInternalThemeIcon) {
			bool showName = false;
			bool showIcon = false;

			Sprite themeIcon = ResourcesHelper.LoadUnlockTitle(_data.machine);
			if (themeIcon != null) {
				showIcon = true;
			} else {
				showName = true;
				showIcon = false;
			}

			if (_themeImage != null) {
				if (showIcon) {
					_themeImage.texture = themeIcon.texture;
					_themeImage.color = Color.white;
				} else {
					_themeImage.color = new Color(0, 0, 0, 0);
				}
			} else {
				showName = true;
			}

			if (_themeName != null) {
				if (showName) {
					_themeName.gameObject.SetActive(true);
					_themeName.text = _data.machine;
				} else {
					_themeName.gameObject.SetActive(false);
					_themeName.text = string.Empty;
				}
			}
		} else {
			// Download mode fetches the theme icon to disk cache and names the theme with
			// displayName, or with the theme config's name when displayName is empty.
			FCQuadSpriteDownload icon = _themeImage.GetComponent<FCQuadSpriteDownload>();
			if (icon == null) {
				icon = _themeImage.gameObject.AddComponent<FCQuadSpriteDownload>();
				icon._image = _themeImage;
			}

			if (!(string.IsNullOrEmpty(_data.machine))) {
				icon.DownloadAndReplaceInternalTextureCacheToDisk(
					TournamentDataManagerModel.IconFilenameForTheme(_data.machine),
					DownloadRequestSource.TournamentsResults,
					null
				);
				_themeName.text = (string.IsNullOrEmpty(_data.displayName)) ? SlotMachineThemeConfig.GetThemeNameFromId(_data.machine) : _data.displayName;
			} else {
				ZENLANIX.Debug.LogError("TournamentResultsScreenFCE Error: _data.machine is null");
			}
		}
	}

	/// <summary>
	/// Waits 1.5 s first; if _data was already set, it initializes at once. Otherwise it shows a
	/// countdown and checks every frame until the manager exists, is not awaiting a response and
	/// has a final score.
	/// </summary>
	IEnumerator SetDataCor()
	{
		yield return new WaitForSeconds(1.5f);

		if (_data != null) {
			Initialize();
			yield break;
		}

		_waitingForResultsText.text = TournamentDataManager.NUM_SECONDS_WAIT_FOR_DATA + "s";
		_waitingForResults.DOFade(1, 0.3f);

		var startTime = System.DateTime.Now;
		
		bool changedText = false;
		
		while (TournamentDataManager.instance == null || TournamentDataManager.instance._awaitingFinalResponse || TournamentDataManager.instance._finalUserScore == null) {
			yield return 1;
			
			if (_waitingForResultsText != null) {
				// The cast truncates: with a wait of 10 s and 3.7 s elapsed, this gives 10 - 3 = 7
				// and shows "7s"; negative values are skipped, so the label stops at "0s".
				int timeLeft = TournamentDataManager.NUM_SECONDS_WAIT_FOR_DATA - (int)(System.DateTime.Now - startTime).TotalSeconds;
				if (timeLeft >= 0) {
					_waitingForResultsText.text = timeLeft + "s";
				}
			}

			// Runs once when the wait expires, showing the check-later text and the close button
			// and allowing the window to hide; polling still goes on afterwards.
			if (!changedText && startTime.AddSeconds(TournamentDataManager.NUM_SECONDS_WAIT_FOR_DATA) < System.DateTime.Now) {
				
				if (_checkLaterText != null) {
					_checkLaterText.gameObject.SetActive(false);
					_calculatingResultsText.gameObject.SetActive(false);
					_checkLaterText.SetActive(true);
				}

				_canHide = true;

				changedText = true;
				
				if (_closeButton != null) {
					_closeButton.gameObject.SetActive(true);
				}
			}
		}

		SetData(TournamentDataManager.instance._finalUserScore);
		Initialize();
	}

	public void ClaimRewards()
	{
		if (_buttonsActive) {
			_buttonsActive = false;
			StartCoroutine(ClaimRewardsCor());
		}
	}

	IEnumerator ClaimRewardsCor()
	{
		ZENLANIX.Debug.Log("TournamentResultsScreen.ClaimRewardsCor: start");
		if (_data == null) {
			ZENLANIX.Debug.LogWarning("TournamentResultsScreen.ClaimRewardsCor: error, _data is null");
			_buttonsActive = true;
			yield break;
		}


		// The tournament is removed from the checking list before any crediting, so it is removed
		// even when no gift is found.
		TournamentDataManager.instance.RemoveTournamentFromCheckingList(_data.key, _data.final);

		// A non-empty gifts string is parsed and its first free gift used; otherwise giftList is
		// searched for prizeId 1001, and if several match the last one is kept.
		if (string.IsNullOrEmpty(_data.gifts)) {
			if (_data.giftList != null && _data.giftList.Count > 0) {
				for (int i = 0; i < _data.giftList.Count; ++i) {
					if (_data.giftList[i].prizeId == 1001) {
						_coinGift = _data.giftList[i];
					}
				}
			} else {
				ZENLANIX.Debug.Log("TournamentResultsScreen: No gifts in list!");
			}
		} else {
			FreeGiftResponse gifts = _data.ParseGifts();
			_coinGift = gifts.freeGifts[0];
		}

		if (_coinGift != null) {
			// A claimable gift is always marked complete, but coins are only added when coinPrize
			// is positive.
			if (FreeGiftManager.instance.IsGiftClaimable(_coinGift, true)) {
				if (_data.coinPrize > 0) {
					Brain.instance._credits.AddCredits((ulong)_coinGift.quantity, true, CreditBalanceModel.Giver.Other, 0, false);
				}
				_coinGift.ClaimGiftComplete(true, true);
			}
			else {
				ZENLANIX.Debug.LogError("GIFTS ARE NOT CLAIMABLE!");
			}
		}

		// The window is asked to hide whether or not anything was credited.
		TryHide(false);
	}

	void SendTracking()
	{
		if (_data == null) {
			return;
		}

		// Builds a play event from the shared score; rank and score are cast to unsigned for the
		// event fields.
		TrackingEvent trackingEvent = new TrackingEvent(TrackingEventCategory.play, TrackingEventType.tournament);
		trackingEvent.tournament = TournamentDataManager.GetTournamentTypeForKey(_data.key);
		trackingEvent.tournament_key = _data.key;
		trackingEvent.coin_source = _data.coinPrize;
		trackingEvent.exp_source = _data.xpPrize;
		trackingEvent.tournament_rank = (ulong)_data.rank;
		trackingEvent.machine = _data.machine;
		trackingEvent.tournament_score = (ulong)_data.score;

		TrackingEngine.UploadEvent(trackingEvent, true);
	}

	public void ShowRankingScreen()
	{
		TournamentDataManager.instance.ShowRankingScreen(_data.key, true, (int)_data.rank);
	}

	protected override void OnBeforeHide()
	{
		// Tracking goes out on every hide that has data, whether or not rewards were claimed.
		if (_data != null) {
			SendTracking();
		}

		TournamentDataManager._showingResults = false;

		if (SlotMachine.instance._isAutoSpinning) {
			// Runs on the slot machine's behaviour, so the retry loop doesn't depend on this
			// window staying active.
			SlotMachine.instance.StartCoroutine(SpinAgain());
		}
	}

	/// <summary>
	/// Every 0.25 s, while auto-spin is on and the machine is idle, it asks for another spin; it
	/// stops as soon as either condition fails.
	/// </summary>
	static IEnumerator SpinAgain()
	{
		yield return new WaitForSeconds(0.25f);
		while (SlotMachine.instance._isAutoSpinning && SlotMachine.instance._state == SlotMachine.State.Idle) {
			SlotMachine.instance.TrySpinAgain();
			yield return new WaitForSeconds(0.25f);
		}
	}
}
