/*
 * Drives one racing ball along a chain of level blocks, computing its position each physics step
 * from distance travelled on the block's path for this ball's `_id` instead of from rigidbody
 * velocity. `Begin` must supply the starting block and the death round and block before
 * `FixedUpdate` moves anything, and `StartRunning` then ramps speed up from the zero set in
 * `Start`. `DoRandomJump` starts a chain of jumps that continues through collisions, with each
 * landing rolling a death chance that only counts on the chosen death block. Entering a hammer
 * section during the death round marks one hammer to hit this ball. Falling or being struck sets
 * `_waitingToDie`, which freezes movement until the delayed `_onDeath` event fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;

public class SuperMonkeyBonus3dBall : MonoBehaviour
{
	public int _id;
	public float _speed;
	public FloatRange _forwardOffset;
	public FloatRange _sideOffset;
	public FloatRange _deathOffset;
	public float _offsetAnimTime;
	public float _fallOffY;
	public Transform _ballRotate;
	public float _rotationSpeed;

	public Sprite _uiSprite;
	public Sprite _endScreenSprite;
	public HeroMonkeyController _monkeyAnim;
	public GameObject _playerFx;
	public GameObject _playerMovingFx;
	public MeshRenderer _shadow;
	public float _shadowOffsetY;
	public Animator _monkeyAnimator;
	public float _jumpForce;
	public float _jumpTime;
	/// <summary>
	/// Indexed by the jump count left after each landing; `DoRandomJump` sets that count to 8, so
	/// indices 7 down to 0 are read.
	/// </summary>
	public float[] _jumpDeathChance;
	public string _monkeyName;
	public GameObject _nameIntro;

	public bool _alive { get; private set; }

	private SuperMonkeyBonus3dLevelBlock _currentBlock;
	private DG.Tweening.Tween _pathTween;
	private float _distance;
	private Rigidbody _rb;
	private Vector3 _offset = Vector3.zero;
	/// <summary>
	/// Holds the 20 most recent path points, one added per step; `Start` seeds every slot with the
	/// spawn position so the first headings are defined.
	/// </summary>
	private List<Vector3> _prevPositions;
	private bool _waitingToDie;
	private int _deathRound;
	private int _deathBlockId;
	private float _startRotationSpeed;
	private SuperMonkeyBonus3dBall _playerBall;
	private int _currentRound;
	private bool _isCentering;
	private int _jumpCount;
	private float _startSpeed;
	public double _points { get; private set; }
	[SerializeField] private Transform _knockOffVFX;

	public event Action<double, bool> _onAddPoints;
	public event Action<SuperMonkeyBonus3dBall> _onPathComplete;
	public event Action<SuperMonkeyBonus3dBall> _onDeath;
	public event Action<int> _onStartRound;

	public bool _isPlayer { get; private set; }
	public bool _reachedGoal { get; private set; }

	public Transform _cheerVfx;

	/// <summary>
	/// Caches the configured speeds and then zeroes them, so the ball stays still until
	/// `StartRunning` tweens them back. `_currentRound` starts at -1 so the first block, round 0 or
	/// higher, raises `_onStartRound`.
	/// </summary>
	void Start()
	{
		_rb = GetComponent<Rigidbody>();
		_prevPositions = new List<Vector3>();
		for (int i = 0; i < 20; i++)
		{
			_prevPositions.Add(_rb.position);
		}

		_startRotationSpeed = _rotationSpeed;

		_startSpeed = _speed;

		_rotationSpeed = 0;
		_speed = 0;

		_currentRound = -1;

		_points = 1;
	}

	void FixedUpdate()
	{
		// Spin runs even when dead or waiting, so the ball keeps turning at whatever
		// `_rotationSpeed` holds; `CompletePath` sets it to 0.
		_ballRotate.Rotate(transform.right, _rotationSpeed * Time.deltaTime);

		if (!_alive || _waitingToDie) return;

		if (_currentBlock != null)
		{
			if (_pathTween == null) _pathTween = _currentBlock._tweens[_id];

			float length = _currentBlock._normalizedLength;
			// A non-positive normalized length falls back to the tween's own path length, so
			// `_distance` is measured in whichever unit applies.
			if (length <= 0) length = _pathTween.PathLength();

			_distance += _speed * Time.fixedDeltaTime;
			if (_distance > length)
			{
				// Moved to the next block? Need to fetch the next block, decrement distance by block length
				SuperMonkeyBonus3dLevelBlock nextBlock = _currentBlock._nextBlock;
				if (nextBlock == null)
				{
					_currentBlock = null;
					CompletePath();
					return;
				}
				else if(nextBlock._id == 1)
				{
					// Blocks with `_id` 1 lead into a hammer section; the scan walks forward to
					// the first block that has hammers.
					SuperMonkeyBonus3dLevelBlock hammerBlock = nextBlock;
					while(hammerBlock._hammers.Length == 0)
					{
						hammerBlock = hammerBlock._nextBlock;
					}

					SuperMonkeyBonus3dHammer[] hammers = hammerBlock._hammers;

					// In the death round, hammers are drawn at random until one not yet marked to
					// kill is found, so the loop only ends once such a hammer is drawn.
					if( _deathRound == hammerBlock._round)
					{
						while(true)
						{
							int randInt = UnityEngine.Random.Range(0, hammers.Length);
							SuperMonkeyBonus3dHammer randHammer = hammers[randInt];
							if(!randHammer.WillKill())
							{
								randHammer.SetDeath(_id);
								break;
							}
						}
					}

					// `SetFinalPosition` acts only on hammers still idle, so balls arriving later
					// do not reset a swing already set.
					for(int i = 0; i < hammers.Length; i++)
					{
						hammers[i].SetFinalPosition();
					}
				}

				// Leftover distance carries into the next block, for example length 10 and
				// distance 10.3 gives 0.3. Only one block is crossed per step.
				_distance -= length;
				_currentBlock = nextBlock;
				_pathTween = _currentBlock._tweens[_id];

				length = _currentBlock._normalizedLength;
				if (length <= 0) length = _pathTween.PathLength();

				if (_currentBlock._round > _currentRound)
				{
					_currentRound = _currentBlock._round;
					if (_onStartRound != null) _onStartRound(_currentRound);
				}
			}
			float blockProgress = _distance / length;

			// In the last 20% of a block, the side offset eases back to centre over one second.
			// `_isCentering` stops a new tween from starting on each step.
			if (!_isCentering && blockProgress >= 0.8f && _offset.x != 0)
			{
				_isCentering = true;

				// 0 is the middle! Pos offsets are to the right, negative ones are to the left
				DOTween.To(() => _offset, v => _offset = v, Vector3.zero, 1).OnComplete(() => { _isCentering = false; });
			}

			// The path point is block-local, so its x and z are turned by the block's axes and
			// added to the block position. Height is taken from the rigidbody, which leaves
			// gravity and jumps in control of y.
			Vector3 pointOnPath = _pathTween.PathGetPoint(blockProgress);
			Vector3 directionalOffset = _currentBlock.transform.forward * pointOnPath.z + _currentBlock.transform.right * pointOnPath.x;
			pointOnPath = _currentBlock.transform.localPosition;
			pointOnPath.y = 0f;
			pointOnPath += new Vector3(directionalOffset.x, _rb.position.y, directionalOffset.z);

			// Only rotate if rotationSpeed has returned to normal, else it flicks to hard forward at the end
			if(_rotationSpeed >= _startRotationSpeed - 1)
			{
				// Averaging the oldest and newest of the 20 samples smooths the heading, so small
				// side shifts do not jerk the facing.
				Vector3 prevPosAvg = (_prevPositions[0] + _prevPositions[19]) / 2f;
				Vector3 toNewPos = pointOnPath - prevPosAvg;
				toNewPos.y = 0f;
				// Converts an atan2 angle measured from +X into a Unity yaw measured from +Z. For
				// example, motion along +Z gives 90-90 = 0 degrees.
				transform.eulerAngles = new Vector3(0f, 90f - Mathf.Atan2(toNewPos.z, toNewPos.x) * Mathf.Rad2Deg, 0f);
			}

			_prevPositions.RemoveAt(0);
			_prevPositions.Add(pointOnPath);
			// Arbitrary lead + non-velocity based movement to produce more deterministic/independent behaviour (from physics, FPS and timing)
			Vector3 newPos = pointOnPath + (transform.forward * _offset.z + transform.right * _offset.x);
			// Writing the position directly each step overrides horizontal physics motion, while
			// height still comes from the rigidbody.
			_rb.position = newPos;

			// Update shadow while on the ground
			if (_jumpCount == 0)
			{
				// The ground height is updated only while no jumps are pending, so the shadow
				// stays at floor level during a jump chain.
				_shadow.material.SetFloat("_GroundHeigh", _rb.position.y + _shadowOffsetY);
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if (_waitingToDie || !_alive) return;

		// The hammer component is looked up on the collider's parent. A hit only counts during the
		// ball's death round.
		SuperMonkeyBonus3dHammer hammer = other.transform.parent.GetComponent<SuperMonkeyBonus3dHammer>();
		if (hammer != null && _currentBlock._round == _deathRound)
		{
			// Play SFX if ball is alive
			if(AudioPlayer.CanPlay(_hitHammer))
			{
			    AudioPlayer.instance.PlaySoundEffect(_hitHammer);
			}

			// The push is horizontal, pointing away from the hammer and scaled to that hammer's
			// `_collisionForce`.
			Vector3 force = transform.position - other.transform.position;
			force.y = 0f;
			force = force.normalized * hammer._collisionForce;
			KnockOff(force);
		}
	}

	/// <summary>
	/// Velocity is cleared so only the given force sets the flight, and `SetWaitingToDie(0)` stops
	/// path movement at once.
	/// </summary>
	public void KnockOff(Vector3 force)
	{
		_rb.velocity = Vector3.zero;
		_rb.AddForce(force);
		SetWaitingToDie(0f);

		PlayKnockOffVFX();
	}

	private void PlayKnockOffVFX()
	{
		_knockOffVFX.gameObject.SetActive(true);
		// Reparenting leaves the effect where the hit happened instead of letting it follow the
		// ball.
		_knockOffVFX.parent = this.transform.parent;
	}

	[HeaderAttribute("Sounds")]
	public FCSoundClip[] _wobbleVo;
	public FCSoundClip[] _fallOffVo;
	public FCSoundClip[] _bumpHitVo;
	public FCSoundClip[] _land;
	public FCSoundClip _fall;
	public FCSoundClip _jump;
	public FCSoundClip _hitHammer;

	private void PlayRandomSfx(FCSoundClip[] clips, float delay = 0f, float volume = 1f)
	{
		if (AudioPlayer.instance != null)
		{
			FCSoundClip clip = clips[UnityEngine.Random.Range(0, clips.Length)];
			AudioPlayer.instance.PlaySoundEffect(clip, delay, volume);
		}
	}

	IEnumerator KillAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

		_alive = false;
		if (_onDeath != null) _onDeath(this);
	}

	public void Begin(SuperMonkeyBonus3dLevelBlock block, int deathRound, int deathBlockId)
	{
		_currentBlock = block;
		_deathRound = deathRound;
		_deathBlockId = deathBlockId;
		_alive = true;
	}

	/// <summary>
	/// Individual points replace `_points` rather than adding to it. Team points leave `_points`
	/// unchanged and are passed on as given.
	/// </summary>
	public void AddPoints(double points, bool teamPoints, bool doCallback = true)
	{
		if (!teamPoints)
		{
			_points = points;
		}

		Debug.Log(String.Format("{0} add {2}points {1}", _monkeyName, points, (teamPoints ? "team " : string.Empty)));
		if (doCallback && _onAddPoints != null) _onAddPoints(teamPoints ? points : _points, teamPoints);
	}

	void CompletePath()
	{
		_rotationSpeed = 0f;

		_reachedGoal = true;
		_rb.isKinematic = true;
		if (_onPathComplete != null) _onPathComplete(this);
	}

	/// <summary>
	/// The same player ball is given to every ball. Each ball keeps it to set the volume of its
	/// jump voice.
	/// </summary>
	public void SetPlayer(SuperMonkeyBonus3dBall playerBall)
	{
		_playerBall = playerBall;

		bool isPlayer = playerBall == this;
		_playerFx.SetActive(isPlayer);
		_isPlayer = isPlayer;
	}

	public void DoRandomJump()
	{
		if (_waitingToDie || !_alive) return;

		// The first jump passes a death chance of 0, so it can never kill; later landings roll
		// against `_jumpDeathChance`.
		Jump(_jumpForce, _jumpTime, 0);
		_jumpCount = 8;

		// Plays at full volume for the player's ball or once the player is dead, otherwise at 0.2.
		PlayRandomSfx(_bumpHitVo, 0f, _playerBall == this || !_playerBall._alive ? 1f : 0.2f);
		if (AudioPlayer.CanPlay(_jump))
		{
			AudioPlayer.instance.PlaySoundEffect(_jump);
		}
	}

	public void StartRunning()
	{
		_monkeyAnimator.SetBool("Run", true);
		if (_isPlayer) _playerMovingFx.SetActive(true);

		// Both tweens start from 0 rather than the current value and reach the cached speeds after
		// 2 seconds.
		DOTween.To(() => 0f, speed => _speed = speed, _startSpeed, 2f).SetEase(Ease.InOutQuad);
		DOTween.To(() => 0f, speed => _rotationSpeed = speed, _startRotationSpeed, 2f).SetEase(Ease.InOutQuad);
	}

	public void StartCheer()
	{
		_monkeyAnimator.SetTrigger("Cheer");
		_playerMovingFx.SetActive(false);
	}

	/// <summary>
	/// The flag stops movement and jumping at once. After `delay` the shadow fades, the sounds
	/// start 0.5 seconds later, and the kill coroutine fires at the same moment.
	/// </summary>
	void SetWaitingToDie(float delay)
	{
		_waitingToDie = true;
		HelperMethods.CallAfterDelay(() =>
		{
			Color c = _shadow.material.GetColor("_Tint");
			DOTween.To(
				() => c,
				v => _shadow.material.SetColor("_Tint", v),
				Color.clear, 0.35f
			);
			StartCoroutine(KillAfterDelay(0.5f));

			//Play a random falloff vo
			PlayRandomSfx(_fallOffVo, 0.5f, 1);
			if (AudioPlayer.CanPlay(_fall))
			{
				AudioPlayer.instance.PlaySoundEffect(_fall, 0.5f);
			}

			_monkeyAnimator.SetTrigger("Fall");
		}, delay);
	}

	void Jump(float jumpForce, float jumpTime, float deathChance)
	{
		if (_waitingToDie || !_alive) return;

		// A fatal jump needs the death round, the death block and a random roll below
		// `deathChance`.
		if (_currentBlock._round == _deathRound && _currentBlock._id == _deathBlockId && UnityEngine.Random.value < deathChance)
		{
			int direction = 1;
			// The ball falls toward the side it already leans to; from the exact centre the side
			// is picked by coin flip.
			if (_offset.x < 0 || (_offset.x == 0f && UnityEngine.Random.value < 0.5f)) direction = -1;
			Vector3 forward = -_currentBlock.transform.forward;
			Vector3 right = _currentBlock.transform.right;
			// Backward along the block scaled by speed, plus sideways by a random death offset
			// less the current lean. It is then normalised to length `_speed` with y cleared, and
			// the upward force does the lift.
			Vector3 killForce = (forward * _speed) + right * (_deathOffset.GetRandomValue() - Mathf.Abs(_offset.x)) * direction;
			Vector3 normalisedForce = killForce.normalized * _speed;
			normalisedForce.y = 0;

			_rb.velocity = normalisedForce;
			_rb.AddForce(Vector3.up * _jumpForce);
			SetWaitingToDie(0.6f);
		}
		else
		{
			Vector3 newVelocity = _rb.velocity;
			// Vertical velocity is cleared so every jump reaches the same height whatever the fall
			// speed was.
			newVelocity.y = 0;
			_rb.velocity = newVelocity;
			_rb.AddForce(Vector3.up * _jumpForce);

			// Move to a random position to either side while jumping
			Vector3 oldOffset = _offset;
			Vector3 offset = _offset;

			// The new offset is drawn fresh rather than added to the current one, then blended
			// from the old value over `_jumpTime`.
			offset = Vector3.right * _sideOffset.GetRandomValue();
			DOTween.To(() => 0f, t => _offset = Vector3.Lerp(oldOffset, offset, t), 1f, _jumpTime).SetEase(Ease.Linear);
		}
	}

	void OnCollisionEnter(Collision coll)
	{
		// Any collision while jumps are pending counts as a landing and triggers the next jump.
		if (_jumpCount > 0)
		{
			_jumpCount--;
			FCSoundClip landClip = _land[UnityEngine.Random.Range(0, _land.Length)];
			if (AudioPlayer.CanPlay(landClip))
			{
				AudioPlayer.instance.PlaySoundEffect(landClip);

				//Play wobble vo at high side
				float horizontalSideOffset = Mathf.Abs(_offset.x);
				// The wobble voice plays in the outer 20% of the side range; for example, with a
				// max of 2 the lean must be above 1.6 and no more than 2.
				if (horizontalSideOffset > _sideOffset._max * 0.8f & horizontalSideOffset <= _sideOffset._max)
				{
					PlayRandomSfx(_wobbleVo);
				}
			}

			// With the counter at 1 this decrements to 0 and jumps once more using index 0; the
			// next landing does not jump.
			Jump(_jumpForce, _jumpTime, _jumpDeathChance[_jumpCount]);
		}
	}

	public bool IsAlive()
	{
		return _alive;
	}
}
