using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BonusWheel))]
public class BonusWheelGameController : MonoBehaviour
{

	public Vector3 _offScreenPos;
	public float _slideAnimTime;
	public float _fadeAnimTime;
	public Ease _slideEaseIn;
	public Ease _slideEaseOut;
	public float _screenHoldTime;
	public float _longerScreenHoldTime;
	public float _prizeAnimateTime;
	public float _delayBetweenPrizeAnimateTime;
	public string _layerToMoveJackpot;

	public Button _screenButton;
	public CanvasGroup _canvasGroup;

	public TextMeshProUGUI _spinsWon;
	public TextMeshProUGUI _lastBetAmount;
	public TextMeshProUGUI _coinsWon;
	public TextMeshProUGUI _spinsRemaining;
	public TextMeshProUGUI _spinLabel;
	public TextMeshProUGUI _remainingLabel;
	public TextMeshProUGUI _bonusTextRoot;
	
	//jackpot Chance Texts
	public GameObject _jackpotChanceOnText;
	public GameObject _jackpotChanceOffText;

	public Transform _spinsWonRoot;
	public Transform _jackpotInfoRoot;
	public Transform _multiplyByBetRoot;
	public Transform _coinsWonRoot;
	public GameObject _coinsWonVfx;
	public Transform _spinsRemainingRoot;
	public GameObject _startEffectParticlesParent;
	
	public ParticleSystem[] _startEffectParticles;
	
	public FCSoundClip[] _wheelSpinsWon;
	public FCSoundClip[] _wheelSpinsRemaining;

	public CreditBalance _tabletCreditBalance;
	public CreditBalance _phoneCreditBalance;
	private CreditBalance _currentCreditBalance;

	private BonusWheel _bonusWheel;
	private bool _advance;

	private double _lastWinAmount;
	private double _finalWinAmount;

	private Vector3 _startPosSpins;
	private Vector3 _startPosJackpot;
	private Vector3 _startPosMultiply;
	private Vector3 _startPosCoins;
	private Vector3 _startPosRemaining;

	private Tweener _tweener;
	private Tweener _bonusTextTweener;

	public static bool _blockingEndOfBonusGame;

	#region Unity

	private void Start()
	{
		_advance = false;
		// Stays true for the whole round and is cleared only as the last step of SpinTextsCor,
		// after Hide.
		_blockingEndOfBonusGame = true;
		// Stays below zero until the wheel reports all spins complete, even when they won nothing.
		_finalWinAmount = -1;

		// The spin numbers will be much larger than the other numbers, so they need to start off screen to the left.
		// Record all the locations so that the tweens back in the centre later.
		_startPosSpins = _spinsWonRoot.position;
		_startPosJackpot = _jackpotInfoRoot.position;
		_startPosMultiply = _multiplyByBetRoot.position;
		_startPosCoins = _coinsWonRoot.position;
		_startPosRemaining = _spinsRemainingRoot.position;

		_bonusWheel = GetComponent<BonusWheel>();

		// Both wheel events feed the same _advance flag the coroutines wait on, and they are
		// removed again in OnDestroy.
		_bonusWheel.OnSingleSpinComplete += BonusWheelOnOnSingleSpinComplete;
		_bonusWheel.OnAllSpinsComplete += BonusWheelOnOnAllSpinsComplete;

		// Put these things in front of any other things that might be in the way.
		SlotMachine.instance._uiManagerSlotMachine.ChangeUiFrontLayer(_layerToMoveJackpot);
		UiManagerLights.instance.ToggleDimmedJackpotImage(false);

		// Find the credit balance that is active for this resolution of the game.
		_currentCreditBalance = Brain._widescreen ? _phoneCreditBalance : _tabletCreditBalance;

		// Start up the coroutine that will control the whole thing.
		StartCoroutine(PlayAnimations());

		// Make screen touches and spacebar do the same thing. This is deactivated when it's waiting for the wheel.
		_screenButton.gameObject.SetActive(false);
		UiManager.instance._escapeKeyOverrideCb += SkipToSpin;
	}

