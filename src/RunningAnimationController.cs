/*
 * Drives the scene's 3D running presentation from slot machine events: it moves a looping camera
 * to fake ground travel, changes the runner's speed tier and screen position, plays jumps and spin
 * attacks toward world targets, poses the runner for big wins and spews ring pickups from winning
 * symbols. Awake builds the runner and the _eggmanAnim character from prefabs and subscribes to
 * the machine and big win events, and OnDestroy undoes both. Each frame, Update eases the current
 * speed toward a target and scrolls the camera by that speed. ChangeSpeed is the single path that
 * swaps speed configs, tweens the runner's local x and toggles the speed effects.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

/* This controller handles the storytelling, camera movements, and character animations on the main scene
 * It keeps track of all the player actions (spin start, win lines set up) as well as the reels events (reels stopping, end of sequence)
 */

public class RunningAnimationController : MonoBehaviour {

	//Singleton instance
	public static RunningAnimationController instance;
	/// <summary>
	/// Raised by SpinAttackAtTargetFull when the rising part of the attack ends, just before the
	/// dive toward the target.
	/// </summary>
	public Action OnReelsHit;

	[System.Serializable]
	public class RunnerSpeedConfig {
		public float _runnerSpeed;
		public float _runnerXPos;
		public float _runnerXPosTablet;
		public float _runnerMachineXPos;
		public float _groundSpeedMod;

		public float GetRunnerXPos() {
			return _runnerXPos;
		}
	};

	[Header("Prefabs To Instantiate")]
	public RunnerPrefabController _runnerPrefabController;
	public SonicSwapBonusGameAssets _swapAssets;
	public SkyDomeController _skyDome;
	public Animator _eggmanAnim;
	public Camera3DController _cameras3D;
	[HideInInspector]
	public Animator _runner;
	[HideInInspector]
	public Transform _runnerT;
	[HideInInspector]
	public Transform _runnerRoot;
	[HideInInspector]
	public Transform _eggmanRoot;
	[HideInInspector]
	public bool _runnerSpeedParticlesOn;
	[HideInInspector]
	public bool _runnerRocketVfxOn;

	[Header("Linked GameObjects")]
	public Transform _ringParent;
	public bool _playRingsAnimation;
	public Transform _ringPrefab;
	public GameObject _machineTiles;
	public GameObject _bonusTiles;

	//Values set from the Inspector
	[Header("Speed Config")]
	public float _cameraSpeedMod = 2.0f;

	[Header("Ring Config")]
	public float _finalRingFallYPos;
	public int _ringPerSymbol;
	public Vector2 _ringSpewModRange;

	//Storytelling animations
	public Transform _cameraStartPos;
	public Transform _cameraEndPos;
	public Transform _cameraStartPosBonus;
	public Transform _cameraEndPosBonus;
	/// <summary>
	/// Loop bounds for the camera scroll in Update; SwitchGroundTiles points them at either the
	/// machine pair or the bonus pair.
	/// </summary>
	private Transform _currentStartPos;
	private Transform _currentEndPos;
	public CameraAnimator[] _camAnims;
	public Transform _aboveCamera;

	//Speed Bursts
	public float _groundSpeedMod;

	//Running speed
	public float _runnerAccel;
	public float _xPosTweenSpeedUpTime;
	public float _xPosTweenSpeedDownTime;
	public float _machineTweenDelay;

	public float _speedBurstDistance;
	public float _speedBurstTweenTimeTo;
	public float _speedBurstTweenTimeFrom;
	public Ease _speedBurstEase;
	public Ease _speedBurstFromEase;
	public RunnerSpeedConfig _runnerIdleConfig;
	public RunnerSpeedConfig _runnerWalkConfig;
	public RunnerSpeedConfig _runnerRunConfig;
	public RunnerSpeedConfig _runnerRocketConfig;
	public RunnerSpeedConfig _runnerBallConfig;
	public Ease _runnerSpeedUpMovePosEase;
	public Ease _runnerSpeedDownMovePosEase;
	public int _victoryPoseCount;

	public Transform _winningsSpawn;
	public Transform _winningsSpawnTablet;

	//idle animation
	//number of seconds after not spinning the reels to slow down
	public float _timeUntilSlowDown;
	public float _tapFootWait;
	private float _timeIdleStarted;

	//reel sequence tweeners and callbacks
	[HideInInspector]
	public SonicReelSpinSequenceAnimations _reelSequenceController;
	/// <summary>
	/// Null until the first ChangeSpeed, which ChangeSpeed treats as a slow-down case.
	/// </summary>
	public RunnerSpeedConfig _currentSpeedConfig { get; private set; }
	private int _idleAnimationHash;
	private float _runnerTargetSpeed;
	public float _runnerCurrentSpeed { get; private set; }
	[HideInInspector]
	public float _timeLastSpinEnded;

