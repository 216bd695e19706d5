/*
 * Full-screen window that counts a credit reward up on screen, then pays it out when dismissed.
 * Awake reads the amount and the start and end levels from WinnerBonusModel; when
 * _useWinnerBonusData is off it starts at zero, so Fill must supply the amount before BeforeShow.
 * BeforeShow plays the win sound, tweens the shown number toward the total for the sound's length
 * and spawns a coin fountain. Hide ends the count, fades the sound, credits the player, sends a
 * coin spew toward the balance, removes the fountain and notifies listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class WinnerBonusRewardScreen : FullScreenWindow {
	
	public System.Action<WinnerBonusRewardScreen> OnShow;
	public System.Action<WinnerBonusRewardScreen> OnHide;
	
	public TextMeshProUGUI _coinAmountText;
	public TextMeshProUGUI _oldLevelText;
	public TextMeshProUGUI _newLevelText;
	
	public Transform _collectButtonTransform;
	
	private double _totalCredits;
	double _currentTextAmount;
	Tween _countUpTween;

	AudioSource _winTune;
	GameObject _coinRain;
	public bool _useWinnerBonusData = true;
	
	public override void Awake() {
		base.Awake();
		if (_useWinnerBonusData) {
			_oldLevelText.text = WinnerBonusModel.WinnerBonusStartLevel.ToString();
			_newLevelText.text = WinnerBonusModel.WinnerBonusLevel.ToString();
			_totalCredits = WinnerBonusModel.CalculateReward();
		}
		else {
			_totalCredits = 0;
		}
		_coinAmountText.text = "0";
		_currentTextAmount = 0;
		DoneLoading();
	}

	public void Fill(double totalCredits) {
		_totalCredits = totalCredits;
	}
	
	protected override void BeforeShow() {
		base.BeforeShow();
		
		if (OnShow != null) {
			OnShow(this);
		}

		// The count-up lasts 1 s with no win sound, 2 s if the sound has no clip, and otherwise
		// the clip length, so a 3.5 s clip gives a 3.5 s count.
		var countUpTime = 1f;
		var winSound = AudioPlayer.instance._globalAudio._bigWinSound;
		if (winSound != null) {
			countUpTime = 2f;
			if (winSound._audioClip != null) {
				countUpTime = winSound._audioClip.length;
				AudioPlayer.instance.PlaySoundEffect(winSound, sourceCb: aSrc => { 
					_winTune = aSrc;
				},
				finishCb: a => {
					_winTune = null;
				}, almostFinishCb: a => {
					// The coin accent plays near the end only while the tune is still tracked and
					// _isLights is set.
					if (_winTune != null) {
						if (GameSettings.instance._isLights) {
							AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd);
						}
					}
				});
			}
		}
		_countUpTween = DOTween.To(()=> _currentTextAmount, x=> _currentTextAmount = x, _totalCredits, countUpTime).OnUpdate(OnTextUpdate);
		ShowCoinFountain();
	}

	void OnTextUpdate() {
		_coinAmountText.text = _currentTextAmount.ToString("N0");
	}
	
	public override void Hide() {
		if (Advance()) {
			return;
		}
		
		// Completing the tween jumps the shown amount to the total if Hide comes mid-count.
		_countUpTween.Kill(true);
		if (_winTune != null) {
			AudioPlayer.instance.FadeAudioSource(_winTune, 0.1f, 0,0,false,true,false);
		}
		if (_useWinnerBonusData) {
			WinnerBonusModel.GiveRewardAndReset(_totalCredits);
		}
		else {
			Brain.instance._credits.AddCredits(_totalCredits, false, CreditBalanceModel.Giver.SlotMachineWin);
		}
		SpewManager.instance.SpewCoinsLoop(1f, _collectButtonTransform, Vector3.zero, CreditBalance.instanceTotalCredits, Vector3.zero, _totalCredits);
		HideCoinFountain();
		if (OnHide != null) {
			OnHide(this);
		}
		base.Hide();
	}

	private void ShowCoinFountain() {
		var fountainPrefab = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;
		if (fountainPrefab != null) {
			_coinRain = Instantiate(fountainPrefab);
			_coinRain.transform.position = new Vector3(transform.position.x, 0, 0);
		}
	}

	private void HideCoinFountain() {
		if (_coinRain != null) {
			Destroy(_coinRain);
		}
	}
}
