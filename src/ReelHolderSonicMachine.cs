/*
 * Drives the capture presentation for a slot machine's animal mechanic. Awake hooks callbacks on
 * the slot machine, on the custom mechanics model and on runner creation, then fills the animal
 * containers from animals already captured; Start seeds the jackpot slider a few frames later. A
 * capture reported by the mechanics is stored until OnReelsStopBlocking consumes it and plays the
 * laser, the capsule glows, the energy-ball trails and the container animations in sequence.
 * Spin-start, free-spin and summary events switch the engine glow, the laser border and the
 * background fade. CollectAnimalsForBonus and SkipAbsorbAnimations share the tween, sound and ball
 * lists used to fly container values into the bonus credit balances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class ReelHolderSonicMachine : MonoBehaviour {
    /// <summary>
    /// Index into _laserYPositions used as the laser's resting row and as the fallback for invalid
    /// rows. A capture on this row fires the laser without moving the gun.
    /// </summary>
    private const int MIDDLE_POSITION = 1;

    [Header("Linked GameObjects")] 
    public ReelsFXController _fxController;
    /// <summary>
    /// Indexed both by captured-animal slot in Awake and by AnimalData._position during a capture,
    /// so its order has to match the order returned by GetCapturedAnimals.
    /// </summary>
    public AnimalContainer[] _animalContainers;
    public CapsuleVfxSet _greenCapsuleVfxSet;
    public CapsuleVfxSet _blueCapsuleVfxSet;
    public CapsuleVfxSet _purpleCapsuleVfxSet;
    
    public GameObject _reelsHolderAnimatorController;
    public Transform _topCapsuleVfx;
    public Transform _bottomCapsuleVfx;
    public Transform _behindAnimalGlow;
    public float _bottomCapsuleZValue;
    public float _energyBallPathOffset;
    public GameObject[] _lockedReelSparkVfx;
    public Transform _laserGun;
    public GameObject _laserVfx;
    /// <summary>
    /// Local Y targets for the laser gun, one per visible row. ShowLaser indexes it by the captured
    /// symbol's visible id, and HideLaser returns the gun to the MIDDLE_POSITION entry.
    /// </summary>
    public float[] _laserYPositions;
    public GameObject _engineGlowNormal;
    public GameObject _engineGlowFreeSpins;
    public ParticleSystem[] _engineGlowParticles;
    public BonusJackpotIncreaseSlider _bonusJackpotIncreaseSlider;
    public GameObject _freeSpinsLaserBorder;
    public GameObject _introLaserBlast;
    public GameObject _introEngineBurst;
    public GameObject _toolTip;
    public Transform _toolTipSpawn;

    [Header("Animation Times")]
    public float _laserMoveAnimTime;
    public float _ballKillWaitTime;
    public float _energyBallAnimTime;
    public float _energyBallCreatedHoldTime;
    public float _animalColorTweenTime;
    public float _animStopDelay;
    public float _bobAnimationDelay;
    public float _minHoldTime;
    public float _waitBeforeSliderTime;
    public float _freeSpinsBorderDelay;
    
    [Header("Sounds")] 
    public FCSoundClip _laserSound;
    /// <summary>
    /// One tone is played for each earlier container during the bob sequence, so this needs an
    /// entry for every index below the highest capture position.
    /// </summary>
    public FCSoundClip[] _animalCaptureTones;
    public FCSoundClip _newAnimalCapsuleRise;
    public FCSoundClip _newAnimalCaptureTone;
    /// <summary>
    /// Entry i starts i times the one-second spacing after CollectAnimalsForBonus begins.
    /// </summary>
    public FCSoundClip[] _bonusIntroSounds;
    
    [Header("Misc")]
    public string _symbolOnTopLayer;
    public SymbolValue _greenCapsuleValue;
    public SymbolValue _blueCapsuleValue;
    public SymbolValue _purpleSymbolValue;
    public IntRange _reelShakeSpinCount;
    
    [Header("Background")]
    public SpriteRenderer[] _bgPartsFS;
    /// <summary>
    /// Set by SkipAbsorbAnimations so that delayed absorb callbacks which have not fired yet do
    /// nothing; cleared again in ResetAfterBonus.
    /// </summary>
    private bool _skipAnimalAbsorbAnimation;
    /// <summary>
    /// These three lists are created only on the animated path of CollectAnimalsForBonus and are
    /// drained by SkipAbsorbAnimations.
    /// </summary>
    private List<Tween> _animalAbsorbTweens;
    private List<AudioSource> _absorbSounds;
    private List<GameObject> _absorbEnergyBalls;

    private CustomSonicSpins _customSonicSpins;
    /// <summary>
    /// Capture waiting to be shown. ShouldRunView reports whether one is pending, and
    /// OnReelsStopBlocking consumes and clears it.
    /// </summary>
    private AnimalData _newAnimal;
    private Transform _reelsHolder;
    private SlotMachine _slotMachine;
    /// <summary>
    /// Instantiated intro animator object. OnDestroy re-parents the reels holder to this object's
    /// parent before destroying it.
    /// </summary>
    private Transform _animator;
    
    private Transform _t;
    /// <summary>
    /// Reel symbols lifted to the top layer for the latest capture. They are kept after the
    /// sequence so the next OnSpinStart can pause them and make them static, and the list is
    /// cleared there.
    /// </summary>
    private List<ReelSymbol2D> _reelSymbolsForAnimation;
    /// <summary>
    /// Set when a runner stops moving and engine emission is turned off. Outside free spins,
    /// OnSpinStart re-enables emission and clears it.
    /// </summary>
    private bool _engineOff;

    public static ReelHolderSonicMachine instance;

    #region Unity API
    void Awake()
    {
        instance = this;
        _t = transform;
        _slotMachine = SlotMachine.instance;
        _customSonicSpins = _slotMachine._model.GetCustomMechanics<CustomSonicSpins>();
        _customSonicSpins.OnNewAnimalCaptured += OnNewAnimalCaptured;
        _slotMachine.OnSpinStart += OnSpinStart;
        _slotMachine.OnStartFreeSpins += OnStartFreeSpins;
        _slotMachine.OnBeforeFreeSpinsSummary += OnBeforeFreeSpinsSummary;
        _slotMachine.OnAfterFreeSpinsSummary += OnEndofSpinSequenceDone;
        _slotMachine.OnBeforeShowPaylineResults += OnBeforeShowPaylineResults;
        RunningAnimationController.OnCreated += OnRunnerCreated;
        
        // Replaces the serialized prefab reference with a scene copy parented to the slot machine
        // at its origin; OnDestroy destroys this copy.
        _bonusJackpotIncreaseSlider = Instantiate(_bonusJackpotIncreaseSlider);
        _bonusJackpotIncreaseSlider._t.SetParent(_slotMachine._t);
        _bonusJackpotIncreaseSlider._t.localPosition = Vector3.zero;
        
        _reelsHolder = _slotMachine._reelsHolder;

        if(_reelsHolderAnimatorController != null) {
            // When an intro animator prefab is assigned, it is instantiated beside the reels
            // holder and given the reels, and the slot machine receives its reels holder animator.
            _animator = FCUtils.InstantiateAsChild(_reelsHolderAnimatorController.transform,_reelsHolder.parent, true);
            SonicIntroAnimation sonicIntroAnimation = _animator.GetComponent<SonicIntroAnimation>();
            sonicIntroAnimation.SetupReels(_reelsHolder);

            _slotMachine._reelHolderAnimator = sonicIntroAnimation._reelsHolderAnimator;
        }
        
        // Initial animals setup
        var capturedAnimals = _customSonicSpins.GetCapturedAnimals();
        // Containers are filled by captured-animal index; slots holding SymbolValue.None stay
        // empty.
        for (int i = 0; i < capturedAnimals.Length; i++) {
            var animal = capturedAnimals[i];
            if (animal._symbolValue != SymbolValue.None) {
                var container = _animalContainers[i];
                SetUpAnimalContainerData(animal, container);
                container.PlayRiseSkeletonAnimation();
            }
        }
    }

    /// <summary>
    /// Each yielded int waits one frame, so the slider gets its initial values on the fourth frame
    /// after Start begins.
    /// </summary>
    IEnumerator Start() {
        yield return 1; //this needs to happen a frame later otherwise it can zero out the text
        yield return 1;
        yield return 1;
        
        // Init slider
        double currentWinValue = 0;
        double currentAnimalValue = 0;
        
        var animals = _customSonicSpins.GetCapturedAnimals();
        
        foreach (var animal in animals) {
            // Each animal adds its value divided by the animal bet modifier, times the jackpot
            // amount, over 9, rounded to two digits. For example, value 30, modifier 10 and
            // jackpot 90 give 30/10*90/9 = 30.00. OnReelsStopBlocking uses the same formula for
            // the slider increase.
            currentWinValue += HelperMethods.RoundToDigits(animal._value / _customSonicSpins._tuning._animalBetMod * _customSonicSpins._tuning._jackpotAmount / 9, 2);
            currentAnimalValue += animal._value;
        }
        
        _bonusJackpotIncreaseSlider.SetInitial(currentWinValue, currentAnimalValue);
    }

    /// <summary>
    /// Mirrors Awake's slot machine and runner subscriptions and destroys the slider copy. When an
    /// intro animator exists, the reels are moved out before that animator object is destroyed.
    /// </summary>
    void OnDestroy() {
        instance = null;
        _slotMachine.OnSpinStart -= OnSpinStart;
        _slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
        _slotMachine.OnBeforeFreeSpinsSummary -= OnBeforeFreeSpinsSummary;
        _slotMachine.OnAfterFreeSpinsSummary -= OnEndofSpinSequenceDone;
        _slotMachine.OnBeforeShowPaylineResults -= OnBeforeShowPaylineResults;
        RunningAnimationController.OnCreated -= OnRunnerCreated;
        Destroy(_bonusJackpotIncreaseSlider.gameObject);

        if(_reelsHolderAnimatorController != null) {
            _slotMachine._reelHolderAnimator = null;
            _reelsHolder.SetParent(_animator.parent);
            Destroy(_animator.gameObject);
        }
    }
    #endregion

    #region Animation Overrides
    
    /// <summary>
    /// Only records the capture; the animation runs when OnReelsStopBlocking is called later. A
    /// second capture arriving before then replaces the first.
    /// </summary>
    private void OnNewAnimalCaptured(AnimalData animal)
    {
        _newAnimal = animal;
    }

    public bool ShouldRunView()
    {
        return _newAnimal != null;
    }

    /// <summary>
    /// Plays the capture sequence for the pending animal. It lifts the capsule symbols, moves and
    /// fires the laser at the captured row, spawns hit and glow effects, bobs the earlier
    /// containers and raises the new one, flies energy balls to the container, restores the layers
    /// and may show the jackpot slider. With no pending capture it finishes at once.
    /// </summary>
    public IEnumerator OnReelsStopBlocking()
    {
        if (_newAnimal != null)
        {
            _bonusJackpotIncreaseSlider.Hide();
            
            // The pending capture is cleared before the first yield, so a repeated call during the
            // sequence finds nothing to replay.
            var currentAnimal = _newAnimal;
            _newAnimal = null;
            
            var capturedAnimalRow = 0;
            var capturedAnimalName = string.Empty;
            
            _reelSymbolsForAnimation = new List<ReelSymbol2D>();
            var capsuleVfx = new List<CapsuleVfxSet>();
            var oldLayer = 0;
            // One entry per capsule position. capsuleVfx, _reelSymbolsForAnimation and the
            // particle lists below all share this index order.
            for (int i = 0, n = currentAnimal._capsulePosition.Length; i < n; i++)
            {
                var reel = ReelManagerView.instance.GetSymbols(currentAnimal._capsulePosition[i]._reel, false);
                var reelSymbol = (ReelSymbol2D)reel[currentAnimal._capsulePosition[i]._position];
                var vfx = GetCapsuleVfx(reelSymbol._SymbolValue);
                
                capsuleVfx.Add(vfx);
                
                // Only the symbol matching the captured animal sets the laser row, the layer to
                // restore and the animal name. If none matches, they stay 0, 0 and empty.
                if (reelSymbol._SymbolValue == currentAnimal._symbolValue) {
                    capturedAnimalRow = reelSymbol._SymbolVisibleId;
                    oldLayer = reelSymbol.gameObject.layer;
                    capturedAnimalName = vfx._animalName;
                }
                    
                // Every capsule symbol moves to the top layer, and later all of them are restored
                // to the single layer read from the matching symbol.
                HelperMethods.ChangeLayer(reelSymbol.gameObject, _symbolOnTopLayer);
                    
                _reelSymbolsForAnimation.Add(reelSymbol);
            }
            
            // The container's symbol is assigned now, but its displayed value tweens only after
            // the energy balls arrive.
            _animalContainers[currentAnimal._position]._symbolValue = currentAnimal._symbolValue;
            
            var animalContainer = _animalContainers[currentAnimal._position];
            // The coroutine waits the full laser move time even on the middle row, where the laser
            // fires at once.
            ShowLaser(capturedAnimalRow, _laserMoveAnimTime);
            yield return new WaitForSeconds(_laserMoveAnimTime);
            var behindAnimalParticlesList = new List<GameObject>();
            var coverGlowParticlesList = new List<GameObject>();
            for (int i = 0, n = _reelSymbolsForAnimation.Count; i < n; i++)
            {
                var symbolPos = _reelSymbolsForAnimation[i].GetPosition();
                var behindAnimalLaserParticles = Instantiate(capsuleVfx[i]._laserHitVfx);
                behindAnimalLaserParticles.SetParent(_t);
                behindAnimalLaserParticles.position = new Vector3 (symbolPos.x, symbolPos.y, behindAnimalLaserParticles.position.z);
                behindAnimalParticlesList.Add(behindAnimalLaserParticles.gameObject);
                var coverGlow = Instantiate(capsuleVfx[i]._coverGlowVfx);
                coverGlow.SetParent(_t);
                coverGlow.position = new Vector3(symbolPos.x, symbolPos.y, coverGlow.position.z);
                coverGlowParticlesList.Add(coverGlow.gameObject);
                _reelSymbolsForAnimation[i]._symbolAnimation.PlaySpecialAnimation2(null, null, reelId:_reelSymbolsForAnimation[i]._ReelId);
            }

            // Keeps at least _minHoldTime before the bob finishes. For example, delay 0.2 at
            // position 2 gives 0.4 of bobbing and a 0.6 wait against a minimum of 1; if the
            // bobbing alone is longer than the minimum, no wait is added.
            var totalBobAnimationTime = _bobAnimationDelay * currentAnimal._position;
            if (totalBobAnimationTime <= _minHoldTime) {
                yield return new WaitForSeconds(_minHoldTime - totalBobAnimationTime);
            }
            // Waits until the earlier containers have bobbed one after another and the new
            // container has started its rise.
            yield return StartCoroutine(PlayAnimalCapsuleBobAnimations(currentAnimal._position, capturedAnimalName));

            // The end point takes the container's X and Y at the bottom capsule depth, the same
            // depth the balls spawn at.
            var endEnergyBallPos = new Vector3(animalContainer._t.position.x, animalContainer._t.position.y, _bottomCapsuleZValue);
            var animalTeleportBalls = new List<GameObject>();
            for (int i = 0, n = _reelSymbolsForAnimation.Count; i < n; i++) {
                var animalTeleportVfx = Instantiate(capsuleVfx[i]._teleportTrailVfx);
                animalTeleportVfx.position = new Vector3(_reelSymbolsForAnimation[i].GetPosition().x, _reelSymbolsForAnimation[i].GetPosition().y, _bottomCapsuleZValue);
                var path = CalculateEnergyBallPath(_reelSymbolsForAnimation[i].GetPosition(), endEnergyBallPos);
                animalTeleportVfx.DOPath(path, _energyBallAnimTime, PathType.CatmullRom, PathMode.Full3D);
                animalTeleportBalls.Add(animalTeleportVfx.gameObject);
                // Each capsule's cover glow is removed as its ball launches; the laser hit
                // particles stay until the layers are restored.
                Destroy(coverGlowParticlesList[i]);
            }

            AudioPlayer.instance.PlaySoundEffect(_newAnimalCaptureTone, soundGroup: AudioPlayer.SoundGroup.Important);
            // Waits for the path tween plus _ballKillWaitTime, so the balls linger at the
            // container before they are destroyed.
            yield return new WaitForSeconds(_ballKillWaitTime + _energyBallAnimTime);
            
            for (int i = 0, n = animalTeleportBalls.Count; i < n; i++) {
                Destroy(animalTeleportBalls[i]);
            }
        
            animalContainer.TweenValue(currentAnimal._value);
            HideLaser(_laserMoveAnimTime);
            for (int i = 0, n = _reelSymbolsForAnimation.Count; i < n ; i++) {
                // Each symbol returns to the captured symbol's original layer and is left on its
                // static special frame; OnSpinStart pauses it later.
                HelperMethods.ChangeLayer(_reelSymbolsForAnimation[i].gameObject, oldLayer, false);
                Destroy(behindAnimalParticlesList[i]);
                _reelSymbolsForAnimation[i]._symbolAnimation.MakeStaticSpecial();
            }
            
            // Only the containers before the new position were bobbed, so only those are told that
            // their bob is over.
            for (int i = 0; i < currentAnimal._position; i++)
            {
                _animalContainers[i].BobAnimationOver();
            }

            // Counts the containers after this position; with 5 containers and position 1 that is
            // 5-1-1 = 3. The slider appears only when at least one remains and no completed quest
            // is about to be shown.
            var animalsRemaining = _animalContainers.Length - currentAnimal._position - 1;
            var currentQuest = QuestManager.instance.GetCurrentQuest();
            var willShowQuestComplete = false;
            if(currentQuest != null && currentQuest._type != Quest.Type.None && currentQuest.IsComplete()) {
                willShowQuestComplete = true;
            }

            if (!willShowQuestComplete && animalsRemaining > 0) {
                yield return new WaitForSeconds(_waitBeforeSliderTime);

                var addedJackpotAmount = HelperMethods.RoundToDigits(currentAnimal._value / _customSonicSpins._tuning._animalBetMod * _customSonicSpins._tuning._jackpotAmount / 9, 2);
                _bonusJackpotIncreaseSlider.Show(animalsRemaining, addedJackpotAmount, currentAnimal._value);
            }
        }
    }

    /// <summary>
    /// currentAnimal is a container index. The containers below it bob in order, each with its own
    /// tone and spaced by _bobAnimationDelay, and then the indexed container gets its animal and
    /// plays its rise with the rise sound.
    /// </summary>
    private IEnumerator PlayAnimalCapsuleBobAnimations(int currentAnimal, string animalName)
    {
        for (int i = 0; i < currentAnimal; i++)
        {
            _animalContainers[i].PlayBobSkeletonAnimation();
            AudioPlayer.instance.PlaySoundEffect(_animalCaptureTones[i], soundGroup: AudioPlayer.SoundGroup.Important);
            yield return new WaitForSeconds(_bobAnimationDelay);
        }
        
        _animalContainers[currentAnimal].SetAnimal(animalName);
        _animalContainers[currentAnimal].PlayRiseSkeletonAnimation();
        AudioPlayer.instance.PlaySoundEffect(_newAnimalCapsuleRise, soundGroup: AudioPlayer.SoundGroup.Important);
    }

    /// <summary>
    /// Compares against the three configured capsule values, blue first. Any other value logs an
    /// error and returns null, and CollectAnimalsForBonus logs such containers and pays them
    /// nothing.
    /// </summary>
    private CapsuleVfxSet GetCapsuleVfx(SymbolValue capsuleSymbolValue)
    {
        if (capsuleSymbolValue.Equals(_blueCapsuleValue))
        {
            return _blueCapsuleVfxSet;
        }

        if (capsuleSymbolValue.Equals(_greenCapsuleValue))
        {
            return _greenCapsuleVfxSet;
        }

        if (capsuleSymbolValue.Equals(_purpleSymbolValue))
        {
            return _purpleCapsuleVfxSet;
        }

        FC.Debug.LogError("Symbol value not supported! " + capsuleSymbolValue);
        return null;
    }

    /// <summary>
    /// The middle point copies the start, including its Z, and shifts by 40% of the vertical and
    /// 10% of the horizontal distance. For example, from (0,0) to (10,5) it lands at (1,2).
    /// </summary>
    private Vector3[] CalculateEnergyBallPath(Vector3 startPos, Vector3 endPoint) {
        var midPoint = startPos;
        //midpoints are just waaay offset to make the ball go up and to the right
        var midpointAdd1 = (endPoint.y - startPos.y) * .4f;
        var midpointAdd2 = (endPoint.x - startPos.x) * .1f;
        midPoint.y += midpointAdd1;
        midPoint.x += midpointAdd2;
        var pointsPath = new Vector3[3] {
            startPos,
            midPoint,
            endPoint
        };
        return pointsPath;
    }

    /// <summary>
    /// Hides the free-spin glow only while free-spin visuals are active; ResetAfterBonus turns it
    /// back on under the same condition.
    /// </summary>
    public void HideVfxForBonus() {
        if (_slotMachine._inFreeSpinModeVfx) {
            _engineGlowFreeSpins.SetActive(false);
        }
    }

    /// <summary>
    /// Clears every container, re-arms the absorb animation and zeroes the slider so the next
    /// collection starts empty.
    /// </summary>
    public void ResetAfterBonus() {
        for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++) {
            _animalContainers[i].Clear();
        }
        _skipAnimalAbsorbAnimation = false;
        _bonusJackpotIncreaseSlider.SetInitial(0, 0);
        if (_slotMachine._inFreeSpinModeVfx) {
            _engineGlowFreeSpins.SetActive(true);
        }
    }
    
    #endregion

    #region Laser
    
    /// <summary>
    /// A row outside _laserYPositions logs an error and falls back to the middle row. The middle
    /// row fires the laser and its sound at once; any other row tweens the gun first and fires when
    /// that tween completes.
    /// </summary>
    private void ShowLaser(int row, float animTime)
    {
        if (row < 0 || row >= _laserYPositions.Length) {
            FC.Debug.LogError("Laser row is not valid: " + row);
            row = MIDDLE_POSITION;
        }
        
        if (row == MIDDLE_POSITION)
        {
            _laserVfx.gameObject.SetActive(true);
            AudioPlayer.instance.PlaySoundEffect(_laserSound, soundGroup: AudioPlayer.SoundGroup.Important);
        }
        else
        {
            _laserGun.DOLocalMoveY(_laserYPositions[row], _laserMoveAnimTime).OnComplete(() =>
            {
                _laserVfx.gameObject.SetActive(true);
                AudioPlayer.instance.PlaySoundEffect(_laserSound, soundGroup: AudioPlayer.SoundGroup.Important);
            });
        }
    }

    /// <summary>
    /// Darkens all containers only when the spin has payline results; OnSpinStart resets their
    /// colours.
    /// </summary>
    void OnBeforeShowPaylineResults() {
        if (_slotMachine._model._currentPaylineResults.Count == 0)
            return;

        for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++) {
             _animalContainers[i].Darken();
        }
    }
    
    /// <summary>
    /// Hides the laser at once and tweens the gun back to the middle row.
    /// </summary>
    private void HideLaser(float animTime)
    {
        _laserVfx.gameObject.SetActive(false);
        _laserGun.DOLocalMoveY(_laserYPositions[MIDDLE_POSITION], _laserMoveAnimTime);
    }

    #endregion
    
    #region Reel Holder Animation
    
    /// <summary>
    /// The border and the background switch on after _freeSpinsBorderDelay. The border turns off
    /// before the summary, and the background fades out in OnEndofSpinSequenceDone.
    /// </summary>
    void OnStartFreeSpins(int freeSpins) {
        HelperMethods.CallAfterDelay(() => {
            ToggleFreeSpinLaserBorder(true);
            ToggleFreeSpinsBackground(true);
        }, _freeSpinsBorderDelay, false);
    }
    
    void OnBeforeFreeSpinsSummary(double freeSpinPayout) {
        ToggleFreeSpinLaserBorder(false);
    }
    
    /// <summary>
    /// During free-spin visuals the free-spin glow replaces the normal one; otherwise, emission
    /// turned off by OnRunnerStop is switched back on. Container colours are reset on every spin.
    /// </summary>
    void OnSpinStart()
    {
        if (_slotMachine._inFreeSpinModeVfx) {
            _engineGlowFreeSpins.SetActive(true);
            _engineGlowNormal.SetActive(false);
        }
        // This means the engine is off
        else if (_engineOff)
        {
            for (int i = 0, iMax = _engineGlowParticles.Length; i < iMax; i++)
        {
            _engineGlowParticles[i].enableEmission = true;
        }
            
            _engineOff = false;
        }

        for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++) {
            _animalContainers[i].ResetColor();
        }
        
        // Stop the animation after a delay
        if (_reelSymbolsForAnimation != null) {
            for (int i = 0, n = _reelSymbolsForAnimation.Count; i < n; i++)
            {
                // Copied into a local so each delayed callback keeps its own animation after the
                // list is set to null below.
                var symbolAnimation = _reelSymbolsForAnimation[i]._symbolAnimation;
                HelperMethods.CallAfterDelay(() =>
                {
                    symbolAnimation.Pause();
                    symbolAnimation.MakeStatic();
                }, _animStopDelay, true);
            }

            // Cleared so a later spin does not pause these symbols again; the next capture builds
            // a new list.
            _reelSymbolsForAnimation = null;
        }
    }
    
    /// <summary>
    /// Every container pays the same average rather than its own value; for example, values 10, 20
    /// and 30 give 60/3 = 20 each. The balance is chosen by the capsule VFX board position. Without
    /// animation the credits are added at once; with animation, each ball launches after its board
    /// position times one second and pays when its path tween completes.
    /// </summary>
    public void CollectAnimalsForBonus(CreditBalance[] totalValueCreditBalances, bool animated)
    {
        var averageAnimalValue = _animalContainers.Sum(c => c._value) / _animalContainers.Length;
        // No animation for autospin
        if (animated == false)
        {
            for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++)
            {
                var container = _animalContainers[i];
                var vfx = GetCapsuleVfx(container._symbolValue);

                if (vfx != null)
                {
                    var balance = totalValueCreditBalances[vfx._bonusGameBoardPosition];
                    balance.AddCredits(averageAnimalValue, true, false, CreditBalanceModel.Giver.SlotMachineWin);
                }
                else
                {
                    FC.Debug.LogError("Vfx is null");
                }
            }
            
            return;
        }

        _animalAbsorbTweens = new List<Tween>();
        _absorbEnergyBalls = new List<GameObject>();
        
        // One second between board positions; intro sound i also starts after i seconds.
        var delayBetweenAnimation = 1f;
        
        for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++)
        {
            var container = _animalContainers[i];
            var vfx = GetCapsuleVfx(container._symbolValue);

            if (vfx == null)
            {
                FC.Debug.LogError("Vfx is null");
            }
            
            var delay = 0f;
            if (vfx != null) {
                delay = delayBetweenAnimation * vfx._bonusGameBoardPosition;
            }

            // The skip flag is read when the callback fires, not when it is scheduled, so
            // callbacks still pending when SkipAbsorbAnimations runs create no ball or tween.
            HelperMethods.CallAfterDelay(() => {
                if (_skipAnimalAbsorbAnimation == false && vfx != null) {
                    var animalTeleportVfx = Instantiate(vfx._teleportTrailVfx);
                    container.RetractContainer();
                    container.HideText();

                    var balance = totalValueCreditBalances[vfx._bonusGameBoardPosition];
                    animalTeleportVfx.position = container._t.position;
                    HelperMethods.ChangeLayer(animalTeleportVfx.gameObject, "svUI");

                    _absorbEnergyBalls.Add(animalTeleportVfx.gameObject);

                    var path = CalculateEnergyBallPath(animalTeleportVfx.position, balance._coinTarget.position);
                    // Each flight lasts a random 0.5 to 0.8 seconds, so balls arriving from the
                    // same delay land slightly apart.
                    float randomness = Random.Range(0.5f, .8f);
                    var absorbTween = animalTeleportVfx.DOPath(path, randomness, PathType.CatmullRom, PathMode.Full3D);
                    // Credits for this container are added only when its flight tween completes,
                    // and the ball is destroyed at the same moment.
                    absorbTween.OnComplete(() =>
                    {
                        balance.AddCredits(averageAnimalValue, false, false, CreditBalanceModel.Giver.SlotMachineWin);
                        Destroy(animalTeleportVfx.gameObject);
                    });
                    
                    _animalAbsorbTweens.Add(absorbTween);
                }
            }, delay, true);
            
        }
        
        _absorbSounds = new List<AudioSource>();
        
        for (int i = 0, n = _bonusIntroSounds.Length; i < n; i++) {
            var delay =  i * delayBetweenAnimation;
            var sound = _bonusIntroSounds[i];
            HelperMethods.CallAfterDelay(() => {
                if (_skipAnimalAbsorbAnimation == false) {
                    // Each started AudioSource is recorded through the callback so
                    // SkipAbsorbAnimations can stop it.
                    AudioPlayer.instance.PlaySoundEffect(sound, soundGroup: AudioPlayer.SoundGroup.Important, sourceCb: aSrc => {
                        _absorbSounds.Add(aSrc);
                    });
                }
            }, delay, true);
        }
    }

    /// <summary>
    /// Sets the skip flag first so pending delayed callbacks bail out, then stops recorded sounds,
    /// passes each absorb tween to DOTween.Kill with complete set, retracts every container and
    /// destroys the balls. It reads the lists created by an animated CollectAnimalsForBonus.
    /// </summary>
    public void SkipAbsorbAnimations() {
        _skipAnimalAbsorbAnimation = true;

        for (int i = 0, iMax = _absorbSounds.Count; i < iMax; i++) {
            _absorbSounds[i].Stop();
        }
        
        for (int i = 0, iMax = _animalAbsorbTweens.Count; i < iMax; i++) {
            DOTween.Kill(_animalAbsorbTweens[i], true);
        }
        
        for (int i = 0, iMax = _animalContainers.Length; i < iMax; i++) {
            _animalContainers[i].RetractContainer();
            _animalContainers[i].HideText();
        }
        
        for (int i = 0, iMax = _absorbEnergyBalls.Count; i < iMax; i++) {
            Destroy(_absorbEnergyBalls[i]);
        }
    }

    /// <summary>
    /// The animal name comes from the VFX set that matches the symbol, so the symbol must be one of
    /// the three capsule values.
    /// </summary>
    public void SetUpAnimalContainerData(AnimalData data, AnimalContainer container)
    {
        container._symbolValue = data._symbolValue;
        container.TweenValue(data._value);
        container.SetAnimal(GetCapsuleVfx(container._symbolValue)._animalName);
    }
    
    /// <summary>
    /// Runs after the free-spins summary: the normal engine glow comes back and the free-spin
    /// background fades out.
    /// </summary>
    private void OnEndofSpinSequenceDone(double fsAmount)
    {
        _engineGlowFreeSpins.SetActive(false);
        _engineGlowNormal.SetActive(true);
        ToggleFreeSpinsBackground(false);
    }

    /// <summary>
    /// Each new runner notifies this holder when it stops moving.
    /// </summary>
    private void OnRunnerCreated(RunningAnimationController rac) {
        rac._onRunnerStopMoving += OnRunnerStop;
    }

    /// <summary>
    /// Stops emission on every engine particle system and marks the engine off for OnSpinStart.
    /// </summary>
    void OnRunnerStop() {
        for (int i = 0, iMax = _engineGlowParticles.Length; i < iMax; i++) {
            _engineGlowParticles[i].enableEmission = false;
            _engineOff = true;
        }
    }
    
    /// <summary>
    /// Mirrors the locked-reel flags onto the spark objects by index, so _lockedReelSparkVfx needs
    /// an entry for each flag.
    /// </summary>
    public void ToggleLockedReels()
    {
        var lockedReels = _slotMachine._model._symbolCollectionManagerModel._lockedReels;
        for (int i = 0, iMax = lockedReels.Length; i < iMax; i++) {
            if (lockedReels[i]) {
                _lockedReelSparkVfx[i].SetActive(true);
            } else {
                _lockedReelSparkVfx[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Free-spin glow state captured by HideEngineGlow and reapplied by RestoreEngineGlow.
    /// </summary>
    private bool _engineGlowStatusSaved;

    /// <summary>
    /// The intro laser blast follows the border only when the call is made for the intro.
    /// </summary>
    public void ToggleFreeSpinLaserBorder(bool active, bool duringIntro = false) {
        _freeSpinsLaserBorder.SetActive(active);
        if (duringIntro) {
            _introLaserBlast.SetActive(active);
        }
    }

    public void ToggleEngineBurst(bool active) {
        _introEngineBurst.SetActive(active);
    }
    
    public void HideEngineGlow() {
        _engineGlowStatusSaved = _engineGlowFreeSpins.activeSelf;
        _engineGlowFreeSpins.SetActive(false);
    }
    
    /// <summary>
    /// Reapplies the saved glow state only while free spins remain; otherwise the glow stays
    /// hidden.
    /// </summary>
    public void RestoreEngineGlow() {
        var model = _slotMachine._model;
        if (model._numFreeSpins > 0) {
            _engineGlowFreeSpins.SetActive(_engineGlowStatusSaved);
        }
    }

    /// <summary>
    /// The window request is queued if the window manager is busy, and OnToolTipCreated positions
    /// the window once it exists.
    /// </summary>
    public void ShowAnimalToolTip() {
        if (_slotMachine._inBonusGame) return; // dont show when in bonusgame 
        
        WindowManager.instance.TryShowWindow(new WindowRequest(_toolTip, "sonic-animal-tooltip", 0, OnToolTipCreated), BusyBehaviour.Queue);
    }

    /// <summary>
    /// Moves the window root to the spawn point when one is assigned; otherwise the window keeps
    /// its own position.
    /// </summary>
    private void OnToolTipCreated(WindowV2 window) {
        if (_toolTipSpawn != null) {
            window._root.position = _toolTipSpawn.position;
        }
    }

    /// <summary>
    /// Fades every free-spins background sprite to full or zero alpha over 0.3 seconds, tagging
    /// each tween with this object's instance id as its DOTween id.
    /// </summary>
    private void ToggleFreeSpinsBackground(bool active) {
        var alpha = 1f;
        if (!active) {
            alpha = 0f;
        }
        foreach (var sprite in _bgPartsFS) {
            sprite.DOFade(alpha, .3f).SetId(GetInstanceID());
        }
    }
    #endregion
}