	private void Hide()
	{
		UiManager.instance._escapeKeyOverrideCb -= SkipToSpin;
		SlotMachine.instance._uiManagerSlotMachine.ResetUiFrontLayer();
		UiManagerLights.instance.ToggleDimmedJackpotImage(true);
		_bonusWheel.Hide();
	}

	private void SkipToSpin()
	{
		// Kill all tweens
		if (_tweener != null)
		{
			// Kill(true) completes each tween before killing it, so OnComplete callbacks such as
			// Advance still run; _advance is cleared below before restarting.
			_tweener.Kill(true);
		}
		
		if(_bonusTextTweener != null)
		{
			_bonusTextTweener.Kill(true);
			_bonusTextRoot.gameObject.SetActive(false);
			_startEffectParticlesParent.SetActive(false);
		}

		Fade(false);

		if (!_bonusWheel._multipliersSet)
		{
			// The bet is turned into a double and then a float here, as SkipPrizeMultiplierTweens
			// takes a float.
			_bonusWheel.SkipPrizeMultiplierTweens((float) (double) SlotMachine.instance._model._lastBetAmount);
		}

		if (!_bonusWheel._shown)
		{
			_bonusWheel.Show();
		}

		if (!_bonusWheel._spinButtonShown)
		{
			_bonusWheel.ShowSpinButton();
		}

		// Stop the coroutine
		StopAllCoroutines();

		// For some reason, the next bit of code doesn't complete if each bonus wheel animation isn't allowed to complete.
		// That's why we kill them all and then run the end part.

		// Go to the "end of bonus wheel, waiting for player to spin" part.
		_advance = false;
		StartCoroutine(SpinTextsCor());
		// Unsubscribed here so the escape key can skip only once; Hide and OnDestroy remove it
		// again in case this never ran.
		UiManager.instance._escapeKeyOverrideCb -= SkipToSpin;
	}

	private void OnDestroy()
	{
		UiManager.instance._escapeKeyOverrideCb -= SkipToSpin;

		_bonusWheel.OnSingleSpinComplete -= BonusWheelOnOnSingleSpinComplete;
		_bonusWheel.OnAllSpinsComplete -= BonusWheelOnOnAllSpinsComplete;
	}

	#endregion

	#region Public Functions

	public void Advance()
	{
		_advance = true;
	}

	#endregion

	#region Private Functions

	private void BonusWheelOnOnAllSpinsComplete(double winAmount)
	{
		_finalWinAmount = winAmount;
		Advance();
	}

	private void BonusWheelOnOnSingleSpinComplete(double winAmount)
	{
		_lastWinAmount = winAmount;
		Advance();
	}

	private IEnumerator PlayAnimations()
	{
		HideAll();
		_canvasGroup.gameObject.SetActive(true);

		#region Bonus Game

		_bonusTextRoot.gameObject.SetActive(true);
		_startEffectParticlesParent.SetActive(true);

		// From() makes the text fade in from alpha 0 up to its current color.
		_bonusTextTweener = DOTween
			.ToAlpha(() => _bonusTextRoot.color, x => _bonusTextRoot.color = x, 0, _slideAnimTime)
			.From();
		
		AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo._lights_VO_bonus);
		yield return _bonusTextTweener.WaitForCompletion();
		
		yield return new WaitForSeconds(_screenHoldTime);
		
		_bonusTextTweener = DOTween
			.ToAlpha(() => _bonusTextRoot.color, x => _bonusTextRoot.color = x, 0, _slideAnimTime)
			.OnComplete(() => _bonusTextRoot.gameObject.SetActive(false));
		
		for (int i = 0; i < _startEffectParticles.Length; i++)
		{
			_startEffectParticles[i].enableEmission = false;
		}
		
		yield return _bonusTextTweener.WaitForCompletion();
		_bonusTextTweener = null;
		_bonusWheel.Show();
		yield return new WaitForSeconds(_screenHoldTime);

		#endregion

		#region Number of Spins

		// fade out and show the wheel stuffs
		Fade(true);

