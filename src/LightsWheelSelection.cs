/*
 * Runs a lights-wheel bonus round in three phases: an intro that reveals the prize tiles, one spin
 * per winning selection in which a light steps around the prize positions and stops on the chosen
 * winner, and an end sequence that announces the free spins. Awake caches the audio services and
 * the slot-machine counts, then starts IntroSequence. Start builds the model from the weights
 * text, and the intro reads that model only after its first timed wait. IntroSequence hands off to
 * Spin, which starts EndSequence, which calls Hide to close. An early Hide, SkipToSpin and the
 * skip helpers stop coroutines and complete tweens by their string ids, so the view lands in a
 * consistent state.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Implements iWindow so it can be shown like other windows; most iWindow members here do nothing
/// or return fixed values.
/// </summary>
public class LightsWheelSelection : MonoBehaviour, iWindow {
	/// <summary>
	/// Tweens tagged with these ids are killed and completed as a group by the skip methods; a
	/// tween without an id is not affected by those kills.
	/// </summary>
	private const string INTRO_TWEEN_ID = "intro";
	private const string SPIN_TWEEN_ID = "spin";

	/// <summary>
	/// Balance display that receives each prize amount when that prize's flying text reaches the
	/// coin target.
	/// </summary>
	[SerializeField]
	private CreditBalance _winnings;
	[SerializeField]
	private CanvasGroup _winningsRoot;

	public GameObject _bonusGameMain;
	public GameObject _clickThroughButton; //covers the screen to catch clicks, left it disabled for skipping sequence
	public GameObject _skipButton; //normal skip button

	[Header("Music")]
	[SerializeField]
	private FCMusicClip _music;
	[SerializeField]
	private FCSoundClip _bonusTrigger;

	[Header("Intro Sequence")]
	public ParticleSystem[] _startEffectParticles;
	public TextMeshPro _bonusText;
	public SpriteRenderer _bonusTextSprite;
	public GameObject _introGameObject;
	public GameObject _introBlackHase;
	public bool _fadeBackground = true;
	public bool _playMusicImmediately = true;
	[SerializeField]
	private float _introShowTime = 4.5f;

	[Header("Explanation Text")]
	public Transform _explanationTextParent;
	  //YouWon4SelectionsAndGetYourFreeSpins
	public Transform _subTextsParent;
	 //FreeSpins On Your Next Bonus Game

	public Transform _bonusTitleText; //Bonus: 
	public TextMeshPro _bonusSymbolsTotalText; //7
	public TextBoxProxy _bonusSymbolsTotalTextTb;
	public TextMeshPro _spinTotalText; //4
	public TextBoxProxy _spinTotalTextTb;
	public TextMeshPro _freeSpinsTotalText; //28
	public TextBoxProxy _freeSpinsTotalTextTb;
	public SpriteRenderer _blackHaze;

	[Header("Spin Sequence Texts")]
	public Transform _spinTextsParent;
	public TextMeshPro _startText; //BEGIN
	public SpriteRenderer _startTextSprite;
	public TextMeshPro _spinsRemainingNumberText; //Number
	public TextBoxProxy _spinsRemainingNumberTextTb;
	public TextMeshPro _spinsRemainingText; //selections remaining
	public TextBoxProxy _spinsRemainingTextTb;

	[Header("Spin Sequence")]
	public SelectionRayParticles _selectionRayParticle;
	/// <summary>
	/// Second ray, cloned from the scene copy in Awake; Spin only ever switches it off.
	/// </summary>
	private SelectionRayParticles _leadingSelectionRayParticle;
	public Transform _winningSelectionParticles;
	/// <summary>
	/// Prize i is parented under position i, and Spin steps the light through these positions in
	/// index order, wrapping at the end.
	/// </summary>
	public Transform[] _selectionPrizePositions;
	public SkeletonAnimation _centerObject;
	public SpriteRenderer _background;

	public SpriteRenderer _prizeFrame;
	public SpriteRenderer[] _prizeFrames;

	[SerializeField]
	private LightsSelectionPrize _highPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _mediumPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _lowPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _pinkPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _yellowPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _bluePrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _greenPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _redPrizePrefab;
	[SerializeField]
	private LightsSelectionPrize _cyanPrizePrefab;

    /// <summary>
    /// One view per model prize, built by IntroSequence or, if the intro is cut short, completed by
    /// SkipIntro for any slot still empty.
    /// </summary>
    private LightsSelectionPrize[] _prizeViews;

	/// <summary>
	/// Raw text handed to LightsWheelSelectionModel in Start to produce the prizes, the winning
	/// selections and the total.
	/// </summary>
	public TextAsset _weights;

	// fast loops to complete, close to feature end
	public int _fastLoopsToComplete = 2;
	/// <summary>
	/// Seconds per light step before slowdown; each step actually waits this times 0.95, so 0.08
	/// gives 0.076 s.
	/// </summary>
	public float _spinStartSpeed = 0.08f;
	public float _prizeTweenAnimTime = 1f;
	public float _fadeToNormalColorTime = 0.5f;

	[SerializeField]
	private FCSoundClip _centerObjectSound;

	public Transform _centerObjectTexts;
	public TextMeshPro _totalWinText;
	public TextBoxProxy _totalWinTextTb;
	public Transform _centerVfx;

	[Header("End Sequence")]
	public Transform _explanationWithSymbolTexts; //plays at end of bonus
	public TextBoxProxy[] _explanationTexts;
	public SpriteRenderer _bonusSymbol;


	public Transform _freeGamesTextsParent; //activates at the very end after everything has finished
	public TextMeshPro _freeGamesTotalText;
	public TextBoxProxy _freeGamesTotalTextTb;
	public TextMeshPro _freeGamesText;
	public SpriteRenderer _freeGamesTextSprite;
	public SpriteRenderer _freeGamesTextSprite2;
	public TextMeshPro _freeGamesStartText;
	public SpriteRenderer _freeGamesStartTextSprite;

	public SpriteRenderer _blackBackground;

	public bool _useStaticRayColors = false; //whether or not we should use the colors of each selection as the selection rays

	public bool _dontHighlightPrizeDuringSpin;

	//Current level parameters
	private int _totalSpins;
	/// <summary>
	/// Read from the slot machine model in Awake and shown both in the intro text and in the
	/// closing free-games text.
	/// </summary>
	private int _totalFreeSpins;
	private int _totalSymbols;

	/// <summary>
	/// Inspector alpha of the haze, cached before any tween so EndSequence and ResetSpinStartTexts
	/// can restore it after fades to zero.
	/// </summary>
	private float _blackHazeActiveAlpha;

	/// <summary>
	/// Null once the intro hands off to Spin or is stopped, which is how SkipIntro tells whether
	/// intro-only cleanup is still needed.
	/// </summary>
	private Coroutine _introCor;
	/// <summary>
	/// Stored by the play callback so SkipIntro can stop the voice line; cleared once the
	/// explanation has been shown.
	/// </summary>
	private AudioSource _youWonXSelectionsAndXFreeSpinsSource;

	private AudioSource _twinkleSource;

	private AudioSource _wooshSoundSource;
	public SoundOverrides _soundOverrides = new SoundOverrides();
	/// <summary>
	/// Static, so it is shared by every instance; this class only clears it and fades it out when
	/// it is set.
	/// </summary>
	public static AudioSource _entranceBgmSource;

    /// <summary>
    /// Invoked once in Start with the model's total winnings, so handlers must be attached before
    /// Start runs, for example right after the object is created.
    /// </summary>
    public Action<double> OnSpinResultsCalculated;

	[Serializable]
	public class SoundOverrides {
		public FCSoundClip _VO_Bonus;
		public FCSoundClip _VO_BonusPrizeSelection;
		public FCSoundClip _VO_TotalBonusPrizes;
		public FCSoundClip _VO_FreeGamesStart;
		public FCSoundClip _VO_Start;
		public FCSoundClip[] _VO_YouWonXBonusSelectionAnd7FreeSpins;
		public FCSoundClip[] _VO_SelectionsRemaining;
		public FCSoundClip _bonusImageOut;
		public FCSoundClip _introTextWooshIn;
		public FCSoundClip _introTextWooshOut;
		public FCSoundClip _twinkle;
		public FCSoundClip _startTextWooshIn;
		public FCSoundClip _startTextWooshOut;
		public FCSoundClip[] _prizeSpinnerTones;
		public FCSoundClip _prizeSelectSound;
		public FCSoundClip _prizeMoveToCenterSound;
		public FCSoundClip _prizeWinSound;
		public FCSoundClip _prizeSpinWhoosh;
		public FCSoundClip _startBurst;
		public FCSoundClip _freeGamesStartTextWooshIn;
		public FCSoundClip _freeGamesStartTextWooshOut;
	}

	//Game Model
	private double _currentWinnings;
	LightsWheelSelectionModel _model;
	private bool _shown;
	/// <summary>
	/// Set only when the end sequence finishes or the bonus is skipped to its end; until then Hide
	/// does not close the window.
	/// </summary>
	private bool _sequenceDone;
	/// <summary>
	/// Marks that the end has begun, so a later Hide does not skip a second time and the prize
	/// target falls back from the coin target.
	/// </summary>
	private bool _reachedEndOfBonus;

	private AudioPlayer _audio;
	private MusicController _musicCtrl;
	private AudioPlayerGlobalAudio _globalAudio;
	private AudioVoPack _globalVo;

	/// <summary>
	/// Position the light is currently on; read by Spin, by its tween callbacks and by
	/// SkipToEndofBonus, which turns off that prize's glow.
	/// </summary>
	int _currentIndex;

	private Coroutine _spinCor;

	/// <summary>
	/// Enlarged copy of the won prize text that flies to the balance; destroyed when it arrives or
	/// by SkipToEndofBonus.
	/// </summary>
	private Transform _bigPrizeTextCopy;

    void Awake() {
		// Replaces the prefab reference with a scene copy under this object, so every later use of
		// this field works on the copy.
		_selectionRayParticle = Instantiate(_selectionRayParticle);
		_selectionRayParticle.transform.SetParent(transform);
		_selectionRayParticle.transform.localPosition = Vector3.zero;
		_selectionRayParticle.gameObject.SetActive(false);

		// Cloned after the copy was deactivated, so this clone also starts inactive.
		_leadingSelectionRayParticle = Instantiate(_selectionRayParticle);
		_leadingSelectionRayParticle.transform.SetParent(transform);
		_leadingSelectionRayParticle.transform.localPosition = Vector3.zero;

		_totalFreeSpins = SlotMachine.instance._model._numFreeSpins;
		_totalSymbols = SlotMachine.instance._model._currentSpinResultSummary._freeSpinsPaylines[0]._count;

        _audio = AudioPlayer.instance;
        _musicCtrl = MusicController.instance;

        _globalAudio = _audio._globalAudio;
        _globalVo = _audio._globalVo;

        // Taken before any haze tween runs, so this is the designed visible alpha.
        _blackHazeActiveAlpha = _blackHaze.color.a;

		// Started here, before Start creates _model; the coroutine reaches its first model read
		// only after several seconds of waits, by which point Start has run.
		_introCor = StartCoroutine(IntroSequence());
    }

	void Start() {
		_model = new LightsWheelSelectionModel(_weights.text);

        if (OnSpinResultsCalculated != null) {
            OnSpinResultsCalculated(_model._totalWinnings);
        }

		// Each winning selection drives one full spin of the light.
		_totalSpins = _model._winningSelections.Length;

		int numPrizes = _model._prizes.Length;
		// Each prize needs its own position to sit under, so having more prizes than positions is
		// reported as an error.
		if(numPrizes > _selectionPrizePositions.Count()) {
			ZENLANIX.Debug.LogError("LightsWheelSelection.Awake: Only " + _selectionPrizePositions.Count() + 
				" prizes are currently supported. Adjust weight file or add more positions to the prefab.");
		}
	}

	/// <summary>
	/// Shows the sequence
	/// </summary>
	public void Show() {
        gameObject.SetActive(true);
		_shown = true;
    }

	/// <summary>
	/// Hide the bonus game.  If the player has reached the end of the bonus game, then the sequence finishes so the player can collect their prize.
	/// Else, it forces the bonus to end and sets the player to the end of the bonus
	/// </summary>
    public void Hide() {
		// Only a finished sequence closes. The first Hide before that jumps to the end, and
		// EndSequence then calls Hide again to close.
		if(_sequenceDone == true) {
			ReelManagerView.instance.ShowReels();
			gameObject.SetActive(false);
			_shown = false;
		} else {
			if(_reachedEndOfBonus == false) {
				SkipToEndofBonus();
			}
		}		
    }

	/// <summary>
	/// This plays through the intro where the player is shown how the bonus game works
	/// </summary>
	/// <returns>The sequence.</returns>
	private IEnumerator IntroSequence() {
		// With immediate music, the current music stops and the bonus music is started from the
		// callback passed with the trigger sound.
		if(_playMusicImmediately) {
			MusicController.instance.StopMusic();
			PlaySound(_bonusTrigger, (audioSource) => {
				StartMusic();
			});
		}

		if(_centerObject != null) {
			_centerObject.gameObject.SetActive(false);
		}
		_background.gameObject.SetActive(false);

		// The sprite version of the bonus title is used when assigned, otherwise the text mesh;
		// From() fades it in from alpha 0 to its current alpha.
		if(_bonusTextSprite != null) {
			_bonusTextSprite.gameObject.SetActive(true);
			_bonusTextSprite.DOFade(0, 0.5f).From().SetId(INTRO_TWEEN_ID);
		} else {
			_bonusText.gameObject.SetActive(true);
			DOTween.ToAlpha(
				() => _bonusText.color,
				x => _bonusText.color = x,
				0, 0.5f).From().SetId(INTRO_TWEEN_ID);
		}
		PlayVO(() => _globalVo._lights_VO_bonus, _soundOverrides._VO_Bonus);

		// Timeline: the title fades in over 0.5 s, the particles start at 1 s, and the title
		// leaves at 2.7 s.
		yield return new WaitForSeconds(1f);

		int totalParticles = _startEffectParticles.Length;
		for(int i = 0; i < totalParticles; i++) {
			_startEffectParticles[i].gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(1.7f);

		if(_bonusTextSprite != null) {
			PlaySound(_soundOverrides._bonusImageOut);
			_bonusTextSprite.DOFade(0, 0.5f).SetId(INTRO_TWEEN_ID).OnComplete(() => {
				_bonusTextSprite.gameObject.SetActive(false);
			});
		} else {
			Transform bonusT = _bonusText.transform;
			UITools.TweenTextOutLeft(bonusT, 1f, 0, () => { 
				bonusT.gameObject.SetActive(false);
			}).SetId(INTRO_TWEEN_ID);
		}

		_background.gameObject.SetActive(true);
		// The background fades in over 3 s, and the intro particles are switched off only when
		// that fade completes.
		_background.DOFade(0, 3f).From().SetId(INTRO_TWEEN_ID).OnComplete(() => {
			for(int i = 0; i < totalParticles; i++) {
				_startEffectParticles[i].gameObject.SetActive(false);
			}
		});

		if(_prizeFrame != null) {
			TweenSpriteColor(_prizeFrame).SetId(INTRO_TWEEN_ID);
		}
		if(_prizeFrames != null) {
			int arrSize = _prizeFrames.Length;
			for(int i = 0; i < arrSize; i++) {
				TweenSpriteColor(_prizeFrames[i]).SetId(INTRO_TWEEN_ID);
			}
		}
		// Emission stops here, but particles already emitted keep playing until the background
		// fade finishes.
		for(int i = 0; i < totalParticles; i++) {
			_startEffectParticles[i].enableEmission = false;
		}

		yield return new WaitForSeconds(1.2f);

		// From here the reels are hidden and the wheel itself takes over the screen.
		FCUtils.SafeSetStatus(_introGameObject, false);
		ReelManagerView.instance.HideReels();

		FCUtils.SafeSetStatus(_centerObject, true);
		this.PlaySound(_centerObjectSound);

		if(!_playMusicImmediately) {
			StartMusic();
		}

		int totalPrizes = _model._prizes.Length;
		_prizeViews = new LightsSelectionPrize[totalPrizes];
		// Spreads the prize fade-ins over about half a second in total; for example, 10 prizes
		// start 0.05 s apart.
		float pauseBetweenSelectionTween = 0.5f / totalPrizes;
		for(int i = 0; i < totalPrizes; i++) {
			LightsWheelSelectionModel.LightSelectionPrizeData prizeModel = _model._prizes[i];
			LightsSelectionPrize prefab = GetPrefabForType(prizeModel._type);
			_prizeViews[i] = FCUtils.InstantiateAsChild(prefab.transform, _selectionPrizePositions[i]).GetComponent<LightsSelectionPrize>();
			_prizeViews[i]._prize = prizeModel._value;
			_prizeViews[i]._prizeNotationLetterIndex = _model._prizeShortNotationNumberIndex;
			
			_prizeViews[i].TweenAlpha(_prizeTweenAnimTime).SetId(INTRO_TWEEN_ID);
			yield return new WaitForSeconds(pauseBetweenSelectionTween);
		}
		
		// Waits for the last prize fade before every prize moves to its normal color.
		yield return new WaitForSeconds(_prizeTweenAnimTime);

		for(int i = 0; i < totalPrizes; i++) {
			_prizeViews[i].FadeToNormalColor(_fadeToNormalColorTime).SetId(INTRO_TWEEN_ID);
		}

		yield return new WaitForSeconds(1.5f + _prizeTweenAnimTime);

		// The entrance music reference is dropped, so a later skip does not fade it.
		_entranceBgmSource = null;

		_explanationTextParent.gameObject.SetActive(true);

		// Numbers for the explanation text: symbol count and free spins come from Awake, and the
		// selection count comes from Start.
		SetText(_bonusSymbolsTotalText, _bonusSymbolsTotalTextTb, _totalSymbols.ToString());
		SetText(_freeSpinsTotalText, _freeSpinsTotalTextTb, _totalFreeSpins.ToString());
		SetText(_spinTotalText, _spinTotalTextTb, _totalSpins.ToString());

		UITools.TweenTextInFromRight(_bonusTitleText, 1f, 0).SetId(INTRO_TWEEN_ID);
		PlaySound(_soundOverrides._introTextWooshIn);

		PlayVO(() => _globalVo._bonusPrizeSelectionVO, _soundOverrides._VO_BonusPrizeSelection);

		_blackHaze.gameObject.SetActive(true);
		_blackHaze.DOFade(0, 0.5f).From().SetId(INTRO_TWEEN_ID);

		yield return new WaitForSeconds(1.5f);

		//INTRO TEXT 2
		_subTextsParent.gameObject.SetActive(true);

		//play the youWon4Selections and getYourXFreeSpins sound
		FCSoundClip youWonX = null;
		// The voice line index is the selection count minus one, so 4 selections use element 3.
		// The override array is used when it holds a valid clip there, otherwise the global voice
		// pack; if neither has one, youWonX stays null and is still passed to the player.
		if(_soundOverrides._VO_YouWonXBonusSelectionAnd7FreeSpins != null &&
			_soundOverrides._VO_YouWonXBonusSelectionAnd7FreeSpins.Length > _totalSpins - 1 &&
			FCSoundClip.IsValid(_soundOverrides._VO_YouWonXBonusSelectionAnd7FreeSpins[_totalSpins - 1])) {
			youWonX = _soundOverrides._VO_YouWonXBonusSelectionAnd7FreeSpins[_totalSpins - 1];
		} else if(_globalVo != null &&
			_globalVo._youWonXBonusSelectionAnd7FreeSpinsVO.Length > _totalSpins - 1 &&
			FCSoundClip.IsValid(_globalVo._youWonXBonusSelectionAnd7FreeSpinsVO[_totalSpins - 1])) {
			youWonX = _globalVo._youWonXBonusSelectionAnd7FreeSpinsVO[_totalSpins - 1];
		}
		_audio.PlaySoundEffect(youWonX, 0, 1, (aSrc) => {
			_youWonXSelectionsAndXFreeSpinsSource = aSrc;
		}, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);

		// The override twinkle is used if valid, else the global one; with neither, no twinkle
		// plays and its source stays null.
		FCSoundClip twinkleSound = _soundOverrides._twinkle;
		if(!FCSoundClip.IsValid(twinkleSound) &&
			FCSoundClip.IsValid(_globalAudio._twinkle)) {
			twinkleSound = _globalAudio._twinkle;
		}
		if(FCSoundClip.IsValid(twinkleSound)) {
			_audio.PlaySoundEffect(twinkleSound, 0, 1, (aSrc) => {
				_twinkleSource = aSrc;
			}, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);
		}

		UITools.TweenTextInFromRight(_subTextsParent, 1f, 0).SetId(INTRO_TWEEN_ID);

		yield return new WaitForSeconds(_introShowTime);

		_youWonXSelectionsAndXFreeSpinsSource = null;

		// Fades the twinkle out over half a second, but only if a source with a clip was captured.
		if(_twinkleSource != null && _twinkleSource.clip != null) {
			_audio.FadeAudioSource(_twinkleSource, 0.5f, 0, 0);
		}
		UITools.TweenTextOutLeft(_explanationTextParent, 1f, 0, () => {
			_explanationTextParent.gameObject.SetActive(false);
		}).SetId(INTRO_TWEEN_ID);
		_twinkleSource = null;
		PlaySound(_soundOverrides._introTextWooshOut);

		yield return new WaitForSeconds(1f);

		// Spin is started from the intro itself, so only the skip path starts it through
		// SkipToSpin.
		_spinCor = StartCoroutine(Spin());

		_introCor = null;

		_winningsRoot.DOFade(1, 0.5f);
    }

	/// <summary>
	/// Activates the sprite renderer and fades it in from transparent
	/// </summary>
	/// <returns>The fade tween.</returns>
	/// <param name="s">The sprite renderer which should be activated and faded in</param>
	private Tweener TweenSpriteColor(SpriteRenderer s) {
		s.gameObject.SetActive(true);
		return s.DOFade(0, 3.0f).From();
	}

	/// <summary>
	/// Skips the intro of the bonus game
	/// </summary>
	private void SkipIntro() {
		//just add turn off the bonus sequence and make sure everything is displayed
		DOTween.Kill(INTRO_TWEEN_ID, true);
		// The intro tweens were just completed and killed, so fades and slides jump to their end
		// states and their completion callbacks run before the intro coroutine is stopped.
		_clickThroughButton.gameObject.SetActive(false);

		// Intro-only cleanup runs only while the intro coroutine is still active; after it has
		// handed off to Spin, none of its objects are left in a half-faded state.
		if(_introCor != null) {
			StopCoroutine(_introCor);
			_introCor = null;

			int totalParticles = _startEffectParticles.Length;
			for(int i = 0; i < totalParticles; i++) {
				_startEffectParticles[i].gameObject.SetActive(false);
			}

			if(_bonusTextSprite != null) {
				_bonusTextSprite.gameObject.SetActive(false);
			} else {
				_bonusText.gameObject.SetActive(false);
			}

			_background.gameObject.SetActive(true);
			
			if(_prizeFrame != null) {
				_prizeFrame.gameObject.SetActive(true);
			}
			if(_prizeFrames != null) {
				int arrSize = _prizeFrames.Length;
				for(int i = 0; i < arrSize; i++) {
					_prizeFrames[i].gameObject.SetActive(true);
				}
			}

			ReelManagerView.instance.HideReels();
		}

		if(_youWonXSelectionsAndXFreeSpinsSource != null) {
			_youWonXSelectionsAndXFreeSpinsSource.Stop();
		}

		if(_centerObject != null) {
			_centerObject.gameObject.SetActive(true);
			if(_centerObject.state != null) {
				// Jumps the center object's current Spine animation on track 0 to its end time, so
				// a skipped entrance shows its final pose.
				TrackEntry track = _centerObject.state.GetCurrent(0);
				if(track != null) {
					track.Time = track.endTime;
				}
			}
		}

		int n = _model._prizes.Length;

		// If the intro was stopped before or during prize creation, the array or some of its slots
		// are missing, so those views are built here the same way the intro builds them.
		if(_prizeViews == null) {
			_prizeViews = new LightsSelectionPrize[n];
		}

		for(int i = 0; i < n;  i++) {
			if(_prizeViews[i] == null) {
				LightsWheelSelectionModel.LightSelectionPrizeData prizeModel = _model._prizes[i];
				LightsSelectionPrize prefab = GetPrefabForType(prizeModel._type);
				_prizeViews[i] = FCUtils.InstantiateAsChild(prefab.transform, _selectionPrizePositions[i]).GetComponent<LightsSelectionPrize>();
				_prizeViews[i]._prize = prizeModel._value;
				_prizeViews[i]._prizeNotationLetterIndex = _model._prizeShortNotationNumberIndex;
			}
			
			// Every view, whether new or made by the intro, is prepared for the spin phase.
			_prizeViews[i].SetPrizeForSpin();
		}

		FCUtils.SafeSetStatus(_introGameObject, false);
		FCUtils.SafeSetStatus(_explanationTextParent, false);

		_winningsRoot.DOFade(1, 0.5f);

		// Fades out the leftover intro audio and starts the music if it was deferred.
		SetUpAudioForSkippingToSpin();
	}

	/// <summary>
	/// Skips the intro and goes straight to the spinning for the feature
	/// </summary>
	public void SkipToSpin() {
		// SkipIntro runs first so the prize views exist and the intro tweens are finished before
		// Spin indexes them.
		SkipIntro();

		_spinCor = StartCoroutine(Spin());
    }

	/// <summary>
	/// Skips to the end of the bonus
	/// </summary>
	private void SkipToEndofBonus() {
		_winningsRoot.DOFade(1, 0.5f);

		// Both flags are set before anything else, so a Hide during the following end sequence
		// closes the window directly instead of skipping again.
		_reachedEndOfBonus = true;
		_sequenceDone = true;

		_clickThroughButton.gameObject.SetActive(false);

		// SkipIntro fills any missing prize views, which must happen before the current prize's
		// glow is switched off below.
		SkipIntro();

		if(_spinCor != null) {
			StopCoroutine(_spinCor);
		}
		// Completing the spin tweens also runs their OnComplete callbacks, including a prize
		// flight that was still in the air.
		DOTween.Kill(SPIN_TWEEN_ID, true);

		_spinTextsParent.gameObject.SetActive(false);
		// Brings the center texts back above the spin texts, matching ResetSpinStartTexts.
		UITools.SetOrderInLayer(100, _centerObjectTexts.gameObject);

		if(_bigPrizeTextCopy != null) {
			Destroy(_bigPrizeTextCopy.gameObject);
		}
		_selectionRayParticle.gameObject.SetActive(false);

		_prizeViews[_currentIndex]._selectedGlow.gameObject.SetActive(false);

		if(_wooshSoundSource != null && _wooshSoundSource.clip != null) {
			_audio.FadeAudioSource(_wooshSoundSource, 0.1f, 0, 0);
		}

		_centerObjectTexts.gameObject.SetActive(true);
		
		// N0 formats with group separators and no decimals; for example, 12500 shows as 12,500 in
		// an English culture.
		ShowWinningsInCenter(_model._totalWinnings.ToString("N0"));

		if(_winnings != null) {
			// The balance is reset and then given the whole model total at once, because the spins
			// may have stopped partway through crediting prizes.
			_winnings.Reset();
			_winnings.AddCredits(_model._totalWinnings, false, false, CreditBalanceModel.Giver.SlotMachineWin);
		}

		// true marks the end as skipped, which leaves out the total-prizes voice line.
		StartCoroutine(EndSequence(true));
	}

	/// <summary>
	/// Sets up the audio for skipping intro, such as fading out the entrance and twinkle sounds
	/// </summary>
	private void SetUpAudioForSkippingToSpin() {
		if(_entranceBgmSource != null && _entranceBgmSource.clip != null) {
			_audio.FadeAudioSource(_entranceBgmSource, 0.3f, 0, 0);
		}
		if(_twinkleSource != null && _twinkleSource.clip != null) {
			_audio.FadeAudioSource(_twinkleSource, 0.3f, 0, 0);
		}

		if(!_playMusicImmediately) {
			StartMusic();
		}
	}

	/// <summary>
	/// Spin sequence for each of the selections
	/// </summary>
	/// <returns>The spin.</returns>
	IEnumerator Spin() {	
		_clickThroughButton.gameObject.SetActive(false);

		// Where the light starts each spin: 0 for the first, then one past the previous winner.
		int startIndex = 0;

		for(int i = 0; i < _totalSpins; i++) {
			_spinTextsParent.gameObject.SetActive(true);
			// Counts down per spin; with 4 spins the text reads 4, 3, 2, 1, and the singular
			// wording is used only for the last.
			string remainingNumber = (_totalSpins - i).ToString();
			if(_spinsRemainingNumberText != null) {
				_spinsRemainingNumberText.text = remainingNumber;
			} else if(_spinsRemainingNumberTextTb != null) {
				_spinsRemainingNumberTextTb.text = remainingNumber;
			}

			string remainingText = _totalSpins - i == 1 ? "selection remaining" : "selections remaining";
			Transform spinsRemainingT = null;
			if(_spinsRemainingTextTb != null) {
				_spinsRemainingTextTb.text = remainingText;
				spinsRemainingT = _spinsRemainingTextTb.transform;
			} else { 
				_spinsRemainingText.text = remainingText;
				spinsRemainingT = _spinsRemainingText.transform;
			}
			
			UITools.TweenTextInFromRight(_spinTextsParent, 1f, 0).SetId(SPIN_TWEEN_ID);
			this.PlaySound(_soundOverrides._startTextWooshIn);

			FCSoundClip selectionsRemainingVOToPlay = null;
			// Same counting-down index as the text, so with 4 spins the first spin plays element 3
			// and the last plays element 0.
			if(_soundOverrides._VO_SelectionsRemaining.Length > _totalSpins - i - 1) {
				selectionsRemainingVOToPlay = _soundOverrides._VO_SelectionsRemaining[_totalSpins - i - 1];
			} else if(_globalAudio != null &&
				_globalAudio._selectionsRemainingVO.Length > _totalSpins - i - 1) {
				selectionsRemainingVOToPlay = _globalAudio._selectionsRemainingVO[_totalSpins - i - 1];
			}
			this.PlaySound(selectionsRemainingVOToPlay);

			// Drops the center texts below the spin texts while those texts are shown.
			UITools.SetOrderInLayer(6, _centerObjectTexts.gameObject);

			// ResetSpinStartTexts hides the haze after each spin's texts leave, so from the second
			// spin on the haze is reactivated and faded in here.
			if(!_blackHaze.gameObject.activeSelf) {
				_blackHaze.gameObject.SetActive(true);
				_blackHaze.DOFade(0, 0.5f).From().SetId(SPIN_TWEEN_ID);
			}

			yield return new WaitForSeconds(2f);

			PlayVO(() => _globalVo._startVO, _soundOverrides._VO_Start);
			// PlaySound returns false for an invalid clip, which lets the global burst stand in
			// for a missing override.
			if(!this.PlaySound(_soundOverrides._startBurst)) {
				this.PlaySound(_globalAudio._startBurst);
			}

			_blackHaze.DOFade(0, 0.5f).SetId(SPIN_TWEEN_ID);
			if(_startTextSprite != null) {
				_startTextSprite.DOFade(0, 1f).SetId(SPIN_TWEEN_ID);
				_startTextSprite.transform.DOScale(3f, 1f).SetId(SPIN_TWEEN_ID);
			} else {
				DOTween.ToAlpha(
					() => _startText.color,
					x => _startText.color = x,
					0, 1f).SetId(SPIN_TWEEN_ID);
				_startText.transform.DOScale(3f, 1f);
			}

			Transform remainingNumberT = null;
			if(_spinsRemainingNumberText != null) {
				remainingNumberT = _spinsRemainingNumberText.transform;
			} else if(_spinsRemainingNumberTextTb != null) {
				remainingNumberT = _spinsRemainingNumberTextTb.transform;
			}
			UITools.TweenTextOutLeft(remainingNumberT, 1f, 0).SetId(SPIN_TWEEN_ID);
			// Only this slide's completion resets the start texts, so they are restored once per
			// spin after leaving the screen.
			spinsRemainingT.DOMoveX(UITools._offScreenTextPosLeft.x, 1f).SetEase(Ease.OutCubic).SetId(SPIN_TWEEN_ID).OnComplete(() => {
				_spinTextsParent.gameObject.SetActive(false);
				ResetSpinStartTexts();
			});

			yield return new WaitForSeconds(1f);

			_currentIndex = startIndex;
			int length = _selectionPrizePositions.Length;

			bool slowDown = false;
			float speed = _spinStartSpeed;
			float slowDownSpeedMod = 1.1f;
			float waitMod = 0.95f;
			// Slow devices use a fixed 0.1 s step and drop the 0.95 shortening.
			if(Brain._slowDevice) {
				speed = .1f;
				slowDownSpeedMod = 1.1f;
				waitMod = 1f;
			}

			// Counts light steps, so the configured number of fast laps must pass before slowdown
			// can begin.
			float totalPrizes = 0;

			// Set on the first slowed arrival at the winner; the light stops on the second
			// arrival, so it passes the winner once before landing.
			bool firstPassComplete = false;

			FCSoundClip wooshSound = _soundOverrides._prizeSpinWhoosh;
			if(FCSoundClip.IsValid(wooshSound)) {
				_audio.PlaySoundEffect(wooshSound, 0, 1, (aSrc) => {
					_wooshSoundSource = aSrc;
				}, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);
			} else if(_globalAudio != null && FCSoundClip.IsValid(_globalAudio._prizeSpinWhoosh)) {
				_audio.PlaySoundEffect(_globalAudio._prizeSpinWhoosh, 0, 1, (aSrc) => {
					_wooshSoundSource = aSrc;
				}, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);
			}

			// Example with 8 positions, 2 fast loops and winner 3: after at least 16 steps the
			// light must be on position 7, opposite the winner ((3 + 8/2) % 8), to start slowing.
			// It then reaches 3 once, goes round again and stops on 3, with each step 1.1 times
			// longer than the last.
			while(true) {
				if(_currentIndex >= 0 && _currentIndex < length) {
					LightsSelectionPrize currentPrize = _prizeViews[_currentIndex];
					_selectionRayParticle.SetUpSelectionRay(currentPrize, speed, _useStaticRayColors);
					_selectionRayParticle.gameObject.SetActive(true);

					currentPrize._selectedGlow.gameObject.SetActive(true);

					// Exactly one prize, the current one, is highlighted on each step.
					for(int pi = 0; pi < _prizeViews.Length; pi++) {
						LightsSelectionPrize prizeView = _prizeViews[pi];
						if(pi == _currentIndex) {
							prizeView.SetHighlight(true);
						} else {
							prizeView.SetHighlight(false);
						}
					}

					_leadingSelectionRayParticle.gameObject.SetActive(false);

					FCSoundClip spinnerTone = null;
					// Each position has its own tone; the override array is tried first, then the
					// global array at the same index.
					if(_currentIndex < _soundOverrides._prizeSpinnerTones.Length) {
						spinnerTone = _soundOverrides._prizeSpinnerTones[_currentIndex];
					}
					if(!FCSoundClip.IsValid(spinnerTone) && _globalAudio != null && _currentIndex < _globalAudio._prizeSpinnerTones.Length) {
						spinnerTone = _globalAudio._prizeSpinnerTones[_currentIndex];
					}
					this.PlaySound(spinnerTone);

					if(slowDown && _currentIndex == _model._winningSelections[i]) {
						if(firstPassComplete) {
							yield return new WaitForSeconds(.5f);

							_selectionRayParticle.gameObject.SetActive(false);

							currentPrize._selectedGlow.gameObject.SetActive(false);
							break;
						}
						firstPassComplete = true;
					}
				} else {
					ZENLANIX.Debug.LogError("LightsWheelSelection.Spin: prize index is fucked up!");
					break;
				}

				// Wraps around the ring, so 7 of 8 goes to 0.
				int nextIndex = _currentIndex + 1;
				nextIndex %= length;

				totalPrizes++;

				if(slowDown) {
					speed *= slowDownSpeedMod;
				}

				float waitTime = 0f;
				// Waits frame by frame and sums deltaTime, so a step lasts at least speed times
				// waitMod and may run over by part of a frame.
				while(waitTime < speed * waitMod) {
					yield return 1;
					waitTime += Time.deltaTime;
				}

				_selectionRayParticle.gameObject.SetActive(false);
				_prizeViews[_currentIndex]._selectedGlow.gameObject.SetActive(false);

				if(!slowDown &&
					totalPrizes >= (length * _fastLoopsToComplete) &&
					_currentIndex == (_model._winningSelections[i] + length / 2) % length) {
					slowDown = true;

					// The whoosh, if one started, is faded out once slowdown begins.
					if(_wooshSoundSource != null) {
						_audio.FadeAudioSource(_wooshSoundSource, 7, 0, 0, true);
					}
				}

				_currentIndex = nextIndex;
			}

			//spin has been completed - yay
			Transform winParticles = FCUtils.InstantiateAsChild(_winningSelectionParticles, _selectionPrizePositions[_currentIndex]);
			
			// The override wins over the global clip when both are valid, because it is assigned
			// second.
			FCSoundClip prizeSelectSound = null;
			if(_globalAudio != null && FCSoundClip.IsValid(_globalAudio._prizeSelectSound)) {
				prizeSelectSound = _globalAudio._prizeSelectSound;
			}
			if(FCSoundClip.IsValid(_soundOverrides._prizeSelectSound)) {
				prizeSelectSound = _soundOverrides._prizeSelectSound;
			}
			this.PlaySound(prizeSelectSound);

			yield return new WaitForSeconds(2f);

			Destroy(winParticles.gameObject);

			_prizeViews[_currentIndex]._vfxBehindText.SetActive(true);
			// The prize text is copied under the prize and then scaled up, so the original tile
			// stays in place.
			_bigPrizeTextCopy = FCUtils.InstantiateAsChild(_prizeViews[_currentIndex].GetPrizeTextTransform(), _prizeViews[_currentIndex].transform);
			_prizeViews[_currentIndex]._vfxBehindText.SetActive(false);

			_bigPrizeTextCopy.DOScale(3f, 1f).SetId(SPIN_TWEEN_ID);
			UITools.SetOrderInLayer(110, _bigPrizeTextCopy.gameObject);

			bool playWinSound = true; //if we play a win sound, then play it
			// If a move-to-center sound plays, the win sound on arrival is skipped.
			if(this.PlaySound(_soundOverrides._prizeMoveToCenterSound)) {
				playWinSound = false;
			}

			yield return new WaitForSeconds(1f);

			// The prize is added to the running total now, but to the balance only when the flying
			// text arrives.
			double prizeWinnings = _prizeViews[_currentIndex]._prize;
			_currentWinnings += prizeWinnings;

			_bigPrizeTextCopy.DOScale(0, 1f).SetEase(Ease.InBack).SetId(SPIN_TWEEN_ID);
			// The fixed point is a fallback, replaced by the center object's position and then by
			// the coin target while the end has not been reached.
			Vector3 targetPos = new Vector3(512, 386, 0); //for the bar and reels showing, this is the position showing the total winnings
			if(_centerObject != null) {
				targetPos = _centerObject.transform.position;
			}
			if(!_reachedEndOfBonus) {
				targetPos = _winnings._coinTarget.position;
			}
			_bigPrizeTextCopy.DOMove(targetPos, 1f).SetEase(Ease.InBack).SetId(SPIN_TWEEN_ID).OnComplete(() => {
				if(playWinSound) {
					if(!this.PlaySound(_soundOverrides._prizeWinSound)) {
						this.PlaySound(_globalAudio._prizeWinSound);
					}
				}
				_winnings.AddCredits(prizeWinnings, false, false, CreditBalanceModel.Giver.SlotMachineWin);
				Destroy(_bigPrizeTextCopy.gameObject);
				_prizeViews[_currentIndex]._vfxBehindText.SetActive(false);
			});
			// Moves one past the winner so the next spin starts there; after stopping on 7 of 8,
			// the next spin starts on 0.
			_currentIndex++;
			_currentIndex %= length;
			startIndex = _currentIndex;

			yield return new WaitForSeconds(3f);
		}

		_spinCor = null;

		// false marks a normal finish, so the total-prizes voice line plays.
		StartCoroutine(EndSequence(false));
    }

	/// <summary>
	/// Shows the total winnings in the center.
	/// </summary>
	/// <param name="textVal">Text value.</param>
	private Transform ShowWinningsInCenter(string textVal) {
		// Uses the text box proxy's transform when one is assigned, otherwise the text mesh's, and
		// writes the value to both targets that exist.
		_centerObjectTexts.gameObject.SetActive(true);
		Transform winningsT = _totalWinTextTb != null ? _totalWinTextTb.transform : _totalWinText.transform;		
		winningsT.gameObject.SetActive(true);
		SetText(_totalWinText, _totalWinTextTb, textVal);
		return winningsT;
	}

	/// <summary>
	/// Sequence that plays when the bonus sequence comes to a close
	/// </summary>
	/// <param name="skipped">Whether or not the bonus sequence is being skipped</param>
	/// <returns>The sequence.</returns>
	private IEnumerator EndSequence(bool skipped) {
		// Set again here because the normal path arrives from Spin without SkipToEndofBonus.
		_reachedEndOfBonus = true;

		_blackHaze.gameObject.SetActive(true);
		// The haze may have been faded to zero by the spins, so its cached alpha is restored
		// before fading in from 0.
		_blackHaze.color = new Color(_blackHaze.color.r, _blackHaze.color.g, _blackHaze.color.b, _blackHazeActiveAlpha);

		_blackHaze.DOFade(0, 0.5f).From();

		// A game-settings flag chooses between writing the total into the center text and
		// enlarging and raising the existing center texts.
		if(GameSettings.instance._isSegaOrAtlanta) {
			ShowWinningsInCenter(_model._totalWinnings.ToString("N0"));
		} else {
			_centerObjectTexts.transform.DOScale(1.5f, 1f).SetEase(Ease.OutBack, 2f);
			_centerObjectTexts.transform.DOLocalMoveY(85, .5f);
		}

		_centerVfx.gameObject.SetActive(true);
		_explanationWithSymbolTexts.gameObject.SetActive(true);
		_bonusSymbol.DOFade(0, 0.5f).From();

		int totalTexts = _explanationTexts.Length;
		for(int i = 0; i < totalTexts; i++) {
			// Each explanation text fades from alpha 0.
			_explanationTexts[i].FadeColor(0, 0.5f, true);
		}

		// The total-prizes voice line is left out when the end was reached by skipping.
		if(!skipped) {
			PlayVO(() => _globalVo._totalBonusPrizesVO, _soundOverrides._VO_TotalBonusPrizes);
		}

		yield return new WaitForSeconds(4f);
		UITools.SetOrderInLayer(6, _centerObjectTexts.gameObject);

		int totalParticles = _startEffectParticles.Length;
		for(int i = 0; i < totalParticles; i++) {
			_startEffectParticles[i].gameObject.SetActive(true);
			_startEffectParticles[i].enableEmission = true;
		}

		_blackBackground.gameObject.SetActive(true);

		// The black background fades in over 2 s, and the main bonus object is switched off only
		// when that fade ends.
		_blackBackground.DOFade(0, 2f).From().OnComplete(() => {
			_bonusGameMain.gameObject.SetActive(false);
		});

		yield return new WaitForSeconds(1f);

		//FADE IN FREE SPINS
		_explanationWithSymbolTexts.gameObject.SetActive(false);
		//settle number
		_centerObjectTexts.gameObject.SetActive(false);

		_freeGamesTextsParent.gameObject.SetActive(true);

		SetText(_freeGamesTotalText, _freeGamesTotalTextTb, _totalFreeSpins.ToString());

		// Each FadeOneOf animates the first of text, text box or sprite that is set; From() fades
		// it in from transparent here, and the same calls without From() fade it out a second
		// later.
		FadeOneOf(_freeGamesTotalText, _freeGamesTotalTextTb, null, 0, 0.5f).From();
		FadeOneOf(_freeGamesText, null, _freeGamesTextSprite, 0, 0.5f).From();
		FadeOneOf(null, null, _freeGamesTextSprite2, 0, 0.5f).From();
		FadeOneOf(_freeGamesStartText, null, _freeGamesStartTextSprite, 0, 0.5f).From();

		PlayVO(() => _globalVo._freeGamesStartVO, _soundOverrides._VO_FreeGamesStart);
		this.PlaySound(_soundOverrides._freeGamesStartTextWooshIn);

		yield return new WaitForSeconds(1f);

		FadeOneOf(_freeGamesTotalText, _freeGamesTotalTextTb, null, 0, 0.5f);
		FadeOneOf(_freeGamesText, null, _freeGamesTextSprite, 0, 0.5f);
		FadeOneOf(null, null, _freeGamesTextSprite2, 0, 0.5f);
		FadeOneOf(_freeGamesStartText, null, _freeGamesStartTextSprite, 0, 0.5f);

		for(int i = 0; i < totalParticles; i++) {
			_startEffectParticles[i].enableEmission = false;
		}
		// Detached so its scale-up and destroy no longer depend on its former parent's transform
		// or active state.
		_freeGamesTextsParent.parent = null;
		_freeGamesTextsParent.DOScale(2, 1f).OnComplete(() => {
			Destroy(_freeGamesTextsParent.gameObject);
		});

		// Shows the free spin count on the slot machine's spin button.
		SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(_totalFreeSpins);

		this.PlaySound(_soundOverrides._freeGamesStartTextWooshOut);
		// Set before Hide so Hide takes its closing branch: the reels are shown and this object is
		// deactivated.
		_sequenceDone = true;

		Hide();
	}

	/// <summary>
	/// Resets the text at the start of spin to default, instead of drawing over where prizes will be
	/// </summary>
	private void ResetSpinStartTexts() {
		// The sprite version is restored when assigned, otherwise the text mesh, matching the
		// branch that faded and scaled it.
		if(_startTextSprite != null) {
			_startTextSprite.color = Color.white;
			_startTextSprite.transform.localScale = Vector3.one;
		} else {
			_startText.color = Color.white;
			_startText.transform.localScale = Vector3.one;
		}

		Transform remainingNumberT = _spinsRemainingNumberTextTb != null ?
			_spinsRemainingNumberTextTb.transform : _spinsRemainingNumberText.transform;
		// Only x is reset, so the slide-out is undone while the designed height is kept.
		remainingNumberT.localPosition = new Vector3(0, remainingNumberT.localPosition.y, 0);
		Transform remainingT = _spinsRemainingTextTb != null ?
			_spinsRemainingTextTb.transform : _spinsRemainingText.transform;
		remainingT.localPosition = new Vector3(0, remainingT.localPosition.y, 0);

		// Hidden with full alpha restored, ready for the fade-in at the start of the next spin.
		_blackHaze.gameObject.SetActive(false);
		_blackHaze.color = new Color(_blackHaze.color.r, _blackHaze.color.g, _blackHaze.color.b, _blackHazeActiveAlpha);

		// Center texts go back above the spin texts at order 100, with the total win text one
		// above at 101.
		UITools.SetOrderInLayer(100, _centerObjectTexts.gameObject);
		if(_totalWinTextTb != null) {
			UITools.SetOrderInLayer(101, _totalWinTextTb.gameObject);
		} else {
			UITools.SetOrderInLayer(101, _totalWinText.gameObject);
		}
	}

	/// <summary>
	/// Set the UI BLACKLAYER state if we're supposed to
	/// </summary>
	public virtual void SetBlackStatus(bool status) {
        // When background fading is turned off, both adding and removing the black layer are
        // skipped.
        if (!_fadeBackground) {
            return;
        }
		if(status) {
			UiManager.instance.AddBlackLayer(UiManager.BlackLayer.Style.Black, 1, 0, 0.88f);
		} else {
			UiManager.instance.RemoveBlackLayer(1, 0);
		}
	}

	/// <summary>
	/// A helper function for determining which prefab to create for the given type - only necessary if more than one type.
	/// </summary>
	/// <returns>The prefab for color.</returns>
	/// <param name="type">Type.</param>
	private LightsSelectionPrize GetPrefabForType(string type) {
		// Maps the model's type string to a serialized prefab; an unknown type or an unassigned
		// prefab logs an error and returns null.
		LightsSelectionPrize prefab = null;
		switch(type) {
			case "high":
				prefab = _highPrizePrefab;
				break;
			case "medium":
				prefab = _mediumPrizePrefab;
				break;
			case "low":
				prefab = _lowPrizePrefab;
				break;
			case "pink":
				prefab = _pinkPrizePrefab;
				break;
			case "yellow":
				prefab = _yellowPrizePrefab;
				break;
			case "green":
				prefab = _greenPrizePrefab;
				break;
			case "blue":
				prefab = _bluePrizePrefab;
				break;
			case "cyan":
				prefab = _cyanPrizePrefab;
				break;
			case "red":
				prefab = _redPrizePrefab;
				break;
			default:
				break;
		}

		if(prefab == null) {
			ZENLANIX.Debug.LogError("LightsWheelSelection.GetPrefabForColor: Prefab for type is missing! Either you need to link it into this prefab or add your type to the switch statement");
		}

		return prefab;
	}

	/// <summary>
	/// These iWindow members return fixed values or do nothing; only Shown reports real state.
	/// </summary>
	public bool StillShowTopBar() {
		return false;
	}
	
	public void HideImmediately() { }
	
	public bool CanCloseFromBlackClick() {
		return false;
	}
	
	public bool Shown() {
		return _shown;
	}
	
	public void AddOnCloseCallback(Action cb) { }
	public bool IsBlackEnabled() { return false; }
	
	public void LostFocus() { }
	public void GainedFocus() { }
	
	public virtual bool HasCustomPendingSkuMessage() { return false; }

	/// <summary>
	/// Picks the first non-null of text, text box and sprite and tweens its alpha to val; returns
	/// null when all three are null.
	/// </summary>
	private Tweener FadeOneOf(TextMeshPro tm, TextBoxProxy tb, SpriteRenderer sr, float val, float animTime) {
		if(tm != null) {
			return DOTween.ToAlpha(
				() => tm.color,
				x => tm.color = x,
				val, animTime);
		} else if(tb != null) {
			return DOTween.ToAlpha(
				() => tb.color,
				x => tb.color = x,
				val, animTime);
		} else if(sr != null) {
			return DOTween.ToAlpha(
				() => sr.color,
				x => sr.color = x,
				val, animTime);
		}
		return null;
	}

	/// <summary>
	/// Unlike FadeOneOf, this writes to both targets when both are assigned.
	/// </summary>
	private void SetText(TextMeshPro tm, TextBoxProxy tb, string val) {
		if(tb != null) {
			tb.text = val;
		}
		if(tm != null) {
			tm.text = val;
		}
	}

	/**
	 * Helpers cause music is complicated.
	 */
	private void StartMusic() {
		// A valid local clip is preferred; otherwise the global bonus clip plays with different
		// flags, and nothing plays when there is no global audio.
		if(FCMusicClip.IsValid(_music)) {
			_musicCtrl.Play(_music, true, 0f, 100, 1f, true);
		} else if(_globalAudio != null) {
			_musicCtrl.Play(_globalAudio._bonusMusicClip, false, 0f, 100, 1f, false);
		}
	}

	private void ResumeMusic() {
		_musicCtrl.PlaySavedMusic();
	}

	/// <summary>
	/// Returns whether the clip was valid and played, which lets callers fall back to a global
	/// clip.
	/// </summary>
	private bool PlaySound(FCSoundClip sound, Action<AudioSource> finishCb = null) {
		if(FCSoundClip.IsValid(sound)) {
			_audio.PlaySoundEffect(sound, 0, 1, null, null, 0, 1, 0, finishCb, AudioPlayer.SoundGroup.Important, 0, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The override clip wins when valid. The global clip is read through a delegate only after
	/// _globalVo is known to be non-null, because the delegates dereference it.
	/// </summary>
	private void PlayVO(Func<FCSoundClip> snd, FCSoundClip sndOvr, Action<AudioSource> finishCb = null) {
		if(sndOvr != null && FCSoundClip.IsValid(sndOvr)) {
			_audio.PlaySoundEffect(sndOvr, 0, 1, null, finishCb, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);
		} else {
			if(_globalVo == null) {
				return;
			}
			if(snd == null) {
				return;
			}

			FCSoundClip s = snd();
			if(FCSoundClip.IsValid(s)) {
				_audio.PlaySoundEffect(s, 0, 1, null, finishCb, 0, 1, 0, null, AudioPlayer.SoundGroup.Important, 0, false);
			}
		}
	}
}