	//jump
	public AnimationCurve _jumpHeight;
	public AnimationCurve _jumpHeightToTarget;
	public AnimationCurve _jumpHeightFromTarget;
	[Header("Jump Config")]
	public float _defaultJumpHeight = 20.0f;
	public float _jumpAnimTime = 0.6f;
	public float _jumpAnimTimeToTarget = 0.5f;
	public float _jumpAnimTimeFromTarget = 0.5f;

	//SOUNDS
	[Header("Sounds")]
	public FCSoundClip _jump;
	public FCSoundClip _spinBall;

	[HideInInspector]
	public bool _noBallSound;
	public int _numTaunts;

	//UI
	[Header("UI")]
	public GameObject _debugUI;
	public TextBoxProxy _coinsText;
	public string _runnerBigWinLayer;
	private int _runnerOriginalLayer;
	Vector3 _eggmanStartPos;
	Vector3 _eggmanStartRot;
	Tweener _runnerMoveTween;
	Sequence _runnerSpeedBurstSequence;

	/// <summary>
	/// Keeps counting across big wins, so with _victoryPoseCount 3 the poses cycle through indices
	/// 0, 1, 2, 0.
	/// </summary>
	private int _IndexVictoryPose = 0;

	Transform _t;
	BigWinText _bigWin;
	SlotMachine _slotMachine;
	private Vector3 _jumpStart;
	private Tweener _jumpingTween;
	private System.Action onCameraComplete;
	/// <summary>
	/// Symbols that have already spewed rings in the current payline pass; cleared when payline
	/// index 0 animates.
	/// </summary>
	List<ReelSymbol> _usedSymbols = new List<ReelSymbol>();
	/// <summary>
	/// Reset in OnSpinStart, so rings show for at most one payline per spin.
	/// </summary>
	bool _showedRingsThisSpin = false;

	void Awake() {
        instance = this;
		_t = transform;
		_slotMachine = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();
		// Keeps its world position while moving under the camera root.
		_t.SetParent(CameraLocator.instance._root, true);
		// Replaces the prefab references with scene instances. _runner and the other fields below
		// are read from those instances, so these lines must run in this order.
		_runnerPrefabController = GameObject.Instantiate(_runnerPrefabController);
		_runnerRoot = _runnerPrefabController._t;
		_runnerRoot.SetParent(transform);
		_runner = _runnerPrefabController._runner;
		_runnerOriginalLayer = _runner.gameObject.layer;
		_eggmanAnim = GameObject.Instantiate(_eggmanAnim);
		_eggmanRoot = _eggmanAnim.transform;
		_eggmanRoot.SetParent(_t);
		_idleAnimationHash = Animator.StringToHash("Base.idle");
		_runnerT = _runner.transform;
		_eggmanStartPos = _eggmanRoot.position;
		_eggmanStartRot = _eggmanRoot.localRotation.eulerAngles;
		_currentStartPos = _cameraStartPos;
		_currentEndPos = _cameraEndPos;

		// Every handler added here is removed in OnDestroy. A handler left attached would keep
		// calling into a destroyed object.
		_slotMachine.OnPaylineAnimate += OnPaylineSymbolAnimation;
		_slotMachine.OnSpinStart += OnSpinStart;
		_slotMachine.OnReelsStopped += OnReelsStopped;
		_slotMachine.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
		_slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _bigWin.OnStart += OnBigWinStart;

		var pile = SpewManager.instance._pile;
		if (pile != null) {
			// Makes the coin pile fly to the target that OnReelsStopped gives it. OnDestroy turns
			// this off again.
			pile._useCustomPosition = true;
		}

		_slotMachine._themeConfig._disablePileCoinsAnimation = false;
	}

    /// <summary>
    /// A static event: it fires once from Start and is then cleared, so a listener added before a
    /// later instance starts has to subscribe again.
    /// </summary>
    public static event Action<RunningAnimationController> OnCreated;

    void Start() {
        if (OnCreated != null) {
            OnCreated(this);
        }
        OnCreated = null;
    }

	void OnDestroy() {
        instance = null;
        _slotMachine.OnPaylineAnimate -= OnPaylineSymbolAnimation;
		_slotMachine.OnSpinStart -= OnSpinStart;
		_slotMachine.OnReelsStopped -= OnReelsStopped;
		_slotMachine.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
		_slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _bigWin.OnStart -= OnBigWinStart;
		GameObject.Destroy(_cameras3D.gameObject);
		var pile = SpewManager.instance._pile;
		if (pile != null) {
			pile._useCustomPosition = false;
		}
	}

	public event Action<float> _onGroundMoved;
	public event Action _onRunnerStopMoving;

