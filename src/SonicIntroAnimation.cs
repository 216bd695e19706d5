using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Runs the first-time intro: borrows the runner and eggman roots from the running controller,
/// plays the timeline, and hands everything back on completion or skip.
/// </summary>
public class SonicIntroAnimation : MonoBehaviour
{
	private List<SymbolAnimation> _symbolAnims = new List<SymbolAnimation>();

	public Animator _reelsHolderAnimator;

	public Animator _eggmanAnimator;

	public Transform _eggmanRoot;

	public Transform _sonicRoot;

	public Transform _reelsRoot;

	public GameObject _clickCatcher;

	public Transform _introBanner;

	public GameObject _eggmanVFX;

	[Header("Animation Settings")]
	public float _groundYPos;

	public float _groundYPosTablet;

	public float _reelsY;

	public float _reelsYTablet;

	public float _offScreenX;

	public float _animalRunSpeed;

	public Vector2 _xVelocityRange;

	public Vector2 _yVelocityRange;

	public float _gravity;

	public float _sonicTargetSpeed;

	public float _sonicAccel;

	[Header("Sounds")]
	public FCSoundClip _sonicHit;

	public FCSoundClip _animalSqueaks;

	public FCSoundClip _eggShipIntro;

	public FCSoundClip _reelShipFail;

	public FCSoundClip _reelShipFly;

	public FCSoundClip _sonicDash;

	public FCSoundClip _sonicJump;

	public FCSoundClip _reelsHit;

	public FCSoundClip _eggmanLaugh;

	public FCSoundClip _laserSound;

	public GameObject _animalPrefab1;

	public GameObject _animalPrefab2;

	private List<GameObject> _animals = new List<GameObject>();

	private Transform _eggmanOriginalParent;

	private Transform _sonicOriginalParent;

	private int _eggmanOriginalLayer;

	private RunningAnimationController _rac;

	private Transform _reelsT;

	private Vector3 _originalReelsPos;

	private bool _introSkipped;

	private bool _introComplete;

	private List<AudioSource> _audioSources;

	private bool _introStarted;

	private void Awake()
	{
		// The window block added here is removed only in OnIntroComplete, so every intro path must
		// end there.
		if (ShouldShowIntro())
		{
			WindowManager.instance.AddWindowBlock("Sonic Intro Start");
			RunningAnimationController.OnCreated += OnRacCreated;
			SlotMachine.instance.OnNowPlayIntro += PlayIntro;
			UiManager.instance._escapeKeyOverrideCb += StopAnimation;
		}
		else
		{
			RunningAnimationController.OnCreated += OnRacCreatedNoIntro;
		}
	}

	private bool ShouldShowIntro()
	{
		string themeId = SlotMachine.instance._themeConfig._id;
		// The intro plays only when the player data reports this theme as played for the first
		// time and the slot machine also allows it.
		if (!Brain.instance._pd.ThemePlayedFirstTime(themeId))
		{
			return false;
		}
		return SlotMachine.instance.ShouldShowIntro();
	}

	private void OnRacCreated(RunningAnimationController rac)
	{
		_rac = rac;
		// Records the original parent and layer so OnIntroComplete can put eggman back where it
		// was.
		_eggmanOriginalParent = _rac._eggmanRoot.parent;
		_rac._eggmanRoot.SetParent(_eggmanRoot);
		_rac._eggmanRoot.localPosition = Vector3.zero;
		_eggmanOriginalLayer = _rac._eggmanRoot.gameObject.layer;
		HelperMethods.ChangeLayersRecursively(_rac._eggmanRoot, LayerMask.LayerToName(_eggmanRoot.gameObject.layer));
		// Silences the spin-ball sound during the intro; OnIntroComplete turns it back on.
		_rac._noBallSound = true;
		_audioSources = new List<AudioSource>();
		Transform runnerRoot = _rac._runnerRoot;
		_sonicOriginalParent = runnerRoot.parent;
		runnerRoot.SetParent(_sonicRoot);
		runnerRoot.localPosition = Vector3.zero;
	}

