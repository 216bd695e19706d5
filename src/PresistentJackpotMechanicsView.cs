/*
 * Shows the persistent jackpot progress bar, trigger count and jackpot value, and plays the
 * flying-seven and bonus window sequence after spins. Start subscribes to the SlotMachine stop
 * events and fetches the PresistentJackpotMechanics, which every refresh reads its state from.
 * OnReelsStopped tweens the bar toward the new percent, and the blocking coroutine animates the
 * sevens, then shows the bonus window when triggered. The info box pops in on click and hides
 * itself after 15 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;

public class PresistentJackpotMechanicsView : MonoBehaviour
{	
	public RectTransform _uiRoot;

	public TextBoxProxy _goalText;
	public TextBoxProxy _spinsText;
	public TextBoxProxy _levelText;
	public RectTransform _progressBarImage;
	public Transform _progressBarFx;
	public GameObject _progressBarSparkleVfx;
	public ParticleSystem _levelUpVfx;
	public GameObject _progressBarSparkleOnFireVfx;
	public ParticleSystem[] _fireVfx;
	/// <summary>
	/// Bar fill fraction at or above which the fire effects turn on.
	/// </summary>
	public float _fillAmountForFireVfx = 0.8f;
	public RectTransform _infoBox;
	public TextBoxProxy _infoBoxText;

	public TargetBarSymbol _redSeven;
	public TargetBarSymbol _blueSeven;
	public TargetBarSymbol _purpleSeven;

	public Transform _targetPos;
	public Transform _redSevenPrefab;
	public Transform _blueSevenPrefab;
	public Transform _purpleSevenPrefab;
	public WinnerBonusRewardScreen _winnerBonusViewPrefab;

	[System.Serializable]
	public class TargetBarSymbol
	{
		public Transform _image;
		public ParticleSystem _particles;
		public Image _scale;
	}
	
	private const string SPIN_TOTAL_TEXT = "$SPINTOTAL";
	private const string COIN_TOTAL_TEXT = "$COINS";
	private const string GOAL_TEXT = "$GOAL";
	private const float SECONDS_TO_SHOW_BOX = 15f;

	private GameObject _currentProgressBarVfx;
	/// <summary>
	/// Full bar width, read once in Start. SyncView scales it by the percent.
	/// </summary>
	private float _progressBarImageFullLength;
	private Tween _currentProgressBarTween;
	private bool _anyBoxShown;
	/// <summary>
	/// Wall-clock time read by Update to auto-hide the info box.
	/// </summary>
	private DateTime _timeBoxWasShown;

	/// <summary>
	/// Last target percent, used as the start of the next bar tween.
	/// </summary>
	private float _currPercent = 0.00f;

	private string _initialInfoBoxText;

	/// <summary>
	/// Tracks the fire state so UpdateVFX toggles only on a change.
	/// </summary>
	private bool _fireVfxOn;

	private SlotMachine _slotMachine;
	private PresistentJackpotMechanics _mechanics;
	
	void Start ()
	{
		_progressBarImageFullLength = _progressBarImage.sizeDelta.x;
		_currentProgressBarVfx = _progressBarSparkleVfx;

		_initialInfoBoxText = _infoBoxText.text;

		_slotMachine = SlotMachine.instance;
		if(_slotMachine != null)
		{
			_slotMachine.OnReelsStopped += OnReelsStopped;
			_slotMachine.OnReelsStopBlocking.Add(OnReelsStopBlocking);
		}

		// Without these mechanics the view has nothing to show, so it logs and destroys itself.
		_mechanics = _slotMachine._model.GetCustomMechanics<PresistentJackpotMechanics>();

		if(_mechanics == null)
		{
			FC.Debug.LogError("PresistentJackpotMechanics required.");
			Destroy(gameObject);
			return;
		}

		SetUpProgressBarPrefab();
	}

	void OnDestroy()
	{
		if (_slotMachine != null)
		{
			_slotMachine.OnReelsStopped -= OnReelsStopped;
			_slotMachine.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
		}
	}
	
	void Update ()
	{
		// Compares against DateTime.Now, so the 15 s delay is real time, not game time.
		if(_anyBoxShown && _timeBoxWasShown.AddSeconds(SECONDS_TO_SHOW_BOX) < DateTime.Now)
		{
			HideBoxes();
		}
	}

	private void SetUpProgressBarPrefab()
	{
		UpdateVFX();
		UpdateTexts();

		_currPercent = _mechanics._percent;
		// The initial state is applied at once, without a tween.
		SyncView(_mechanics._percent);
	}

	private void OnReelsStopped()
	{
		UpdateTexts();

		// Killing the previous tween by its id stops two tweens from writing the bar at once.
		DOTween.Kill("per_tween");

		DOVirtual.Float(_currPercent, _mechanics._percent, 0.5f, p =>
		{
			SyncView(p);
		}).SetId("per_tween");
		
		// Stored as the target right away, so an interrupted tween still leaves the next one
		// starting from the latest percent.
		_currPercent = _mechanics._percent;
		
		UpdateVFX();
	}

	private void SyncView(float percent)
	{
		float progressBarImageLength = percent * _progressBarImageFullLength;
		// Example: percent 0.4 with a 500-unit full width gives a 200-unit bar. The effect's x
		// scale follows the same fraction.
		_progressBarImage.sizeDelta = new Vector2(progressBarImageLength, _progressBarImage.sizeDelta.y);
		Vector3 current = _progressBarFx.localScale;
		current.x = percent;
		_progressBarFx.localScale = current;
	}

	/// <summary>
	/// Runs as a blocking step after the reels stop. It waits for the sevens to land, then, if
	/// triggered, keeps yielding each frame until WindowOnHide clears _windowVisible.
	/// </summary>
	private IEnumerator OnReelsStopBlocking()
	{
		yield return StartCoroutine(AnimateSevens());

		if(_mechanics._triggered)
		{
			_windowVisible = true;
			var window = Instantiate(_winnerBonusViewPrefab);
			window.OnShow += WindowOnShow;
			window.OnHide += WindowOnHide;

			while(_windowVisible)
			{
				yield return 1;
			}
		}
	}

	private bool _windowVisible;

	private IEnumerator AnimateSevens()
	{
		var redAnimated = false;
		var blueAnimated = false;
		var purpleAnimated = false;

		for(int i = 0; i < _mechanics._symbolPositions.Count; i++)
		{
			PresistentJackpotMechanics.SymbolPosition w = _mechanics._symbolPositions[i];

			// GetSymbols indexes by row, then the column picks the symbol.
			ReelSymbol reelSymbol = ReelManagerView.instance.GetSymbols(w._row, false)[w._col];

			Transform pref = _redSevenPrefab;
			TargetBarSymbol bar = null;
			Vector3 targetPos = _targetPos.position;

			// Mid7, Mid6 and Mid5 map to red, blue and purple. Any other value keeps the red
			// prefab and flies to _targetPos. Only the first symbol of each colour in a spin
			// animates its bar icon.
			switch(w._symbolValue)
			{
				case SymbolValue.Mid7:
					pref = _redSevenPrefab;
					targetPos = _redSeven._image.position;
					if(!redAnimated)
					{
						bar = _redSeven;
						redAnimated = true;
					}
					break;

				case SymbolValue.Mid6:
					pref = _blueSevenPrefab;
					targetPos = _blueSeven._image.position;
					if(!blueAnimated)
					{
						bar = _blueSeven;
						blueAnimated = true;
					}
					break;

				case SymbolValue.Mid5:
					pref = _purpleSevenPrefab;
					targetPos = _purpleSeven._image.position;
					if(!purpleAnimated)
					{
						bar = _purpleSeven;
						purpleAnimated = true;
					}
					break;
			}

			var pos = Vector3.zero;
			
			// The reel symbol's 3D position is converted to the UI camera's world space through
			// viewport coordinates. Without a reels camera, the copy spawns at the origin.
			if(Reels3dCamera.instance != null)
			{
				pos = reelSymbol.GetPosition(false);
				
				var cam = Reels3dCamera.instance._main;
				var screenPos = cam.WorldToViewportPoint(pos);
				pos = CameraLocator.instance._ui.ViewportToWorldPoint(screenPos);
			}

			var inst = Instantiate(pref, pos, Quaternion.identity);
			
			Animate(inst, targetPos, 0.9f, 0.23f, delegate()
			{
				Destroy(inst.gameObject);
			});

			if(bar != null)
			{
				AnimateBarIcon(bar, 0.9f);
			}
		}

		// Matches the 0.9 s flight, so the coroutine ends as the copies land.
		yield return new WaitForSeconds(0.9f);
	}

	public void Animate(Transform t, Vector3 finalPos, float duration, float scale, Action callback)
	{
		float wait = 0.2f;

		// Example with duration 0.9: the move waits 0.2 s and runs 0.7 s. The shrink to 0.23
		// starts at 0.27 s and runs 0.585 s, so it finishes at 0.855 s, just before the move ends.
		t.DOMove(finalPos, duration - wait).SetEase(Ease.OutQuad).SetDelay(wait).OnComplete(() => 
		{
			if(callback != null)
			{
				callback();
			}

			Destroy(t.gameObject);
		});

		t.DOScale(scale, duration * 0.65f).SetDelay(duration * 0.3f).SetEase(Ease.InBack);
	}

	public void AnimateBarIcon(TargetBarSymbol bar, float delay)
	{
		var t = bar._image;

		// After the delay, the icon wobbles to -10, 10 and 0 degrees, 0.1 s each, and the yoyo
		// loop runs the sequence twice.
		DOTween.Sequence().SetDelay(delay).SetLoops(2, LoopType.Yoyo).Append(t.DORotate(new Vector3(0, 0, -10), 0.1f)).Append(t.DORotate(new Vector3(0, 0, 10), 0.1f)).Append(t.DORotate(new Vector3(0, 0, 0), 0.1f));

		// The particles are emitted at once, not after the delay.
		bar._particles.Emit(20);

		// The flash image is reset to full size and opaque, then grows to double size and fades
		// out, giving a single pulse.
		bar._scale.transform.localScale = Vector3.one;

		bar._scale.transform.DOScale(2.0f, 0.3f).SetDelay(delay);

		bar._scale.color = Color.white;
		bar._scale.DOColor(new Color(1f,1f,1f, 0), 0.35f).SetDelay(delay);
	}


	private void WindowOnShow(WinnerBonusRewardScreen window)
	{
		window.Fill(_mechanics._data._jackpotValue);
	}

	private void WindowOnHide(WinnerBonusRewardScreen window)
	{
		// Clearing the flag releases the waiting coroutine. OnReelsStopped then redraws the texts
		// and bar for the next jackpot.
		_windowVisible = false;
		_mechanics.UseNextJackpot();
		OnReelsStopped();
	}

	private void UpdateTexts()
	{
		// Shows progress as a count, such as "12/30".
		_spinsText.text = _mechanics._data._triggerCount + "/" + _mechanics._data._maxTriggerCount;

		double nextJackpot = (_mechanics._data._jackpotValue);
		_goalText.text = "JACKPOT " + HelperMethods.ConvertToShortNumberNotation(nextJackpot);
	}

	private void UpdateVFX()
	{
		// The hide check runs before the fire toggle and the show check after it, because
		// ToggleFireVfx may swap which sparkle object _currentProgressBarVfx refers to.
		if(_mechanics._percent <= 0.01f)
		{
			_currentProgressBarVfx.SetActive(false);
		}
		if(_mechanics._percent >= _fillAmountForFireVfx)
		{
			if(!_fireVfxOn)
			{
				ToggleFireVfx(true, true);
			}
		}
		else
		{
			if(_fireVfxOn)
			{
				ToggleFireVfx(false);
			}
		}

		if(_mechanics._percent > 0.01f)
		{
			_currentProgressBarVfx.SetActive(true);
		}
	}

	public void PopInfoBoxOnClick()
	{
		PopInfoBox(_infoBox, false);
	}

	public void PopInfoBox(RectTransform box, bool forceShow = false)
	{
		// Without forceShow the call toggles: an already open box is hidden instead.
		if(!forceShow && _infoBox.gameObject.activeSelf)
		{
			HideBoxes();
			return;
		}

		box.gameObject.SetActive(true);
		
		if(forceShow)
		{
			box.localScale = Vector3.one;
			// A forced show resets the scale and kills any running box tween, so the pop starts
			// from a clean state.
			DOTween.Kill("box");
		}

		// From() makes the box grow from 0.01 up to its current scale.
		box.DOScale(0.01f, 0.3f).From().SetId("box");

		if(box == _infoBox)
		{
		}

		_timeBoxWasShown = DateTime.Now;
		_anyBoxShown = true;
	}

	public void HideInfoBox(RectTransform box)
	{
		// The scale is restored after deactivation, so the next pop grows back to full size.
		box.DOScale(0.01f, 0.3f).OnComplete(delegate()
		{
			box.gameObject.SetActive(false);
			box.localScale = Vector3.one;

		}).SetId("box");

		_anyBoxShown = false;
	}

	public void HideBoxes()
	{
		if(_infoBox.gameObject.activeInHierarchy)
		{
			HideInfoBox(_infoBox);
		}
	}

	public void ToggleFireVfx(bool status, bool playSoundEffect = false)
	{
		if(status)
		{
			if(_progressBarSparkleOnFireVfx != null)
			{
				// The sparkle swap carries over the current object's active state.
				if(_currentProgressBarVfx.activeSelf)
				{
					_progressBarSparkleOnFireVfx.SetActive(true);
				}
				_progressBarSparkleVfx.SetActive(false);
				_currentProgressBarVfx = _progressBarSparkleOnFireVfx;
			}
			if(_fireVfx != null && _fireVfx.Length > 0)
			{
				for(int i = 0, imax = _fireVfx.Length; i < imax; i++)
				{
					// Turning off only disables emission and does not stop the systems, so
					// particles already emitted can finish.
					_fireVfx[i].enableEmission = true;
					_fireVfx[i].Play();
				}
			}
			_fireVfxOn = true;
			if(playSoundEffect)
			{
				AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._winnerBonusOnFireSound);
			}
		}
		else
		{
			if(_progressBarSparkleOnFireVfx != null)
			{
				if(_currentProgressBarVfx.activeSelf)
				{
					_progressBarSparkleVfx.SetActive(true);
				}
				_progressBarSparkleOnFireVfx.SetActive(false);
				_currentProgressBarVfx = _progressBarSparkleVfx;
			}
			if(_fireVfx != null && _fireVfx.Length > 0)
			{
				for(int i = 0, imax = _fireVfx.Length; i < imax; i++)
				{
					_fireVfx[i].enableEmission = false;
				}
			}
			_fireVfxOn = false;
		}
	}
}
