/*
 * Shows a pop-up list of tournament prize levels that scales in and out. Show activates it, asks
 * TournamentDataManager for new payouts and fills rows at once from the payouts already held. Each
 * OnPayoutsUpdated event refills the rows while the object is enabled. Rows are reused by index
 * and rebuilt only when the list gets shorter. Hide tweens the scale to zero and only then
 * deactivates the object and clears _isShown.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PrizePoolSlideout : MonoBehaviour
{
	public RectTransform _contentPanel;

	public GameObject _rowPrefab;

	public GameObject _divider;

	public RectTransform _fbButton;

	public ScrollRect _scrollArea;

	private RectTransform _rt;

	private bool _isShown;

	/// <summary>
	/// Row i shows payout level i; the list only grows in Populate and is emptied in Clear.
	/// </summary>
	private List<PrizePoolRow> _activeRows = new List<PrizePoolRow>();

	public int _maxRows = 10;

	private void OnEnable()
	{
		_rt = GetComponent<RectTransform>();
		// Removed again in OnDisable, so payout updates refill the list only while the slideout is
		// active.
		TournamentDataManager.instance.OnPayoutsUpdated += OnPayoutsUpdated;
		if (Facebook.Unity.FB.IsLoggedIn || DataPersister.instance._data.IsUnderAge())
		{
			_fbButton.gameObject.SetActive(false);
		}
	}

	private void OnPayoutsUpdated(TournamentPayoutLevel[] tournamentPayoutLevels)
	{
		Populate();
	}

	private void OnDisable()
	{
		TournamentDataManager.instance.OnPayoutsUpdated -= OnPayoutsUpdated;
	}

	public void Toggle()
	{
		if (_isShown)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	public void Show()
	{
		if (!_isShown)
		{
			// Starting from zero lets the tween below grow it to full size; activating the object
			// also runs OnEnable, which subscribes to updates.
			base.transform.localScale = Vector3.zero;
			base.gameObject.SetActive(true);
			_isShown = true;
			SendPullRequest();
			Populate();
			Scale(_rt, Vector3.one, 0.1f, Ease.InCubic);
		}
	}

	public void Hide()
	{
		Scale(_rt, Vector3.zero, 0.1f, Ease.InCubic, HideImmediate);
	}

	private void SendPullRequest()
	{
		TournamentDataManager.instance.GetPayoutForTournament();
	}

	public void OnFbButtonPressed()
	{
		if (!SlotMachine.instance._inBonusGame)
		{
			LobbyBottomBar.instance.ConnectToFB("prize pool slideout");
		}
	}

	private void Populate()
	{
		TournamentPayoutLevel[] payouts = TournamentDataManager.instance.GetPayouts();
		if (payouts == null)
		{
			return;
		}
		// A shorter payout list destroys every child of the content panel, dividers included, and
		// rebuilds from scratch.
		if (payouts.Length < _activeRows.Count)
		{
			Clear();
		}
		for (int i = 0; i < payouts.Length; i++)
		{
			TournamentPayoutLevel tournamentPayoutLevel = payouts[i];
			if (i >= _activeRows.Count)
			{
				PrizePoolRow row = UnityEngine.Object.Instantiate(_rowPrefab).GetComponent<PrizePoolRow>();
				RectTransform rowRect = row.GetComponent<RectTransform>();
				rowRect.SetParent(_contentPanel, false);
				_activeRows.Add(row);
				// A divider follows each new row except the last payout: for 3 payouts on an empty
				// list, dividers follow rows 0 and 1 only.
				if (i < payouts.Length - 1)
				{
					GameObject divider = UnityEngine.Object.Instantiate(_divider);
					divider.transform.SetParent(_contentPanel, false);
					divider.SetActive(true);
				}
			}
			PrizePoolRow prizePoolRow = _activeRows[i];
			prizePoolRow.SetData(tournamentPayoutLevel.p[0], tournamentPayoutLevel.p[1], tournamentPayoutLevel.c, tournamentPayoutLevel.x, tournamentPayoutLevel.t);
		}
	}

	private void Clear()
	{
		for (int i = _contentPanel.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(_contentPanel.GetChild(i).gameObject);
		}
		_activeRows.Clear();
	}

	public void HideImmediate()
	{
		base.gameObject.SetActive(false);
		_isShown = false;
	}

	private void Scale(RectTransform rt, Vector3 to, float animTime, Ease easeType, Action onComplete = null)
	{
		// Tweens localScale through a getter and setter; the optional onComplete runs once the
		// tween finishes.
		DOTween.To(() => rt.localScale, delegate(Vector3 x)
		{
			rt.localScale = x;
		}, to, animTime).SetEase(easeType).OnComplete(delegate
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}
}