	private void OnRacCreatedNoIntro(RunningAnimationController rac)
	{
		_rac = rac;
		_rac._timeLastSpinEnded = Time.time;
		_rac._noBallSound = false;
		// Marking the intro as skipped stops later animation events and StopAnimation from acting.
		_introSkipped = true;
		_clickCatcher.SetActive(value: false);
		// Needs SetupReels to have run first; otherwise the reels reference is still null here.
		_reelsT.localPosition = _originalReelsPos;
		TurnOnEngineVfx();
	}

	private void PlayIntro()
	{
		if (!_introSkipped)
		{
			_reelsHolderAnimator.SetTrigger("Intro");
		}
	}

	private void OnDestroy()
	{
		SlotMachine.instance.OnNowPlayIntro -= PlayIntro;
		UiManager.instance._escapeKeyOverrideCb -= StopAnimation;
		RunningAnimationController.OnCreated -= OnRacCreated;
		RunningAnimationController.OnCreated -= OnRacCreatedNoIntro;
		for (int i = 0; i < _animals.Count; i++)
		{
			UnityEngine.Object.Destroy(_animals[i]);
		}
	}

	public void SetupReels(Transform reels)
	{
		_reelsT = reels;
		_reelsT.SetParent(_reelsRoot);
		// Stores the resting position before moving the reels to the intro height, so RestoreReels
		// can tween back to it.
		_originalReelsPos = _reelsT.localPosition;
		Vector3 localPosition = _reelsT.localPosition;
		localPosition.y = (Brain._widescreen ? _reelsY : _reelsYTablet);
		_reelsT.localPosition = localPosition;
	}

	public void SetSonicTrigger(string trigger)
	{
		_rac._runner.SetTrigger(trigger);
	}

	public void SetEggmanTrigger(string trigger)
	{
		_rac.EggmanAnimTrigger(trigger);
	}

	public void SetSonicSpeed(int speed)
	{
		_rac.SetTargetSpeed(speed);
	}

	public void RestoreReels(float time)
	{
		// Every symbol that played its capsule animation is returned to static, and the list is
		// cleared so a second call does nothing.
		_reelsT.DOLocalMoveY(_originalReelsPos.y, time);
		for (int i = 0; i < _symbolAnims.Count; i++)
		{
			_symbolAnims[i].MakeStatic();
		}
		_symbolAnims.Clear();
	}

	public void PlaySound(string sound)
	{
		FCSoundClip fCSoundClip = null;
		switch (sound)
		{
		case "reelsHit":
			fCSoundClip = _reelsHit;
			break;
		case "EggmanLaugh":
			fCSoundClip = _eggmanLaugh;
			break;
		case "sonicHit":
			fCSoundClip = _sonicHit;
			break;
		case "animalSqueaks":
			fCSoundClip = _animalSqueaks;
			break;
		case "eggShipIntro":
			fCSoundClip = _eggShipIntro;
			break;
		case "reelShipFail":
			fCSoundClip = _reelShipFail;
			break;
		case "reelShipFly":
			fCSoundClip = _reelShipFly;
			break;
		case "sonicDash":
			fCSoundClip = _sonicDash;
			break;
		case "sonicJump":
			fCSoundClip = _sonicJump;
			break;
		case "laserSound":
			fCSoundClip = _laserSound;
			break;
		}
		if (fCSoundClip != null)
		{
			// The source is tracked while it plays so a skip can stop all intro sounds at once.
			AudioPlayer.instance.PlaySoundEffect(fCSoundClip, 0f, 1f, delegate(AudioSource src)
			{
				_audioSources.Add(src);
			}, delegate(AudioSource src)
			{
				_audioSources.Remove(src);
			}, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, checkSoundDict: false);
		}
	}

