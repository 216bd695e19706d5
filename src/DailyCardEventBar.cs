/*
 * Shows a slide-in bar in the lobby top bar for the tracked daily card quest, with its progress
 * percentage and the total cards it rewards. Awake parents the bar under LobbyTopBar and
 * subscribes to quest, slot machine and tournament events, and OnDestroy removes the same
 * handlers. Quest updates set the shared _quest and show or hide the bar. Free spins and
 * tournaments hide it. A tooltip toggles with a scale tween, refreshes every frame while open and
 * closes itself after _toolTipWaitTime.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class DailyCardEventBar : MonoBehaviour 
{
	/// <summary>
	/// Token inside _spinsLeftText that UpdateToolTipText swaps for the computed spin count.
	/// </summary>
	const string SPINS_LEFT = "%NUMSPINS%";
	
	[Header("UI")]
	public TextBoxProxy _statusText;
	public TextBoxProxy _rewardText;
	/// <summary>
	/// Added to the resting anchored position to get the off-screen point the bar slides from and
	/// back to.
	/// </summary>
	public Vector2 _offScreenPosOffset;
	public ProgressBarControl _progressBar;
	[Header("Tool tip")]
	public Transform _toolTipRoot;
	public TextBoxProxy _timerText;
	public TextBoxProxy _spinsLeft;
	public string _spinsLeftText;
	public float _toolTipShowTime;
	public float _toolTipWaitTime;
	

	public static DailyCardEventBar instance;
	
	Quest	_quest;
	bool 	_showing;
	
	RectTransform _rt;
	Vector2 _originalPos;

	bool	_toolTipShowing;
	float	_toolTipHideTime;


	/// <summary>
	/// Records the resting position before any tween moves the bar, and needs the LobbyTopBar,
	/// SlotMachine and TournamentDataManager instances to exist already.
	/// </summary>
	void Awake()
	{
		instance = this;
		gameObject.SetActive(false);

		_rt = GetComponent<RectTransform>();
		_originalPos = _rt.anchoredPosition;
		_rt.SetParent(LobbyTopBar.instance.transform);

		// The tooltip starts at near-zero scale, so the first ShowToolTip grows it to full size.
		_toolTipRoot.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		_toolTipRoot.gameObject.SetActive(false);
		
		DailyChallengeManager.OnDailyCardQuestUpdated += OnDailyCardQuestUpdated;		
		SlotMachine.instance.OnUnloadUi += OnUnloadSlotMachineUi;
		SlotMachine.instance.OnStartFreeSpins += OnFreeSpinStart;
		SlotMachine.instance.OnAfterFreeSpinsSummary += OnFreeSpinEnd;

		TournamentDataManager.instance.TournamentStarted += DisableBar;
	}

    void OnDestroy()
    {
		DailyChallengeManager.OnDailyCardQuestUpdated -= OnDailyCardQuestUpdated;
		SlotMachine.instance.OnUnloadUi -= OnUnloadSlotMachineUi;
		SlotMachine.instance.OnStartFreeSpins -= OnFreeSpinStart;
		SlotMachine.instance.OnAfterFreeSpinsSummary -= OnFreeSpinEnd;
		TournamentDataManager.instance.TournamentStarted -= DisableBar;
	}

	/// <summary>
	/// While the tooltip is open, its timer and spin count refresh each frame until
	/// _toolTipHideTime passes.
	/// </summary>
	void Update()
	{
		if (_toolTipShowing)
		{
			UpdateToolTipText();

			if (Time.time > _toolTipHideTime)
				HideToolTip();
		}
	}
		
	void OnFreeSpinStart(int freeSpins)
	{
		Hide(false);
	}

	/// <summary>
	/// Reappears only if a quest is still tracked, so a bar cleared by DisableBar stays hidden.
	/// </summary>
	void OnFreeSpinEnd(double winnings)
	{
		if (_quest != null)
			Show();
	}
	
	/// <summary>
	/// Clearing _quest stops later free-spin endings from reopening the bar, and the bar is hidden
	/// without animation.
	/// </summary>
	void DisableBar(Tournament tournament)
	{
		_quest = null;
		Hide(true);
	}	

	void OnUnloadSlotMachineUi(UiManagerSlotMachine ui)
	{
		Destroy(this.gameObject);
	}
		
	/// <summary>
	/// Snaps to the off-screen position, then tweens back to rest over 0.5 seconds.
	/// </summary>
	public void Show()
	{
		_showing = true;
		_rt.anchoredPosition = _originalPos + _offScreenPosOffset;
		_rt.DOAnchorPos(_originalPos, 0.5f);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// The animated path also closes the tooltip and deactivates the object only after the 0.5
	/// second slide finishes.
	/// </summary>
	void Hide(bool immediate = false)
	{
		_showing = false;
		if (immediate)
			gameObject.SetActive(false);
		else
		{   	
			HideToolTip();
			_rt.DOAnchorPos(_originalPos + _offScreenPosOffset, 0.5f).OnComplete(()=>{
				gameObject.SetActive(false);
			});
		}
	}
		

	/// <summary>
	/// A different quest recomputes the reward text, and the same quest only refreshes progress.
	/// Null hides the bar.
	/// </summary>
	void OnDailyCardQuestUpdated(Quest quest)
	{
		if (SlotMachine.instance._inFreeSpinModeOrWonFreeSpins)//Prevent from showing up during freespins
			return;

		// force show / hide if switching to / from a valid quest
		if (_quest != quest)
		{
			_quest = quest;

			if (_quest == null)
			{
				Hide();
				return;
			}
			else
			{
				// Each '|' entry begins with a card count before its first '-', so "2-x|3-y" gives
				// 5.
				string[]  algoData = _quest._extraData.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
				int totalCards = 0;
				foreach (string rewardString in algoData)
				{
					string[] rewardData = rewardString.Split('-');
					totalCards += int.Parse(rewardData[0]);
				}

				_rewardText.text = totalCards.ToString();
			}
		}
		else if (_quest == null)
			return;

		// display the new status
		if (!_showing)
		{
			Show();
		}

		_progressBar.SetValue ((float)_quest.GetProgressPercent(false), false, 0f);
		UpdateStatusText();
	}

	void UpdateStatusText()
	{
		// Progress is treated as a fraction, so 0.456 shows as "45.6%".
		_statusText.text = string.Format("{0:N1}%", _quest.GetProgressPercent(false) * 100.0);

	}

	/// <summary>
	/// Works as a toggle, so a second call hides the tooltip. The auto-hide deadline is now plus
	/// _toolTipWaitTime.
	/// </summary>
	public void ShowToolTip()
	{
		if (_toolTipShowing)
		{
			HideToolTip();
			return;
		}

		UpdateToolTipText();

		_toolTipRoot.gameObject.SetActive(true);
		_toolTipRoot.DOScale(Vector3.one, _toolTipShowTime);
		_toolTipShowing = true;	
		_toolTipHideTime = Time.time + _toolTipWaitTime;
	}	

	public void HideToolTip()
	{
		if (!_toolTipShowing)
			return;

		_toolTipRoot.DOScale(new Vector3(0.001f, 0.001f, 0.001f), _toolTipShowTime).OnComplete(()=>{
			_toolTipRoot.gameObject.SetActive(false);
		});
		// Cleared at once, so Update stops refreshing while the shrink tween runs.
		_toolTipShowing = false;
	}	

	void UpdateToolTipText()
	{
		TimeSpan timeLeftTS = DailyChallengeManager.GetResetTimeLeft();
		// Hours leaves out whole days. A space is shown once the reset time has passed.
		_timerText.text =  timeLeftTS.TotalSeconds > 0 ? string.Format("{0}h {1}m", timeLeftTS.Hours, timeLeftTS.Minutes) : " ";
		// The remaining quantity is divided by the current bet and rounded up.
		double spinsLeft = System.Math.Ceiling((_quest._quantity - _quest._progress) / SlotMachine.instance._model._currentBetAmount);
		_spinsLeft.text = _spinsLeftText.Replace(SPINS_LEFT, spinsLeft.ToString("N0"));
	}	
}
