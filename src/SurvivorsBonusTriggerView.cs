/*
 * Presents the Survivors bonus progress. It animates projectiles from symbols that carry bonus
 * points or bonus credits, fills a progress bar and a credit balance, plays the single-reel respin
 * effects and opens the survivor selection. Awake registers the singleton, looks up the model and
 * three other mechanics from the slot machine, and subscribes to spin start, mini-game end and
 * respin animation events, which OnDestroy undoes. It also fills three object pools of ten items
 * each. After the reels stop, the flow calls OnReelsStopped to fade any respin outline, then waits
 * on OnReelsStopBlocking, which launches the projectiles and holds the flow until they should have
 * landed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class SurvivorsBonusTriggerView : MonoBehaviour
{
    public static SurvivorsBonusTriggerView instance;

    #region Inspector Vars
    public CreditBalance _bonusPointsCreditBalance;

    public ProgressBarWithGameObjects _bonusProgressBar;
    public Animator _bonusProgressBarAnimator;
    public TextBoxProxy _bananaBoardText;
    /// <summary>
    /// The delay in seconds before point projectiles launch. It is also part of the blocking wait
    /// in OnReelsStopBlocking.
    /// </summary>
    public float _bannanaDelay = 2.0f;

    public GameObject _bubblePrefab;
    public GameObject _bubblePopPrefab;
    public TextBoxProxy _winTextPrefab;

    public Projectiles _spewBonusPoints;
    public Projectiles _spewBonusCredits;
    public Transform _spewBonusCreditsTarget;
    public Transform _spewBonusPointsTarget;

    public FCSoundClip _bubbleSound;
    public FCSoundClip _bananaSymbolSound;

    public GameObject _bananasToolTip;
    public Transform _bonusReadyToolTip;
    public Transform _bonusSkipToolTip;
    public Transform _bonusReadyToolTipRoot;

    public FCSoundClip _countUpSound;
    public FCSoundClip _projectileLandSound;

    public FCSoundClip _respinStartVO;
    public FCSoundClip _respinAnticipation;
    #endregion

    #region Survivors
    [System.Serializable]
    public class Monkey
    {
        public SymbolValue _symbolValue;
        public string _name;
        public HeroMonkeyController _monkeyPrefab;

        public Transform _dancingMonkey;
    }

    [Header("Survivors")]
    public Monkey[] _monkeys;
    public SurvivorsIntro _selectionPrefab;
    #endregion

    #region End Of Respin
    [Header("End Of Respin Config")]
    public float _delayBetweenBubblePops;
    public float _bubbleAnimTime;
    public float _beforePaylinesDelay;
    #endregion

    #region Single Reel Respin
    [Header("Single Reel Respin Config")]
    public float _respinAnimDelay;
    public float _middleReelExtraDelay;
    public float _farReelsExtraDelay;

    public GameObject _respinLeavesFallingVfx;
    public GameObject _respinBallHitVfx;
    public GameObject _respinReelOutlineVfx;
    public float _respinOutlineFadeTime;
    #endregion

    /// <summary>
    /// Holds the outline created by the respin animation, which OnReelsStopped fades and destroys.
    /// It is null when no outline is active.
    /// </summary>
    GameObject _activeRespinOutline;
    MeshRenderer _activeRespinOutineMR;

    public System.Action OnBonusTrigger;

    SlotMachine _sm;
    BigWinText _bigWin;
    ReelSpinManager _rsm;
    CustomAllSymbolTypeReplace _symbolReplace;
    CustomRespins _respins;
    CustomBonusPoints _bonusPoints;

    Coroutine _changeTextCor;

    /// <summary>
    /// Cleared at every spin start. While it is false, ShowSelectNewSurvivor refuses to open on
    /// spins that granted a mini-game play.
    /// </summary>
    bool _forceAllowHeroChange;

    public SurvivorsBonusTrigger _model { get; private set; }
    public bool _showingSurvivorSelect { get; private set; }
    /// <summary>
    /// Set when a selection was requested but could not open yet.
    /// </summary>
    public bool _willShowSurvivorSelectTrigger { get; set; }
    /// <summary>
    /// Index into _monkeys of the chosen survivor. The escape key submits it as the default
    /// selection.
    /// </summary>
    public int _playerSurvivorId { get; private set; }

    ObjectPool<Transform> _bubblePool;
    ObjectPool<Transform> _bubblePopPool;
    ObjectPool<TextBoxProxy> _winTextPool;

    SlotMachineToolTip _createdBonusReadyToolTip;
    SlotMachineToolTip _createdBonusSkipToolTip;

    AudioSource _countUpSource;

    void Awake()
    {
        instance = this;

        _sm = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();

        _rsm = ReelSpinManager.instance;

        _model = _sm._model.GetCustomMechanics<SurvivorsBonusTrigger>();
        _symbolReplace = _sm._model.GetCustomMechanics<CustomAllSymbolTypeReplace>();
        _respins = _sm._model.GetCustomMechanics<CustomRespins>();
        _bonusPoints = _sm._model.GetCustomMechanics<CustomBonusPoints>();

        // Seeds the displayed credit balance from the credits the bonus points mechanic already
        // holds, so _model must be found first.
        _bonusPointsCreditBalance.AddStartCredits(_model._cbp._credits);

        _sm.OnSpinStart += OnSpinStart;
        _sm.OnEndMinigame += OnBonusEnd;
        _rsm.PlaySingleReelRespinAnimation += PlayRespinAnimation;

        // All pooled objects are created under one child object of this view.
        var poolTS = new GameObject("pool").transform;
        poolTS.SetParent(transform);

        _bubblePool = new ObjectPool<Transform>(poolTS);
        _winTextPool = new ObjectPool<TextBoxProxy>(poolTS);
        _bubblePopPool = new ObjectPool<Transform>(poolTS);

        _bubblePool.CreatePool(_bubblePrefab.transform, 10);
        _bubblePopPool.CreatePool(_bubblePopPrefab.transform, 10);
        _winTextPool.CreatePool(_winTextPrefab, 10);
    }

    void Start()
    {
        // Shows the model's count at once, without animation, so the bar matches any count the
        // trigger restored in its Init.
        _bonusProgressBar.UpdateViewInstant(SurvivorsBonusTrigger._currentPoints, false, true);
    }

    void OnDestroy()
    {
        _sm.OnSpinStart -= OnSpinStart;
        _sm.OnEndMinigame -= OnBonusEnd;
        _rsm.PlaySingleReelRespinAnimation -= PlayRespinAnimation;
    }

    void OnBonusEnd(MiniGameBase bonus, TreasurePrize prize, bool showCongrats)
    {
        // After a bonus the credit balance is cleared and the bar is redrawn from the model, which
        // OnEndOfSpin reset when the bonus triggered.
        _bonusPointsCreditBalance.Reset();
        _bonusProgressBar.UpdateViewInstant(SurvivorsBonusTrigger._currentPoints, false, true);
    }

    public void SetSelection(SymbolValue sv)
    {
        for (int i = 0; i < _monkeys.Length; i++)
        {
            var monkey = _monkeys[i];
            // Takes the first monkey whose symbol matches. With no match, _playerSurvivorId keeps
            // its previous value.
            if (monkey._symbolValue == sv)
            {
                _playerSurvivorId = i;
                break;
            }
        }
    }

    void OnSpinStart()
    {
        _forceAllowHeroChange = false;
    }

    public void OnReelsStopped()
    {
        if (_activeRespinOutline != null)
        {
            // Tweens the outline opacity from 1 to 0 over _respinOutlineFadeTime, then destroys
            // the outline and clears both references. The material is shared, so the opacity
            // change reaches every renderer that uses it.
            DOTween.To(
                delegate { return 1f; },
                delegate (float x)
                {
                    _activeRespinOutineMR.sharedMaterial.SetFloat("_GlobalOpacity", x);
                },
                0f, _respinOutlineFadeTime).
                OnComplete(delegate
                {
                    Object.Destroy(_activeRespinOutline);
                    _activeRespinOutline = null;
                    _activeRespinOutineMR = null;
                });
        }
    }

    public IEnumerator OnReelsStopBlocking()
    {
        Dictionary<int, CustomBonusProgressSymbol> bonusProgressSymbols = null;
        // The spin result maps an id to each bonus progress symbol. Without any symbols there is
        // nothing to animate and the flow is not held.
        _sm._model._currentSpinResultSummary.TryGetMechanicData("SMB_BONUS_POINTS_S", out bonusProgressSymbols);
        if (bonusProgressSymbols == null || bonusProgressSymbols.Count == 0)
            yield break;

        // The launch returns whether any symbol gives bonus credits. That result picks both the
        // sound and how long the flow waits.
        bool containsBonusCreditSymbols = LaunchBonusProjectiles(bonusProgressSymbols);
        // Play sound
        AudioPlayer.instance.PlaySoundEffect(containsBonusCreditSymbols ? _bubbleSound : _bananaSymbolSound, 0f, 1f, null, null, 0, 1f, 0, null, AudioPlayer.SoundGroup.Important);

        if (containsBonusCreditSymbols)
        {
            // In the credits case the wait covers the last bubble's launch plus a margin. E.g. 3
            // symbols with _beforePaylinesDelay 1, _bubbleAnimTime 0.5 and 0.2 between pops wait 1
            // + 0.5 + 0.6 = 2.1 seconds.
            yield return new WaitForSeconds(_beforePaylinesDelay
                                            + _bubbleAnimTime
                                            + bonusProgressSymbols.Count * _delayBetweenBubblePops);
        }
        else
        {
            // In the points case every projectile launches after _bannanaDelay, so waiting that
            // long plus one projectile lifetime covers their flight.
            yield return new WaitForSeconds(_bannanaDelay + _spewBonusPoints._projectileParams._lifetime);
        }

        yield return null;
    }

    private bool LaunchBonusProjectiles(Dictionary<int, CustomBonusProgressSymbol> symbolPositions)
    {
        if (symbolPositions == null || symbolPositions.Count == 0)
            return false;

        bool containsBonusCreditSymbols = false;

        // Sort order by id
        int[] sortedOrder = new int[symbolPositions.Count];
        // The keys are copied into an array and sorted, so symbols are handled in ascending id
        // order. That order sets each credit bubble's stagger slot and the bar object each point
        // projectile targets.
        int id = -1;
        foreach (var spPair in symbolPositions)
        {
            id++;
            sortedOrder[id] = spPair.Key;
        }
        System.Array.Sort(sortedOrder);

        // Launch a projectile for each 'coin' symbol
        bool playedProgressSound = false;
        bool addedCreditCountUp = false;
        for (int i = 0, j = sortedOrder.Length; i < j; i++)
        {
            CustomBonusProgressSymbol sp = symbolPositions[sortedOrder[i]];
            var sym = ReelManagerView.instance.GetVisibleSymbol(sp._position);

            bool isBonusCreditsSymbol = sp._type == CustomBonusProgressSymbolType.BonusCredits;
            // Point projectiles start 70 units above their symbol, while credit bubbles start on
            // it.
            var idOffset = isBonusCreditsSymbol ? Vector3.zero : new Vector3(0, 70f, 0f);
            var spawnPos = sym.GetPosition() + idOffset;
            var projAnim = new CurvedProjectileAnimator();
            var curvePower = _spewBonusPoints._projectileParams.GetRandomCurveVariation();
            // Credit symbols use the reel index and point symbols use the position field. Values
            // above 1 flip the curve sign, so e.g. index 3 bends the opposite way to index 0.
            int reel = isBonusCreditsSymbol ? sp._position._reel : sp._position._position;
            curvePower = reel > 1 ? -1f * curvePower : curvePower;
            projAnim.SetCurvePower(curvePower);
            // Credit bubbles are staggered by sorted index, e.g. the third (i = 2) launches at
            // _bubbleAnimTime + 2 * _delayBetweenBubblePops. Point projectiles all share
            // _bannanaDelay.
            float spawnDelay = isBonusCreditsSymbol ? _bubbleAnimTime + i * _delayBetweenBubblePops
                : _bannanaDelay;
            System.Action onImpactCallback = null;

            // Add pop/win to animations
            if (isBonusCreditsSymbol)
            {
                // Delay 'pop' animation until bubble hits.
                var bubble = _bubblePool.GetFromPool();
                bubble.transform.position = spawnPos;
                // The bubble goes back to its pool at the moment its projectile launches.
                HelperMethods.CallAfterDelay(() => _bubblePool.ReturnToPool(bubble), spawnDelay);
                containsBonusCreditSymbols = true;

                // Add reveal money win indicator
                var textObj = _winTextPool.GetFromPool();
                // The shown win is the last bet times the points value configured for this
                // symbol's reel.
                var amount = _sm._model._lastBetAmount * _bonusPoints._pointsPerSymbol[sp._position._reel];
                _sm._regularWinMessages.ShowWinAmount(textObj, amount, (sym._SymbolRoot.position + new Vector3(0, -30f, -20f)), new Vector3(0, 30, 0f), 1.5f + spawnDelay);
                HelperMethods.CallAfterDelay(() => _winTextPool.ReturnToPool(textObj), spawnDelay);
            }
            else
            {
                // Animate symbol (Trigger the 'hit' animation on bonus symbols)
                sym.PlaySymbolAnim(null, new PaylineController.PaylineAnimationState
                {
                    _phase = PaylineController.Phase.PreReelsStop
                }, SlotMachine._paylineAnimTime);
                // End static special animations after post-payline animation has completed
                DOVirtual.DelayedCall(SlotMachine._paylineAnimTime, () =>
                {
                    ReelSymbol2D s2d = sym as ReelSymbol2D;
                    s2d._symbolAnimation.MakeStaticSpecial();
                });
            }

            // On projectile impact
            if (isBonusCreditsSymbol)
            {
                // Only the first credit symbol gets an impact callback, and it counts up the
                // spin's whole bonus credit total. Later credit projectiles land without a
                // callback.
                if (!addedCreditCountUp)
                {
                    // The count-up runs for one pop interval per symbol, e.g. 4 symbols with 0.25
                    // seconds between pops gives 1 second, after which the count-up sound is
                    // stopped.
                    var totalTime = symbolPositions.Count * _delayBetweenBubblePops;
                    double playerCredits;
                    _sm._model._currentSpinResultSummary.TryGetMechanicData("SMB_BONUS_CREDITS", out playerCredits);
                    onImpactCallback = () =>
                    {
                        // Commit progress
                        AudioPlayer.instance.PlaySoundEffect(_projectileLandSound, 0f, 1f, null, null, 0, 1f, 0, null, AudioPlayer.SoundGroup.Important);

                        // The sound source is captured through the callback so that the delayed
                        // call can stop it.
                        AudioPlayer.instance.PlaySoundEffect(_countUpSound, 0f, 1f, (source) => { _countUpSource = source; }, null, 0, 1f, 0, null, AudioPlayer.SoundGroup.Important);
                        HelperMethods.CallAfterDelay(() =>
                        {
                            if (_countUpSource != null)
                            {
                                _countUpSource.Stop();
                                _countUpSource = null;
                            }
                        }, totalTime);

                        _bonusPointsCreditBalance.AddCredits(
                            playerCredits,
                            false, false, CreditBalanceModel.Giver.SlotMachineWin,
                            string.Empty, 0d, totalTime, false, false);
                    };
                }

                playedProgressSound = true;
                addedCreditCountUp = true;
            }
            else if (!isBonusCreditsSymbol)
            {
                // Only the first point projectile plays the bar sounds, so several hits landing
                // together produce one sound.
                bool playSounds = !playedProgressSound;
                playedProgressSound = true;
                onImpactCallback = () =>
                {
                    ZENLANIX.Debug.Log("BonusTriggerView: points=" + SurvivorsBonusTrigger._currentPoints);

                    _bonusProgressBar.UpdateViewInstant(1, playSounds, false);

                    if (_sm._model._currentSpinResultSummary._minigamePlays >= 1)
                        ZENLANIX.Debug.LogError("BonusReady");

                    if (_bonusProgressBarAnimator != null)
                        _bonusProgressBarAnimator.SetTrigger("hit");

                    // When the trigger skipped the bonus, the full bar is shown briefly and then
                    // emptied 0.2 seconds later.
                    if (SurvivorsBonusTrigger._skipBonus && _bonusProgressBar.IsFull())
                    {
                        // Wait to move in the symbol, then revert progress bar
                        HelperMethods.CallAfterDelay(() =>
                        {
                            _bonusProgressBar.UpdateViewInstant(0, false, true);
                        }, 0.2f);
                    }
                };
            }

            // Emit projectiles
            var projTarget = isBonusCreditsSymbol ? _spewBonusCreditsTarget.position
                : _bonusProgressBar.GetNextObjectToFill(i).transform.position;
            var projView = isBonusCreditsSymbol ? _spewBonusCredits : _spewBonusPoints;

            projView.Emit(spawnPos, projTarget,
                new Projectiles.EmitParams().SetDelay(spawnDelay)
                .OnHit(onImpactCallback)
                .OnStart(() =>
                {
                    // Pop
                    if (isBonusCreditsSymbol)
                    {
                        var bubblePop = _bubblePopPool.GetFromPool();
                        bubblePop.transform.position = spawnPos;
                        // The pop effect goes back to its pool after one second.
                        HelperMethods.CallAfterDelay(() => _bubblePopPool.ReturnToPool(bubblePop), 1);
                    }
                }),
                projAnim);
        }
        return containsBonusCreditSymbols;
    }

    public void CheckForModelViewDesync()
    {
        _model.CheckForPointDesync();
    }

    public void ShowSelectNewSurvivor(bool fromFlow = false)
    {
        // A call with fromFlow false only marks the selection as pending and returns.
        if (!fromFlow)
        {
            _willShowSurvivorSelectTrigger = true;
            return;
        }

        // Don't trigger if something else is blocking the score prompt
        if (WindowManager.instance.IsBlocked())
        {
            // A blocked window manager also leaves the request pending for a later call.
            _willShowSurvivorSelectTrigger = true;
            return;
        }

        // Don't trigger a hero select if we just triggered a dancing respin
        if (_sm._model._currentSpinResultSummary != null && _sm._model._currentSpinResultSummary._minigamePlays >= 1 && !_forceAllowHeroChange)
            return;

        // The order matters here. The point count is saved before the mechanics are reloaded, so
        // that the trigger's Init, if the reload runs it again, restores the count instead of
        // picking a random start.
        _willShowSurvivorSelectTrigger = false;
        _model.StorePointBeforeReload();
        _sm._model.ReloadMechanics();
        _sm.ResetSymbolsAndPaylineForSpin();
        _sm.StopCountUp();

        var selection = Instantiate(_selectionPrefab);
        selection.transform.SetParent(SlotMachine.instance.transform);
        selection.SetSourceFromClick(true);
        // The coroutine tracks the selection object's lifetime and flags the selection as showing
        // while it exists.
        StartCoroutine(UpdateIsShowingHeroSelect(selection.gameObject));
    }

    IEnumerator UpdateIsShowingHeroSelect(GameObject obj)
    {
        _showingSurvivorSelect = true;

        // Escape submits the current survivor, so closing with escape keeps the existing choice.
        System.Action closeHeroSelect = () =>
        {
            obj.GetComponent<RespinSymbolSelection>().OnSelect(_playerSurvivorId);
        };

        UiManager.instance._escapeKeyOverrideCb += closeHeroSelect;

        // The loop waits until the selection object is destroyed, which Unity's overloaded null
        // check detects.
        while (obj != null)
        {
            yield return null;
        }

        _showingSurvivorSelect = false;

        UiManager.instance._escapeKeyOverrideCb -= closeHeroSelect;
    }

    void PlayRespinAnimation(int reelId, float timeRemaining)
    {
        Vector3 impactPos = Vector3.zero;
        float extraDelay = 0f;

        // Reels 3 and 4 share reel 3's position. Reel 2 uses the midpoint of reels 1 and 2, and
        // reels 0 and 1 use the midpoint of reels 0 and 1, e.g. x values 100 and 300 give 200. Any
        // other id keeps Vector3.zero and gets no extra delay.
        if (reelId == 4 || reelId == 3)
        {
            impactPos = ReelManagerView.instance.GetReelPosition(3);
            extraDelay = _farReelsExtraDelay;
        }
        else if (reelId == 2)
        {
            Vector3 r1Pos = ReelManagerView.instance.GetReelPosition(1);
            Vector3 r2Pos = ReelManagerView.instance.GetReelPosition(2);

            impactPos = new Vector3((r1Pos.x + r2Pos.x) / 2f, r2Pos.y, r2Pos.z);
            extraDelay = _middleReelExtraDelay;
        }
        else if (reelId == 0 || reelId == 1)
        {
            Vector3 r0Pos = ReelManagerView.instance.GetReelPosition(0);
            Vector3 r1Pos = ReelManagerView.instance.GetReelPosition(1);

            impactPos = new Vector3((r1Pos.x + r0Pos.x) / 2f, r0Pos.y, r0Pos.z);
        }

        // Play VO
        AudioPlayer.instance.PlaySoundEffect(_respinStartVO, 0f, 1f, null, null, 0, 1f, 0, null, AudioPlayer.SoundGroup.Important);

        HelperMethods.CallAfterDelay(() =>
           {
               // Play sound
               AudioPlayer.instance.PlaySoundEffect(_respinAnticipation, 0f, 1f, null, null, 0, 1f, 0, null, AudioPlayer.SoundGroup.Important);

               // Animate reels
               _sm._reelHolderAnimator.SetTrigger("Respin");

               // Spawn falling leaves on the whole screen
               GameObject.Instantiate(_respinLeavesFallingVfx);

               // Spawn the ball hit over the row of the reel that got the respin
               GameObject.Instantiate(_respinBallHitVfx, impactPos, _respinBallHitVfx.transform.localRotation);

               // Spawn the outline effect on the reel
               _activeRespinOutline = GameObject.Instantiate(_respinReelOutlineVfx,
                   ReelManagerView.instance.GetReelPosition(reelId),
                   _respinReelOutlineVfx.transform.localRotation);

               // The outline is parented to the reels holder and kept in a field so OnReelsStopped
               // can fade it out.
               _activeRespinOutline.transform.SetParent(_sm._reelsHolder);
               _activeRespinOutineMR = _activeRespinOutline.GetComponentInChildren<MeshRenderer>();

               // From() plays the tween in reverse, so the outline fades in from 0 to 1.
               DOTween.To(
                delegate { return 1f; },
                delegate (float x)
                {
                    _activeRespinOutineMR.sharedMaterial.SetFloat("_GlobalOpacity", x);
                },
                0f, _respinOutlineFadeTime).From();
           }, _respinAnimDelay + extraDelay);
    }

    public void ShowBananaProgressBarToolTip()
    {
        // The tooltip is not requested while the machine is spinning or handling the end of a
        // spin. Otherwise it is queued behind any busy window.
        if (SlotMachine.instance._isSpinning || SlotMachine.instance._isHandlingEndOfSpin)
            return;
        WindowManager.instance.TryShowWindow(
            new WindowRequest(_bananasToolTip, "smb-banana-tooltip"),
            BusyBehaviour.Queue);
    }
}