	public void SonicJumpAtCapsule()
	{
		// Aims at the second symbol of reel 2 and converts its screen position into the upper 3D
		// scene at the runner's depth, so the jump lands on it visually.
		ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(2);
		Camera symbolCamera = CameraLocator.instance._symbols;
		ReelSymbol2D reelSymbol2D = (ReelSymbol2D)symbols[1];
		Vector3 position = symbolCamera.WorldToScreenPoint(reelSymbol2D.GetPosition());
		Camera _3DSceneAbove = Camera3DController.instance._3DSceneAbove;
		position.z = _rac._runnerT.position.z - _3DSceneAbove.transform.position.z;
		Vector3 target = _3DSceneAbove.ScreenToWorldPoint(position);
		_rac.SpinAttackAtTargetFull(target, delegate
		{
			// The hit callback can fire after a skip; the check keeps animals from spawning then.
			if (!_introSkipped)
			{
				for (int i = 0; i < 5; i++)
				{
					GameObject animal = UnityEngine.Object.Instantiate(_animalPrefab1);
					animal.transform.localScale *= CameraLocator.instance._zoomFactor;
					_animals.Add(animal);
					animal.transform.position = reelSymbol2D.GetPosition();
					StartCoroutine(AnimalFallAndRunAnimation(animal.transform));
					// The same symbol is triggered and added once per animal, so the list holds it
					// five times; MakeStatic then runs five times on it.
					reelSymbol2D._symbolAnimation.PlaySpecialAnimation1();
					_symbolAnims.Add(reelSymbol2D._symbolAnimation);
				}
			}
		}, null, true);
	}

	public void SonicJumpAtCapsule2()
	{
		ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(3);
		Camera symbolCamera = CameraLocator.instance._symbols;
		ReelSymbol2D reelSymbol2D = (ReelSymbol2D)symbols[2];
		Vector3 position = symbolCamera.WorldToScreenPoint(reelSymbol2D.GetPosition());
		Camera _3DSceneAbove = Camera3DController.instance._3DSceneAbove;
		position.z = _rac._runnerT.position.z - _3DSceneAbove.transform.position.z;
		Vector3 target = _3DSceneAbove.ScreenToWorldPoint(position);
		// Stops any jump tween still running before the second attack starts.
		_rac.KillJumpingTween();
		_rac.SpinAttackAtTarget(target, delegate
		{
			if (!_introSkipped)
			{
				for (int i = 0; i < 5; i++)
				{
					GameObject animal = UnityEngine.Object.Instantiate(_animalPrefab2);
					animal.transform.localScale *= CameraLocator.instance._zoomFactor;
					_animals.Add(animal);
					animal.transform.position = reelSymbol2D.GetPosition();
					StartCoroutine(AnimalFallAndRunAnimation(animal.transform));
					reelSymbol2D._symbolAnimation.PlaySpecialAnimation1();
					_symbolAnims.Add(reelSymbol2D._symbolAnimation);
				}
			}
		}, null);
	}

	private IEnumerator AnimalFallAndRunAnimation(Transform animal)
	{
		Vector3 currentPos = animal.position;
		// The ground height is set as a viewport fraction and converted into world Y of the
		// overlay camera.
		float groundPos = (Brain._widescreen ? _groundYPos : _groundYPosTablet);
		Vector3 groundPoint = CameraLocator.instance._reelsOverlay.ScreenCamera.ViewportToWorldPoint(new Vector3(0f, groundPos, 0f));
		groundPos = groundPoint.y;
		float xVelocity = UnityEngine.Random.Range(_xVelocityRange.x, _xVelocityRange.y);
		float yVelocity = UnityEngine.Random.Range(_yVelocityRange.x, _yVelocityRange.y);
		// Simple ballistic fall: the velocity is integrated each frame and Y is clamped to the
		// ground, so the loop always exits on landing.
		while (currentPos.y > groundPos)
		{
			currentPos.x += xVelocity * Time.deltaTime;
			currentPos.y += yVelocity * Time.deltaTime;
			if (currentPos.y < groundPos)
			{
				currentPos.y = groundPos;
			}
			animal.position = currentPos;
			yVelocity += _gravity * Time.deltaTime;
			yield return 1;
		}
		// Then the animal runs left at a constant speed and is destroyed once past the off-screen
		// X.
		while (animal.position.x > _offScreenX)
		{
			animal.position = new Vector3(animal.position.x - _animalRunSpeed * Time.deltaTime, animal.position.y, animal.position.z);
			yield return 1;
		}
		_animals.Remove(animal.gameObject);
		UnityEngine.Object.Destroy(animal.gameObject);
	}

	public void TurnOnEngineVfx()
	{
		ReelHolderSonicMachine.instance._engineGlowNormal.SetActive(value: true);
	}

	public void TurnOnLaserBorder()
	{
		ReelHolderSonicMachine.instance.ToggleFreeSpinLaserBorder(active: true);
	}

	public void TurnOffLaserBorder()
	{
		ReelHolderSonicMachine.instance.ToggleFreeSpinLaserBorder(active: false);
	}