	void OnStartFreeSpins(int num) {
		MoveAtNormalSpeed();
	}

	// ----------UPDATE-----------

	void Update() {
		// Drops from walk to idle once _timeUntilSlowDown seconds have passed since the last spin
		// sequence ended, but only while no spin is running, at walk speed, and outside the bonus
		// game and free spin effects.
		if (!_slotMachine.IsSpinningOrEndOfSpin && _timeLastSpinEnded != 0 && _timeLastSpinEnded + _timeUntilSlowDown < Time.time && !_slotMachine._inBonusGame && _currentSpeedConfig == _runnerWalkConfig && !_slotMachine._inFreeSpinModeVfx) {
			ChangeSpeed(_runnerIdleConfig);
			_timeIdleStarted = Time.time;
			if (_onRunnerStopMoving != null) {
				_onRunnerStopMoving();
			}
			_runner.ResetTrigger("Tapping");
		}		
		else if (_currentSpeedConfig == _runnerIdleConfig && _timeIdleStarted != 0) {
			// Sets the tap trigger on the frames where the rounded idle time is a multiple of
			// _tapFootWait. With a wait of 5, that happens around 0, 5, 10 seconds and so on.
			if (Math.Round(Time.time - _timeIdleStarted) % _tapFootWait == 0) {
				_runner.SetTrigger("Tapping");
			} else {
				_runner.ResetTrigger("Tapping");
			}
		}
		
		// The speed moves by _runnerAccel each frame, not each second. From 2 toward 5 with accel
		// 0.5, it reads 2.5, 3 and so on, and arrives after six frames without overshooting.
		if (_runnerTargetSpeed != _runnerCurrentSpeed) { 
			if (_runnerTargetSpeed > _runnerCurrentSpeed) {
				_runnerCurrentSpeed = Math.Min(_runnerCurrentSpeed + _runnerAccel, _runnerTargetSpeed);
			} else {
				_runnerCurrentSpeed = Math.Max(_runnerCurrentSpeed - _runnerAccel, _runnerTargetSpeed);
			}
		}

		_runner.SetFloat("Speed", this._runnerCurrentSpeed);
		float groundSpeed = _runnerCurrentSpeed;
		var nameHash = _runner.GetCurrentAnimatorStateInfo(0).fullPathHash;
		//--- ignore custom speed and use idle animation if the runner is currently in the idle animation state
		if (nameHash == _idleAnimationHash) {
			groundSpeed = 0;
		}
		if (groundSpeed > 0) {
			// Example: speed 4, ground mod 1.5, camera mod 2 and a 0.02 s frame give a 0.24 unit
			// shift to the right.
			float pos = groundSpeed * _groundSpeedMod * _cameraSpeedMod * Time.deltaTime;
			Transform camT = _cameras3D.transform;
			camT.position += (Vector3.right * pos);
			// Wraps the camera back by the loop length so the tiles repeat. With start x 0 and end
			// x 100, a camera at 101 lands at 1.
			if (camT.position.x > _currentEndPos.position.x) {
				float diff = _currentEndPos.position.x - _currentStartPos.position.x;
				camT.position -= new Vector3(diff, 0, 0);
			}

			if (_onGroundMoved != null) {
				// Rings subscribe here after landing, so they drift with the ground by the same
				// distance.
				_onGroundMoved(pos);
			}
		}		
	}

	public void SwitchGroundTiles(bool toBonus) {
		_machineTiles.SetActive(!toBonus);
		_bonusTiles.SetActive(toBonus);
		// The sky dome rotates only on the machine tiles.
		_skyDome._rotate = !toBonus;
		_currentStartPos = toBonus ? _cameraStartPosBonus : _cameraStartPos;
		_currentEndPos = toBonus ? _cameraEndPosBonus : _cameraEndPos;

	}

	public void IncreaseOrDecreaseTargetSpeed(float amount) {
		// Adds to the current speed, not to the previous target.
		SetTargetSpeed(_runnerCurrentSpeed + amount);
	}

	public void SetTargetSpeed(float amount) {
		// Limits the target to between 0 and the ball tier's speed, the top of the range.
		_runnerTargetSpeed = Mathf.Clamp(amount, 0, _runnerBallConfig._runnerSpeed);
	}

	public void EggmanAnimTrigger(string trigger) {
		_eggmanAnim.SetTrigger(trigger);
	}

	public void RandomEggmanTaunt() {
		_eggmanAnim.SetInteger("TauntIndex", UnityEngine.Random.Range(0, _numTaunts));
		_eggmanAnim.SetTrigger("Taunt");
	}

	public void RestoreEggman(float animTime) {
		MoveEggman(_eggmanStartPos, _eggmanStartRot, animTime);
	}

