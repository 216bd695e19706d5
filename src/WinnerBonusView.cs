/*
 * Drives the winner-bonus HUD: level and goal labels, a bar whose width tracks coins toward the
 * goal, a spin counter, fire effects near the goal, and pop-up boxes that hide after 15 seconds.
 * WinnerBonusModel supplies every number, and SetUpProgressBarPrefab redraws everything when its
 * data loads. Spin-start and big-win-done callbacks from the slot machine update the counter and
 * animate the bar. The static flags _gotLevelUp, _gotWin and _reset pick the animation and are
 * cleared once handled. When another full-screen window opens, the normal and fire effects are
 * hidden, and they come back when it closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class WinnerBonusView : MonoBehaviour
{
	#region Constants
	
	/// <summary>
	/// These placeholders in the designed box texts are replaced with live model values each time a
	/// box opens.
	/// </summary>
	const string SPIN_TOTAL_TEXT = "$SPINTOTAL";
	const string COIN_TOTAL_TEXT = "$COINS";
	const string GOAL_TEXT = "$GOAL";
	/// <summary>
	/// Seconds a popped box stays up before Update hides it.
	/// </summary>
	const float SECONDS_TO_SHOW_BOX = 15f;

	#endregion

	public RectTransform _uiRoot;
	public TextMeshProUGUI _goalText;
	public TextMeshProUGUI _spinsText;
	public TextMeshProUGUI _levelText;
	public RectTransform _progressBarImage;
	public GameObject _progressBarSparkleVfx;
	public ParticleSystem _levelUpVfx;
	public GameObject _progressBarSparkleOnFireVfx;
	public ParticleSystem[] _fireVfx;
	public GameObject[] _normalVfx;
	
	public RectTransform _infoBox;
	public TextMeshProUGUI _infoBoxText;
	
	public RectTransform _goalMetBox;
	public TextMeshProUGUI _goalMetBoxlevelText;
	public TextMeshProUGUI _goalMetInfoText;
	
	public RectTransform _encourageSlider;
	
	public static bool _gotLevelUp;
	public static bool _gotWin;
	public static bool _gotReward;
	public static bool _reset;
	public static WinnerBonusView instance;
	
	GameObject _currentProgressBarVfx;
	
	/// <summary>
	/// Bar width at full progress, read from the designed width in Awake; the drawn width is the
	/// progress fraction times this.
	/// </summary>
	float _progressBarImageFullLength;
	
	Tween _currentProgressBarTween;
	
	bool _anyBoxShown;
	DateTime _timeBoxWasShown;
	
	string _initialInfoBoxText;
	string _initialGoalMetText;
	
	bool _fireVfxOn;
	
	/// <summary>
	/// Progress fraction at or above which fire effects turn on; 0.8 of a 1000 goal is 800 coins.
	/// </summary>
	public float _fillAmountForFireVfx = 0.8f;
	
	float _timeSinceInfoBoxShown;
	/// <summary>
	/// Starts true, so if the spin ratio is already in the nudge band at start, the first forced
	/// box waits 240 seconds; leaving the band first clears it and allows an immediate show.
	/// </summary>
	private bool _didForceShownInfoBox = true;

	#region Unity Methods
	
	void Awake() {
		instance = this;
		_uiRoot.gameObject.SetActive(false);
		_progressBarImageFullLength = _progressBarImage.sizeDelta.x;
		_currentProgressBarVfx = _progressBarSparkleVfx;
		_initialInfoBoxText = _infoBoxText.text;
		_initialGoalMetText = _goalMetInfoText.text;
		WinnerBonusModel.AddOnWinnerBonusDataLoadedCallback(SetUpProgressBarPrefab);
		FullScreenWindow._onOtherWindowOpening += OnFullScreenWindowOpen;
		FullScreenWindow._onOtherWindowClosing += OnFullScreenWindowClose;
		// If a full-screen window is already open, its open event was missed, so the effects are
		// hidden now; the window argument is unused.
		if(UiManager.instance != null && UiManager.instance._currentFullScreenWindow != null)
		{
			OnFullScreenWindowOpen(null);
		}
		var machine = SlotMachine.instance;
		if (machine != null) {
			machine.onBigWinSequenceDone += onBigWinSequenceDone;
			machine.OnSpinStart += OnSpinStart;
        }
    }
	
	void Update () {
		if (_anyBoxShown) {
			if (_timeBoxWasShown.AddSeconds(SECONDS_TO_SHOW_BOX) < System.DateTime.Now) {
				HideBoxes();
			}
		}
        else
        {
			TryForceShowInfoBox();
		}
	}

	private void TryForceShowInfoBox() {
		// Ratio of WinnerBonusSpins to the round's spin count; 34/40 = 0.85 falls in the 0.8–0.95
		// band. A zero round count gives infinity or NaN, which fails the band test.
		var goalMeter = (float)WinnerBonusModel.WinnerBonusSpins / (float)WinnerBonusModel.WinnerBonusSpinsThisRound;
		if (goalMeter > 0.8f && goalMeter < 0.95f) {
			bool canForceShowBox = false;
			if (_didForceShownInfoBox) {
				_timeSinceInfoBoxShown += Time.deltaTime;
				// Frame time builds up while in the band, so a repeat forced show needs 240
				// seconds since the info box last popped.
				if (_timeSinceInfoBoxShown > 240) {
					canForceShowBox = true;
				}
			}
			else {
				canForceShowBox = true;
			}
			if (WinnerBonusModel.WinnerBonusLevel > 5) {
				canForceShowBox = false;
			}
			if (_reset) {
				canForceShowBox = false;
			}
			if (canForceShowBox) {
				PopInfoBox(_infoBox);
				_didForceShownInfoBox = true;
			}
		}
		else {
			// Leaving the band clears the timer and the flag, so re-entering shows the box at
			// once.
			_timeSinceInfoBoxShown = 0;
			_didForceShownInfoBox = false;
		}
	}

	void OnDestroy() {
		WinnerBonusModel.RemoveOnWinnerBonusDataLoadedCallback(SetUpProgressBarPrefab);
		FullScreenWindow._onOtherWindowOpening -= OnFullScreenWindowOpen;
		FullScreenWindow._onOtherWindowClosing -= OnFullScreenWindowClose;
		
		var machine = SlotMachine.instance;
		if (machine != null) {
			machine.onBigWinSequenceDone -= onBigWinSequenceDone;
			machine.OnSpinStart -= OnSpinStart;
        }
    }

	void OnFullScreenWindowOpen(iWindow iWindow) {
        for (int i = 0; i < _normalVfx.Length; i++) {
			_normalVfx[i].SetActive(false);
		}
		// ToggleFireVfx(false) clears _fireVfxOn, and setting it back keeps the record that fire
		// was on, so closing the window restores it.
		if (_fireVfxOn) {
			ToggleFireVfx(false);
			_fireVfxOn = true;
		}
	}

	void OnFullScreenWindowClose() {
        for (int i = 0; i < _normalVfx.Length; i++)
        {
            _normalVfx[i].SetActive(true);
        }
		if (_fireVfxOn) {
			ToggleFireVfx(true);
		}
	}

	#endregion
	
	public void SetUpProgressBarPrefab() {
		_uiRoot.gameObject.SetActive(true);
		
		#region textes
		
		_levelText.text = WinnerBonusModel.WinnerBonusLevel.ToString();
		
		var goalNumber = WinnerBonusModel.WinnerBonusCurrentGoal;
		_goalText.text = "GOAL " + HelperMethods.ConvertToShortNumberNotation(goalNumber);
		
		#endregion
		
		_progressBarImage.gameObject.SetActive(true);
		
		#region Set goal meter
		
		// At max level the bar is full; otherwise coins over goal, so 750/1000 gives 0.75, below
		// the default fire threshold, and a width of 0.75 of full.
		var goalMeter = WinnerBonusModel.IsMaxLevel ? 1 : ((double) WinnerBonusModel.WinnerBonusCoins) / goalNumber;
		
		if(goalMeter <= 0.01) {
			_currentProgressBarVfx.SetActive(false);
		}
		
		if(goalMeter >= _fillAmountForFireVfx) {
			if (!_fireVfxOn) {
				ToggleFireVfx(true, _gotLevelUp);
			}
		}
		else if (_fireVfxOn) {
			ToggleFireVfx(false);
		}
		
		var fillAmount = goalMeter * _progressBarImageFullLength;
		
		// On level-up the bar snaps to zero and grows to the new fill over 0.5 s with the level-up
		// burst restarted; the goal-met box is forced open unless _gotReward is set, and then the
		// flag is consumed.
		if (_gotLevelUp) {
			//Tween
            if (!WinnerBonusModel.IsMaxLevel)
            {
                _progressBarImage.sizeDelta = new Vector2(0, _progressBarImage.sizeDelta.y);
                _currentProgressBarTween = _progressBarImage.DOSizeDelta(new Vector2((float)fillAmount, _progressBarImage.sizeDelta.y), 0.5f).OnComplete(() =>
                {
                    _currentProgressBarTween = null;
                });

				_levelUpVfx.time = 0;
                _levelUpVfx.Play();
			}
            
			if (!_gotReward) {
				PopInfoBox(_goalMetBox, true);
			}
			
			_gotLevelUp = false;
		}
        else if (_reset)
        {
            //Tween
            _currentProgressBarTween = _progressBarImage.DOSizeDelta(new Vector2(0, _progressBarImage.sizeDelta.y), 0.5f).OnComplete(() =>
            {
                 _currentProgressBarTween = null;
                //update spin text = 0/40 SPINS
                _spinsText.text = (WinnerBonusModel.WinnerBonusSpinsThisRound - WinnerBonusModel.WinnerBonusSpins) + "/" + WinnerBonusModel.WinnerBonusSpinsThisRound + " SPINS";
            });
            // On reset the bar shrinks to zero over 0.5 s and the spin text refreshes only when
            // that finishes, while the flag clears at once.
            _reset = false;
            // About 40% of resets (Random.value above 0.6) try to pop the encourage slider; if
            // another box is open, that call closes the boxes instead.
            if (UnityEngine.Random.value > 0.6f)
            {
                PopInfoBox(_encourageSlider);
            }
        }
        else
        {
            // The normal redraw sets width and text instantly; 40 spins this round with
            // WinnerBonusSpins at 34 reads "6/40 SPINS".
            _progressBarImage.sizeDelta = new Vector2((float)fillAmount, _progressBarImage.sizeDelta.y);
            //update spin text = 40/40 SPINS
            _spinsText.text = (WinnerBonusModel.WinnerBonusSpinsThisRound - WinnerBonusModel.WinnerBonusSpins) + "/" + WinnerBonusModel.WinnerBonusSpinsThisRound + " SPINS";
        }
		#endregion
	}
	
	void OnSpinStart() {
		if (WinnerBonusModel._bonusOff) {
			return;
		}
		if (_reset) {
			_spinsText.text = "0/" + WinnerBonusModel.WinnerBonusSpinsThisRound + " SPINS";
		}
		else {
			_spinsText.text = (WinnerBonusModel.WinnerBonusSpinsThisRound - WinnerBonusModel.WinnerBonusSpins) + "/" + WinnerBonusModel.WinnerBonusSpinsThisRound + " SPINS";
		}
    }
	
	void onBigWinSequenceDone() {
		if (WinnerBonusModel._bonusOff) {
			return;
		}
		// A pending reset takes the full redraw path instead of the win animation.
		if (_reset) {
			SetUpProgressBarPrefab();
			return;
		}
		if (_gotWin == false) {
			return;
		}
		
		_gotWin = false;
		var goalMeter = WinnerBonusModel.WinnerBonusCoins / WinnerBonusModel.WinnerBonusCurrentGoal;
		var fillAmount = goalMeter * _progressBarImageFullLength;
		
		#region Fire
		
		if(goalMeter >= _fillAmountForFireVfx) {
			if (!_fireVfxOn) {
				ToggleFireVfx(true, true);
			}
		}
		else if (_fireVfxOn) {
			ToggleFireVfx(false);
		}
		
		#endregion
		
		_currentProgressBarVfx.SetActive(true);
		
		// The tween is killed without completing, so the new one starts from the bar's current
		// width.
		if (_currentProgressBarTween != null) {
			_currentProgressBarTween.Kill(false);
		}

		//Tween
		if (_gotLevelUp) {
			_currentProgressBarTween = _progressBarImage.DOSizeDelta(new Vector2(_progressBarImageFullLength, _progressBarImage.sizeDelta.y), 0.3f).OnComplete(() =>
			{
				_currentProgressBarTween = null;
				SetUpProgressBarPrefab();
			});
		}
		
		else {
			_currentProgressBarTween = _progressBarImage.DOSizeDelta(new Vector2((float)fillAmount, _progressBarImage.sizeDelta.y), 0.5f).OnComplete(() =>
			{
				_currentProgressBarTween = null;
			});
		}
	}
	
	public void PopInfoBoxOnClick() {
		PopInfoBox(_infoBox);
	}
	
	/// <summary>
	/// Without forceShow this toggles: if the info or goal-met box is visible, every box is hidden
	/// and nothing opens. The encourage slider is not checked here.
	/// </summary>
	public void PopInfoBox(RectTransform box, bool forceShow = false) {
		if (!forceShow)
        {
            if (_infoBox.gameObject.activeSelf || _goalMetBox.gameObject.activeInHierarchy)
            {
				HideBoxes();
				return;
			}
		}
		if (box == null)
		{
			return;
		}
		box.gameObject.SetActive(true);
		// A forced show resets the scale and kills pending "box" tweens without completing them,
		// so a running hide cannot deactivate the box afterwards.
		if (forceShow) {
			box.localScale = Vector3.one;
			DOTween.Kill("box", false);
		}
        box.DOScale(0.01f, 0.3f).From().SetId("box");
		
		if (box == _infoBox) {
			// Opening the info box, by click or by force, also restarts the forced-show timer.
			_timeSinceInfoBoxShown = 0;
			_infoBoxText.text = _initialInfoBoxText.Replace(SPIN_TOTAL_TEXT, WinnerBonusModel.WinnerBonusSpinsThisRound.ToString());
			_infoBoxText.text = _infoBoxText.text.Replace(COIN_TOTAL_TEXT, HelperMethods.ConvertToShortNumberNotation(WinnerBonusModel.WinnerBonusCoins));
			_infoBoxText.text = _infoBoxText.text.Replace(GOAL_TEXT, HelperMethods.ConvertToShortNumberNotation(WinnerBonusModel.WinnerBonusCurrentGoal));
		}
		else if (box == _goalMetBox) {
			_goalMetBoxlevelText.text = (WinnerBonusModel.WinnerBonusLevel - 1).ToString();
			_goalMetInfoText.text = _initialGoalMetText.Replace(SPIN_TOTAL_TEXT, WinnerBonusModel.WinnerBonusSpinsThisRound.ToString());
		}
		
		_timeBoxWasShown = System.DateTime.Now;
		_anyBoxShown = true;
	}
	
	public void HideInfoBox(RectTransform box) {
        // After shrinking, the box is deactivated and its scale set back to one, so the next pop's
        // From() grows it to full size.
        box.DOScale(0.01f, 0.3f).OnComplete(() =>
        {
            box.gameObject.SetActive(false);
            box.localScale = Vector3.one;
        }).SetId("box");
		_anyBoxShown = false;
	}
	
	public void HideBoxes() {
		if (_goalMetBox.gameObject.activeInHierarchy) {
			HideInfoBox(_goalMetBox);
		}
		if (_infoBox.gameObject.activeInHierarchy) {
			HideInfoBox(_infoBox);
		}
        if (_encourageSlider != null && _encourageSlider.gameObject.activeInHierarchy) {
			HideInfoBox(_encourageSlider);
		}
    }
	
	public void HideWinnerBonus() {
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// When a fire sparkle is assigned, this swaps _currentProgressBarVfx between the normal and
	/// fire sparkle and turns the new one on only if the old one was showing, so a hidden sparkle
	/// stays hidden. Fire particles emit and play when on and stop emitting when off; the sound
	/// plays only when requested.
	/// </summary>
	public void ToggleFireVfx(bool status, bool playSoundEffect = false) {
		if (status) {
			if (_progressBarSparkleOnFireVfx != null) {
				if (_currentProgressBarVfx.activeSelf) {
					_progressBarSparkleOnFireVfx.SetActive(true);
				}
				_progressBarSparkleVfx.SetActive(false);
				_currentProgressBarVfx = _progressBarSparkleOnFireVfx;
			}
			// add VFX when fire comes in
			if (_fireVfx != null && _fireVfx.Length > 0) {
				for (int i = 0, length = _fireVfx.Length; i < length; i++) {
					_fireVfx[i].enableEmission = true;
					_fireVfx[i].Play();
				}
			}
			_fireVfxOn = true;
			
			if (playSoundEffect) {
				AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._winnerBonusOnFireSound);
			}
		}
		else {
			if (_progressBarSparkleOnFireVfx != null) {
				if (_currentProgressBarVfx.activeSelf) {
					_progressBarSparkleVfx.SetActive(true);
				}
				_progressBarSparkleOnFireVfx.SetActive(false);
				_currentProgressBarVfx = _progressBarSparkleVfx;
			}
			if (_fireVfx != null && _fireVfx.Length > 0) {
				for (int i = 0, length = _fireVfx.Length; i < length; i++) {
					_fireVfx[i].enableEmission = false;
				}
			}
			_fireVfxOn = false;
		}
	}
}
