/*
 * Drives the on-screen side of the locked-reel symbol swap, and in some spins spews animals from a
 * winning payline. When the model names a swap reel, OnReelsStopBlocking plays sounds and sends
 * the runner to the swap symbol's screen position. On arrival it shakes the reels, launches animal
 * copies, replaces every symbol on that reel and toggles the locked reels. Each animal coroutine
 * falls to a ground line, runs left and is destroyed off screen. _triggeredThisSpin ties that path
 * to OnEndOfSpinSequenceDone, which otherwise restores the runner's speed and toggles the locked
 * reels itself.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CustomLockedReelSymbolSwapView : MonoBehaviour
{
	/// <summary>
	/// Pairs a symbol value with the animal prefab launched when that symbol is the one swapped or
	/// the winning one.
	/// </summary>
	[System.Serializable]
	public class CapsuleAnimalAnimation
	{
		public SymbolValue _symbolValue;
		public Transform _animalAnimation;
	}

	/// <summary>
	/// Duration passed to the special animation of the swapped symbol.
	/// </summary>
	public float animationTimeForSwappedSymbol = 0.5f;

	public int _animalTotal;
	/// <summary>
	/// Y line where falling animals stop and start running; _groundYPosTablet is used instead when
	/// Brain._widescreen is false.
	/// </summary>
	public float _groundYPos;
	public float _groundYPosTablet;
	/// <summary>
	/// Running animals are destroyed once their x is at or below this value.
	/// </summary>
	public float _offScreenX;
	public float _animalRunSpeed;
	/// <summary>
	/// Min and max (x, y) of the random start velocity for each animal; x is drawn from
	/// _xVelocityRange, y from _yVelocityRange.
	/// </summary>
	public Vector2 _xVelocityRange;
	public Vector2 _yVelocityRange;
	/// <summary>
	/// Added to the vertical velocity every second; it must pull y down, because the fall loop only
	/// ends when y reaches the ground.
	/// </summary>
	public float _gravity;
	public float _shakeAnimTime;
	public float _shakeAnimStrength;
	public int _shakeAnimVibrato;


	public CapsuleAnimalAnimation[] _animalsPerCapsule;

	/// <summary>
	/// Seconds OnReelsStopBlocking keeps blocking after starting the runner's attack.
	/// </summary>
	public float _waitUntilSpin;

	public FCSoundClip _jumpSequenceClip;

	/// <summary>
	/// Set by the static RunningAnimationController.OnCreated event, so it stays null until a
	/// controller announces itself.
	/// </summary>
	RunningAnimationController _runner;
	/// <summary>
	/// True only between a swap started by OnReelsStopBlocking and the next end-of-spin callback,
	/// which clears it.
	/// </summary>
	private bool _triggeredThisSpin;
	CustomLockedReelSymbolSwap _model;
	SlotMachine _sm;
	Transform _t;

	private GenericBigWinSounds _voiceOvers;



	void Awake ()
	{
		_t = transform;
		_sm = SlotMachine.instance;
		// A _swapReel of -1 in this model means no swap this spin; the other reel and symbol
		// fields are read only when it is 0 or more.
		_model = _sm._model.GetCustomMechanics<CustomLockedReelSymbolSwap>();
		// Always keeps the latest created controller.
		RunningAnimationController.OnCreated += rac => _runner = rac;
		_sm.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
        _sm.OnLoad += OnSlotMachineLoad;

	}

    void OnSlotMachineLoad(SlotMachineThemeConfig config)
    {
        _voiceOvers = _sm.GetMechanicsView<GenericBigWinSounds>();
    }

    void OnDestroy()
    {
        _sm.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
        _sm.OnLoad -= OnSlotMachineLoad;
    }


	void OnBeforePileSpew ()//if spew not from swap
	{
		// Spews from the payline only when no swap happened this spin.
		if (_model._swapReel == -1)
			SpewAnimals ();
	}

	public bool ShouldRunView ()
	{
		return _model._swapReel >= 0;
	}

	public IEnumerator OnReelsStopBlocking()
	{
		bool playedVOThisSpin = false;

		if (_model._swapReel == -1)
			yield break;
		// Every symbol on the swap reel; all of them are replaced later in SwapSymbolsCor.
		ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols (_model._swapReel);
		Camera symbolCamera = CameraLocator.instance._symbols;
		var reelSymbol = ((ReelSymbol2D)symbols [_model._swapSymbol]);
		// Screen position of the swapped symbol, used later to aim the runner in the 3D scene.
		Vector3 symbolScreenPos = symbolCamera.WorldToScreenPoint (reelSymbol.GetPosition());
		Transform animalPrefab = null;
		// Takes the first capsule entry whose symbol matches; with no match animalPrefab stays
		// null.
		for (int k=0,n=_animalsPerCapsule.Length; k<n; k++)
		{
			if (_animalsPerCapsule[k]._symbolValue == reelSymbol._SymbolValue)
			{
				animalPrefab = _animalsPerCapsule[k]._animalAnimation;
				break;
			}
		}
        AudioPlayer.instance.PlaySoundEffect(_jumpSequenceClip);

        // Voice-overs are skipped when the spin got a big win.
        var playSounds = !_sm._model._gotBigWin;

        

		if (playSounds)
		{
			// With no reels locked a big-win line is picked at random, otherwise a random
			// exclamation.
			if (_model._numReelsLocked == 0)
			{
                AudioPlayer.instance.PlayRandomSoundEffect(_voiceOvers._bigWinVos);
				playedVOThisSpin = true;
            }
            else
            {
                AudioPlayer.instance.PlayRandomSoundEffect(_voiceOvers._randomExclamations);
				playedVOThisSpin = true;
            }
        }

		if (playedVOThisSpin)
		{
			// Marks the voice-over component so it plays no voice-over of its own this spin.
			_voiceOvers._noVoThisSpin = true;
		}

        Camera cam3D = Camera3DController.instance._3DSceneAbove;
        // Screen z becomes the runner's depth offset from the 3D camera, so ScreenToWorldPoint
        // places the target at the runner's depth.
        symbolScreenPos.z = _runner._runnerT.position.z - cam3D.transform.position.z;
        Vector3 target = cam3D.ScreenToWorldPoint (symbolScreenPos);

        // The speed change lasts as long as the jump to and from the target together.
        _runner.ChangeSpeed (_runner._runnerBallConfig, 
            _runner._jumpAnimTimeFromTarget + _runner._jumpAnimTimeToTarget, 
            ignoreIfSlower: false, 
            noTweens: false);//switch to to lower speed
		// The callback runs when the attack reaches the target, so the shake, animals and swap all
		// start at that moment and not when this coroutine resumes.
		_runner.SpinAttackAtTargetFull (target, ()=>
		{
			_sm._reelHolderAnimator.SetTrigger("ShakeReelsStart");
			//instaniate animals

			for (int i=0;i<_animalTotal;i++)
			{
				Transform animal = FCUtils.InstantiateAsChild(animalPrefab, _t);
				// Copies are scaled by the camera zoom factor so they match the symbol size.
				animal.localScale *= CameraLocator.instance._zoomFactor;
				animal.position = reelSymbol.GetPosition();
				StartCoroutine( AnimalFallAndRunAnimation(animal));
			}
			SwapSymbolsCor(reelSymbol, symbols);
			ReelHolderSonicMachine.instance.ToggleLockedReels();
		});
		yield return new WaitForSeconds (_waitUntilSpin);

		// Set only after the wait, so an end-of-spin callback that fires during the wait still
		// takes the else branch.
		_triggeredThisSpin = true;
	}

	void SpewAnimals()
	{
		// Checks capsule entries in order and stops at the first symbol that wins across every
		// reel; that payline's positions become the spawn points.
		Transform animalPrefab = null;
		PaylineResult payline = null;
		for (int j=0, n = _animalsPerCapsule.Length; j<n; j++)
		{
			payline = _sm.WonXInARowOnPaylineWithSymbol(_sm._model._reelsConfig._NumReels, _animalsPerCapsule[j]._symbolValue);
			if (payline != null)
			{
				animalPrefab = _animalsPerCapsule[j]._animalAnimation;
				break;
			}
		}
		if (animalPrefab != null)
		{
			// One animal is spawned per symbol position on the winning payline.
			for (int i=0;i<payline._symbolPositions.Length;i++)
			{
				ReelSymbol reelSymbol = ReelManagerView.instance.GetSymbols( payline._reelPositions[i])[payline._symbolPositions[i]];
				Transform animal = FCUtils.InstantiateAsChild(animalPrefab, _t);
				animal.position = reelSymbol.GetPosition();
				StartCoroutine( AnimalFallAndRunAnimation(animal));
			}
		}
	}

	/// <summary>
	/// Plays the special animation on the swapped symbol, then gives every symbol on the reel, this
	/// one included, the model's replacement symbol. Each symbol root jumps to the swapped symbol's
	/// position and tweens back to where it was over 0.5 s, so the new symbols fan out from that
	/// spot.
	/// </summary>
	void SwapSymbolsCor (ReelSymbol2D reelSymbol, ReelSymbol[] symbols)
	{
		reelSymbol.PlaySpecialSymbolAnimation (animationTimeForSwappedSymbol);
		for (int j=0, i=symbols.Length; j<i; j++)
		{
			symbols[j].ClearData();
			symbols[j].SetSpriteData (new SymbolSpriteData (_model._replacementSymbol));
			Vector3 prevPos = symbols[j]._SymbolRoot.position;
			symbols [j]._SymbolRoot.position = reelSymbol._SymbolRoot.position;
			symbols[j]._SymbolRoot.DOMove (prevPos, 0.5f);
		}
	}




	/// <summary>
	/// Moves one animal frame by frame with a random start velocity and gravity until it reaches
	/// the ground, then runs it left at the runner's current speed times _animalRunSpeed. It
	/// destroys the animal once x is at or below _offScreenX. An animal that starts at or below the
	/// ground skips the fall.
	/// </summary>
	IEnumerator AnimalFallAndRunAnimation (Transform animal)
	{
		Vector3 currentPos = animal.position;
		float groundPos = Brain._widescreen ? _groundYPos : _groundYPosTablet;
		float xVelocity = UnityEngine.Random.Range (_xVelocityRange.x, _xVelocityRange.y);
		float yVelocity = UnityEngine.Random.Range (_yVelocityRange.x, _yVelocityRange.y);
		while (currentPos.y > groundPos)
		{
			currentPos.x += xVelocity * Time.deltaTime;
			currentPos.y += yVelocity * Time.deltaTime;
			// Clamps to the ground so the last frame never ends below it and the loop ends on the
			// next check.
			if (currentPos.y < groundPos)
				currentPos.y = groundPos;
			animal.position = currentPos;
			yVelocity += _gravity * Time.deltaTime;
			yield return 1;
		}
		while (animal.position.x > _offScreenX)
		{
			animal.position = new Vector3 (animal.position.x - _runner._runnerCurrentSpeed * _animalRunSpeed* Time.deltaTime,
			                               animal.position.y,
			                               animal.position.z);
			yield return 1;
		}
		Destroy (animal.gameObject);
	}

	/// <summary>
	/// After a swap the locked reels were already toggled in the attack callback, so only the flag
	/// is cleared. Every other spin restores normal runner speed and toggles the locked reels here.
	/// </summary>
	void OnEndOfSpinSequenceDone ()
	{
		if (_triggeredThisSpin)
		{
			_triggeredThisSpin = false;
		}
		else
		{
			_runner.MoveAtNormalSpeed();
			ReelHolderSonicMachine.instance.ToggleLockedReels();
		}
	}
}