	public void MoveEggman(Vector3 pos, Vector3 rot, float animTime) {
		Vector3 startPos = _eggmanRoot.position;
		Vector3 startRot = _eggmanRoot.localRotation.eulerAngles;
		// Tweens a 0 to 1 factor and blends the position and the Euler angles from the values
		// captured at the call.
		DOTween.To(()=> 0f, t=> 
		{
			_eggmanRoot.position = Vector3.Lerp(startPos, pos, t);
			_eggmanRoot.localRotation = Quaternion.Euler(Vector3.Lerp(startRot, rot, t));
		}, 1f, animTime).SetEase(Ease.Linear);
	}

	public void KillJumpingTween() {
		if (_jumpingTween != null) {
			_jumpingTween.Kill();
		}
	}

	/// <summary>
	/// Arcs from the current position to targetPos and back to the start. onTargetHit fires at the
	/// target and onComplete fires on landing, before the Grounded trigger.
	/// </summary>
	public void JumpAtTarget(Vector3 targetPos, Action onTargetHit = null, Action onComplete = null) {
		_runner.SetTrigger("SpinJump");

		if (_jump != null && _jump._audioClip != null) {
			AudioPlayer.instance.PlaySoundEffect(_jump);
		}

		// Stored in a field, so the return leg and SpinAttackAtTarget read the latest jump start.
		_jumpStart = _runnerRoot.position;

		_jumpingTween = DOTween.To(()=> 0f, t=> 
		{
			Vector3 pos = Vector3.Lerp(_jumpStart, targetPos, t);
			// The y value is shaped by the curve: a curve value of 1 puts the runner at the target
			// height and 0 puts it at the start height.
			pos.y = _jumpStart.y + (targetPos.y - _jumpStart.y) * _jumpHeightToTarget.Evaluate(t);
			_runnerRoot.position = pos;
		}, 1f, _jumpAnimTimeToTarget).SetEase(Ease.Linear).OnComplete(()=>
		{
			if (onTargetHit != null) {
				onTargetHit();
			}
			_jumpingTween = DOTween.To(()=> 0f, t=> 
			{
				Vector3 pos = Vector3.Lerp(targetPos, _jumpStart, t);
				pos.y = _jumpStart.y + (targetPos.y - _jumpStart.y) * _jumpHeightFromTarget.Evaluate(t);
				_runnerRoot.position = pos;
			}, 1f, _jumpAnimTimeFromTarget).SetEase(Ease.Linear).OnComplete(()=>
			{
				if (onComplete != null) {
					onComplete();
				}
				_jumpingTween = null;
				_runner.SetTrigger("Grounded");
			});
		});
	}

	/// <summary>
	/// A two-stage attack. It first rises in 0.3 s to a point 30% of the way toward the target and
	/// 3.5 units above the start. Then it stops the rising sound, raises OnReelsHit and hands off
	/// to SpinAttackAtTarget.
	/// </summary>
	public void SpinAttackAtTargetFull(Vector3 targetPos, Action onTargetHit = null, Action onComplete = null, bool noSounds = false) {
		_runner.SetTrigger("SpinJump");
		AudioSource risingSource = null;
		if (!noSounds && _jump != null && _jump._audioClip != null) {
			// Captures the playing source through the callback so the sound can be stopped when
			// the rise ends.
			AudioPlayer.instance.PlaySoundEffect(_jump, 0f, 1f, src => risingSource = src);
		}

		_jumpStart = _runnerRoot.position;
		Vector3 highPos = _jumpStart + (targetPos-_jumpStart) * .3f;
		highPos.y = _jumpStart.y + 3.5f;

		_jumpingTween = DOTween.To(()=> _jumpStart, pos=> _runnerRoot.position = pos, highPos, 0.30f).SetEase(Ease.Linear).OnComplete(()=>
		{
			if (risingSource != null) {
				risingSource.Stop();
			}

			if (OnReelsHit != null) {
				OnReelsHit();
			}

			SpinAttackAtTarget(targetPos, onTargetHit, onComplete);
		});
	}