		// Set spins won, enable it and tween it
		_spinsWon.text = _bonusWheel._numSpins.ToString();
		// A single spin reads "Wheel Bonus Spin"; any other count, 0 included, gets the plural
		// "Spins".
		_spinLabel.text = string.Format("Wheel Bonus Spin{0}", _bonusWheel._numSpins == 1 ? string.Empty : "s");
		_spinsWonRoot.position = _offScreenPos;
		_spinsWonRoot.gameObject.SetActive(true);
		
		PlaySpinWonSound(_bonusWheel._numSpins);

		_tweener = DOTween
			.To(() => _offScreenPos, v => _spinsWonRoot.position = v, _startPosSpins, _slideAnimTime)
			.SetEase(_slideEaseIn)
			.OnComplete(Advance);

		yield return StartCoroutine(WaitForAdvance(true));
		yield return StartCoroutine(WaitForScreen(_spinsWonRoot, false, () => _spinsWonRoot.gameObject.SetActive(false)));

		#endregion

		#region max Prize (jackpot)

		// Jackpot : Min bet amount to enter Jackpot pool
		_jackpotInfoRoot.position = _offScreenPos;
		_jackpotInfoRoot.gameObject.SetActive(true);

		// Whether or not the jackpot image and info get shown at all depends on whether a tournament exists that has been set up to support it.
		bool tournamentExists = false;
		if (TournamentDataManager.instance != null)
		{
			Tournament tournament = TournamentDataManager.instance.TryGetProgressiveTournament(SlotMachine.instance._model._themeConfig._id, false);
			if (tournament != null)
			{
				tournamentExists = true;
			}
		}

		if (tournamentExists)
		{
			if (TournamentDataManager.instance != null && TournamentDataManager.instance.CanWinProgressive())
			{
				_jackpotChanceOnText.SetActive(true);
			}
			else
			{
				_jackpotChanceOffText.SetActive(true);
			}
		}
		
		_tweener = DOTween
			.To(() => _offScreenPos, v => _jackpotInfoRoot.position = v, _startPosJackpot, tournamentExists ? _slideAnimTime : 0.1f)
			.SetEase(_slideEaseIn)
			.OnComplete(Advance);

		yield return StartCoroutine(WaitForAdvance(true));
		yield return StartCoroutine(WaitForScreen(_jackpotInfoRoot, true, () => _jackpotInfoRoot.gameObject.SetActive(false)));

		#endregion

		#region Multiply by Bet

		// Display the text that this is about to have happen, set it up, then animate it.
		// If this is being shown, then the game was not in free spin mode, otherwise this the text about winning

		_multiplyByBetRoot.gameObject.SetActive(true);
		_multiplyByBetRoot.position = _offScreenPos;
		// The same bet drives both the displayed text and the prize multiplication, so the shown
		// value and the wheel prizes match.
		ObscuredDouble lastBet = SlotMachine.instance._model._lastBetAmount;
		_lastBetAmount.text = lastBet.ToString("N0");

		_tweener = DOTween
			.To(() => _offScreenPos, v => _multiplyByBetRoot.position = v, _startPosMultiply, _slideAnimTime)
			.SetEase(_slideEaseIn)
			.OnComplete(Advance);

		yield return StartCoroutine(WaitForAdvance(true));
		yield return StartCoroutine(WaitForScreen(_multiplyByBetRoot, false, () => Fade(false)));

		#endregion

		#region on Wheel Normal Prize Transform

		// Tell the wheel to do its animations, get a callback when that's done
		_bonusWheel.MultiplyPrizes(lastBet, _delayBetweenPrizeAnimateTime, _prizeAnimateTime, Advance);

		// Wait to get this callback. When this coroutine completes, it means the player wants to move onto the stage
		// where the wins are played.
		yield return StartCoroutine(WaitForAdvance(true, () => _bonusWheel.SkipPrizeMultiplierTweens(lastBet)));

		#endregion

