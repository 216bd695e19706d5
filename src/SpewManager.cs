/*
 * Launches pooled coin, star and tournament-symbol objects along curved paths from a start point
 * to a target. When each one lands it credits a CreditBalance or the experience view, or runs a
 * callback; the class also runs the level-up jackpot window. Objects are taken from the Last end
 * of three linked-list pools and pushed back on the First end once they land, so each pool cycles
 * in order. Public Spew methods work out counts and timing, then start coroutines, and each
 * launched object runs its own MoveCoin coroutine or HOTween tween. The counters _spewing and
 * _spewingStars are read by Advance, the jackpot coroutine and the disable coroutine, which hold
 * back while objects are still being launched; coin-loop audio is scheduled through start and end
 * times that Update polls each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FC;
using HOTween = Holoville.HOTween.HOTween;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;

/// <summary>
/// Reachable through the static instance, which Awake and OnEnable set; implements iWindow so
/// FullScreenWindow can show and hide it during jackpot mode.
/// </summary>
public class SpewManager : MonoBehaviour, iWindow {
	/// <summary>
	/// Seconds between launches in SpewCoinsLoopCor; a 1 s loop launches near 0, 0.13, 0.26 … 0.91
	/// s, about eight coins, depending on frame timing.
	/// </summary>
	private const float COIN_LAUNCH_INTERVAL = 0.13f;
	public const float COIN_ANIMATION_TIME = 1f;
	public GameObject _coinPrefab;
	public TreasureCoin[] _coins;
	public GameObject [] _starsPrefab;
	public TreasureCoin[] _stars;
	public GameObject _tournamentSymbolPrefab;
    public TreasureCoin[] _tournamentSymbols;
	public Transform _coinParent;
	public AnimationCurve _upRotateCurve;
	public AnimationCurve _upRotateCurveEarly;
	public AnimationCurve _upRotateCurveLate;
	public AnimationCurve _debugRotateCurve;
	public AnimationCurve _prizeMoveCurve;
	/// <summary>
	/// Counts of SpewFakeCoinsCor and SpewFakeStarsCor coroutines still launching; Advance returns
	/// early, and the jackpot and disable coroutines wait, while either is above zero.
	/// </summary>
	public int _spewing = 0;
	public int _spewingStars = 0;
	public int _spewingJackpot = 0;
	/// <summary>
	/// Interval between fake coin launches, lerped by the fraction of the pool used: 0.1 s when few
	/// coins fly, 0.03 s when the whole pool does, so 25 of 50 coins gives 0.065 s.
	/// </summary>
	public float _coinSpewTimeMinCoins = .1f;
	public float _coinSpewTimeMaxCoins = .03f;
	/// <summary>
	/// Units per second used to turn path length into MoveCoin's flight time, before the 0.55
	/// factor and speedMod are applied.
	/// </summary>
	public float _coinSpewMovementSpeed = 1200f;
	public bool _inJackpotMode;
	public bool _jackpotModeClicked;
	public CoinHitAnimation _coinHitFxPrefab;
    public CoinHitAnimation _coinHitFxPrefabTablet;
    public CoinHitAnimation _coinStartFxPrefab;

	/// <summary>
	/// Coins in flight from SpewCoinsLoopCor only; Update treats an empty list as the loop having
	/// finished.
	/// </summary>
	private List<AnimatedCoin> _animatedCoins = new List<AnimatedCoin>();
	/// <summary>
	/// Pools: items are taken from Last and returned to First, so a returned item goes back in line
	/// behind every idle one.
	/// </summary>
	private LinkedList<TreasureCoin> _coinQueue = new LinkedList<TreasureCoin>();
	private LinkedList<TreasureCoin> _starQueue = new LinkedList<TreasureCoin>();
	private LinkedList<TreasureCoin> _tournamentSymbolQueue = new LinkedList<TreasureCoin>();

    private bool _stopCoinsLoop;
    private TreasureCoin _coinLoopLastCoin;
    private float _coinsLoopAnimationTimeElapsed = 0;
    private float _coinsLoopAnimationTimeForceStop = 0;
    private bool _stopCoinsLoopAudio;
    private bool _stopCoinsStartAudio;
    private bool _startCoinsLoopAudio;
    private AudioSource _coinsLoopAudioSource;
    private AudioSource _coinsStartAudioSource;
    private CoinHitAnimation _coinHitFx;
    private CoinHitAnimation _coinStartFx;
    private bool _coinStartFxSetup;
	
	public ExpManager _xpView { get; private set; }
	/// <summary>
	/// -1 means nothing is scheduled; LoopCoinAudio sets these times and Update acts once Time.time
	/// reaches them.
	/// </summary>
	private float _startCoinLoopTime = -1f;
	private float _endCoinLoopTime = -1f;

	public LevelUpAnimationBase _levelUpAnimation { get; private set; }

	event Action _onClose;
	public static SpewManager instance;
	public bool _coinsLoopRunning { get; private set; }
	public float _coinHitVolume { get; set; }
	
	public CoinPileController _pile {get;set;}

	private bool _playedEndSound;
    public bool _speedUpPrize;
    private bool _shown;

    private void Awake() {
		instance = this;
		_xpView = ExpManager.instance;
		_coinsLoopRunning = false;
		_coinHitVolume = 1f;
        
        // With no coins assigned in the inspector, builds a pool of 50 under _coinParent, using
        // the footprint's fxCoin prefab in place of _coinPrefab when one is set.
        if (_coins.Length == 0)
        {
            _coins = new TreasureCoin[50];
            for (int i = 0; i < 50; ++i)
            {
                var coinPrefab = _coinPrefab;
                if (GameSettings.instance._footprint.fxCoin != null)
                {
                    coinPrefab = GameSettings.instance._footprint.fxCoin;
                }
                GameObject coinGo = Instantiate(coinPrefab);
                TreasureCoin coinScript = coinGo.GetComponent<TreasureCoin>();
                coinGo.transform.parent = _coinParent;
                coinGo.transform.localPosition = Vector3.zero;
				
                _coins[i] = coinScript;
            }
        }

		// AddFirst in array order leaves _coins[0] at Last, so it is the first coin taken.
		foreach (var coin in _coins) {
			_coinQueue.AddFirst (coin);
		}

		// Stars are shuffled first, so successive star spews take them in random order.
		HelperMethods.Shuffle (_stars);
		foreach (var star in _stars) {
			_starQueue.AddFirst (star);
		}

		foreach (var symbol in _tournamentSymbols) {
			_tournamentSymbolQueue.AddFirst (symbol);
		}

        // With coin animations off, every child of each coin is deactivated while the coin root
        // itself stays usable for movement.
        if (!GameSettings.instance._animationSettings._hasCoinAnimations)
        {
            foreach(TreasureCoin coin in _coins)
            {
                Transform coinT = coin.transform;
                for (int i = 0; i < coinT.childCount; i++)
                {
                    Transform child = coinT.GetChild(i);
                    child.gameObject.SetActive(false);
                }
            }
        }

        if (GameSettings.instance._animationSettings._hasCreditBalanceAnimations)
        {
            // The hit effect is parented to the top bar's hit position here; the start effect is
            // only instantiated, and SpewCoinsLoopCor parents it to the spin button later.
            var coinHitFxPrefab = Brain._widescreen? _coinHitFxPrefab: _coinHitFxPrefabTablet;
            _coinHitFx = Instantiate(coinHitFxPrefab);
            if (_coinHitFx != null)
            {
                _coinHitFx._t.parent = LobbyTopBar.instance._coinHitFxPos;
                _coinHitFx._t.localPosition = Vector3.zero;
            }

            if (_coinStartFxPrefab != null)
            {
                _coinStartFx = Instantiate(_coinStartFxPrefab);
            }
        }
	}

	/// <summary>
	/// Re-registers the singleton and clears any pending disable, so MoveCoin again waits its frame
	/// before crediting.
	/// </summary>
	private void OnEnable() {
		instance = this;
	    _wantsToDisable = false;
	}

    public void AddOnCloseCallback(Action cb) {
        _onClose += cb;
    }

	/// <summary>
	/// Starts the accent loop when _startCoinLoopTime is reached and stops it, playing the end
	/// clip, at _endCoinLoopTime.
	/// </summary>
	private void Update() {
		var currentTime = Time.time;
		
		// Reset to -1 so the loop is requested once per schedule even though the source only
		// arrives through the callback.
		if (_startCoinLoopTime != -1 && currentTime >= _startCoinLoopTime) {
			_playedEndSound = false;
			_startCoinLoopTime = -1;
			if (_coinsLoopAudioSource == null) {

				Action<AudioSource> startLoopCb = (AudioSource src) => {
					_coinsLoopAudioSource = src;
				};
				
				// Plays only when the loop clip and its audio clip are set; otherwise
				// _coinsLoopAudioSource stays null.
				if (AudioPlayer.instance._globalAudio._coinAccentLoop != null && AudioPlayer.instance._globalAudio._coinAccentLoop._audioClip != null) {
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentLoop, 0, _coinHitVolume, startLoopCb, null);
				}
			}
		}

		// The source is nulled after stopping, so the end clip plays once per running loop even
		// though this condition stays true until a new end time is set.
		if (_endCoinLoopTime != -1 && currentTime >= _endCoinLoopTime) {
			if (_coinsLoopAudioSource != null) {
				_coinsLoopAudioSource.Stop();
				_coinsLoopAudioSource = null;
				PlayCoinAccendEnd();
			}
		}

        // handle the coins in the spew manager if classic is off
        if (!GameSettings.instance._isClassic) {
            if (_coinsLoopAudioSource != null) {
                _coinsLoopAudioSource.volume = _coinHitVolume;
            }

            // Once no loop coins are flying and the loop has launched its first coin, looping is
            // turned off so the clip finishes its current pass. The end clip plays about 0.08 s
            // before the loop length, and the reference is dropped after playback stops.
            if (_animatedCoins.Count == 0 && !_startingLoop && _coinsLoopAudioSource != null) {
                _coinsLoopAudioSource.loop = false;
                if (_coinsLoopAudioSource.time > AudioPlayer._coinAccentLoopTime - .08f && !_playedEndSound) {
                    PlayCoinAccendEnd();
                    _playedEndSound = true;
                }

                if (!_coinsLoopAudioSource.isPlaying) {
                	_startCoinLoopTime = -1;
                    _coinsLoopAudioSource = null;
                }
            }   
        }
	}
	
	/// <summary>
	/// Plays the accent end clip at the current hit volume if FCSoundClip.IsValid accepts it.
	/// </summary>
	private void PlayCoinAccendEnd() {
		var audioClip = AudioPlayer.instance._globalAudio._coinAccentEnd;
		if (FCSoundClip.IsValid(audioClip)) {
			AudioPlayer.instance.PlaySoundEffect(audioClip, 0, _coinHitVolume, null, null);
		}
	}

    private bool _wantsToDisable;

    /// <summary>
    /// Flags the disable, waits one frame, then calls Advance.
    /// </summary>
    private IEnumerator WantsToDisableCor() {
        _wantsToDisable = true;
        yield return 1;
        Advance();
    }

	/// <summary>
	/// Skip request: ignored while coins or stars are still being launched. Otherwise it speeds up
	/// the prize, records a click in jackpot mode and forwards to the running level-up animation.
	/// </summary>
	public void Advance() {
		if (_spewing > 0 || _spewingStars > 0) {
			return;
		}
        _speedUpPrize = true;
		if (_inJackpotMode) {
			_jackpotModeClicked = true;
		}

		if (_levelUpAnimation != null) {
			_levelUpAnimation.Advance();
		}
	}

    public void HideImmediately() {
        Hide();
    }

	/// <summary>
	/// Hide and HideImmediately only advance; neither deactivates anything here.
	/// </summary>
	public void Hide() {
		Advance();
	}

	public void SpewFakeCoins(double coinsToAddToBank, float amount, Transform startTransform, Vector3 startPosMod, CreditBalance creditBalance, float speedMod=1, bool allCoinsAtOnce=false, Action onCoinSpewDone=null, CoinSpewType spewType=CoinSpewType.Normal, Action<double> onCoinHit=null, bool playSounds=true) {
		
        // amount is a fraction of the pool: with 50 coins, 0.3 gives 15, and 0.04 gives 2, which
        // the floor of 5 raises to 5. Slow devices are then capped at 7.
        amount = Mathf.Clamp01(amount);

		var coins = Mathf.RoundToInt(amount*_coins.Length);
		coins = Mathf.Max(5, coins);
        if (Brain._slowDevice)
        {
            coins = Mathf.Min(7, coins);
        }

		// With no start transform, coins start from the pool's parent.
		if (startTransform == null) {
			startTransform = _coinParent;
		}

		// Coins fly to creditBalance._coinTarget, so creditBalance is dereferenced here and must
		// not be null.
		StartCoroutine(SpewFakeCoinsCor(coins, startTransform, startPosMod, creditBalance._coinTarget, speedMod, allCoinsAtOnce == true, true, spewType, 
			onCoinSpewDone, coinsToAddToBank, onCoinHit, creditBalance, playSounds));
	}

	/// <summary>
	/// Launches a coin every COIN_LAUNCH_INTERVAL for animationTime seconds along a one-second
	/// HOTween curved path. The coins are purely visual: any credits reach the view in a single
	/// AddCredits call one second later.
	/// </summary>
	private IEnumerator SpewCoinsLoopCor(float animationTime, Transform startTransform, Vector3 startPosMod, CreditBalance creditBalance, 
		Vector3 customOffset = new Vector3(), double coinsToAddToView = 0, bool forceNonClassic = false, bool playSounds = true, string preText = "", bool spinWhenComplete = false) {
		_stopCoinsLoop = false;
		_coinsLoopRunning = true;
        _startingLoop = true;
        // Audio is scheduled for animationTime + 1 s less the classic sound length, covering the
        // last coin's one-second flight.
        if (playSounds) {
            LoopCoinAudio(animationTime + 1 - AudioPlayer.CLASSIC_COIN_SOUND_LENGTH);    
        }

		var endTime = Time.time + animationTime;
		var nextCoinLaunchTime = Time.time;
		if (coinsToAddToView > 0) {
			// have to delay adding to the view by 1 second to line it up with the end of the loop
			HelperMethods.CallAfterDelay(() => {
				creditBalance.AddCredits(coinsToAddToView, false, false, CreditBalanceModel.Giver.SlotMachineWin, preText, 0, animationTime, forceNonClassic, spinWhenComplete);
			}, 1);
		}

		// Three-point path: the start, a control point 60% of the way along and pushed 120 units
		// right, and the target with z kept at -1200 or more. customOffset replaces the control
		// point unless it is zero.
		var startPos = startTransform.position+startPosMod;
		var endPos = creditBalance._coinTarget.position;
		endPos.z = Mathf.Max(endPos.z, -1200);
		var offset = Vector3.Lerp(startPos, endPos, .6f)+new Vector3(120, 0, 0);
        if (customOffset != Vector3.zero) {
            offset = customOffset;
        }
		var path = new Vector3[] { startPos, offset, endPos };

		while (nextCoinLaunchTime < endTime) {
			// A stop request exits at once and skips the delayed _coinsLoopRunning reset below,
			// which StopCoinsLoop has already cleared.
			if (_stopCoinsLoop) {
				yield break;
			}
            // A destroyed start or target ends launching but still runs the delayed reset.
            if (startTransform == null || creditBalance == null) {
                break;
            }

			if (nextCoinLaunchTime <= Time.time) {
				nextCoinLaunchTime = Time.time + COIN_LAUNCH_INTERVAL;
				var coin = _coinQueue.Last.Value;
				_coinQueue.RemoveLast();

				var anim = new AnimatedCoin(coin);
				_animatedCoins.Add(anim);
                // Clearing _startingLoop after the first launch lets Update read an empty
                // _animatedCoins list as the loop's end rather than its start.
                _startingLoop = false;

				coin.gameObject.SetActive(true);
				coin._topT.position = startPos;

				HOTween.To(coin._topT, 1, new Holoville.HOTween.TweenParms().Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, Holoville.HOTween.PathType.Curved)) 
					.OnStart(() => {
                        // The start effect is parented to the spin button the first time a coin
                        // starts while that button exists; later starts just replay it.
                        if (!_coinStartFxSetup && _coinStartFx != null &&
                            SlotMachine.instance != null && SlotMachine.instance._uiManagerSlotMachine != null && SlotMachine.instance._uiManagerSlotMachine._spinButton != null)
                        {
                            _coinStartFx._t.parent = SlotMachine.instance._uiManagerSlotMachine._spinButton.transform;
                            _coinStartFx._t.localPosition = Vector3.zero;
                            _coinStartFxSetup = true;
                        }

                        if (_coinStartFxSetup && _coinStartFx != null)
                        {
                            _coinStartFx.Play();
                        }
					})
					.OnComplete((data) => {
						// The tween hands back the AnimatedCoin given as its parameter; it is
						// removed from the flight list, and its coin goes back to the pool.
						var animatedCoin = data.parms[0] as AnimatedCoin;
						animatedCoin._coin.gameObject.SetActive(false);
					   
                        if (_coinHitFx != null)
                        {
                            _coinHitFx.Play();
                        }

						_animatedCoins.Remove(animatedCoin);
						_coinQueue.AddFirst(animatedCoin._coin);
					}, anim)
					);
			}

			yield return 1;
		}

		// Clears the running flag one second after the last launch, matching the tween length.
		if (_coinsLoopRunning) {
            HelperMethods.CallAfterDelay(() => {
                _coinsLoopRunning = false;
            }, 1);
        }
	}
    private bool _startingLoop;
	/// <summary>
	/// Sets a new start time only when no loop source exists, and moves the end time only later, so
	/// overlapping calls extend a running loop. Classic mode without lights shortens the span by
	/// the classic sound length. Calling Update directly starts a fresh loop in the same frame.
	/// </summary>
	public void LoopCoinAudio(float animationTime) {
        if (GameSettings.instance._isClassic && !GameSettings.instance._isLights) {
            animationTime -= AudioPlayer.CLASSIC_COIN_SOUND_LENGTH;
        }

		bool hadNoCoinsAnim = false;
		if(_coinsLoopAudioSource == null) {
			_startCoinLoopTime = Time.time;
			hadNoCoinsAnim = true;
		}
		if (Time.time + animationTime > _endCoinLoopTime) {
			_endCoinLoopTime = Time.time + animationTime;
		}
    
		if (hadNoCoinsAnim) {
			Update();
		}
	}

	public void SpewCoinsLoop(float animationTime, Transform startTransform, Vector3 startPosMod, CreditBalance creditBalance,
		Vector3 customOffset = new Vector3(), double coinsToAddToView = 0, bool forceNonClassic = false, bool playSounds = true, string preText = "", bool spinWhenComplete = false) {
        StartCoroutine(SpewCoinsLoopCor(animationTime, startTransform, startPosMod, creditBalance, customOffset, coinsToAddToView, forceNonClassic, playSounds, preText, spinWhenComplete));
    }

    /// <summary>
    /// Stops SpewCoinsLoopCor on its next frame and makes Update end the loop audio on its next
    /// pass.
    /// </summary>
    public void StopCoinsLoop() {
        _stopCoinsLoop = true;
        _coinsLoopRunning = false;
		_endCoinLoopTime = Time.time;
    }

    /// <summary>
    /// The flag also stops SpewFakeCoinsCor's finish callback from starting a new loop.
    /// </summary>
    public void StopCoinLoopAudio () {
        _stopCoinsLoopAudio = true;
		_endCoinLoopTime = Time.time;
    }

    public bool TournamentPointsFlying () {
        return _tournamentPointsFlying > 0;
    }

    /// <summary>
    /// The symbol count uses the coin pool size, not the symbol pool: 0.2 with 50 coins gives 10.
    /// With no balance and no callback, points go to the tournament data view.
    /// </summary>
    public void SpewTournamentPoints (double points, float amount, Transform start, Transform end = null, Action<double> onHitCb = null, CreditBalance creditBalance = null, float delay = 0, bool oppositeCurve = false, string preText = "") {

        amount = Mathf.Clamp01(amount);

        var numSymbols = Mathf.RoundToInt(amount * _coins.Length);
        numSymbols = Mathf.Max(5, numSymbols);

        if (creditBalance == null && onHitCb == null && TournamentDataManager.instance != null) {
            onHitCb = TournamentDataManager.instance.AddPointsToView;
        }

        StartCoroutine(SpewTournamentPointsCor(TreasureCoin.Type.Tournament, points, numSymbols, start, end, onHitCb, creditBalance, delay, oppositeCurve, preText));
    }

    private int _tournamentPointsFlying;

    private IEnumerator SpewTournamentPointsCor (TreasureCoin.Type type, double points, float amount, Transform start, Transform end, Action<double> onHitCb, CreditBalance creditBalance =null, float delay=0, bool oppositeCurve=false, string preText="") {
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }
        var queue = _tournamentSymbolQueue;

        // Waits until at least one symbol is idle.
        while (queue.Count <= 0) {
            yield return 1;
        }

        // if there is no end transform, then it goes into the tournament points meter
        if (end == null && TournamentGameUiFCE.instance != null) {
            end = TournamentGameUiFCE.instance.GetPointsHitTransform();
        }

        if (end == null || start == null) {
            FC.Debug.LogError("NULL START OR END POSITION IN SPEWTOURNAMENTPOINTSCOR");
            yield break;
        }

        var endPosition = end.position;
        // Spacing shrinks as the count grows: 10 symbols are launched 0.02 s apart.
        var starSpewTime = .2f / amount;
        float onHitCbDelay = -.1f;
        
        // adding the default onHitCb here if there is no credit balance, checking for null is above in case one is sent in, then it will be our first callback
        if (TournamentGameUiFCE.instance != null) {
            // Appends a UI refresh, plus a diamond accent in Bbc mode, after any caller or default
            // callback; delegate combination keeps the earlier one first.
            onHitCb += (double d) => {
                if (TournamentGameUiFCE.instance != null) {
                    TournamentGameUiFCE.instance.UpdateUi();
                }
                if (GameSettings.instance._isBbc && AudioPlayer.instance._globalAudio._diamondAccent._audioClip != null) {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._diamondAccent);
                }
            };
        }

		for (var i = 0; i < amount; i++) {
            if (queue.Count > 0) {
                // Only the first symbol carries the points. The rest carry zero, and MoveCoin
                // skips crediting and callbacks for zero, so the total lands once.
                double starXp = 0;
                if (i == 0) {
                    starXp = points;
                }
                
                var endPositionZ = new Vector3(endPosition.x, endPosition.y, endPosition.z);
                var startPosition = start.position;
                // The start takes the target's z, so the symbol flies flat toward it.
                startPosition.z = endPositionZ.z;

                StartCoroutine(MoveCoin(startPosition, endPositionZ, false, .3f, null, 70, 250, type, null, onHitCbDelay, endTransform: end, credits: starXp, onCoinHit: onHitCb, creditBalance: creditBalance, noCurve: false, oppositeCurve: oppositeCurve, preText: preText));
                yield return new WaitForSeconds(starSpewTime);

                if (end == null || start == null) {
                    // probably in ResetEverything between rounds of play
                    break;
                }
            }
		}
	}
    public void SpewFakeStars(float starAmount, Transform startT, Transform endT, Action onFirstHitCB, Action onLastHitCB, FlowControl flowControl, bool fromBonusXpMsg, double totalXp, bool noCurve, float minUp = 70, float maxUp = 250, bool fromSpin = false, float zOffsetStart = 0, float zOffsetEnd = 0.0f, float speedMod = 1) {
        // Eight stars per unit of starAmount, at least three: 0.5 gives 4. Slow devices divide by
        // three and clamp to 2..7, so 4 becomes 2.
        var numStars = Mathf.RoundToInt(Mathf.Max(3, starAmount * 8));
        if (Brain._slowDevice)
        {
            numStars /= 3;
            numStars = Mathf.Min(7, Mathf.Max(2, numStars));
        }
        StartCoroutine(SpewFakeStarsCor(numStars, startT, endT, onFirstHitCB, onLastHitCB, flowControl, fromBonusXpMsg, totalXp, noCurve, minUp, maxUp, fromSpin, zOffsetStart, zOffsetEnd, speedMod));
    }
    private IEnumerator SpewFakeStarsCor (int numStars, Transform startTransform, Transform endTransform, Action onFirstHitCallback, Action onLastHitCallback, FlowControl flowControl, bool fromBonusXpMsg, double totalXp, bool noCurve, float minUp, float maxUp, bool fromSpin, float zOffsetStart, float zOffsetEnd, float speedMod) {
        // Waits until a star is idle; the target position is read once after this wait.
        while (_starQueue.Count <= 0) {
            yield return 1;
        }
        var endPosition = endTransform.position;

        _spewingStars++;
        // Computed from the requested count before the minimum of two below is applied; 4 stars at
        // speedMod 1 are 0.05 s apart.
        var starSpewTime = .2f / speedMod / (float)numStars;
        // The first star carries the first-hit callback plus OnStarsStart; onHitCb is nulled after
        // each launch, so middle stars carry none.
        Action onHitCb = onFirstHitCallback;
        onHitCb += OnStarsStart;
        // Kept in a field for OnStarsStart to read when the first star's callback fires.
        _currentFromSpin = fromSpin;
        float onHitCbDelay = -.1f;

        if (numStars <= 1) {
            numStars = 2;
            FC.Debug.Log("ERROR!! ######### min stars is 2.");
        }

        double xpAdded = 0;
		// Math.Round rounds halves to even: 10 XP over 4 stars gives 2 per star, and the last star
		// takes the remainder, 10 − 6 = 4.
		double averageXpPerStar = Math.Round(totalXp / (double)numStars);

        for (var i = 0; i < numStars; ++i) {
            // With a disabled flow control, the second pass jumps straight to the last index, so
            // only the first and last stars fly. The last still gets totalXp minus what was
            // already added.
            if (flowControl != null && !flowControl._enabled && i > 0) {
                // only plays once 
                i = numStars - 1;
            }

            if (startTransform != null && _starQueue.Count > 0) {
                double starXp = averageXpPerStar;
                if (i == numStars-1) {
                    onHitCb = onLastHitCallback;
                    onHitCb += OnStarsEnd;
                    // The last callback fires 0.1 s after the star's travel time and the first one
                    // 0.1 s before it.
                    onHitCbDelay = .1f;
                    starXp = totalXp - xpAdded;
                }
                else {
                    // Caps a middle star so the running sum never passes totalXp.
                    if ((xpAdded + averageXpPerStar) > totalXp) {
                        starXp = totalXp - xpAdded;
                    }
                }

                var startPosition = startTransform.position;
                if (fromBonusXpMsg) {
                    
                    // Bonus XP stars start at a random offset around the message. The point is
                    // then carried from the big-text camera through screen space into the UI
                    // camera's world space.
                    startPosition+=startTransform.up * UnityEngine.Random.Range(200f, 400f);
                    startPosition+=startTransform.right * UnityEngine.Random.Range(-800f, 1000f);
                    startPosition+=startTransform.forward*zOffsetStart;

                    // I need to convert this position to screen coordinates then back to world ui coordinates
                    var zPos = Mathf.Abs(Core.Get<BigWinText>()._bigTextCamera.transform.position.z - startPosition.z);
                    startPosition.z = zPos;
                    var screenPos = Core.Get<BigWinText>()._bigTextCamera.WorldToScreenPoint(startPosition);
                    screenPos.z = Mathf.Abs(Core.Get<BigWinText>()._bigTextCamera.transform.position.z - screenPos.z);

                    // they are now in screen space... so I need to convert them back to world ui coordinates
                    var worldPos = UiManager.instance._cameraUi.ScreenToWorldPoint(screenPos);

                    startPosition = worldPos;
                }

                xpAdded+=starXp;
                StartCoroutine(MoveCoin(startPosition, endPosition + endTransform.forward*zOffsetEnd, false, .3f*speedMod, null, minUp, maxUp, TreasureCoin.Type.Star, onHitCb, onHitCbDelay, endTransform: endTransform, credits: starXp, noCurve: noCurve));
                onHitCb = null;
                yield return new WaitForSeconds(starSpewTime);
            }
        }

        // XP from stars that never launched, for lack of a start transform or an idle star, is
        // added to the view directly.
        if (xpAdded < totalXp) {
            double toAdd = totalXp - xpAdded;
            _xpView.AddExperienceToView (toAdd);
        }

        _spewingStars--;
    }

    private AudioSource _starsAudioSource;
    private bool _currentFromSpin;

    /// <summary>
    /// Plays one random star accent unless the spew came from a spin, and only in the slot machine
    /// state or when the theme asks. The source is kept so OnStarsEnd can fade it, and no second
    /// accent starts while one is held.
    /// </summary>
    private void OnStarsStart() {
        if (_currentFromSpin) {
            return;
        }

        var ss = SlotMachine.instance;

		if (_starsAudioSource == null) {
			if (UiManager.instance.GetCurrentGameState() == GameState.SlotMachine || (ss != null && ss._themeConfig != null && ss._themeConfig._playExperienceSound)) {
				AudioPlayer.instance.PlayRandomSoundEffect(AudioPlayer.instance._globalAudio._starAccent, 0, 1, (AudioSource audioSource) => {
                    _starsAudioSource = audioSource;
                });
			}
		}
    }

    /// <summary>
    /// Fades the held accent over 0.2 s and drops the reference.
    /// </summary>
    private void OnStarsEnd() {
        if (_starsAudioSource != null) {
			AudioPlayer.instance.FadeAudioSource(_starsAudioSource, .2f, 0, 0, false, true, false);
            _starsAudioSource = null;
        }
    }

    private IEnumerator SpewFakeCoinsCor(int numCoins, Transform startTransform, Vector3 startPosMod, Transform endTransform, 
		float speedMod, bool allCoinsAtOnce, bool closeLidWhenDone, CoinSpewType spewType, Action onCoinSpewDone, 
		double totalCoinsToAddToBank, Action<double> onCoinHit = null, CreditBalance creditBalance = null, bool playSounds = true) {

		// Target read once, with z floored at -1200.
		var endPosition = endTransform.position;
        if (endPosition.z < -1200f) {
            endPosition.z = -1200f;
        }

		// Every fake spew resets the hit volume to full and marks the loop as running.
		_coinHitVolume = 1f;
		_stopCoinsLoop = false;
		_coinsLoopRunning = true;

		float coinSpewTime;
		// All-at-once spews space coins 0.001 s apart and play only the end accent, up front.
		if (allCoinsAtOnce) {
			coinSpewTime = .001f;
            if (playSounds) {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd);
            }
		}
		else {
			coinSpewTime = Mathf.Lerp(_coinSpewTimeMinCoins, _coinSpewTimeMaxCoins, (float)numCoins / (float)_coins.Length);

            // Only a spew starting while no other is launching starts audio: the start accent,
            // then the loop in its finish callback. The loop is skipped if a stop was requested
            // meanwhile or a loop already exists. Without a start clip the callback runs at once.
            if (playSounds && _spewing == 0) { 
                Action<AudioSource> loopStartCb = (AudioSource src) => {
                    _coinsLoopAudioSource = src;
                };

                Action<AudioSource> finishCb = (AudioSource source) => {
                    if (!_stopCoinsLoop && !_stopCoinsLoopAudio && _coinsLoopAudioSource == null) {
                        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentLoop, 0, 1, loopStartCb);
                    }
                };

                _stopCoinsLoopAudio = false;
                if (AudioPlayer.instance._globalAudio._coinAccentStart._audioClip != null) {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentStart, 0, _coinHitVolume, null, finishCb);
                }
                else {
                    if (finishCb != null) {
                        finishCb(null);
                    }
                }
            }
		}

		_spewing++;

		// Each coin carries the floored average: 100 over 15 coins gives 6 each, 90 in total, and
		// the remaining 10 is added after the loop.
		double averageCoinValue = Math.Floor(totalCoinsToAddToBank / (double)numCoins);
		double coinsAdded = 0;

		// Runs for the last coin. It plays the end accent and stops loop audio only if no spew is
		// still launching when it runs; it always clears the running flag and forwards the amount.
		Action<double> lastCoinHitCb = (double amt) => {
			if (_spewing == 0) {
                if (playSounds && AudioPlayer.instance._globalAudio._coinAccentEnd._audioClip != null) { 
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd, 0, _coinHitVolume, null);
                }
				_stopCoinsLoopAudio = true;
			}
			_coinsLoopRunning = false;			
			if (onCoinHit != null) {
				onCoinHit(amt);
			}
		};

		for (var i = 0; i < numCoins; ++i) {
			// With no idle coin this slot is skipped, and its share ends up in the remainder.
			if (_coinQueue.Count == 0) {
				continue;
			}

			if (startTransform == null) {
                break;
			}
			
			var startPosition = startTransform.position + startPosMod;

			// distribute the coins evenly
			var coinsToAdd = averageCoinValue;

			if ((coinsToAdd + coinsAdded) > totalCoinsToAddToBank) {
				coinsToAdd = totalCoinsToAddToBank - coinsAdded;
			}
			coinsAdded+=coinsToAdd;

			// The last coin gets the wrapped callback; the others get onCoinHit directly.
			Action<double> hitCb = i == numCoins-1 ? lastCoinHitCb : onCoinHit;

			// Spew types differ only in arc height range; the negative values for NormalReversed
			// bend the arc to the other side.
			if (spewType == CoinSpewType.Normal) {
			    StartCoroutine (MoveCoin (startPosition, endPosition, false, speedMod, _upRotateCurveEarly, 200, 10, TreasureCoin.Type.Coin, null, 0, endTransform: null, credits: coinsToAdd, onCoinHit: hitCb, creditBalance: creditBalance));
			}
            else if (spewType == CoinSpewType.NormalReversed) {
                StartCoroutine (MoveCoin (startPosition, endPosition, false, speedMod, _upRotateCurveEarly, -200, -10, TreasureCoin.Type.Coin, null, 0, endTransform: null, credits: coinsToAdd, onCoinHit: hitCb, creditBalance: creditBalance));
            }
			else {
			    StartCoroutine (MoveCoin (startPosition, endPosition, false, speedMod, _upRotateCurveEarly, 50, 150, TreasureCoin.Type.Coin, null, 0, endTransform: null, credits: coinsToAdd, onCoinHit: hitCb, creditBalance: creditBalance));
			}

			if (!allCoinsAtOnce) {
				// The hit flash plays 0.2 s after each launch, not on arrival.
				StartCoroutine(PlayCoinHitFxCor(.2f, endPosition, 5));	
			}
			yield return new WaitForSeconds(coinSpewTime);
		}
		// Decremented when launching ends, not when the coins land.
		_spewing--;

		// account any left over coins due to rounding differences with the passed int
		var coinsDiff = totalCoinsToAddToBank - coinsAdded;
		// The remainder is credited at once to the given balance or the total-credits balance, and
		// lastCoinHitCb also runs with it.
		if (coinsDiff > 0) {
			var targetCreditBalance = creditBalance ?? CreditBalance.instanceTotalCredits;
			targetCreditBalance.AddCredits(coinsDiff, true, false, CreditBalanceModel.Giver.SlotMachineWin);
			lastCoinHitCb(coinsDiff);
		}
		if (onCoinSpewDone != null) {
			onCoinSpewDone();
		}
	}

	/// <summary>
	/// Waits for delay, plays the balance hit effect and, if asked, a random coin-hit sound.
	/// </summary>
	private IEnumerator PlayCoinHitFxCor (float delay, Vector3 endPosition, int amount, bool playAudio = false) {
		yield return new WaitForSeconds(delay);
        if (_coinHitFx != null) {
            _coinHitFx.Play();
        }

		if (playAudio) {
			AudioPlayer.instance.PlayRandomSoundEffect(AudioPlayer.instance._globalAudio._coinHit, .2f, 1);								
		}
	}

	/// <summary>
	/// Invokes cb after delay seconds; cb must not be null.
	/// </summary>
	private IEnumerator RunCallbackWithDelay (float delay, Action cb) {
		yield return new WaitForSeconds(delay);
		cb.Invoke();
	}

    /// <summary>
    /// Flies one pooled item in Distance / _coinSpewMovementSpeed × 0.55 / speedMod seconds; 1200
    /// units at 1200/s and speedMod 1 take 0.55 s. It then returns the item to its pool and credits
    /// what it carries.
    /// </summary>
    private IEnumerator MoveCoin(Vector3 startPos, Vector3 endPos, bool inJackpot=false, float speedMod = 1, AnimationCurve upRotateCurve = null, float minUp = -100, float maxUp = 100, 
		TreasureCoin.Type type = TreasureCoin.Type.Coin, Action onHitCallback = null, float hitCbDelay = 0, Transform endTransform = null, double credits = 0, Action<double> onCoinHit = null,
		CreditBalance creditBalance = null, bool noCurve = false, bool oppositeCurve = false, string preText = "") {
        
		LinkedList<TreasureCoin> queue;
		TreasureCoin coin;
		
		if (type == TreasureCoin.Type.Star) {
			queue = _starQueue;
		}
		else if (type == TreasureCoin.Type.Tournament) {
			queue = _tournamentSymbolQueue;
		}
		else {
			queue = _coinQueue;
		}

		// Taken before the first yield, so a caller's Count check in the same frame still holds.
		coin = queue.Last.Value;
		queue.RemoveLast ();

		coin._topT.position = startPos;

		if (coin._visualStyle == TreasureCoin.VisualStyle.ThreeD) {
			coin._middleT.LookAt(endPos);
		}

		coin.StartMoving(inJackpot);
		HelperMethods.ChangeLayer (coin.gameObject, LayerMask.NameToLayer ("Treasure"), false);

		// The jitter is applied to the path start after the coin is placed, so only the curve
		// shifts, by up to 5 units.
		Vector2 rndStart = UnityEngine.Random.insideUnitCircle*5;
		startPos.x+=rndStart.x;
		startPos.y+=rndStart.y;

		var totalTime = (Vector3.Distance (startPos, endPos) / _coinSpewMovementSpeed) * .55f / speedMod;
		var time = 0f;
		float t = 0f;
        // trigger the on complete before the coin finishes

        if (onHitCallback != null) {
            StartCoroutine(RunCallbackWithDelay(totalTime+hitCbDelay, onHitCallback));
        }

		var diff = (endPos - startPos);
		var diffNormalized = diff.normalized;
		// vector "up" from the flat start/end positions
		var upVec = Vector3.Cross(diffNormalized, (oppositeCurve ? Vector3.back : Vector3.forward)) * UnityEngine.Random.Range(minUp, maxUp);
        
        // so it doesn't go into the floor
		upVec.z = 0;
		if (upRotateCurve == null) {
			upRotateCurve = _upRotateCurve;
		}

		// Counts flying tournament symbols for TournamentPointsFlying; decremented after
		// crediting.
		if (type == TreasureCoin.Type.Tournament) {
			_tournamentPointsFlying++;
		}

		while (t < 1f) {
			// t can pass 1 on the final frame, so the curves are evaluated slightly past their end
			// once.
			t = time / totalTime;
			if (endTransform != null) {
				// to follow a moving object if applicable
				endPos = endTransform.position;

				if (type != TreasureCoin.Type.Star) {
					// can end up on top of something else if z changes when following, especially on wheel I think
					endPos.z = startPos.z;
				}
				else {
					// otherwise, overshoot them so they don't end up behind
					endPos.z -= 150;
				}
			}
			
			var upMovement = Vector3.zero;
			if (!noCurve) {
				upMovement = Vector3.Lerp(Vector3.zero, upVec, upRotateCurve.Evaluate(t));
			}

			coin._topT.position = Vector3.Lerp(startPos, endPos, _prizeMoveCurve.Evaluate(t)) + upMovement;

			yield return 1;
			time += Time.deltaTime;
		}

		// Goes back to the pool as soon as it arrives, before crediting.
		coin.Hide();
		queue.AddFirst (coin);

        if (!_wantsToDisable) {
            // A yielded number makes Unity resume on the next frame; skipped while the manager
            // wants to disable.
            yield return hitCbDelay;
        }

		// Stars add XP, and coins credit the given balance or the total credits. Tournament
		// symbols credit only a given balance; otherwise their value reaches the caller through
		// onCoinHit.
		if (credits > 0) {
			if (type == TreasureCoin.Type.Star) {
				_xpView.AddExperienceToView(credits);
            }
			else if (type == TreasureCoin.Type.Coin) {
                if (creditBalance == null) {
                    CreditBalance.instanceTotalCredits.AddCredits(credits, true, false, CreditBalanceModel.Giver.SlotMachineWin);
                }
                else {
				    creditBalance.AddCredits(credits, true, false, CreditBalanceModel.Giver.SlotMachineWin, preText);   
                }
			}
            else {
			    if (creditBalance != null) {
    				creditBalance.AddCredits(credits, true, false, CreditBalanceModel.Giver.SlotMachineWin, preText);
                }
            }
		}

		if (onCoinHit != null && credits > 0) {
			onCoinHit(credits);
		}

		if (type == TreasureCoin.Type.Tournament) {
			_tournamentPointsFlying--;
		}
	}

	public bool Shown() {
		return _shown;
	}

	public void ActivateJackpotMode(Action onJackpotPrizeGiven, Action onJackpotStart, Action onCongratsScreenShow) {
		StartCoroutine (ActivateJackpotModeCor (onJackpotPrizeGiven, onJackpotStart, onCongratsScreenShow));
	}

	/// <summary>
	/// Prizes are generated first. The window is then shown, pending coin and star launches finish,
	/// onJackpotStart runs, and any previous animation must be gone before a new one is made. After
	/// the result shows, prizes are given, the window is hidden and the close callbacks run once.
	/// </summary>
	private IEnumerator ActivateJackpotModeCor(Action onJackpotPrizeGiven, Action onJackpotStart, Action onCongratsScreenShow) {
        
        var levelUpModel = Brain.instance._levelUpModel;
        levelUpModel.GeneratePrizes();

        if (!GameSettings.instance._noPrizesOnLevelUp) {
            FullScreenWindow.WindowIsShowing(this);
            _wantsToDisable = false;
            _shown = true;

            // give any measly pending xp if the jackpot is happening at the same time
            while (_spewing > 0 || _spewingStars > 0) {
                yield return 1;
            }

            if (onJackpotStart != null) {
                onJackpotStart();
            }

            // Unity objects compare equal to null once destroyed, so this also waits out an
            // auto-destructing animation from an earlier jackpot.
            while (_levelUpAnimation != null) {
                yield return 1;
            }

            // A max-bet prize forces the pop-up animation over the slider.
            _levelUpAnimation = CreateLevelUpAnimation(levelUpModel.CheckForPrizeType(TreasurePrizeType.MaxBet));

            // With no animation loaded, the coroutine ends here without giving prizes or running
            // the callbacks below.
            if (_levelUpAnimation == null) {
                _shown = false;
                yield break;
            }


            _inJackpotMode = true;
            _jackpotModeClicked = false;

            // One frame passes before the animation starts.
            yield return 1; 

            _levelUpAnimation.StartAnimation ();
            yield return StartCoroutine (_levelUpAnimation.WaitForShowingResult ());
            levelUpModel.GivePrizes();

            _wantsToDisable = false;

            // for slider version, auto destruct is false, so we destroy and move on
            if (!_levelUpAnimation.AutoDestruct()) {
                _levelUpAnimation.FinalizeAnim();
                Destroy(_levelUpAnimation.gameObject);
                _levelUpAnimation = null;
            }

            FullScreenWindow.WindowIsHiding (this);
            FullScreenWindow.WindowIsHidden (this);

            _shown = false;
            _inJackpotMode = false;

            // Close callbacks run once and are then cleared.
            if (_onClose != null) {
                _onClose();
                _onClose = null;
            }
        }
        // no pop up, so directly give the prizes
        else {
            levelUpModel.GivePrizes();
        }

        // queued to go after closing popup
        // but can be given directly
        if (onJackpotPrizeGiven != null) {
            onJackpotPrizeGiven();
        }

        // The XP bar resets on either path.
        _xpView.ResetBar (false);	
	}

	/// <summary>
	/// Loads the slider animation unless the pop-up is forced or no slider resource is configured.
	/// Logs and returns null if the resource or its LevelUpAnimationBase is missing.
	/// </summary>
	private LevelUpAnimationBase CreateLevelUpAnimation(bool forcePopUpVersion = false) {
		
        string animationPackResource;
        if (forcePopUpVersion || GameSettings.instance._footprint.levelUpSlider.IsEmpty()) {
        	animationPackResource = GameSettings.instance._footprint.levelUp;
        }
        else {
            animationPackResource = GameSettings.instance._footprint.levelUpSlider;
        }

        var prefab = Resources.Load(animationPackResource);

        if (prefab == null) {
            FC.Debug.LogError("Level up animation not found");
			return null;
		}

		var go = Instantiate(prefab) as GameObject;
		var script = go.GetComponent<LevelUpAnimationBase>();

		if (script == null) {
            FC.Debug.LogError("Level up animation failed to load");
			return null;
		}

		return script;
	}

	/// <summary>
	/// Shows a black layer behind the jackpot window, or removes it.
	/// </summary>
	public virtual void SetBlackStatus(bool status)
	{
		if (status)
		{
			UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 1f, 0, .88f);
		}
		else
		{
			UiManager.instance.RemoveBlackLayer();
		}
	}

	public bool StillShowTopBar() {
		return false;
	}

    public bool CanCloseFromBlackClick ()
    {
        return true;
    }
    
    /// <summary>
    /// Makes MoveCoin skip its one-frame wait before crediting.
    /// </summary>
    public void StartDisabling () {
        _wantsToDisable = true;
    }


    public void DisableGameObject () {
        StartCoroutine(DisableGameObjectCor());
    }

    /// <summary>
    /// Waits for every spew counter to reach zero, then clears the disable request; nothing is
    /// deactivated here.
    /// </summary>
    private IEnumerator DisableGameObjectCor () {
        while(_spewing > 0 || _spewingStars > 0 || _spewingJackpot > 0) {
            yield return 1;
        }

        _wantsToDisable = false;
    }

	public bool IsBlackEnabled()
	{
		return true;
	}

	public void LostFocus () {

	}


	public void GainedFocus () {

	}

	public virtual bool HasCustomPendingSkuMessage () {
		return false;
	}

	/// <summary>
	/// Wraps a coin so it can be passed as the HOTween completion parameter and tracked in
	/// _animatedCoins.
	/// </summary>
	class AnimatedCoin {
		public TreasureCoin _coin ;
		public AnimatedCoin(TreasureCoin tr) {
			_coin = tr;
		}
	}
}