	/// <summary>
	/// Dives in a straight line to targetPos in 0.15 s, then arcs back to _jumpStart. This method
	/// doesn't set _jumpStart, so it returns to wherever the last JumpAtTarget or
	/// SpinAttackAtTargetFull call started.
	/// </summary>
	public void SpinAttackAtTarget(Vector3 targetPos, Action onTargetHit = null, Action onComplete = null) {
		_runner.SetTrigger("SpinJump");

		AudioSource attackSource = null;

		Vector3 highPos = _runnerRoot.position;
		_jumpingTween = DOTween.To(()=> 0f, t=> 
		{
			_runnerRoot.position = Vector3.Lerp(highPos, targetPos, t);
		}, 1f, 0.15f).SetEase(Ease.Linear).OnComplete(()=>
		{
			if (onTargetHit != null) {
				onTargetHit();
			}

			if (attackSource != null) {
				attackSource.Stop();
			}

			_jumpingTween = DOTween.To(()=> 0f, t=> 
			{
				Vector3 pos = Vector3.Lerp(targetPos, _jumpStart, t);
				pos.y = _jumpStart.y + (targetPos.y - _jumpStart.y) * _jumpHeightFromTarget.Evaluate(t);
				_runnerRoot.position = pos;
			}, 1f, _jumpAnimTimeFromTarget).SetEase(Ease.Linear).OnComplete(()=>
			{
				if (onComplete != null) {
					onComplete();
				}
				_runner.SetTrigger("Grounded");
				_jumpingTween = null;
			});
		});
	}

	/// <summary>
	/// Jumps in place. A height of -1 is the marker that selects _defaultJumpHeight, and the
	/// _jumpHeight curve scales the height over _jumpAnimTime.
	/// </summary>
	public void Jump(bool highJump = false, float height = -1.0f) {
		_runner.SetTrigger(highJump ? "HighJump" : "SpinJump");
		if (height == -1) {
			height = _defaultJumpHeight;
		}
		Vector3 startPos = _runnerRoot.position;
		DOTween.To(()=> 0f, t=> 
		{
			Vector3 pos = startPos;
			pos.y = startPos.y + height * _jumpHeight.Evaluate(t);
			_runnerRoot.position = pos;
		}, 1f, _jumpAnimTime).SetEase(Ease.Linear).OnComplete(()=>
		{
			_runner.SetTrigger("Grounded");
		});
	}

	/// <summary>
	/// Chooses the rocket tier during free spin effects and walk otherwise, with no delay and
	/// without the ignore-if-slower check.
	/// </summary>
	public void MoveAtNormalSpeed() {
		if (_slotMachine._inFreeSpinModeVfx) {
			ChangeSpeed(_runnerRocketConfig, 0f, false, false);
		}
		else {
			ChangeSpeed(_runnerWalkConfig, 0f, false, false);
		}
	}

	/// <summary>
	/// Returns early when the config is already active. With ignoreIfSlower set, it also keeps a
	/// higher current target. noTweens changes the speed without moving the runner's x.
	/// </summary>
	public void ChangeSpeed(RunnerSpeedConfig newSpeed, float delayTweens = 0f, bool ignoreIfSlower = false, bool noTweens = false) {
		if (_currentSpeedConfig == newSpeed) {
			return;
		}

		if (ignoreIfSlower && _runnerTargetSpeed > newSpeed._runnerSpeed) {
			return;
		}
		
		_runnerTargetSpeed = newSpeed._runnerSpeed;
		_groundSpeedMod = newSpeed._groundSpeedMod;
		RunnerSpeedConfig previousSpeedConfig = _currentSpeedConfig;
		_currentSpeedConfig = newSpeed;
		// Any x tween or speed burst still running would fight the new move, so both are stopped
		// first.
		KillRunnerXPosTweens();
		if (!noTweens) {
			float animTime;
			Ease ease;
			float timeMod;
			// A slow-down, or the very first config, moves straight away with no extra delay.
			if (previousSpeedConfig == null || newSpeed._runnerSpeed < previousSpeedConfig._runnerSpeed) {
				//Slow down
				animTime = _xPosTweenSpeedDownTime;
				ease = _runnerSpeedDownMovePosEase;
				timeMod = 0;
			}
			else {
				//Speed up
				animTime = _xPosTweenSpeedUpTime;
				ease = _runnerSpeedUpMovePosEase;
				//delay the tween by the amount of time it takes for the current speed to reach the target speed, not the same as acceleration time because it accelerates per second.
				float speedDiff = Math.Abs(_runnerTargetSpeed - _runnerCurrentSpeed);
				// Waits the frames needed to reach the new speed. Target 8 from 2 at accel 0.5
				// takes 12 frames, which is about 0.19 s at 0.016 s per frame.
				timeMod = speedDiff / _runnerAccel * Time.deltaTime;
			}
			if (!SlotMachine.instance._simulatorSkipLogs) {
				ZENLANIX.Debug.Log("RunningAnimationController.ChangeSpeed: Moving Sonic! He's going to: " + newSpeed.GetRunnerXPos());
			}
			_runnerMoveTween = _runnerRoot.DOLocalMoveX(newSpeed.GetRunnerXPos(), animTime).SetEase(ease).SetDelay(delayTweens + timeMod).OnComplete(()=>{_runnerMoveTween = null;});
		}

		// Speed particles show for the ball and rocket tiers, and the rocket effect shows only for
		// rocket. Every other tier turns both off.
		if (newSpeed == _runnerBallConfig || newSpeed == _runnerRocketConfig) {
			if (!_runnerSpeedParticlesOn) {
				ToggleSpeedParticles(true);
			}
			if (newSpeed == _runnerRocketConfig && !_runnerRocketVfxOn) {
				ToggleRocketSpeedVFX(true);
			}
		} else {
			if (_runnerSpeedParticlesOn) {
				ToggleSpeedParticles(false);
			}
			if (_runnerRocketVfxOn) {
				ToggleRocketSpeedVFX(false);
			}
		}
	}