		// The winning cells are no longer visible, but the wheel is.
		// This coroutine will handle spinning, rewarding the player, and then completes when the bonus round is over.
		StartCoroutine(SpinTextsCor());
	}

	private IEnumerator SpinTextsCor()
	{
		_currentCreditBalance.gameObject.SetActive(true);
		_bonusWheel.ShowSpinButton();
	
		#region Cash Amount/s
		
		if (_bonusWheel._numSpins > 1)
		{
			while (true)
			{
				// The button stays off while the wheel spins; a spin's completion event sets
				// _advance to continue.
				yield return StartCoroutine(WaitForAdvance(false));

				#region WheelBonus Coins Amount

				// The spin screen will remain for this long without you touching it.
				yield return new WaitForSeconds(_screenHoldTime);

				// If something was won, then show the amount won this time.
				// If not, then move onto the part where the user is told how many spins are left.
				if (_lastWinAmount > 0)
				{
					// Hide the spins screen
					Fade(true);

					// Set the value and put it where it will tween from, then enable it
					_coinsWon.text = _lastWinAmount.ToString("N0");
					_coinsWonRoot.position = _offScreenPos;
					_coinsWonRoot.gameObject.SetActive(true);
					
					PlayWinSound();

					_tweener = DOTween
						.To(() => _offScreenPos, v => _coinsWonRoot.position = v, _startPosCoins, _slideAnimTime)
						.SetEase(_slideEaseIn)
						.OnComplete(Advance);

					// Credits are added when the win starts to show, not after the player
					// dismisses it.
					_currentCreditBalance.AddCredits(_lastWinAmount, false);

					yield return StartCoroutine(WaitForAdvance(true));
				}

				else
				{
					// With nothing won, _advance is set in advance, so the WaitForScreen below
					// returns at once and only runs its onComplete.
					_advance = true;
				}

				#region Total Stuffs

				// Once the final winning amount is in, then just break out of the loop so that it goes straight to the end.
				if (_finalWinAmount >= 0)
				{
					// This will allow the screen to remain for the holdTime without asking for input
					yield return StartCoroutine(WaitForScreen(null));

					// BUG: This is just so that total won screen could be seen, as we only gave one win this bonus.
					Fade(false);
					_coinsWonVfx.gameObject.SetActive(false);
					break;
				}

				// Otherwise, remove what was there and move onto another spin by telling how many spins are left.
				else
				{
					yield return StartCoroutine(WaitForScreen(_coinsWonRoot, false, () => _coinsWonRoot.gameObject.SetActive(false)));

					// The number of scatter wins and the number of spins remaining both come from the Model, which will
					// now have been updated as a result of the backend code. Work out what the spins remaining screen will
					// show based on these things.
					int remaining = _bonusWheel._numSpins - _bonusWheel._currentSpin;

					// Set their text values, put them off-screen, enable them, and tween them into the centre.
					_spinsRemaining.text = remaining.ToString();
					_remainingLabel.text = string.Format("Spin{0} Remaining", remaining == 1 ? string.Empty : "s");
					_spinsRemainingRoot.position = _offScreenPos;
					_spinsRemainingRoot.gameObject.SetActive(true);
					PlaySpinsRemainingSound(remaining);

					_tweener = DOTween
						.To(() => _offScreenPos, v => _spinsRemainingRoot.position = v, _startPosRemaining, _slideAnimTime)
						.SetEase(_slideEaseIn)
						.OnComplete(Advance);

					yield return StartCoroutine(WaitForAdvance(true));
					yield return StartCoroutine(WaitForScreen(_spinsRemainingRoot, false, () => Fade(false)));
				}

				#endregion

				#endregion

			}
		}
		
		#endregion

		#region Final Wait delay before exit
		
		// Just to differentiate from the others where this would occur
		else
		{
			// With one spin or fewer there are no per-spin screens: the round waits for the
			// wheel's event, holds, then ends.
			yield return StartCoroutine(WaitForAdvance(false));
			yield return new WaitForSeconds(_screenHoldTime);
		}

		#endregion

		Hide();
	
		_blockingEndOfBonusGame = false;
	}

	private IEnumerator WaitForScreen(Transform t, bool useLongerHoldTime = false, System.Action onComplete = null)
	{
		float time = Time.time;
		float holdTime = useLongerHoldTime ? _longerScreenHoldTime : _screenHoldTime;

		// Wait for the player to advance or wait out the timer.
		while (time + holdTime >= Time.time && !_advance)
		{
			yield return 1;
		}

		// Tween the current visible thing off of the screen, to the right.
		if (!_advance && t != null)
		{
			_tweener = DOTween
				.To(() => t.position, v => t.position = v, new Vector3(_offScreenPos.x * -1, _offScreenPos.y, _offScreenPos.z), _slideAnimTime)
				.SetEase(_slideEaseOut)
				.OnComplete(() =>
				{
					// Setting _advance from the slide-out's completion is what ends the loop
					// below, so this flag works both as the player's input and as the tween's done
					// signal.
					_advance = true;

					if (onComplete != null)
					{
						onComplete();
					}
				});

			// Again, wait for advance
			while (!_advance)
			{
				yield return 1;
			}
		}
		else if (onComplete != null)
		{
			onComplete();
		}

		// Forcing the last tween to its end here keeps it from finishing after _advance is
		// cleared, where its Advance callback would set the flag again and skip the next wait.
		_tweener.Complete();
		_advance = false;
	}

	private IEnumerator WaitForAdvance(bool buttonStatus, System.Action OnAdvanceCallback = null)
	{
		_screenButton.gameObject.SetActive(buttonStatus);

		while (!_advance)
		{
			yield return 1;
		}

		if (OnAdvanceCallback != null)
		{
			OnAdvanceCallback();
		}
		else
		{
			// With no callback, an advance from the player snaps the sliding text into its final
			// place instead of stopping it partway.
			if (_tweener != null && !_tweener.IsComplete())
			{
				_tweener.Complete();
			}
		}

		// Cleared before returning so a leftover value cannot satisfy the next wait. The screen
		// button is then switched back on whatever buttonStatus was.
		_advance = false;
		_screenButton.gameObject.SetActive(true);
	}

	private void Fade(bool fadeIn)
	{
		_canvasGroup.gameObject.SetActive(true);

		// The start value is fixed at 0 or 1 rather than read from the current alpha, so a fade
		// begun mid-fade jumps to its start. Fading out also deactivates every root through
		// HideAll.
		DOTween
			.To(() => fadeIn ? 0 : 1, a => _canvasGroup.alpha = a, fadeIn ? 1 : 0, _fadeAnimTime)
			.OnComplete(() =>
			{
				if (!fadeIn)
				{
					HideAll();
				}
			});
	}

	private void HideAll()
	{
		_canvasGroup.alpha = 0;
		_canvasGroup.gameObject.SetActive(false);

		_spinsWonRoot.gameObject.SetActive(false);
		_coinsWonRoot.gameObject.SetActive(false);
		_multiplyByBetRoot.gameObject.SetActive(false);
		_spinsRemainingRoot.gameObject.SetActive(false);
		_jackpotInfoRoot.gameObject.SetActive(false);
	}

	private void PlayWinSound()
	{
		AudioPlayer.instance.PlayRandomSoundEffect(AudioPlayer.instance._globalVo._wonCredits);
	}
	
	private void PlaySpinWonSound(int numSpins)
	{
		// Clips are indexed from one spin, so 3 spins plays clip 2; counts past the end of the
		// array play no sound.
		int clipIndex = numSpins - 1;
		
		if (_wheelSpinsWon.Length > clipIndex)
		{
			AudioPlayer.instance.PlaySoundEffect(_wheelSpinsWon[clipIndex]);
		}
	}
	
	private void PlaySpinsRemainingSound(int spinsRemaining)
	{
		int clipIndex = spinsRemaining - 1;
		
		if (_wheelSpinsRemaining.Length > clipIndex)
		{
			AudioPlayer.instance.PlaySoundEffect(_wheelSpinsRemaining[clipIndex]);
		}
	}

	#endregion
}
