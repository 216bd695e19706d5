/*
 * Runs a pick-three bonus game whose whole outcome is worked out in Start, before the player sees
 * a board. SetupPrizes fills per-round queues of picked and unpicked prizes and totals the
 * winnings, using either a server-recorded spin chain or a weighted shuffle bag. The player marks
 * three capsules, and Update sends the runner at them in turn. Each hit dequeues the next
 * precomputed pick, so which capsule is clicked never changes the result. The flags
 * _isHandlingRound, _isHandlingPick, _pendingPicks and _forceAdvance are shared by click handling,
 * Update and the coroutines; they block input and let a tap shorten waits.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using DG.Tweening.Core;
using ZENLANIX;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = ZENLANIX.Debug;

public class SonicBonusGame : MiniGameBase
{
  [Header("Setup")]
  public Transform _boardRoot;
  /// <summary>
  /// Anchor that the runner controller's Eggman object is reparented under for the bonus. New
  /// capsules fly out from its position, and hit and defeat particles spawn on it.
  /// </summary>
  public Transform _eggmanRoot;
  public Transform _sonicRoot;
  /// <summary>
  /// Bonus state machine. This class sets the triggers CreateBoard, Skip, TransitionAnimals,
  /// EggmanDefeated, TransitionOut and SkipFirstIntro, and the bool Finished.
  /// </summary>
  public Animator _anim;
  /// <summary>
  /// Template capsule that stays inactive; SetupBoard clones it once per entry in _spawnOffsets.
  /// </summary>
  public SonicBonusItem _pickItem;
  /// <summary>
  /// Shared runner controller. Its runner and Eggman objects are borrowed by SetupSonic and
  /// SetupEggman and handed back in EndGameTransition.
  /// </summary>
  private RunningAnimationController _rac;
  /// <summary>
  /// Parent, layer and world position saved before reparenting so EndGameTransition can put the
  /// borrowed objects back exactly.
  /// </summary>
  private Transform _sonicOriginalParent;
  private Transform _eggmanOriginalParent;
  private int _eggmanOriginalLayer;
  private Vector3 _sonicOriginalPos;
  /// <summary>
  /// One queue per round holding the three prizes in the order hits reveal them. SpawnNextPrize
  /// dequeues from it, and an empty queue marks the board as finished.
  /// </summary>
  private List<Queue<SonicTuning.BonusPrize>> _prizePicks;
  /// <summary>
  /// One queue per round of prizes shown on the capsules that were not picked. They are
  /// display-only and add nothing to _totalWinnings.
  /// </summary>
  private List<Queue<SonicTuning.BonusPrize>> _prizeUnpicked;
  private Transform _currentBoard;
  /// <summary>
  /// Time of the last capsule hit, which Update uses to space follow-up jumps 0.35 s apart. While a
  /// jump is in flight it is pushed 1000 s ahead so no second jump starts.
  /// </summary>
  private float _lastHitTime;
  private List<SonicBonusPrize> _revealedPrizes;
  /// <summary>
  /// When set, every pick becomes a Strike and each pick adds the last bet amount to the winnings.
  /// </summary>
  public static bool _shortBonus;
  private const string PD_FTUE_KEY = "son_bonus_ft";
  /// <summary>
  /// When set, the server-spin search keeps retrying until the chained spins hold at least
  /// _hitsForJackpot Eggman picks.
  /// </summary>
  public static bool _forceJackpot;
  private SonicTuning _tuning;
  /// <summary>
  /// Enables the non-skipped intro, the pick banner and the tooltip button.
  /// </summary>
  private bool _firstTimePlay;
  /// <summary>
  /// World position of the last revealed Eggman prize. ShowCrosshairs starts the crosshairs from
  /// here.
  /// </summary>
  private Vector3 _eggmanHitPrizePos;
  /// <summary>
  /// While true, a ForceAdvance makes Update call SkipIntro.
  /// </summary>
  private bool _skippableIntroPlaying;
  private GameObject FX_Health;
  private AudioSource _fireworkSource;
  /// <summary>
  /// Hits whose capsule shake has not finished yet. Clicks are refused until it is back to zero,
  /// and it also lengthens each new shake so capsules open one after another.
  /// </summary>
  private int _pendingPicks;
  /// <summary>
  /// Set when an Eggman prize is revealed on this board. FinishBoard then shows the crosshairs and
  /// goes to TransitionAnimals instead of CreateBoard.
  /// </summary>
  private bool _hitEggman;
  /// <summary>
  /// Live hit count during play, separate from the local count SetupPrizes uses to plan the
  /// outcome. It indexes _eggmanHealth as hits minus one.
  /// </summary>
  private int _eggmanHits;
  [Header("UI")]
  public Transform _startT;
  public float _startDelay;
  /// <summary>
  /// One health pip per Eggman hit. Its length must be at least the number of hits a game can
  /// reach, because SpawnNextPrize and ShowEggmanHit index it directly.
  /// </summary>
  public GameObject[] _eggmanHealth;
  public GameObject _FXEggmanHealth;
  public GameObject _toolTip;
  public GameObject _toolTipButton;
  public TextMeshProUGUI _picksText;
  public CreditBalance _runningCoinBalance;
  public CreditBalance _jackpotCoinBalance;
  /// <summary>
  /// Coin displays per animal, indexed by Prize._creditIndex.
  /// </summary>
  public CreditBalance[] _animalCoinTotals;
  private DG.Tweening.Sequence _startTextSequence;
  private Coroutine _startTextCor;
  private AudioSource _transitionSfxSource;
  private AudioSource _eggmanVoSource;
  private bool _transitionStarted;
  [Header("Animal Values")]
  public GameObject _animalValuesBoard;
  public RectTransform _animalsRoot;
  public Transform _animalsValuesBoardBg;
  public TextBoxProxy _animalValuesMultiplier;
  public GameObject _animalValuesMultiplierRoot;
  /// <summary>
  /// Base value of each animal type before the round multiplier. AnimalGroup holds the sum of the
  /// other three, and Eggman and Strike have no key, so they are worth zero.
  /// </summary>
  private Dictionary<SonicBonusGame.PrizeType, double> _animalValues = new Dictionary<SonicBonusGame.PrizeType, double>();
  public Image _tweenImage;
  public Transform _eggmanMeterTarget;
  /// <summary>
  /// Indexed by the lives left after a strike. Starting from L lives, the first strike lights
  /// element L-1, the next L-2, and so on.
  /// </summary>
  public GameObject[] _livesObjects;
  public Transform _pickBanner;
  private bool _shownBanner;
  public Transform _crossHairsParent;
  public Transform _crossHairs;
  public GameObject _exclamationPoint;
  public Transform _hitParticles;
  public Transform _defeatExplosionParticles;
  public ParticleSystem _jackpotBoxArrows;
  public CanvasGroup _uiCanvasGroup;
  public Transform _eggmanHitFx;
  public float _hitFxHideDelay;
  /// <summary>
  /// Capsules on the current board that have not been hit yet. A valid hit removes its capsule
  /// here.
  /// </summary>
  private List<SonicBonusItem> _items = new List<SonicBonusItem>();
  /// <summary>
  /// Capsules the player has marked, in click order; OnItemClickInternal caps it at three. An entry
  /// is dequeued only when the runner hits it.
  /// </summary>
  private Queue<SonicBonusItem> _targetItems = new Queue<SonicBonusItem>();
  /// <summary>
  /// Multicast hook that every marked capsule subscribes to, so each new click notifies the earlier
  /// ones. SetupBoard clears it for each board.
  /// </summary>
  public Action OnOtherItemClicked;
  /// <summary>
  /// True from the first jump until the marked queue is empty after a jump completes. It blocks
  /// clicks and the escape-key pick.
  /// </summary>
  private bool _isHandlingPick;
  /// <summary>
  /// True whenever the board must not take picks: from Start until the capsules settle, and from
  /// FinishBoard on. While true, SpawnNextPrize only shows a prize value and gives no reward.
  /// </summary>
  private bool _isHandlingRound;
  /// <summary>
  /// Indexes _prizePicks, _prizeUnpicked and _roundMultipliers. FinishBoard increments it when
  /// another board follows.
  /// </summary>
  private int _currentRound;
  /// <summary>
  /// Tap flag set by ForceAdvance. Each wait that honours it clears it first, so an earlier tap
  /// cannot skip a later wait.
  /// </summary>
  private bool _forceAdvance;
  private int _lives;
  private bool _toolTipShowing;
  private WindowV2 _toolTipWindow;
  [Header("AnimationTuning")]
  public float _capsuleShakeTime;
  public Vector3 _capsuleShakeStrength;
  public int _capsuleShakeVibrato;
  public float _prizePopAnimTime;
  public float _delayBetweenCapsulePop;
  public float _delayBeforeAllReveal;
  public float _crossHairsMoveTime;
  public Vector3 _crosshairScaleMax;
  public Vector3 _boardScaleMax;
  public float _boardTweenOutTime;
  public float _countUpDelay;
  /// <summary>
  /// Average animal bonus value divided by _animalBetMod. It is the base for all animal values and
  /// for the jackpot.
  /// </summary>
  private double _averageAnimalValue;
  [Header("Tuning")]
  public SonicBonusGame.Prize[] _prizes;
  /// <summary>
  /// One capsule is spawned per offset, placed locally under the current board.
  /// </summary>
  public Vector3[] _spawnOffsets;
  /// <summary>
  /// Only element 0 is used here, when the transition starts.
  /// </summary>
  public RunningAnimationController.RunnerSpeedConfig[] _roundRunConfigs;
  [Header("Sounds")]
  public float _musicDelay;
  public FCSoundClip _eggmanDeath;
  public FCSoundClip _bonusCountUp;
  public FCSoundClip _bonusCountUpLoop;
  public FCSoundClip _bonusStart;
  public FCSoundClip _bonusVo;
  public FCSoundClip _bonusComplete;
  public FCSoundClip _bonusTrigger;
  public FCSoundClip _popUpOpen;
  public FCSoundClip _popUpClose;
  public FCSoundClip _eggmanVo;
  public FCSoundClip _transitionFx;
  public FCSoundClip _capsulesAppear;
  public FCSoundClip _capsuleClicked;
  public FCSoundClip _capsuleShake;
  public FCSoundClip _prizesIncrease;
  public FCSoundClip _popOpenInGame;
  public FCMusicClip _introMusic;
  public FCSoundClip _eggmanAttackSequence;
  public FCSoundClip _bonusExitIn;
  public FCSoundClip _bonusExitOut;
  public FCSoundClip _eggmanShipIn;
  public FCSoundClip _eggmanShipOut;
  public FCSoundClip[] _sonicCapsuleHit;
  public FCSoundClip _eggmanExcalmation;
  public FCSoundClip _fireworkLoop;
  public FCSoundClip _jackpotVo;
  public static SonicBonusGame instance;

  /// <summary>
  /// Registers the singleton, caches the shared controllers, turns physics on for the UI, and
  /// records the first-play key.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    SonicBonusGame.instance = this;
    this._rac = RunningAnimationController.instance;
    this._tuning = SonicTuning.instance;
    AudioPlayer.instance.PlaySoundEffect(this._bonusTrigger, 0.0f, 1f, null, null, 0.0f, 1f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
    // The physics flag is turned back off in OnDestroy.
    UiManager._needsPhysics = true;
    UiManager.instance.SetPhysicsSettings();
    this._jackpotBoxArrows.enableEmission = false;
    this._toolTipButton.SetActive(false);
    this._animalValuesBoard.SetActive(false);
    // The key is added on the first visit only, so later visits find it and take the first branch.
    if (Brain.instance.GetGenericKeyValueCollection().ContainsKey(PD_FTUE_KEY))
    {
      this._firstTimePlay = false;
    }
    else
    {
      Brain.instance.GetGenericKeyValueCollection().Add<bool>(PD_FTUE_KEY, true);
      this._firstTimePlay = true;
    }
    this._firstTimePlay = true;
    // Runs without animation, so the coroutine only hands the coin totals to the reel holder and
    // returns at once.
    this.AbsorbAnimalContainers();
  }

  /// <summary>
  /// Builds the whole outcome and takes over the runner and Eggman objects before any board is
  /// shown.
  /// </summary>
  protected override void Start()
  {
    base.Start();
    // Blocks capsule clicks until SetupBoard's appear tween completes.
    this._isHandlingRound = true;
    this._currentRound = 0;
    this._lives = this._tuning._sonicLives;
    // Keys are added once here. SetupPrizes only overwrites them through the indexer, so
    // GetSimulatorWinnings can run it again without a duplicate-key exception.
    this._animalValues.Add(SonicBonusGame.PrizeType.Chicken, 0.0);
    this._animalValues.Add(SonicBonusGame.PrizeType.Rabbit, 0.0);
    this._animalValues.Add(SonicBonusGame.PrizeType.Squirrel, 0.0);
    this._animalValues.Add(SonicBonusGame.PrizeType.AnimalGroup, 0.0);
    // Must run before HandlePrizes and the coin quantity below, because it is what fills
    // _totalWinnings.
    this.SetupPrizes();
    this.SetupSonic();
    this.SetupEggman();
    Camera3DController.instance._3DSceneOrthographic.gameObject.SetActive(true);
    SlotMachine.instance.SetUiActive(false);
    MusicController.instance.Play(this._introMusic, true, 0.0f, 100, 0.5f, false);
    // Escape key picks a random capsule. It is unsubscribed in EndGameComplete and again in
    // OnDestroy; removing a handler that is already gone does nothing.
    UiManager.instance._escapeKeyOverrideCb += new Action(this.GoBackOverride);
    this._genericCoinPrize.SetQuantity((double) this._totalWinnings, true);
    this.HandlePrizes(SyncType.Model);
  }

  /// <summary>
  /// Guarded by _transitionStarted so SkipIntro can call it with skipping set without running it
  /// twice. Each camera's SonicBonusEnter animation calls StartAnimation when done, and that sets
  /// the CreateBoard trigger.
  /// </summary>
  public void StartTransitionIn(bool skippingAnimations)
  {
    if (this._transitionStarted)
      return;
    this.SetupUI();
    if (!skippingAnimations)
      this._startTextCor = this.StartCoroutine(this.ShowStartText());
    this._rac.ChangeSpeed(this._roundRunConfigs[0], 0.0f, false, false);
    this._rac.SwitchGroundTiles(true);
    this._rac._swapAssets.SwitchAssets(true);
    foreach (CameraAnimator camAnim in RunningAnimationController.instance._camAnims)
      camAnim.Animate("SonicBonusEnter", new Action(this.StartAnimation));
    SlotMachine.instance._reelHolderAnimator.SetTrigger("BonusGameStart");
    ReelHolderSonicMachine.instance.HideVfxForBonus();
    RectTransform topBarRect = LobbyTopBar.instance.GetComponent<RectTransform>();
    // Slides the top bar 150 up. EndGameComplete slides it 150 back down, so the two must stay
    // paired.
    topBarRect.DOAnchorPosY(topBarRect.anchoredPosition.y + 150f, 0.5f, false);
    HelperMethods.ChangeLayer(this._rac._eggmanRoot.gameObject, Layers.scene3dMidId, true);
    if (!skippingAnimations)
      AudioPlayer.instance.PlaySoundEffect(this._transitionFx, 0.0f, 1f, source => this._transitionSfxSource = source, null, 0.0f, 1f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
    MusicController.instance.StopMusic();
    MusicController.instance.Play(this._music, true, 0.0f, 100, 1f, true);
    this._transitionStarted = true;
  }

  /// <summary>
  /// Jumps the intro to its end state. If the transition never started, it runs it now in skipping
  /// mode, so no start text or transition sound is begun.
  /// </summary>
  private void SkipIntro()
  {
    if (!this._transitionStarted)
      this.StartTransitionIn(true);
    this._skippableIntroPlaying = false;
    this._forceAdvance = false;
    this._anim.SetTrigger("Skip");
    // Clears a CreateBoard trigger a camera callback may already have set, so it does not fire
    // after Skip.
    this._anim.ResetTrigger("CreateBoard");
    SlotMachine.instance._reelHolderAnimator.SetTrigger("Skip");
    SlotMachine.instance.SetChildRendering(false);
    foreach (CameraAnimator camAnim in RunningAnimationController.instance._camAnims)
      camAnim.Animate("Skip", null);
    if (this._startTextCor != null)
      this.StopCoroutine(this._startTextCor);
    if (this._startTextSequence != null)
      this._startTextSequence.Kill(false);
    this._startT.gameObject.SetActive(false);
    if (this._transitionSfxSource != null)
      this._transitionSfxSource.Stop();
    this.ToggleExclamationPoint(false);
    RunningAnimationController.instance.EggmanAnimTrigger("Skip");
    if (!(this._eggmanVoSource != null))
      return;
    this._eggmanVoSource.Stop();
  }

  /// <summary>
  /// On repeat plays the intro is skipped as soon as it becomes skippable.
  /// </summary>
  public void SkippableIntroStarted()
  {
    this._skippableIntroPlaying = true;
    this._forceAdvance = false;
    if (!this._firstTimePlay)
      this.SkipIntro();
  }

  /// <summary>
  /// After _startDelay, slides the start text in from 1000 units left over 0.5 s, holds for 0.5 s
  /// and slides it out 1000 units right. The sequence is kept so SkipIntro can kill it.
  /// </summary>
  private IEnumerator ShowStartText()
  {
    yield return new WaitForSeconds(this._startDelay);
    float startX = this._startT.position.x;
    Transform startT = this._startT;
    startT.position = startT.position + Vector3.left * 1000f;
    this._startT.gameObject.SetActive(true);
    this.PlaySfx(this._bonusStart, 0.5f);
    this._startTextSequence = DOTween.Sequence().Append(this._startT.DOMoveX(startX, 0.5f, false).SetEase<Tweener>(Ease.OutBack)).AppendInterval(0.5f).Append(this._startT.DOMoveX(startX + 1000f, 0.5f, false).SetEase<Tweener>(Ease.InBack)).OnComplete<DG.Tweening.Sequence>(() =>
    {
      this._startT.gameObject.SetActive(false);
      this._startTextSequence = null;
    });
    // The coroutine ends right after building the sequence, so the handle is dropped here and
    // SkipIntro does not stop a finished coroutine.
    this._startTextCor = null;
  }

  public void PlayEggmanVo()
  {
    // Keeps the audio source so SkipIntro can cut the voice short.
    AudioPlayer.instance.PlaySoundEffect(this._eggmanVo, 0.0f, 1f, source => this._eggmanVoSource = source, null, 0.0f, 1f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
  }

  public void ShowJackpotAreaToolTip()
  {
    // While the window is up, _toolTipShowing blocks capsule clicks. The hide callback clears the
    // flag and the reference however the window closes.
    WindowManager.instance.TryShowWindow(new WindowRequest(this._toolTip, "sonic-bonus-tooltip", 0, window =>
    {
      this._toolTipWindow = window;
      this._toolTipWindow.AddOnHideCallback(wV2 =>
      {
        this._toolTipShowing = false;
        this._toolTipWindow = null;
      });
    }), BusyBehaviour.ForceShow);
    this._toolTipShowing = true;
  }

  private void HideToolTip()
  {
    if (!this._toolTipShowing || !(this._toolTipWindow != null))
      return;
    this._toolTipWindow.TryHide(false);
    this._toolTipShowing = false;
  }

  private void StartAnimation() => this._anim.SetTrigger("CreateBoard");

  /// <summary>
  /// Runs SetupPrizes again and returns its total. This replaces the pick queues, so calling it
  /// during play would change the board's outcome.
  /// </summary>
  public double GetSimulatorWinnings()
  {
    this.SetupPrizes();
    return (double) this._totalWinnings;
  }

  private void SetupUI()
  {
    this._pickItem.gameObject.SetActive(false);
    this.UpdateEggmanHealth();
    this._runningCoinBalance.Reset();
    this._jackpotCoinBalance.Reset();
    // Jackpot display starts at the full jackpot amount with no count-up.
    this._jackpotCoinBalance.AddCredits(this.GetJackpotAmount(), true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 0.0f, false, false);
  }

  /// <summary>
  /// Scales a type's base value by the round multiplier. For example, Rabbit 50 with modifier 2
  /// gives 100, while Eggman and Strike have no entry and give 0.
  /// </summary>
  private double GetAnimalValue(SonicBonusGame.PrizeType prizeType, double modifier = 1.0)
  {
    return this._animalValues.ContainsKey(prizeType) ? this._animalValues[prizeType] * modifier : 0.0;
  }

  /// <summary>
  /// Precomputes every round: animal values, the three picks per round, the unpicked fillers, and
  /// the total win including any jackpot.
  /// </summary>
  private void SetupPrizes()
  {
    if (this._tuning == null)
      this._tuning = SonicTuning.instance;
    CustomSonicSpins customMechanics = SlotMachine.instance._model.GetCustomMechanics<CustomSonicSpins>();
    this._averageAnimalValue = (double) customMechanics.GetAverageAnimalBonusValue() / this._tuning._animalBetMod;
    // Rounds each animal value to the nearest 10. For example, average 37 × mod 1.5 = 55.5 → 5.55
    // → 6 → 60. Math.Round rounds halves to even, so 45 becomes 40.
    this._animalValues[SonicBonusGame.PrizeType.Rabbit] = Math.Round(this._averageAnimalValue * (double) this._tuning._rabbitPrizeMod / 10.0) * 10.0;
    this._animalValues[SonicBonusGame.PrizeType.Squirrel] = Math.Round(this._averageAnimalValue * (double) this._tuning._squirrelPrizeMod / 10.0) * 10.0;
    this._animalValues[SonicBonusGame.PrizeType.Chicken] = Math.Round(this._averageAnimalValue * (double) this._tuning._chickenPrizeMod / 10.0) * 10.0;
    List<ServerSpin> serverSpins = null;
    ServerSpin roundSpin = null;
    // Server path: choose one recorded game at random, then follow its spin chain, one spin per
    // round.
    if (ServerSpinsManager.UseServerSpins)
    {
      List<ServerSpin> games = MiniGameBase.LoadGames(3);
      int gameCount = games.Count;
      serverSpins = new List<ServerSpin>();
      int tries = 0;
      while (true)
      {
        ++tries;
        serverSpins.Clear();
        int gameIdx = UnityEngine.Random.Range(0, gameCount);
        ServerSpin spin = games[gameIdx];
        double winRatio = spin.GetRoundedWinRatioForSequence();
        bool ftue = false;
        // During first-time spins, the first bonus needs a win ratio within 1 of 20 and the second
        // within 1 of 10. Later bonuses use their own ratio as the target, so any game passes.
        // After 5000 tries the current game is accepted with an error log.
        if (ServerSpinsManager.InFtueSpins && !SonicBonusGame._shortBonus && !SonicBonusGame._forceJackpot)
        {
          if (tries <= 5000)
          {
            int bonusGamesPlayed = DataPersister.instance._data.bonusGamesPlayed;
            double targetWinRatio = bonusGamesPlayed == 0 ? 20.0 : (bonusGamesPlayed == 1 ? 10.0 : winRatio);
            if (Mathf.Abs((float) (winRatio - targetWinRatio)) > 1f)
              continue;
            ftue = true;
          }
          else
            Debug.LogError("couldn't find game with target win ratio!");
        }
        serverSpins.Add(spin);
        if (!SlotMachine.instance._simulatorSkipLogs)
        {
          Debug.Log("found valid game! idx=" + gameIdx.ToString() + ", ftue=" + ftue.ToString() + ", winRatio=" + winRatio.ToString("N2") + ", tries=" + tries.ToString("N0"));
          Debug.Log("round picks: winRatio=" + spin.GetRoundedWinRatio().ToString("N2") + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[0] + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[1] + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[2]);
        }
        int eggmanPicks = 0;
        while (true)
        {
          for (int index = 0; index < 3; ++index)
          {
            // The Eggman count is summed over every chained round to test whether the sequence
            // reaches the jackpot.
            if ((SonicBonusGame.PrizeType) spin._reelIndexes[index] == SonicBonusGame.PrizeType.Eggman)
              ++eggmanPicks;
          }
          // Each chained spin is one more round, and its three reel indexes are that round's
          // picks.
          spin = spin._nextSpin;
          if (spin != null)
          {
            serverSpins.Add(spin);
            if (!SlotMachine.instance._simulatorSkipLogs)
              Debug.Log("round picks: winRatio=" + spin.GetRoundedWinRatio().ToString("N2") + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[0] + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[1] + ", " + (SonicBonusGame.PrizeType) spin._reelIndexes[2]);
          }
          else
            break;
        }
        // After 1000 tries, gives up on forcing the jackpot and keeps the last chain found.
        if (SonicBonusGame._forceJackpot && tries >= 1000)
        {
          Debug.LogError("couldn't find valid sonic bonus game results for _forceJackpot");
          break;
        }
        if (SonicBonusGame._forceJackpot && eggmanPicks < this._tuning._hitsForJackpot)
        {
          Debug.Log("not a valid game. we want a jackpot");
          serverSpins.Clear();
        }
        else
          break;
      }
    }
    // For example, chicken 20 + rabbit 60 + squirrel 40 gives an AnimalGroup of 120.
    this._animalValues[SonicBonusGame.PrizeType.AnimalGroup] = this._animalValues[SonicBonusGame.PrizeType.Chicken] + this._animalValues[SonicBonusGame.PrizeType.Rabbit] + this._animalValues[SonicBonusGame.PrizeType.Squirrel];
    int round = 0;
    int eggmanHits = 0;
    int attemptsLeft = 10000;
    // Only the local path caps rounds, at one per round multiplier. The server path runs as many
    // rounds as the chain requires.
    int maxRounds = serverSpins == null ? this._tuning._roundMultipliers.Length : 0;
    if (Brain.instance._slotMachineModel.SimulatorAnyRunning())
      attemptsLeft = 5;
    // Each pass resets the winnings and queues before building the rounds, and the body ends with
    // break once one outcome is built.
    while (true)
    {
      if (serverSpins == null)
      {
        if ((attemptsLeft = attemptsLeft - 1) <= 0)
        {
          if (!Brain.instance._slotMachineModel.SimulatorAnyRunning())
            Debug.LogError("Couldn't get bonus config");
          break;
        }
      }
      round = -1;
      eggmanHits = 0;
      this._totalWinnings = (ObscuredDouble) 0.0;
      this._prizePicks = new List<Queue<SonicTuning.BonusPrize>>();
      this._prizeUnpicked = new List<Queue<SonicTuning.BonusPrize>>();
      int lives = this._tuning._sonicLives;
      // Rounds continue until Strikes use up every life or Eggman hits reach the jackpot count. On
      // the server path the chain must have a spin for each such round, or serverSpins[round]
      // throws.
      while (lives > 0 && eggmanHits < this._tuning._hitsForJackpot)
      {
        ++round;
        if (serverSpins != null)
        {
          roundSpin = serverSpins[round];
        }
        else if (round >= maxRounds)
        {
          // Steps back so round stays the index of the last round actually built.
          --round;
          break;
        }
        // The prize pool is always read from _rounds[0], whatever the round.
        URandom.ShuffleBagCollection<SonicTuning.BonusPrize> prizeBag = new URandom.ShuffleBagCollection<SonicTuning.BonusPrize>(Brain.instance._rnd._rand);
        int prizeCount = 0;
        for (int index = 0; index < this._tuning._rounds[0]._prizes.Length; ++index)
        {
          SonicTuning.BonusPrize prize = this._tuning._rounds[0]._prizes[index];
          int numPrizes = prize._numPrizes;
          // Removes the server-chosen types from the filler counts so the unpicked capsules do not
          // repeat them. For example, Strike with 4 prizes and two Strike picks puts 2 in the bag.
          if (serverSpins != null)
          {
            for (int reel = 0; reel < 3; ++reel)
            {
              if ((byte) prize._type == roundSpin._reelIndexes[reel])
                --numPrizes;
            }
          }
          if (numPrizes > 0)
            prizeBag.Add(prize, numPrizes);
          // Counts the configured total before any reduction, so the filler loop below draws total
          // minus three prizes.
          prizeCount += prize._numPrizes;
        }
        this._prizePicks.Add(new Queue<SonicTuning.BonusPrize>());
        this._prizeUnpicked.Add(new Queue<SonicTuning.BonusPrize>());
        for (int pick = 0; pick < 3; ++pick)
        {
          SonicBonusGame.PrizeType type = SonicBonusGame.PrizeType.Strike;
          if (serverSpins != null)
          {
            type = (SonicBonusGame.PrizeType) roundSpin._reelIndexes[pick];
          }
          else
          {
            type = prizeBag.Next()._type;
          }
          SonicTuning.BonusPrize bonusPrize = new SonicTuning.BonusPrize() { _type = type };
          if (SonicBonusGame._shortBonus)
          {
            bonusPrize = new SonicTuning.BonusPrize();
            bonusPrize._type = SonicBonusGame.PrizeType.Strike;
            this._totalWinnings = (ObscuredDouble) ((double) this._totalWinnings + (double) Brain.instance._slotMachineModel._lastBetAmount);
          }
          this._prizePicks[round].Enqueue(bonusPrize);
          // Adds the pick's value at this round's multiplier. For example, chicken 20 at ×2 adds
          // 40, while Strike and Eggman add 0.
          this._totalWinnings = (ObscuredDouble) ((double) this._totalWinnings + this.GetAnimalValue(bonusPrize._type, this._tuning._roundMultipliers[round]));
          // Mirrors the live counting in SpawnNextPrize, so the planned lives and hits match what
          // the player sees.
          if (bonusPrize._type == SonicBonusGame.PrizeType.Strike)
            --lives;
          else if (bonusPrize._type == SonicBonusGame.PrizeType.Eggman)
            ++eggmanHits;
        }
        // Fills the remaining capsules. With 12 configured prizes and 3 picks, 9 unpicked prizes
        // are queued.
        for (int index = 0; index < prizeCount - this._prizePicks[round].Count; ++index)
        {
          SonicTuning.BonusPrize unpicked = prizeBag.Next();
          this._prizeUnpicked[round].Enqueue(unpicked);
        }
      }
      // The jackpot is added on top of the animal winnings only when the planned hits reach the
      // threshold.
      if (eggmanHits >= this._tuning._hitsForJackpot)
        this._totalWinnings = (ObscuredDouble) ((double) this._totalWinnings + this.GetJackpotAmount());
      this._trackingVal1 = this._animalValues[SonicBonusGame.PrizeType.AnimalGroup] / 9.0 / this._tuning._animalBetMod;
      // Records the number of rounds planned.
      this._trackingVal2 = this._prizePicks.Count;
      break;
    }
  }

  /// <summary>
  /// Standalone statistics run that touches no game state. Over 100 runs it draws an animal count
  /// from 5 to 15, spreads count minus 2 across six slots capped at 3 each, and logs the average,
  /// min and max per slot.
  /// </summary>
  public static void TestBonusTuning()
  {
    NPack.MersenneTwister rand = Brain.instance._secureRnd._rand;
    URandom.ShuffleBagCollection<int> animalCountBag = new URandom.ShuffleBagCollection<int>(rand);
    // Counts 5 to 13 have weight 10 each, and 14 and 15 have weight 5.
    animalCountBag.Add(5, 10);
    animalCountBag.Add(6, 10);
    animalCountBag.Add(7, 10);
    animalCountBag.Add(8, 10);
    animalCountBag.Add(9, 10);
    animalCountBag.Add(10, 10);
    animalCountBag.Add(11, 10);
    animalCountBag.Add(12, 10);
    animalCountBag.Add(13, 10);
    animalCountBag.Add(14, 5);
    animalCountBag.Add(15, 5);
    URandom.ShuffleBagCollection<int> slotBag = new URandom.ShuffleBagCollection<int>(rand);
    slotBag.Add(1, 10);
    slotBag.Add(2, 7);
    slotBag.Add(3, 10);
    slotBag.Add(4, 5);
    slotBag.Add(5, 10);
    slotBag.Add(6, 3);
    int totalAnimals = 0;
    int minAnimals = 100;
    int maxAnimals = 0;
    int[] slotTotals = new int[6];
    int[] slotMins = new int[6]
    {
      100,
      100,
      100,
      100,
      100,
      100
    };
    int[] slotMaxes = new int[6];
    for (int run = 0; run < 100; ++run)
    {
      int[] slotCounts = new int[6];
      int animalCount = animalCountBag.Next();
      bool valid = false;
      int attempts = 0;
      while (!valid)
      {
        // A full slot triggers a redraw for the same placement. At most 13 placements go into 18
        // slots of capacity, so there is always room.
        for (int index = 0; index < animalCount - 2; ++index)
        {
          int slot = slotBag.Next();
          int current = slotCounts[slot - 1];
          if (current < 3)
          {
            ++slotCounts[slot - 1];
          }
          else
          {
            --index;
            continue;
          }
        }
        // A layout is kept only if the first two slots each got an animal; otherwise the counts
        // are cleared and redrawn, up to 100 attempts.
        if (slotCounts[0] >= 1 && slotCounts[1] >= 1)
        {
          valid = true;
        }
        else
        {
          for (int index = 0; index < 6; ++index)
            slotCounts[index] = 0;
        }
        ++attempts;
        if (attempts > 100)
        {
          if (!Brain.instance._slotMachineModel.SimulatorAnyRunning())
          {
            Debug.LogError("Something broke!");
          }
          break;
        }
      }
      totalAnimals += animalCount;
      if (animalCount > maxAnimals)
        maxAnimals = animalCount;
      if (animalCount < minAnimals)
        minAnimals = animalCount;
      for (int index = 0; index < slotTotals.Length; ++index)
      {
        slotTotals[index] += slotCounts[index];
        if (slotCounts[index] > slotMaxes[index])
          slotMaxes[index] = slotCounts[index];
        if (slotCounts[index] < slotMins[index])
          slotMins[index] = slotCounts[index];
      }
    }
    Debug.LogError("Total Animals: " + totalAnimals / 100f + "Min: " + minAnimals + "Max: " + maxAnimals + "\nRound 1 animals: " + slotTotals[0] / 100f + "Min: " + slotMins[0] + "Max: " + slotMaxes[0] + "\nTransition 1 animals: " + slotTotals[1] / 100f + "Min: " + slotMins[1] + "Max: " + slotMaxes[1] + "\nRound 2 animals: " + slotTotals[2] / 100f + "Min: " + slotMins[2] + "Max: " + slotMaxes[2] + "\nTransition 2 animals: " + slotTotals[3] / 100f + "Min: " + slotMins[3] + "Max: " + slotMaxes[3] + "\nRound 3 animals: " + slotTotals[4] / 100f + "Min: " + slotMins[4] + "Max: " + slotMaxes[4] + "\nTransition 3 animals: " + slotTotals[5] / 100f + "Min: " + slotMins[5] + "Max: " + slotMaxes[5]);
  }

  /// <summary>
  /// Linear search by type that returns null when no entry matches. SpawnNextPrize dereferences the
  /// result, so every type that can be drawn needs an entry in _prizes.
  /// </summary>
  private SonicBonusGame.Prize GetPrizeForType(SonicBonusGame.PrizeType type)
  {
    int index = 0;
    for (int length = this._prizes.Length; index < length; ++index)
    {
      if (this._prizes[index]._prizeType == type)
        return this._prizes[index];
    }
    return null;
  }

  private void SetupSonic()
  {
    // Stops the runner's x tweens so they cannot move it after it is reparented. The world
    // position is saved for EndGameTransition.
    this._rac.KillRunnerXPosTweens();
    Transform runnerRoot = this._rac._runnerRoot;
    this._sonicOriginalPos = runnerRoot.position;
    this._sonicOriginalParent = runnerRoot.parent;
    runnerRoot.SetParent(this._sonicRoot);
  }

  private void SetupEggman()
  {
    Transform eggmanRoot = this._rac._eggmanRoot;
    this._eggmanOriginalParent = eggmanRoot.parent;
    this._eggmanOriginalLayer = eggmanRoot.gameObject.layer;
    eggmanRoot.SetParent(this._eggmanRoot);
    // Zeroing local position and rotation snaps Eggman onto the bonus anchor. The layer is changed
    // after reparenting, and EndGameTransition restores the saved layer.
    eggmanRoot.localPosition = Vector3.zero;
    eggmanRoot.localRotation = Quaternion.identity;
    HelperMethods.ChangeLayer(eggmanRoot.gameObject, Layers.scene3dAboveId, true);
    this._rac._eggmanRoot.gameObject.SetActive(true);
  }

  /// <summary>
  /// Builds a fresh board for _currentRound. Later rounds destroy the previous board first; the
  /// first board instead shows the pick banner when it is a first play.
  /// </summary>
  public void SetupBoard(bool immediate = false)
  {
    Debug.Log("SonicBonusGame.SetupBoard: round=" + this._currentRound.ToString());
    if (this._currentBoard != null && this._currentBoard.gameObject != null)
    {
      UnityEngine.Object.Destroy(this._currentBoard.gameObject);
      this._items.Clear();
    }
    else if (!this._shownBanner)
    {
      if (this._firstTimePlay)
      {
        this.StartCoroutine(this.ShowPickBanner(immediate));
        this._skippableIntroPlaying = false;
        this._toolTipButton.SetActive(true);
      }
      else
        this._shownBanner = true;
    }
    this._pendingPicks = 0;
    this._currentBoard = new GameObject("Current Board").transform;
    this._currentBoard.SetParent(this._boardRoot);
    this._currentBoard.localPosition = Vector3.zero;
    this._currentBoard.localRotation = Quaternion.identity;
    // Drops the subscriptions of the previous board's capsules.
    this.OnOtherItemClicked = null;
    Vector3 position = this._eggmanRoot.position;
    for (int index = 0; index < this._spawnOffsets.Length; ++index)
    {
      SonicBonusItem sonicBonusItem = UnityEngine.Object.Instantiate<SonicBonusItem>(this._pickItem);
      sonicBonusItem.SetOnClick(new Action<SonicBonusItem>(this.OnItemClick));
      sonicBonusItem.SetSpriteForRound(this._currentRound, index);
      Transform itemTransform = sonicBonusItem.transform;
      itemTransform.SetParent(this._currentBoard);
      itemTransform.localRotation = Quaternion.identity;
      itemTransform.localPosition = this._spawnOffsets[index];
      // In animated mode each capsule sprite starts at Eggman's position and is tweened out to its
      // slot below.
      if (!immediate)
        sonicBonusItem._spriteT.position = position;
      sonicBonusItem.gameObject.SetActive(true);
      this._items.Add(sonicBonusItem);
    }
    if (this._revealedPrizes == null)
      this._revealedPrizes = new List<SonicBonusPrize>();
    else
      this._revealedPrizes.Clear();
    if (!immediate)
    {
      this.PlaySfx(this._capsulesAppear, 0.0f);
      // All shakes run together, then a 0.5 s tween moves every sprite from Eggman to its slot. At
      // t = 0.5 a sprite is halfway. Clicks open only when this tween completes.
      DG.Tweening.Sequence sequence = DOTween.Sequence();
      for (int index = 0; index < this._items.Count; ++index)
        sequence.Join(this._items[index]._spriteT.DOShakePosition(this._capsuleShakeTime, this._capsuleShakeStrength, this._capsuleShakeVibrato, 90f, false, true));
      sequence.Append(DOTween.To(() => 0.0f, t =>
      {
        for (int index = 0; index < this._items.Count; ++index)
        {
          SonicBonusItem sonicBonusItem = this._items[index];
          sonicBonusItem._spriteT.transform.position = Vector3.Lerp(position, sonicBonusItem.transform.position, t);
        }
      }, 1f, 0.5f).SetEase<TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions>>(Ease.OutQuad).OnComplete<TweenerCore<float, float, DG.Tweening.Plugins.Options.FloatOptions>>(() =>
      {
        this._isHandlingPick = false;
        this._isHandlingRound = false;
      }));
    }
    else
    {
      this._isHandlingPick = false;
      this._isHandlingRound = false;
    }
  }

  /// <summary>
  /// Waits 1.5 s unless immediate, pops the banner from 0.05 to full scale in 0.1 s, and holds it 2
  /// s or until a tap. _shownBanner becomes true only when it has shrunk away, so clicks stay
  /// blocked meanwhile.
  /// </summary>
  private IEnumerator ShowPickBanner(bool immediate)
  {
    if (!immediate)
      yield return new WaitForSeconds(1.5f);
    this._pickBanner.localScale = new Vector3(0.05f, 0.05f, 1f);
    this._pickBanner.gameObject.SetActive(true);
    this._pickBanner.DOScale(Vector3.one, 0.1f);
    this._forceAdvance = false;
    float startTime = Time.time;
    while ((double) startTime + 2.0 > (double) Time.time && !this._forceAdvance)
      yield return null;
    this._pickBanner.DOScale(new Vector3(0.05f, 0.05f, 1f), 0.1f).OnComplete<Tweener>(() =>
    {
      this._pickBanner.gameObject.SetActive(false);
      this._shownBanner = true;
      if (!ToolTipShowDataManager.ShouldShow(ToolTipShowData.Type.SonicBonus))
        return;
      this.ShowJackpotAreaToolTip();
    });
  }

  /// <summary>
  /// Skips a null clip or one with no audio clip assigned.
  /// </summary>
  private void PlaySfx(FCSoundClip clip, float delay = 0.0f)
  {
    if (clip == null || !(clip._audioClip != null))
      return;
    AudioPlayer.instance.PlaySoundEffect(clip, delay, 1f, null, null, 0.0f, 1f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
  }

  /// <summary>
  /// Started by SpawnNextPrize when the round's pick queue empties. Setting _isHandlingRound first
  /// blocks clicks and makes the leftover reveals display-only.
  /// </summary>
  private IEnumerator FinishBoard()
  {
    Debug.Log("SonicBonusGame.FinishBoard Start");
    this._isHandlingRound = true;
    // Waits for the last jump to finish so the runner is not mid-attack when the rest of the board
    // opens.
    while (this._isHandlingPick)
      yield return null;
    Debug.Log("SonicBonusGame.FinishBoard Picks Done");
    for (int i = 0; i < this._revealedPrizes.Count; ++i)
    {
      this._revealedPrizes[i].transform.DOPunchScale(Vector3.one * 0.1f, this._prizePopAnimTime, 0, 0.0f);
    }
    yield return new WaitForSeconds(this._delayBeforeAllReveal);
    // The pick queue is empty here, so each remaining capsule is replaced by a prize from the
    // unpicked queue.
    for (int index = 0; index < this._items.Count; ++index)
    {
      SonicBonusItem sonicBonusItem = this._items[index];
      this.SpawnNextPrize(sonicBonusItem.transform.position);
      UnityEngine.Object.Destroy(sonicBonusItem.gameObject);
    }
    this._items.Clear();
    Debug.Log("SonicBonusGame.FinishBoard unpicked prizes shown");
    float startTime = Time.time;
    this._forceAdvance = false;
    while ((double) startTime + this._tuning._pauseAfterPrizeReveal > (double) Time.time && !this._forceAdvance)
      yield return null;
    this.TweenOutBoard();
    // Play continues while lives remain. A jackpot also wins when the last pick was a Strike.
    if (this._lives > 0 || this._eggmanHits >= this._tuning._hitsForJackpot)
    {
      if (this._hitEggman)
      {
        this.ShowCrosshairs();
        this.PlaySfx(this._eggmanAttackSequence, 0.0f);
        yield return new WaitForSeconds(this._boardTweenOutTime / 2f);
      }
      if (this._eggmanHits >= this._tuning._hitsForJackpot)
      {
        Debug.Log("SonicBonusGame.FinishBoard end 1");
        this._anim.SetTrigger("TransitionAnimals");
        this._anim.SetBool("Finished", true);
        this._anim.SetTrigger("EggmanDefeated");
        this._toolTipButton.SetActive(false);
        this.HideToolTip();
      }
      else
      {
        Debug.Log("SonicBonusGame.FinishBoard end 2");
        // After an Eggman hit, the animal-values step comes before the next board; otherwise the
        // next board is created directly. The round index moves on before SetupBoard runs.
        this._anim.SetTrigger(this._hitEggman ? "TransitionAnimals" : "CreateBoard");
        this._hitEggman = false;
        ++this._currentRound;
      }
    }
    else
    {
      Debug.Log("SonicBonusGame.FinishBoard end 3");
      this._anim.SetBool("Finished", true);
      this._toolTipButton.SetActive(false);
      this.HideToolTip();
    }
  }

  public void TweenOutBoard()
  {
    this.TweenOutPrizes(this._boardTweenOutTime);
    // Scales the board to 3× over _boardTweenOutTime, then destroys it.
    this._currentBoard.DOScale(new Vector3(3f, 3f, 3f), this._boardTweenOutTime).OnComplete<Tweener>(() => UnityEngine.Object.Destroy(this._currentBoard.gameObject));
  }

  public void TweenOutPrizes(float time)
  {
    int index = 0;
    for (int count = this._revealedPrizes.Count; index < count; ++index)
      this._revealedPrizes[index].TweenPrizeOut(time);
  }

  public void ToggleExclamationPoint(bool active)
  {
    this._exclamationPoint.gameObject.SetActive(active);
    if (!active)
      return;
    this.PlaySfx(this._eggmanExcalmation, 0.0f);
  }

  /// <summary>
  /// Maps animation event keys to sounds. Unknown keys do nothing.
  /// </summary>
  public void AnimPlaySfx(string key)
  {
    if (key == "Bonus")
      this.PlaySfx(this._bonusVo, 0.0f);
    else if (key == "EggmanDefeated")
      this.PlaySfx(this._eggmanDeath, 0.0f);
    else if (key == "BonusComplete")
      this.PlaySfx(this._bonusComplete, 0.0f);
    else if (key == "EggmanVo")
      this.PlaySfx(this._eggmanVo, 0.0f);
    else if (key == "PopUpOpen")
      this.PlaySfx(this._popUpOpen, 0.0f);
    else if (key == "PopUpClose")
      this.PlaySfx(this._popUpClose, 0.0f);
    else if (key == "PopUpOpenInGame")
      this.PlaySfx(this._popOpenInGame, 0.0f);
    else if (key == "BonusExitIn")
      this.PlaySfx(this._bonusExitIn, 0.0f);
    else if (key == "BonusExitOut")
      this.PlaySfx(this._bonusExitOut, 0.0f);
    else if (key == "EggmanHitSequence")
      this.PlaySfx(this._eggmanAttackSequence, 0.0f);
    else if (key == "EggmanShipIn")
      this.PlaySfx(this._eggmanShipIn, 0.0f);
    else if (key == "EggmanShipOut")
      this.PlaySfx(this._eggmanShipOut, 0.0f);
  }

  public void SetSonicAnim(string trigger) => this._rac._runner.SetTrigger(trigger);

  public void EggmanRootSetActive(bool active)
  {
    this._rac._eggmanRoot.gameObject.SetActive(active);
  }

  /// <summary>
  /// Consumed by whichever wait is active. While the skippable intro plays, Update turns it into
  /// SkipIntro.
  /// </summary>
  public void ForceAdvance()
  {
    this._forceAdvance = true;
    this.HideToolTip();
  }

  public void StartScoreTallyUp() => this.StartCoroutine(this.ScoreTallyUp());

  public void DebugButtonClick(string anim)
  {
    UnityEngine.Object.Destroy(this._currentBoard.gameObject);
    this._anim.SetTrigger(anim);
  }

  /// <summary>
  /// Final count-up. Without a jackpot the total counts into the total-coins balance and a tap ends
  /// it early; with a jackpot it counts into the jackpot balance and then waits for a tap with no
  /// timeout.
  /// </summary>
  private IEnumerator ScoreTallyUp()
  {
    Core.Get<BigWinText>().StartCoins(true, new Vector3(512f, 0.0f, 0.0f), null, BigWinText.BigWinType.Big, string.Empty, -1, string.Empty);
    if (this._eggmanHits < this._tuning._hitsForJackpot)
    {
      AudioSource countUpAudioSource = null;
      // Counts the precomputed total over _endCountUpTime while a loop sound of the same length
      // plays.
      this._totalCoinsCreditBalance.AddCredits((double) this._totalWinnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, this._tuning._endCountUpTime, false, false);
      AudioPlayer.instance.PlaySoundEffectForTime(this._bonusCountUpLoop, this._tuning._endCountUpTime, source => countUpAudioSource = source, null, 1f, false);
      this._forceAdvance = false;
      float startTime = Time.time;
      while ((double) startTime + this._tuning._endCountUpTime > (double) Time.time)
      {
        // A tap stops both the count animation and the loop sound, then leaves the loop.
        if (this._forceAdvance)
        {
          this._forceAdvance = false;
          this._totalCoinsCreditBalance.StopCreditsAnimation(false);
          if (countUpAudioSource != null)
            countUpAudioSource.Stop();
          break;
        }
        yield return null;
      }
      this.PlaySfx(this._bonusCountUp, 0.0f);
      startTime = Time.time;
      while ((double) startTime + this._tuning._endPauseTime > (double) Time.time && !this._forceAdvance)
        yield return null;
      this._forceAdvance = false;
    }
    else
    {
      this._jackpotCoinBalance.Reset();
      // The reset jackpot balance counts up to the full total, which already includes the jackpot
      // amount.
      this._jackpotCoinBalance.AddCredits((double) this._totalWinnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, this._tuning._endCountUpTime, false, false);
      AudioPlayer.instance.PlaySoundEffectForTime(this._bonusCountUpLoop, this._tuning._endCountUpTime, null, null, 1f, false);
      yield return new WaitForSeconds(this._tuning._endCountUpTime);
      this.PlaySfx(this._bonusCountUp, 0.0f);
      this.PlaySfx(this._jackpotVo, 0.5f);
      yield return new WaitForSeconds(this._tuning._endJackpotPauseTime);
      while (!this._forceAdvance)
        yield return null;
      this._forceAdvance = false;
    }
    // Fades the UI out over 0.3 s and waits the same time before TransitionOut.
    DOTween.To(() => 1f, a => this._uiCanvasGroup.alpha = a, 0.0f, 0.3f);
    yield return new WaitForSeconds(0.3f);
    Core.Get<BigWinText>().StopCoins();
    this._anim.SetTrigger("TransitionOut");
  }

  public void OnFireworksStart()
  {
    // Keeps the looping source so EndGameTransition can stop it.
    AudioPlayer.instance.PlaySoundEffect(this._fireworkLoop, 0.0f, 1f, src => this._fireworkSource = src, null, 0.0f, 1f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
  }

  /// <summary>
  /// Undoes SetupSonic and SetupEggman and restores the slot machine view.
  /// </summary>
  public void EndGameTransition()
  {
    this._rac.SwitchGroundTiles(false);
    this._rac._swapAssets.SwitchAssets(false);
    SlotMachine.instance.SetChildRendering(true);
    if (this._fireworkSource != null)
    {
      this._fireworkSource.Stop();
      this._fireworkSource = null;
    }
    this._rac._eggmanRoot.SetParent(this._eggmanOriginalParent);
    HelperMethods.ChangeLayer(this._rac._eggmanRoot.gameObject, this._eggmanOriginalLayer, true);
    this._rac._eggmanRoot.gameObject.SetActive(false);
    this._rac.RestoreEggman(1f);
    this._rac._runnerRoot.transform.SetParent(this._sonicOriginalParent);
    // Restores the saved world position, not a local one, because it was captured before
    // reparenting.
    this._rac._runnerRoot.transform.position = this._sonicOriginalPos;
    this._rac.MoveAtNormalSpeed();
    HelperMethods.ChangeLayer(this._rac._runner.gameObject, Layers.scene3dAboveId, true);
    ReelHolderSonicMachine.instance.ResetAfterBonus();
    bool isFirstCamera = true;
    foreach (CameraAnimator camAnim in RunningAnimationController.instance._camAnims)
    {
      // Only the first camera's exit callback sets BonusGameEnd, so the trigger fires once however
      // many cameras there are.
      if (isFirstCamera)
        camAnim.Animate("SonicBonusExit", () => SlotMachine.instance._reelHolderAnimator.SetTrigger("BonusGameEnd"));
      else
        camAnim.Animate("SonicBonusExit", null);
      isFirstCamera = false;
    }
    this._rac._runner.SetBool("BonusGame", false);
    this._rac._runner.SetInteger("VictoryPoseIndex", 0);
  }

  public void EndGameComplete()
  {
    // Pairs with the subscription in Start and the top bar shift in StartTransitionIn.
    UiManager.instance._escapeKeyOverrideCb -= new Action(this.GoBackOverride);
    SlotMachine.instance.SetUiActive(true);
    this.StartCoroutine(this.EndGame(0.0f, true, null));
    RectTransform topBarRect = LobbyTopBar.instance.GetComponent<RectTransform>();
    topBarRect.DOAnchorPosY(topBarRect.anchoredPosition.y - 150f, 0.5f, false);
    MusicController.instance.PlayMusic(0.0f, false);
  }

  private void OnItemClick(SonicBonusItem item) => this.OnItemClickInternal(item);

  /// <summary>
  /// Accepts a click only when the board has settled, no pick or shake is pending, the banner is
  /// done, fewer than three capsules are marked, this capsule is unmarked and no tooltip is open.
  /// The return value lets GoBackOverride know whether its random pick counted.
  /// </summary>
  private bool OnItemClickInternal(SonicBonusItem item)
  {
    int count = this._targetItems.Count;
    bool alreadyClicked = this._targetItems.Contains(item);
    bool allowClick = false;
    if (!this._isHandlingRound && !this._isHandlingPick && this._pendingPicks == 0 && this._shownBanner && count < 3 && !alreadyClicked && !this._toolTipShowing)
      allowClick = true;
    Debug.Log("SonicBonusGame.OnItemClick: itemIdx=" + item._idx + ", allowClick=" + allowClick + ", _isHandlingRound=" + this._isHandlingRound + ", _isHandlingPick=" + this._isHandlingPick + ", _pendingPicks=" + this._pendingPicks + ", targetItemsCnt=" + count + ", alreadyClicked=" + alreadyClicked + ", _shownBanner=" + this._shownBanner + ", _toolTipShow=" + this._toolTipShowing);
    if (allowClick)
    {
      // Earlier marked capsules are notified before the new one subscribes, so it is not notified
      // of its own click.
      if (this.OnOtherItemClicked != null)
        this.OnOtherItemClicked();
      this._targetItems.Enqueue(item);
      this.OnOtherItemClicked += new Action(item.OnOtherCapsuleClicked);
      item.SetTargetVisible(true);
      this.PlaySfx(this._capsuleClicked, 0.0f);
    }
    return allowClick;
  }

  /// <summary>
  /// Sends the runner at the oldest marked capsule. The entry is dequeued only on impact, so Update
  /// keeps seeing it as pending while the jump flies.
  /// </summary>
  private void JumpAtNextItem(bool instant = false)
  {
    SonicBonusItem targetItem = this._targetItems.Peek();
    Vector3 itemPos = targetItem.transform.position;
    // Picks a hit sound by how many capsules are left: 3 marked gives index 0, then 1, then 2.
    FCSoundClip clip = this._sonicCapsuleHit[3 - this._targetItems.Count];
    Action onNadoHit = () =>
    {
      this.PlaySfx(this._capsuleShake, 0.0f);
      bool validPick = false;
      // Counts as a pick while fewer hits are pending than picks remain. The queue is dequeued
      // only after each shake ends, so three hits give 0<3, 1<3 and 2<3.
      if (this._pendingPicks < this._prizePicks[this._currentRound].Count)
      {
        validPick = true;
        this._items.Remove(targetItem);
      }
      targetItem.SetTargetVisible(false);
      // The shake grows by _delayBetweenCapsulePop per pending hit, so capsules open in click
      // order. For example, 0.5 s base and 0.3 s delay give 0.5, 0.8 and 1.1 s.
      targetItem.transform.DOShakePosition(this._tuning._shakeDuration + this._pendingPicks * this._delayBetweenCapsulePop, this._tuning._shakeStrength, this._tuning._shakeVibrato, 90f, false, false).OnComplete<Tweener>(() =>
      {
        --this._pendingPicks;
        if (!validPick)
          return;
        UnityEngine.Object.Destroy(targetItem.gameObject);
        this.SpawnNextPrize(itemPos);
      });
      this._targetItems.Dequeue();
      this._lastHitTime = Time.time;
      ++this._pendingPicks;
      Debug.Log(string.Format("SonicBonusGame.onHit: valid={0} _targetItemCount={1}", validPick, this._targetItems.Count));
    };
    Action onComplete = () =>
    {
      if (this._targetItems.Count == 0)
        this._isHandlingPick = false;
      Debug.Log(string.Format("SonicBonusGame.onComplete: _isHandlingPick={0} _targetItemCount={1}", this._isHandlingPick, this._targetItems.Count));
    };
    // Holds off Update's follow-up jump until the hit resets this time.
    this._lastHitTime = Time.time + 1000f;
    this.PlaySfx(clip, 0.0f);
    Debug.Log(string.Format("SonicBonusGame.JumpAtNextItem: instant={0} _targetItemCount={1}", instant, this._targetItems.Count));
    if (instant)
    {
      // Follow-up jumps kill the current jump tween and attack straight from where the runner is.
      this._rac.KillJumpingTween();
      this._rac.SpinAttackAtTarget(itemPos, onNadoHit, onComplete);
    }
    else
      this._rac.SpinAttackAtTargetFull(itemPos, onNadoHit, onComplete, false);
  }

  /// <summary>
  /// Hides every marker and empties the marked queue.
  /// </summary>
  private void ClearTargets()
  {
    while (this._targetItems.Count > 0)
      this._targetItems.Dequeue().SetTargetVisible(false);
  }

  /// <summary>
  /// Three marks start the attack chain. After that, each next capsule is attacked 0.35 s after the
  /// previous hit while marks remain.
  /// </summary>
  private void Update()
  {
    if (this._targetItems.Count > 0 && (this._targetItems.Count == 3 || this._isHandlingPick))
    {
      if (this._isHandlingPick)
      {
        if ((double) Time.time > this._lastHitTime + 0.34999999403953552)
          this.JumpAtNextItem(true);
      }
      else
      {
        this._isHandlingPick = true;
        this.JumpAtNextItem();
      }
    }
    if (!this._skippableIntroPlaying || !this._forceAdvance)
      return;
    this.SkipIntro();
  }

  private void SpawnNextPrize(Vector3 spawnPos)
  {
    // Picks are served first; once they run out, reveals draw from the unpicked queue.
    SonicTuning.BonusPrize bonusPrize = this._prizePicks[this._currentRound].Count <= 0 ? this._prizeUnpicked[this._currentRound].Dequeue() : this._prizePicks[this._currentRound].Dequeue();
    SonicBonusGame.Prize prizeForType = this.GetPrizeForType(bonusPrize._type);
    SonicBonusPrize sonicBonusPrize = UnityEngine.Object.Instantiate<SonicBonusPrize>(prizeForType._prize);
    sonicBonusPrize.transform.position = spawnPos;
    sonicBonusPrize.transform.SetParent(this._currentBoard);
    sonicBonusPrize.gameObject.SetActive(true);
    this._revealedPrizes.Add(sonicBonusPrize);
    // Only real picks pay out and change lives or hits. Reveals during round handling just show
    // the value on an unopened prize.
    if (!this._isHandlingRound)
    {
      this.PlaySfx(prizeForType._onOpen, 0.0f);
      if (prizeForType._onOpenRandom.Length > 0)
        this.PlaySfx(prizeForType._onOpenRandom[UnityEngine.Random.Range(0, prizeForType._onOpenRandom.Length)], 0.0f);
      this.GivePrize(bonusPrize, sonicBonusPrize);
      if (bonusPrize._type == SonicBonusGame.PrizeType.Eggman)
      {
        ++this._eggmanHits;
        this._hitEggman = true;
        this._eggmanHitPrizePos = spawnPos;
        // Hit 1 uses pip 0, hit 2 uses pip 1. The spawned effect is destroyed when ShowEggmanHit's
        // tween lands.
        GameObject eggmanHealth = this._eggmanHealth[this._eggmanHits - 1];
        Vector3 position = eggmanHealth.transform.position;
        this.FX_Health = UnityEngine.Object.Instantiate((UnityEngine.Object) this._FXEggmanHealth, position, Quaternion.identity) as GameObject;
        this.FX_Health.transform.SetParent(eggmanHealth.transform, false);
      }
      if (bonusPrize._type == SonicBonusGame.PrizeType.Strike && this._lives > 0)
      {
        --this._lives;
        GameObject livesObject = this._livesObjects[this._lives];
        // The strike icon flies straight to its life slot, which is turned on only when the icon
        // arrives.
        this.TweenImage(spawnPos, livesObject.transform.position, 0.85f, sonicBonusPrize._prizeSR.sprite, () => livesObject.SetActive(true), true);
      }
      // The third revealed pick empties the queue and ends the board.
      if (this._prizePicks[this._currentRound].Count != 0)
        return;
      this.StartCoroutine(this.FinishBoard());
    }
    else
    {
      double currentAnimalValue = this.GetCurrentAnimalValue(bonusPrize._type);
      if (currentAnimalValue > 0.0)
        sonicBonusPrize.SetPrizeText(currentAnimalValue);
      sonicBonusPrize.SetUnopened();
    }
  }

  /// <summary>
  /// Turns on the first _eggmanHits pips. For example, 2 hits with 5 pips lights pips 0 and 1, and
  /// the jackpot box arrows play for 1 s.
  /// </summary>
  private void UpdateEggmanHealth()
  {
    int index = 0;
    for (int length = this._eggmanHealth.Length; index < length; ++index)
      this._eggmanHealth[index].SetActive(index < this._eggmanHits);
    this._jackpotBoxArrows.enableEmission = true;
    HelperMethods.CallAfterDelay(() => this._jackpotBoxArrows.enableEmission = false, 1f, false);
  }

  /// <summary>
  /// Adds the difference between the current-round value and the shown amount, so each display
  /// counts up. For example, 40 shown and 80 now adds 40 over 1 s.
  /// </summary>
  public void UpdateAnimalPrizeView(bool playSound)
  {
    if (playSound)
      this.PlaySfx(this._prizesIncrease, 0.0f);
    for (int index = 0; index < this._prizes.Length; ++index)
    {
      SonicBonusGame.Prize prize = this._prizes[index];
      if (prize._creditIndex >= 0)
      {
        CreditBalance animalCoinTotal = this._animalCoinTotals[prize._creditIndex];
        animalCoinTotal.AddCredits(this.GetCurrentAnimalValue(prize._prizeType) - (double) animalCoinTotal._actualCredits, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 1f, false, false);
      }
    }
    if (!playSound)
      return;
    AudioPlayer.instance.PlaySoundEffectForTime(this._bonusCountUpLoop, 1f, null, null, 1f, false);
  }

  /// <summary>
  /// Sets each display to the previous round's value at once, with round 0 used when there is no
  /// earlier round, so UpdateAnimalPrizeView can count from there.
  /// </summary>
  public void SetUpAllAnimalPrizesValue()
  {
    for (int index = 0; index < this._prizes.Length; ++index)
    {
      SonicBonusGame.Prize prize = this._prizes[index];
      if (prize._creditIndex >= 0)
      {
        this._animalCoinTotals[prize._creditIndex].Reset();
        int previousRound = this._currentRound - 1;
        if (previousRound < 0)
          previousRound = 0;
        double multiplier = this._tuning._roundMultipliers[previousRound];
        this._animalCoinTotals[prize._creditIndex].AddCredits(this.GetAnimalValue(prize._prizeType, multiplier), true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 0.0f, false, false);
      }
    }
  }

  /// <summary>
  /// Hides the multiplier label at ×1. Otherwise 1.5 shows "1.5x!" and 2 shows "2x!".
  /// </summary>
  public void PrizeIncreaseShowing()
  {
    this._forceAdvance = false;
    float multiplier = this._tuning._roundMultipliers[this._currentRound];
    if (Mathf.Approximately(multiplier, 1f))
    {
      this._animalValuesMultiplierRoot.gameObject.SetActive(false);
    }
    else
    {
      this._animalValuesMultiplierRoot.gameObject.SetActive(true);
      this._animalValuesMultiplier.text = multiplier.ToString("0.##") + "x!";
    }
  }

  private double GetCurrentAnimalValue(SonicBonusGame.PrizeType prizeType)
  {
    return this.GetAnimalValue(prizeType, this._tuning._roundMultipliers[this._currentRound]);
  }

  /// <summary>
  /// Strike and Eggman are worth zero and skip both the text and the coins. The running balance
  /// rises after _countUpDelay, and the coin spew starts at the prize's screen position.
  /// </summary>
  private void GivePrize(SonicTuning.BonusPrize prizeConfig, SonicBonusPrize prizeView)
  {
    double currentAnimalValue = this.GetCurrentAnimalValue(prizeConfig._type);
    if (currentAnimalValue <= 0.0)
      return;
    prizeView.SetPrizeText(currentAnimalValue);
    HelperMethods.CallAfterDelay(() => this._runningCoinBalance.AddCredits(currentAnimalValue, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 0.55f, false, false), this._countUpDelay, false);
    Vector3 position = prizeView.transform.position;
    Vector3 viewportPoint = Camera3DController.instance._3DSceneOrthographic.WorldToViewportPoint(position);
    // Maps the prize from the 3D orthographic camera, through viewport space, to the UI camera.
    // The z is then matched to the coin target so the spew stays on its plane.
    Vector3 from = CameraLocator.instance._ui.ViewportToWorldPoint(viewportPoint);
    Vector3 coinTargetPos = this._runningCoinBalance._coinTarget.position;
    from.z = coinTargetPos.z;
    SpewManager.instance._pile.SetTarget(coinTargetPos);
    SpewManager.instance._pile.Explode(1f, from, "FSW", int.MaxValue);
  }

  public void AbsorbAnimalContainers()
  {
    this.StartCoroutine(this.AbsorbAnimalContainersCor(false));
  }

  /// <summary>
  /// Hands the animal coin displays to the reel holder. In animated mode it waits while the values
  /// board is shown, and a tap skips the absorb animations.
  /// </summary>
  private IEnumerator AbsorbAnimalContainersCor(bool animated)
  {
    ReelHolderSonicMachine.instance.CollectAnimalsForBonus(this._animalCoinTotals, animated);
    this._forceAdvance = false;
    if (animated)
    {
      while (this._animalValuesBoard.gameObject.activeSelf)
      {
        yield return null;
        if (this._forceAdvance)
        {
          this._anim.SetTrigger("SkipFirstIntro");
          ReelHolderSonicMachine.instance.SkipAbsorbAnimations();
        }
      }
    }
  }

  /// <summary>
  /// Starts the crosshairs at the Eggman prize's screen spot, seen through the upper 3D camera, and
  /// moves them to their parent. Reparenting keeps the world position.
  /// </summary>
  public void ShowCrosshairs()
  {
    this._crossHairs.gameObject.SetActive(true);
    this._crossHairs.SetParent(this._t, true);
    Vector3 viewportPoint = Camera3DController.instance._3DSceneOrthographic.WorldToViewportPoint(this._eggmanHitPrizePos);
    Vector3 target = Camera3DController.instance._3DSceneAbove.ViewportToWorldPoint(viewportPoint);
    this.StartCoroutine(this.MoveCrosshairs(target, this._crossHairsParent, this._crossHairsMoveTime));
    this._crossHairs.DOPunchScale(this._crosshairScaleMax, this._crossHairsMoveTime / 2f, 0, 0.0f);
  }

  public void ShowPrizeIncrease() => this.StartCoroutine(this.ShowPrizeIncreaseCor());

  /// <summary>
  /// Grows the board background, slides the animals in from +1500, and keeps them up to 6 s or
  /// until the runner starts attacking. Then it slides them out to -1500 and hides the board.
  /// </summary>
  private IEnumerator ShowPrizeIncreaseCor()
  {
    this._animalsValuesBoardBg.localScale = new Vector3(1f, 0.0f, 1f);
    this._animalsRoot.anchoredPosition3D = new Vector3(1500f, 12f, 0.0f);
    DOTween.Sequence().Append(this._animalsValuesBoardBg.transform.DOScaleY(1f, 0.1f)).Append(this._animalsRoot.DOAnchorPosX(0.0f, 0.3f, false));
    this._animalValuesBoard.SetActive(true);
    float waitEndTime = Time.time + 6f;
    while ((double) Time.time < (double) waitEndTime && !this._isHandlingPick)
      yield return null;
    DOTween.Sequence().AppendCallback(() => this.PlaySfx(this._popUpClose, 0.0f)).Append(this._animalsRoot.DOAnchorPosX(-1500f, 0.3f, false)).Append(this._animalsValuesBoardBg.transform.DOScaleY(0.0f, 0.1f)).AppendCallback(() => this._animalValuesBoard.SetActive(false));
  }

  /// <summary>
  /// Elapsed seconds feed Lerp directly, which clamps at 1. The end position is read every frame,
  /// and the final reparent snaps the crosshairs onto the parent.
  /// </summary>
  private IEnumerator MoveCrosshairs(Vector3 startPos, Transform endTransform, float time)
  {
    float t = 0.0f;
    while ((double) t < (double) time)
    {
      this._crossHairs.transform.position = Vector3.Lerp(startPos, endTransform.position, t);
      t += Time.deltaTime;
      yield return null;
    }
    this._crossHairs.SetParent(this._crossHairsParent);
    this._crossHairs.localPosition = Vector3.zero;
    this._crossHairs.localRotation = Quaternion.identity;
    this._crossHairs.localScale = Vector3.one;
  }

  /// <summary>
  /// Jackpot is _jackpotAmount times the average animal value, to 2 digits. For example, 50 × 37.5
  /// = 1875.
  /// </summary>
  private double GetJackpotAmount()
  {
    return HelperMethods.RoundToDigits((double) this._tuning._jackpotAmount * this._averageAnimalValue, 2);
  }

  /// <summary>
  /// Sends the hit effect from Eggman's screen position to the pip of the latest hit. On landing it
  /// refreshes the pips and stops the particles, then hides the effect after _hitFxHideDelay.
  /// </summary>
  public void ShowEggmanHit()
  {
    Vector3 position = this._eggmanHealth[this._eggmanHits - 1].transform.position;
    Vector3 viewportPoint = Camera3DController.instance._3DSceneOrthographic.WorldToViewportPoint(this._eggmanRoot.position);
    Vector3 start = CameraLocator.instance._ui.ViewportToWorldPoint(viewportPoint);
    this._eggmanHitFx.position = start;
    ParticleSystem[] componentsInChildren = this._eggmanHitFx.GetComponentsInChildren<ParticleSystem>(true);
    for (int index = 0; index < componentsInChildren.Length; ++index)
      componentsInChildren[index].enableEmission = true;
    this._eggmanHitFx.DOJump(position, UnityEngine.Random.Range(100f, 250f), 1, 0.85f, false).OnComplete<Sequence>(() =>
    {
      UnityEngine.Object.Destroy(this.FX_Health);
      this.UpdateEggmanHealth();
      // The jackpot is counted into the running balance only on the landing where the hit count is
      // 5.
      if (this._eggmanHits == 5)
        this._runningCoinBalance.AddCredits(this.GetJackpotAmount(), false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0.0, 1.5f, false, false);
      for (int index = 0; index < componentsInChildren.Length; ++index)
        componentsInChildren[index].enableEmission = false;
      HelperMethods.CallAfterDelay(() => this._eggmanHitFx.gameObject.SetActive(false), this._hitFxHideDelay, false);
    });
    this._eggmanHitFx.gameObject.SetActive(true);
    this._crossHairs.gameObject.SetActive(false);
    Transform hitParticles = UnityEngine.Object.Instantiate<Transform>(this._hitParticles);
    hitParticles.SetParent(this._eggmanRoot);
    hitParticles.localPosition = Vector3.zero;
    HelperMethods.CallAfterDelay(() => UnityEngine.Object.Destroy(hitParticles.gameObject), 2f, false);
  }

  public void PlayEggmanDefeatVfx()
  {
    Transform explosion = UnityEngine.Object.Instantiate<Transform>(this._defeatExplosionParticles);
    explosion.SetParent(this._eggmanRoot);
    explosion.localPosition = Vector3.zero;
    HelperMethods.CallAfterDelay(() => UnityEngine.Object.Destroy(explosion.gameObject), 2f, false);
  }

  /// <summary>
  /// Clones _tweenImage at the 3D point's UI position and sends it to targetPos, which must already
  /// be in UI world space. It pops to 1.2×, shrinks away, then is destroyed before onComplete runs.
  /// </summary>
  public void TweenImage(
    Vector3 worldPos,
    Vector3 targetPos,
    float duration,
    Sprite customSprite = null,
    Action onComplete = null,
    bool tweenStraight = false)
  {
    Vector3 viewportPoint = Camera3DController.instance._3DSceneOrthographic.WorldToViewportPoint(worldPos);
    Vector3 from = CameraLocator.instance._ui.ViewportToWorldPoint(viewportPoint);
    Image component = UnityEngine.Object.Instantiate<Image>(this._tweenImage).GetComponent<Image>();
    component.transform.SetParent(this._tweenImage.transform.parent);
    component.transform.position = from;
    if (customSprite != null)
      component.sprite = customSprite;
    component.gameObject.SetActive(true);
    DG.Tweening.Sequence sequence = DOTween.Sequence();
    if (tweenStraight)
      sequence.Append(component.transform.DOMove(targetPos, duration, false));
    else
      sequence.Append(component.transform.DOJump(targetPos, UnityEngine.Random.Range(100f, 250f), 1, duration, false));
    sequence.Append(component.transform.DOScale(Vector3.one * 1.2f, 0.1f)).Append(component.transform.DOScale(Vector3.zero, 0.2f)).SetEase<DG.Tweening.Sequence>(Ease.Linear).OnComplete<DG.Tweening.Sequence>(() =>
    {
      UnityEngine.Object.Destroy(component.gameObject);
      Action action = onComplete;
      if (action == null)
        return;
      action();
    });
  }

  /// <summary>
  /// Undoes the global state set in Awake and Start.
  /// </summary>
  protected override void OnDestroy()
  {
    base.OnDestroy();
    SonicBonusGame.instance = null;
    UiManager._needsPhysics = false;
    UiManager.instance.SetPhysicsSettings();
    UiManager.instance._escapeKeyOverrideCb -= new Action(this.GoBackOverride);
  }

  public void DebugDisplayRunnerPosition()
  {
    Debug.LogError("SonicBonusGame: SonicRoot: " + this._sonicRoot.localPosition.ToString() + " Sonic: " + this._rac._runnerRoot.localPosition.ToString());
  }

  /// <summary>
  /// Escape key: does nothing while no capsules are left, the game is ending, or an attack is
  /// running. Otherwise it marks a random unmarked capsule, and if that click is refused it closes
  /// the current window.
  /// </summary>
  private void GoBackOverride()
  {
    if (this._items == null || this._items.Count <= 0 || this._endingGame || this._isHandlingPick)
      return;
    SonicBonusItem sonicBonusItem = null;
    while (sonicBonusItem == null || this._targetItems.Contains(sonicBonusItem))
      sonicBonusItem = this._items.GetRandom<SonicBonusItem>();
    if (!this.OnItemClickInternal(sonicBonusItem))
      WindowManager.instance.TryHideCurrentWindow();
  }

  /// <summary>
  /// Server reel index bytes are cast straight to this enum, so the member order fixes values 0 to
  /// 5 and must match the server data.
  /// </summary>
  public enum PrizeType
  {
    Rabbit,
    Squirrel,
    Chicken,
    AnimalGroup,
    Eggman,
    Strike,
  }

  [Serializable]
  public class Prize
  {
    public SonicBonusGame.PrizeType _prizeType;
    public SonicBonusPrize _prize;
    /// <summary>
    /// A negative index means the prize has no coin-total display.
    /// </summary>
    public int _creditIndex;
    public FCSoundClip _onOpen;
    public FCSoundClip[] _onOpenRandom;
  }
}