	public void KillRunnerXPosTweens() {
		if (_runnerMoveTween != null) {
			DOTween.Kill(_runnerMoveTween);
			_runnerMoveTween = null;
		}
		if (_runnerSpeedBurstSequence != null) {
			_runnerSpeedBurstSequence.Kill();
			_runnerSpeedBurstSequence = null;
		}
	}

	/// <summary>
	/// Adds a short surge forward by _speedBurstDistance and back to the tier's x. It is skipped
	/// while a ChangeSpeed move is still running.
	/// </summary>
	void SpeedBoost() {
		if (_runnerMoveTween == null) {
			if (_runnerSpeedBurstSequence != null) {
				_runnerSpeedBurstSequence.Kill();
			}

			float newPos = _currentSpeedConfig.GetRunnerXPos() + _speedBurstDistance;
			float oldPos = _currentSpeedConfig.GetRunnerXPos();
			_runnerSpeedBurstSequence = DOTween.Sequence();
			_runnerSpeedBurstSequence.Append(_runnerRoot.DOLocalMoveX(newPos, _speedBurstTweenTimeTo).SetEase(_speedBurstEase));
			_runnerSpeedBurstSequence.Append(_runnerRoot.DOLocalMoveX(oldPos, _speedBurstTweenTimeFrom).SetEase(_speedBurstFromEase));
			_runnerSpeedBurstSequence.AppendCallback(()=> {
				_runnerSpeedBurstSequence = null;
			});
		}
	}

	void CameraAnimComplete() {
		if (onCameraComplete != null) {
			onCameraComplete();
		}
	}

	void ToggleSpeedParticles(bool active) {
		// Emission stops at once, but each object is hidden only 0.5 s later, which leaves time
		// for the particles already emitted.
		for (int i = 0, len = _runnerPrefabController._runnerSpeedParticles.Length; i < len; i++) {
			ParticleSystem particle = _runnerPrefabController._runnerSpeedParticles[i];
			particle.enableEmission = active;
			if (active) {
				particle.gameObject.SetActive(active);
			}
			else {
				HelperMethods.CallAfterDelay(()=>{
					particle.gameObject.SetActive(active);
				}, 0.5f);
			}
		}
		//invincibility effect
		if (active && _slotMachine._inFreeSpinModeOrWonFreeSpins) {
			_runnerPrefabController._invincibilityEffect.enableEmission = true;
			_runnerPrefabController._invincibilityEffect.gameObject.SetActive(true);
		}
		else {
			if (_runnerPrefabController._invincibilityEffect.gameObject.activeSelf) {
				_runnerPrefabController._invincibilityEffect.enableEmission = false;
				HelperMethods.CallAfterDelay(()=>{
						_runnerPrefabController._invincibilityEffect.gameObject.SetActive(false);
					}, 0.5f);
			}
		}
		_runnerSpeedParticlesOn = active;
	}

	void ToggleRocketSpeedVFX(bool active) {
		for (int i = 0, len = _runnerPrefabController._runnerSpeedVfx.Length; i < len; i++) {
			_runnerPrefabController._runnerSpeedVfx[i].SetActive(active);
		}
		_runnerRocketVfxOn = active;
	}

	//When the player hits the spin button, the runner will begin to run on the spot.
	void OnSpinStart() {
		// A new spin allows rings again. The speed then goes up to rocket in free spin effects, or
		// up to walk, or, when already that fast, gets a speed burst.
		_showedRingsThisSpin = false;
		if (_slotMachine._inFreeSpinModeVfx && _runnerTargetSpeed < _runnerRocketConfig._runnerSpeed) {
			MoveAtNormalSpeed();
		}
		else if (_runnerTargetSpeed < _runnerWalkConfig._runnerSpeed) {
			ChangeSpeed(_runnerWalkConfig);
		} else {
			SpeedBoost();
		}
	}

	void OnReelsStopped() {
		var pile = SpewManager.instance._pile;
		if (pile != null) {
			// Aims the coin pile 120 units above the runner's position in UI space, flattened to z
			// 0.
			Vector3 pos = this.GetRunnerPosition() + new Vector3(0, 120, 0);
			pos.z = 0;
			pile.SetTarget(pos);
		}
	}