	public void TurnOnEngineBurst()
	{
		ReelHolderSonicMachine.instance.ToggleEngineBurst(active: true);
	}

	public void TurnOffEngineBurst()
	{
		ReelHolderSonicMachine.instance.ToggleEngineBurst(active: false);
	}

	private void OnThemeLoadingAnimationFinished()
	{
		ZENLANIX.Debug.LogWarning("SonicIntroAnimation.OnThemeLoadingAnimationFinished", this);
		if (!_introSkipped)
		{
			// Only while the intro is still active: the reel animator speed is forced back to
			// normal and the buttons are locked for the intro.
			SlotMachine.instance._reelHolderAnimator.speed = 1f;
			UiManager.instance.SetSlotMachineButtonStatus(status: false, hideBigWinMessage: true);
		}
	}

	private void PlayEggmanAnim(string trigger)
	{
		_rac._eggmanAnim.SetTrigger(trigger);
	}

	private void EggmanPlayIntroVFX()
	{
		_eggmanVFX.SetActive(value: true);
	}

	public void ShowIntroBanner()
	{
		WindowManager.instance.AddWindowBlock("Sonic Intro Banner");
		_introBanner.localScale = new Vector3(0.01f, 0.01f, 1f);
		_introBanner.gameObject.SetActive(value: true);
		_introBanner.DOScale(Vector3.one, 0.3f);
		// Grows for 0.3 s, holds, starts shrinking at 1.8 s and is gone by about 2.1 s, then drops
		// the banner block.
		_introBanner.DOScale(Vector3.zero, 0.3f).SetDelay(1.8f).OnComplete(delegate
		{
			_introBanner.gameObject.SetActive(value: false);
			WindowManager.instance.RemoveWindowBlock("Sonic Intro Banner Complete");
		});
	}

	private void OnIntroComplete()
	{
		// The guard makes completion happen once, whether reached by skip or by the animation.
		if (!_introComplete)
		{
			_introComplete = true;
			WindowManager.instance.RemoveWindowBlock("Sonic Intro Complete");
			_clickCatcher.SetActive(value: false);
			_rac._eggmanRoot.SetParent(_eggmanOriginalParent);
			HelperMethods.ChangeLayersRecursively(_rac._eggmanRoot, LayerMask.LayerToName(_eggmanOriginalLayer));
			// Reset in world space before being hidden.
			_rac._eggmanRoot.position = Vector3.zero;
			_rac._eggmanRoot.gameObject.SetActive(value: false);
			_rac._runnerRoot.transform.SetParent(_sonicOriginalParent);
			_rac.MoveAtNormalSpeed();
			// Resets the idle timer so time spent in the intro is not counted as idle since the
			// last spin.
			_rac._timeLastSpinEnded = Time.time;
			_rac._noBallSound = false;
			_reelsHolderAnimator.SetTrigger("Skip");
			SlotMachine.instance.IntroComplete();
		}
	}

	public void OnAnimStart()
	{
		_introStarted = true;
		SlotMachine.instance._introPlaying = true;
	}

	public void ReelsOut()
	{
		SlotMachine.instance.SetChildRendering(status: false);
	}

	public void StopAnimation()
	{
		// Ignores clicks or escape before the intro starts and after it is skipped.
		if (_introStarted && !_introSkipped)
		{
			ZENLANIX.Debug.Log("SonicIntroAnimation: Click caught: skipping animation.");
			// Unsubscribes first so another escape press cannot enter again.
			UiManager.instance._escapeKeyOverrideCb -= StopAnimation;
			TurnOnEngineVfx();
			RestoreReels(0.3f);
			_introBanner.gameObject.SetActive(value: false);
			_introSkipped = true;
			_reelsHolderAnimator.SetTrigger("Skip");
			SetSonicTrigger("Skip");
			TurnOffEngineBurst();
			TurnOffLaserBorder();
			for (int i = 0; i < _audioSources.Count; i++)
			{
				_audioSources[i].Stop();
			}
			OnIntroComplete();
		}
	}

	public void DebugDisplayRunnerPosition()
	{
		ZENLANIX.Debug.LogError("SonicIntroAnimation: SonicRoot: " + _sonicRoot.localPosition + " Sonic: " + _rac._runnerRoot.localPosition);
	}
}