	void OnEndOfSpinSequenceDone() {
		_timeLastSpinEnded = Time.time;
		// After free spins end, this returns the runner to the tier that matches the machine
		// state.
		if (_slotMachine._doneFreeSpinning) {
			MoveAtNormalSpeed();
		}
	}

	void OnBigWinStart(BigWinText.CustomBigWin.Message message) {
		KillRunnerXPosTweens();
		float postBigWinDelay = 1.5f;
		// On widescreen the runner stands 0.2 further along x and doesn't get the 0.53 vertical
		// lift.
		float widescreenMod = Brain._widescreen ? 0.2f : 0;
		_runner.SetTrigger("VictoryPose");
		int index = _IndexVictoryPose % _victoryPoseCount;
		_runner.SetInteger("VictoryPoseIndex", index);
		_IndexVictoryPose++;
		ReelHolderSonicMachine.instance.HideEngineGlow();

		// Runs after reaching the pose position. It removes the speed effects, moves the runner to
		// the big win layer and schedules OnVictoryPoseEnd after 1.5 s.
		_runnerRoot.DOLocalMoveX(_runnerWalkConfig.GetRunnerXPos() + widescreenMod, 0.3f).OnComplete(()=>
		{
			if (!Brain._widescreen) {
				_runnerRoot.DOLocalMoveY(_runnerRoot.localPosition.y + 0.53f, 0.2f).SetDelay(0.3f);
			}
			if (_runnerRocketVfxOn) {
				ToggleRocketSpeedVFX(false);
			}
			ToggleSpeedParticles(false);
			HelperMethods.ChangeLayer(_runner.gameObject, _runnerBigWinLayer);
			OnVictoryPoseEnd(postBigWinDelay);
		});

		if (!Brain._widescreen) {
			HelperMethods.CallAfterDelay(()=>{
				// Undoes the 0.53 lift at the same 1.5 s delay that OnVictoryPoseEnd uses.
				_runnerRoot.DOLocalMoveY(_runnerRoot.localPosition.y - 0.53f, 0.2f);
			}, postBigWinDelay);
		}
	}

	/// <summary>
	/// After the delay, it restores the runner's layer, brings the effects back for the ball or
	/// rocket tier, returns the runner to the current tier's x and restores the engine glow.
	/// </summary>
	public void OnVictoryPoseEnd(float delay) {
		HelperMethods.CallAfterDelay(()=>{
			HelperMethods.ChangeLayer(_runner.gameObject, _runnerOriginalLayer);
			if (_currentSpeedConfig == _runnerRocketConfig || _currentSpeedConfig == _runnerBallConfig) {
				ToggleRocketSpeedVFX(true);
				ToggleSpeedParticles(true);
			}
			_runnerRoot.DOLocalMoveX(_currentSpeedConfig.GetRunnerXPos(), 0.3f);
			ReelHolderSonicMachine.instance.RestoreEngineGlow();
		}, delay);
	}

	void OnPaylineSymbolAnimation(PaylineSymbolPositions payline, PaylineController.PaylineAnimationState state, int index) {
		//only think about winning lines
		if (_showedRingsThisSpin || state._phase != PaylineController.Phase.All) {
			return;
		}

		// Big wins and five-of-a-kind results skip the rings entirely.
		if (_slotMachine._model._gotBigWin || _slotMachine._model._got5OAK) {
			return;
		}

		_showedRingsThisSpin = true;

		if (index == 0) {
			_usedSymbols.Clear();
		}

		for (int i = 0; i < payline._paylineResult._count; i++) {
			// With ring animation off, winnings are shown once for the first symbol and nothing
			// else happens.
			if (!_playRingsAnimation) {
				if (i == 0) {
					ShowWinnings();
				}
				return;
			}
			ReelSymbol symbol = payline.GetSymbol(i);
			if (_usedSymbols.Contains(symbol)) {
				return;
			}
			_usedSymbols.Add(symbol);
			Camera cam = CameraLocator.instance._symbols;
			Vector3 pos = cam.WorldToScreenPoint(symbol.GetPosition());
			Camera aboveCam = Camera3DController.instance._3DSceneAbove;
			// Sets the screen depth to the runner's distance from the above camera, so the
			// symbol's screen point maps back to the runner's depth.
			pos.z = _runnerT.position.z - aboveCam.transform.position.z;
			// The inclusive bound spawns _ringPerSymbol + 1 rings for each symbol. Only the very
			// first ring shows the winnings when it lands.
			for (int j = 0; j <= _ringPerSymbol; j++) {
				float rand = UnityEngine.Random.Range(_ringSpewModRange.x, _ringSpewModRange.y);
				// Every ring gets a random spread size from _ringSpewModRange, used for x and y
				// and zero for z.
				ExplodeRingToRunner(aboveCam.ScreenToWorldPoint(pos), new Vector3(rand, rand, 0), i == 0 && j == 0 ? ShowWinnings : null);
			}
		}
	}

	public void ShowWinnings() {
		double winnings = _slotMachine._model._currentSpinResultSummary._totalPayout;
		//only show the winnings if its bigger than 0
		if (winnings > 0) {
			ShowWinnings(winnings);
		}
	}

	public void ShowWinnings(double winnings) {
	}

	/// <summary>
	/// Spawns numRings rings, each scaling dirMod per axis by its own random factor in [lowRange,
	/// highRange). onComplete runs once per ring.
	/// </summary>
	public void ExplodeRingsToRunner(Vector3 startPos, Vector3 dirMod, int numRings, float lowRange, float highRange, Action onComplete) {
		for (int i = 0; i < numRings; i++) {
			ExplodeRingToRunner(startPos, new Vector3(UnityEngine.Random.Range(lowRange, highRange) * dirMod.x, UnityEngine.Random.Range(lowRange, highRange) * dirMod.y, UnityEngine.Random.Range(lowRange, highRange) * dirMod.z), onComplete);
		}
	}

	public void ExplodeRingToRunner(Vector3 startPos, Vector3 dirMod, Action onComplete = null) {
		Transform ringT = GameObject.Instantiate(_ringPrefab);
		ringT.SetParent(_ringParent, false);
		ringT.position = startPos;
		RingController ring = ringT.GetComponent<RingController>();
		ring.Init(this, _runnerT.position.x);

		// A random unit direction with y forced to zero or above, so rings burst sideways or
		// upward, never downward, before being scaled per axis by dirMod.
		Vector3 randPos = UnityEngine.Random.insideUnitSphere.normalized;
		randPos.y = Mathf.Abs(randPos.y);
		Vector3 im = new Vector3(randPos.x * dirMod.x, randPos.y * dirMod.y, randPos.z * dirMod.z);
		Vector3 imPos = ringT.position + im;
		DOTween.Sequence().Append(ringT.DOMove(imPos, UnityEngine.Random.Range(0.2f, 0.52f)).SetEase(Ease.OutCirc)).Append(DOTween.To(()=> 0f, t=> {
			// Lerps toward the runner's live position, so the ring homes in even while the runner
			// moves.
			ringT.position = Vector3.Lerp(imPos, _runnerT.position, t);
		}, 1f, 0.5f).SetEase(Ease.InCirc)).OnComplete(()=>{
			_onGroundMoved += ring.OnGroundMove;
			if (onComplete != null) {
				onComplete();
			}
		});
	}

	//Increment the ground speed modifier
	public void IncrementGroundMod(float value) {
		// The multiplier never goes below 1.
		_groundSpeedMod += value;

		if (_groundSpeedMod < 1.0f) {
			_groundSpeedMod = 1.0f;
		}
	}

	//Increment the runner acceleration
	public void IncrementAcceleration(float value) {
		_runnerAccel += value;

		// Acceleration never goes below 0.1 per frame, so the speed always reaches its target.
		if (_runnerAccel < 0.1f) {
			_runnerAccel = 0.1f;
		}
	}

	public void DebugJumpToRandomSymbol() {
		// Picks a reel from 0 to 4 and a row from 0 to 2, since Random.Range excludes its integer
		// upper bound.
		int reelIndex = UnityEngine.Random.Range(0, 5);
		int symbolIndex = UnityEngine.Random.Range(0, 3);
		Vector3 pos = ReelManagerView.instance.GetSymbols(reelIndex)[symbolIndex]._SymbolRoot.position;
		JumpAtTarget(pos);
	}

	public void DebugJump() {
		Jump();
	}

	public void ResetButton() {
		//set everything to 0 again
		_runnerTargetSpeed = 0.0f;
		_runnerCurrentSpeed = 0.0f;
	}

	public Vector3 GetRunnerPosition() {
		// Converts the runner's world position to a screen point through the above camera, then to
		// a world point through the UI camera, which puts it in UI space.
		Camera cam = Camera3DController.instance._3DSceneAbove;
		Vector3 pos = cam.WorldToScreenPoint(_runnerT.position);
		Camera uiCam = CameraLocator.instance._ui;
		Vector3 screenPos = uiCam.ScreenToWorldPoint(pos);
		return screenPos;
	}

	public void DebugDisplayRunnerPosition() {
		ZENLANIX.Debug.LogError("RunningAnimationController: SonicRoot: " + _runnerRoot.localPosition + " Sonic: " + _runnerT.localPosition);
	}
}
