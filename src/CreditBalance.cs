using UnityEngine;
using System;
using System.Collections;
using System.Diagnostics;
using Debug = ZENLANIX.Debug;
using Random = System.Random;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

/// <summary>
/// Drives one balance display whose shown value trails _actualCredits and catches up over
/// _uiUpdateTime, with _pendingCredits holding the amount not yet shown.
/// </summary>
public class CreditBalance : MonoBehaviour
{
    public enum CreditBalanceType
    {
        TotalCredits,
        LastWin,
        BetAmount,
        Other,
        FreeSpin,
        Gems
    }

    /// <summary>
    /// Seconds used as the count-up time whenever no bet-relative or override time applies, such as
    /// credits from a non-slot giver or a zero bet in classic mode.
    /// </summary>
    public const float DEFAULT_COUNTUP_TIME = 2f;

    public CreditBalanceType _type;                                  // you can add onto the script just by giving it a type
    public TextBoxProxy _textBox;                                   // the text box that will show this credit balance
    public Transform _coinTarget;
    public float _uiUpdateTime;                                     // how long should it take to count from one value to another  

    public CoinHitAnimation _addAnimation;
    public bool _useAddAnimation = true;

    public string _preText = string.Empty;
    public string _postText = string.Empty;
    public bool _useShortenedNumberNotation = false;
    public bool _useShortenedNumberNotation3 = false;
    public bool _useShortenedNumberNotationAlways3 = false;
    /// <summary>
    /// Backing field for _displayedCredits; its setter clamps negatives to zero, so a count-down
    /// never shows a value below 0.
    /// </summary>
    private double __displayedCredits;

    private double _startingCredits = 0d;

    private bool _prevUIIsUpdating;

    // this is the 'single source of truth' it represents the true credit balance as opposed to the credit balance
    // the Text box might be showing (since the text box value will trickle towards this target value)
    public ObscuredDouble _actualCredits { get; set; }
    
    // the total 'safe and secure' credit value that the Credit UI value will use as it updates (count up/down) until _actualCredits
    public double _displayedCredits
    {
        get
        {
            return __displayedCredits;
        }
        set
        {
            __displayedCredits = value < 0 ? 0 : value;
        }
    }

    // any extra credits that should be added eventually are saved here
    // example: you win 5000 coins, but your coin balance might still be SHOWING 0 coins, the extra 5000 are put into _pendingCredits
    // then UI updates to the target amount to show the 'coins spewing out' animation, at the end, the remaining pending coins get put in
    public double _pendingCredits { get; set; }

    // if True, the Credit UI is updating towards _actualCredits
    public bool _uiIsUpdating { get; set; }
    
    // force the UI update to halt
    public bool _uiUpdateForceStop { get; set; }
    
    /// <summary>
    /// Value the running count-up started from; an immediate add during a running count-up is
    /// folded in here so the animation ends on the new total.
    /// </summary>
    public double _animStartCredits { get; set; }
    
    public static CreditBalance instanceTotalCredits = null;
    public static CreditBalance instanceLastWin = null;
    public static CreditBalance instanceBetAmount = null;
	public static CreditBalance instanceFreeSpin = null;
    public static CreditBalance instanceGems = null;

    /// <summary>
    /// Registers this component as the static instance for its type, and the last one to wake wins;
    /// Total Credits and Gems also become the view of their model in Brain.
    /// </summary>
    private void Awake()
    {
        switch (_type)
        {
            case CreditBalanceType.LastWin:
                instanceLastWin = this;
                break;
            case CreditBalanceType.TotalCredits:
                instanceTotalCredits = this;
                Brain.instance._credits._view = this;
                break;
            case CreditBalanceType.BetAmount:
                instanceBetAmount = this;
                if (GameSettings.instance._betTextFontSizeOverride > 0f)
                {
                    _textBox.MaxSize = GameSettings.instance._betTextFontSizeOverride;
                }
                break;
            case CreditBalanceType.FreeSpin:
            	instanceFreeSpin = this;
            	break;
            case CreditBalanceType.Gems:
                instanceGems = this;
                Brain.instance._gems._view = this;
                break;
            case CreditBalanceType.Other:
            	break;
        }
    }

    /// <summary>
    /// OnSlotMachineLoad subscribes all four instances without null checks, so every instance must
    /// already exist by the time a slot machine UI loads.
    /// </summary>
    public static void OnFullyLoaded()
    {
        SlotMachine.instance.OnLoadUi += OnSlotMachineLoad;
        SlotMachine.instance.OnUnloadUi += OnSlotMachineUnload;
    }

    private static void OnSlotMachineLoad(UiManagerSlotMachine ui)
    {
        SlotMachine.instance.OnSpinStart += instanceTotalCredits.OnSpinStart;
		SlotMachine.instance.OnSpinStart += instanceLastWin.OnSpinStart;
		SlotMachine.instance.OnSpinStart += instanceFreeSpin.OnSpinStart;
        SlotMachine.instance.OnSpinStart += instanceGems.OnSpinStart;
    }

    /// <summary>
    /// Each unsubscribe is guarded because an instance or the slot machine may be gone during
    /// teardown.
    /// </summary>
    private static void OnSlotMachineUnload(UiManagerSlotMachine ui)
    {
        if (SlotMachine.instance != null)
        {
            if (instanceTotalCredits != null)
            {
                SlotMachine.instance.OnSpinStart -= instanceTotalCredits.OnSpinStart;
            }

            if (instanceLastWin != null)
            {
                SlotMachine.instance.OnSpinStart -= instanceLastWin.OnSpinStart;
            }

            if (instanceFreeSpin != null)
            {
                SlotMachine.instance.OnSpinStart -= instanceFreeSpin.OnSpinStart;
            }

            if (instanceGems != null)
            {
                SlotMachine.instance.OnSpinStart -= instanceGems.OnSpinStart;
            }
        }
    }

    /// <summary>
    /// A disabled object cannot run coroutines, so any count-up in progress is dropped and the
    /// display jumps straight to the true total.
    /// </summary>
    private void OnDisable()
    {
        _displayedCredits = _actualCredits;
        _pendingCredits = 0;
        _uiIsUpdating = false;
        _uiUpdateForceStop = false;

        if (FixRounding())
        {
            UpdateUiText();
        }

        if (_useAddAnimation && _addAnimation != null)
        {
            _addAnimation.Stop();
        }
    }

    private void Start()
    {
        // Special case for these two since these should be the credits data persisted by the engine
        if (_type == CreditBalanceType.TotalCredits || _type == CreditBalanceType.Gems)
        {
            if (DataPersister.instance == null)
            {
                // make a coroutine that will wait for the data persister to be loaded
                StartCoroutine(WaitForDataPersisterCor());
            }
            else
            {
                DataPersister.instance.AddOnDataLoadedCallback(LoadFromSavedData);
            }
        }
        else
        {
            Reset();

            // set the starting amount, but this never should get triggered for Total Credits and Gems
            if (_startingCredits > 0)
            {
                AddCredits(_startingCredits, true, false);
            }
        }

        // A zero update time would make the percent in ApplyPendingCredits divide by zero, so it
        // falls back to one second.
        if (Mathf.Approximately(_uiUpdateTime, 0f))
        {
            _uiUpdateTime = 1f;
        }
    }

    private IEnumerator WaitForDataPersisterCor()
    {
        // Polls once per frame until the persister exists, then subscribes the same way as the
        // direct path in Start.
        while (DataPersister.instance == null)
        {
            yield return 1;
        }

        DataPersister.instance.AddOnDataLoadedCallback(LoadFromSavedData);
    }

    /// <summary>
    /// Resets first so that repeated data loads replace the balance instead of adding onto it.
    /// </summary>
    public void LoadFromSavedData(PersistedData d)
    {
        Reset();

        switch (_type)
        {
            case CreditBalanceType.TotalCredits:
                AddCredits(d.numCoins, true, false);
                break;

            case CreditBalanceType.Gems:
                AddCredits(d.numGems, true, false);
                break;

            default:
                break;
        };
    }

    public void Reset()
    {
        _pendingCredits = 0;
        _actualCredits = 0;
        _displayedCredits = 0;
        _uiIsUpdating = false;
        _uiUpdateForceStop = false;

        // Kills tweens tagged with the Last Win instance id, which assumes instanceLastWin is this
        // component.
        if (_type == CreditBalanceType.LastWin)
        {
            DOTween.Kill(instanceLastWin.GetInstanceID());
        }

        UpdateUiText();
    }

    public void AddStartCredits(double credits)
    {
        _startingCredits = credits;
    }

    public double GetCredits()
    {
        return _actualCredits;
    }

    // use this to add credit balance credits to this object (this will trigger UI updating ...)
    public void AddCredits(double amt, bool immediately = false, bool playCoinSounds = false, CreditBalanceModel.Giver giver = CreditBalanceModel.Giver.SlotMachineWin, string preText = "", double betOverride = 0d, float timeOverride = 0f, bool forceNonClassic = false, bool spinWhenComplete = false)
    {
        _actualCredits += amt;

        // An empty preText keeps the existing prefix instead of clearing it.
        _preText = preText == string.Empty ? _preText : preText;

        if (immediately)
        {
            if (_uiIsUpdating == false)
            {
                // no ui update coroutine has run, so none are running now, just update it immediately
                _displayedCredits = _actualCredits;
                FixRounding();
                UpdateUiText();
            }
            else
            {
                // there's another ui update coroutine running, any extra amt given immediately (when _uiIsUpdating) will cause
                // the UI update routine to overrun its target
                _animStartCredits += amt;
            }

            if (_useAddAnimation && _addAnimation != null)
            {
                _addAnimation.Stop();
            }
        }
        else
        {
            _pendingCredits += amt;

            // we need to update the credit ui with the pending amt
            if (_uiIsUpdating == false && gameObject.activeInHierarchy)
            {
                StartCoroutine(ApplyPendingCredits(playCoinSounds, giver, betOverride, timeOverride, forceNonClassic, spinWhenComplete));
            }
        }
    }

    public void SetPreText(string prefix, bool updateText = true)
    {
        _preText = prefix;
        if (updateText)
        {
            UpdateUiText();
        }
    }

    public void SetText(string val)
    {
        TextBoxProxy.SafeSetText(_textBox, val);
    }

    /// <summary>
    /// Counts the display down to zero; the non-immediate path starts a count-up toward 0 with the
    /// default giver.
    /// </summary>
    public void CountDown(bool immediately = false)
    {
        _actualCredits = 0;
        
        if (immediately)
        {
            _displayedCredits = 0;
            UpdateUiText();
        }
        else
        {
            if (_uiIsUpdating == false && gameObject.activeInHierarchy)
            {
                StartCoroutine(ApplyPendingCredits(false));
            }
        }
    }

    // if the credits are currently being updated, force them to finish updating
    public void StopCreditsAnimation(bool immediately = false)
    {
        _uiUpdateForceStop = true;
        if (_useAddAnimation && _addAnimation != null)
        {
            _addAnimation.Stop(immediately);
        }
    }

    /// <summary>
    /// Stops all coroutines, including ApplyPendingCredits, so the updating flags are cleared here,
    /// and any pending amount is shown at once.
    /// </summary>
    public void OnReParent()
    {
        StopAllCoroutines();

        // reset values
        _uiIsUpdating = false;
        _uiUpdateForceStop = false;

        // change text immediately
        if (_pendingCredits != 0)
        {
            _displayedCredits = _actualCredits;
            _pendingCredits = 0;

            FixRounding();
            UpdateUiText();
        }
    }

    /// <summary>
    /// Returns the spew or count-up time in seconds. The time scales with the win as a multiple of
    /// the bet; for example, a 300 win on a 100 bet is 3x and gives 2.5s before the multiplier.
    /// </summary>
    public static float AnimationTimeForWinAmountSpew(double winAmount, double overrideBetAmount = 0, string tag = "", BigWinText.BigWinType winType = BigWinText.BigWinType.None)
    {
        if (tag == "big_win")
        {
            if (GameSettings.instance._animationSettings._bigWinCountUpTimeDependsOnAudioClipLength)
            {
                return AnimationTimeFromAudioClip() - 0.5f;
            }
            else if (GameSettings.instance._animationSettings._spewCountUpTimeSyncedWithBigWin)
            {
                return AnimationTimeDefault(winType);
            }
        }
        
        double lastBetAmount = overrideBetAmount > 0d ? overrideBetAmount : SlotMachine.instance._model._lastBetAmount;
        // If the bet is zero this ratio is infinite or NaN; the classic and default branches below
        // check for a zero bet before they use it.
        float coinsMultipleOfBet = (float)(winAmount / lastBetAmount);

        if (tag == "small_win" && GameSettings.instance._isSegaOrAtlanta)
        {
            // segacard -> rapid wins
            return SlotMachine._paylineAnimTime / 2f;
        }
        if (tag == "small_win" && GameSettings.instance._animationSettings._smallWinCountUpRelativeToBigWin)
        {
            // get the theoretical biggest win size
            float bigWinFactor = ReelSpinManager.instance._reelSpinList._bigWinAmount;
            
            // determine how big of factor this win amount is
            float tempWinFactor = coinsMultipleOfBet / bigWinFactor;
            
            // multiply it up by the max countup time
            float smallWinCountUpTime = tempWinFactor * GameSettings.instance._animationSettings._smallWinCountUpMax;
            
            // make sure it is at least the minimum countup time
            return Math.Max(GameSettings.instance._animationSettings._smallWinCountUpMin, smallWinCountUpTime);
        }
        else if (GameSettings.instance != null && GameSettings.instance._isClassic)
        {
            if (lastBetAmount <= 0d)
            {
                return DEFAULT_COUNTUP_TIME; // you can't bet 0 credits...
            }

            // One coin sound per started bet multiple, for example 2.3x gives 3 coins times the
            // coin sound length.
            int baseCoinsAmount = Mathf.CeilToInt(coinsMultipleOfBet);
            float countUpTime = (float)baseCoinsAmount * AudioPlayer.CLASSIC_COIN_SOUND_LENGTH;
            return countUpTime;
        }
        else
        {
            // A ratio of zero or below, or NaN, matches no band below and keeps the 2.5s default.
            if (SlotMachine.instance == null || SlotMachine.instance._model == null || SlotMachine.instance._model._lastBetAmount <= 0d)
            {
                return 2f; // default
            }

            float timeTotal = 2.5f;
            if (coinsMultipleOfBet > 0 && coinsMultipleOfBet < 0.25f)
            {
                timeTotal = 0.5f;
            }
            else if (coinsMultipleOfBet >= 0.25f && coinsMultipleOfBet < 0.5f)
            {
                timeTotal = 0.75f;
            }
            else if (coinsMultipleOfBet >= 0.5f && coinsMultipleOfBet < 1f)
            {
                timeTotal = 1f;
            }
            else if (coinsMultipleOfBet >= 1f && coinsMultipleOfBet < 2f)
            {
                timeTotal = 1.5f;
            }
            else if (coinsMultipleOfBet >= 2f && coinsMultipleOfBet < 3f)
            {
                timeTotal = 2f;
            }
            else if (coinsMultipleOfBet >= 3f && coinsMultipleOfBet < 4f)
            {
                timeTotal = 2.5f;
            }
            else if (coinsMultipleOfBet >= 4f && coinsMultipleOfBet < 5)
            {
                timeTotal = 3f;
            }
            else if (coinsMultipleOfBet >= 5 && coinsMultipleOfBet < 6)
            {
                timeTotal = 10f;
            }
            else if (coinsMultipleOfBet >= 6 && coinsMultipleOfBet < 7.5f)
            {
                timeTotal = 10f;
            }

            else if (coinsMultipleOfBet >= 7.5f && coinsMultipleOfBet < 10)
            {
                timeTotal = 10f;
            }
            else if (coinsMultipleOfBet >= 10 && coinsMultipleOfBet < 20)
            {
                timeTotal = 15f;
            }
            else if (coinsMultipleOfBet >= 20 && coinsMultipleOfBet < 50)
            {
                timeTotal = 15f;
            }
            else if (coinsMultipleOfBet >= 50)
            {
                timeTotal = 30f;
            }

            timeTotal *= GameSettings.instance._coinAnimationTimeMulitiplier;
            return timeTotal;
        }
    }

    /// <summary>
    /// The big-win count-up uses the big-win clip length less half a second when so configured, and
    /// otherwise uses the per-tier time.
    /// </summary>
    public static float AnimationTimeForWinAmountCountUp(BigWinText.BigWinType winType, double winAmount, string tag = "")
    {
        if (tag == "big_win" && GameSettings.instance._animationSettings._bigWinCountUpTimeDependsOnAudioClipLength)
        {
            return AnimationTimeFromAudioClip() - 0.5f;
        }
        else
        {
            return AnimationTimeDefault(winType);
        }
    }

    /// <summary>
    /// Theme overrides are indexed by the numeric value of the win type and take priority over
    /// GameSettings; an index out of range logs an error and returns the default.
    /// </summary>
    private static float AnimationTimeDefault(BigWinText.BigWinType winType)
    {
        float totalRatio = DEFAULT_COUNTUP_TIME;

        // Theme overrides
        if (SlotMachine.instance._themeConfig._useBigWinCountUpOverrides)
        {
            int winTypeInt = (int)winType;
            float[] overrides = SlotMachine.instance._themeConfig._bigWinCountUpOverrides;
            if (winTypeInt >= 0 && winTypeInt < overrides.Length)
            {
                return overrides[winTypeInt];
            }
            else
            {
                Debug.LogError("Big Win count up times for theme config not set correctly.");
                return totalRatio;
            }
        }
        
        // Game base wide override
        switch (winType)
        {
            case BigWinText.BigWinType.Big:
                totalRatio = GameSettings.instance._animationSettings._bigWinAnimationTime;
                break;

            case BigWinText.BigWinType.Mega:
                totalRatio = GameSettings.instance._animationSettings._megaWinAnimationTime;
                break;

            case BigWinText.BigWinType.Epic:
                totalRatio = GameSettings.instance._animationSettings._epicWinAnimationTime;
                break;

            default:
                Debug.LogError("Big Win animation times not set in GameSettings.AnimationSettings");
                break;
        };

        return totalRatio;
    }

    private static float AnimationTimeFromAudioClip()
    {
        FCSoundClip clip = AudioPlayer.instance._globalAudio._bigWinSound;
        if (FCSoundClip.IsValid(clip))
        {
            return clip._audioClip.length;
        }
        else
        {
            return 2f;
        }
    }

    /// <summary>
    /// Loops coin sounds only above 5x the last bet.
    /// </summary>
    public static bool PlayCoinsLoopSoundForWinAmount(double winAmount)
    {
        float coinsMultipleOfBet = (float)(winAmount / SlotMachine.instance._model._lastBetAmount);
        return coinsMultipleOfBet > 5;
    }

    /// <summary>
    /// Acts only when _uiIsUpdating changes; on the start of a count-up it plays the coin hit
    /// effect with a cooldown of the update time plus a buffer, and Free Spin gets a longer buffer.
    /// </summary>
    private void Update()
    {
        if (_useAddAnimation && _addAnimation != null && _prevUIIsUpdating != _uiIsUpdating)
        {
            if (_uiIsUpdating)
            {
                float additionalBuffer = 2f;
                if (_type == CreditBalanceType.FreeSpin)
                {
                    additionalBuffer = 5f;
                }

                _addAnimation._cooldownTimerDelta = _uiUpdateTime + additionalBuffer;
                _addAnimation.Play();
            }

            _prevUIIsUpdating = _uiIsUpdating;
        }
    }

    // invoked by the credit balance when _pendingCredits has more to go
    private IEnumerator ApplyPendingCredits(bool playCoinSounds, CreditBalanceModel.Giver giver = CreditBalanceModel.Giver.SlotMachineWin, double betOverride = 0d, float timeOverride = 0, bool forceNonClassic = false, bool spinWhenComplete = false)
    {
        // Kills tweens tagged dr for Last Win before the count-up takes over its text.
        if (_type == CreditBalanceType.LastWin)
        {
            DOTween.Kill("dr");
        }
        
        // shows the ui adjust off segment based upon the actual value
        _uiIsUpdating = true;

        float timeStart = Time.time;
        // creditDiff may be negative, as in CountDown; the spew time takes its absolute value.
        _animStartCredits = _displayedCredits;
        double creditDiff = _actualCredits - _displayedCredits;

        if (timeOverride > 0)
        {
            _uiUpdateTime = timeOverride;
        }
        else if (giver == CreditBalanceModel.Giver.SlotMachineWin || betOverride > 0d)
        {
            // spew should match the countup time
            _uiUpdateTime = AnimationTimeForWinAmountSpew(Mathf.Abs((float)creditDiff), betOverride);
        }
        else if (giver == CreditBalanceModel.Giver.Other)
        {
            _uiUpdateTime = DEFAULT_COUNTUP_TIME;
        }

        // Starting from now means the first per-tick coin hit sounds only after the 0.1s gap has
        // passed.
        float lastPlayCoinsSoundsTime = Time.time;
        if (playCoinSounds && GameSettings.instance._isLights)
        {
            SpewManager.instance.LoopCoinAudio(_uiUpdateTime);
        }

        //credits are counted linearly, not via closing up the difference
        while (true)
        {
            // calc percent using elapsed time / overall time
            float percent = (Time.time - timeStart) / _uiUpdateTime;

            if (GameSettings.instance != null)
            {
                if (!GameSettings.instance._isClassic || GameSettings.instance._isLights)
                {
                    // Squaring eases the count in, for example halfway through the time shows 25
                    // percent of the difference.
                    percent *= percent;
                }
            }

            if (playCoinSounds && !GameSettings.instance._isLights && Time.time - lastPlayCoinsSoundsTime > 0.1f)
            {
                AudioPlayer.instance.PlayRandomSoundEffect(AudioPlayer.instance._globalAudio._coinHit, 0, SpewManager.instance._coinHitVolume);
                lastPlayCoinsSoundsTime = Time.time;
            }

            // the _uiUpdateForceStop can set the percent to 1 to hold things to their current value
            if (_uiUpdateForceStop)
            {
                percent = 1;
            }

            double newDisplayedCredits;
            if (giver == CreditBalanceModel.Giver.SlotMachineWin)
            {
                if (GameSettings.instance != null && GameSettings.instance._isClassic && !forceNonClassic && !GameSettings.instance._isLights)
                {
                    // "classic" means one coin dropping in the spew, rather than fluid style. the 'appliance' of the diff in credits and percent should be done as
                    // < animStartCredits > + (< diff between old and new credits > / from bet) * bet amount
                    // This is actually too fast..
                    // Instead do a roundup instead and animate past it for now
                    double diff = creditDiff * percent;
                    double betAmount = betOverride > 0 ? betOverride : SlotMachine.instance._model._lastBetAmount;
                    if (betAmount > 0)
                    {
                        // Shows whole bet multiples one step ahead, for example diff 250 on a bet
                        // of 100 gives round(2.5) + 1 = 3 (an even .5 rounds down), or 300;
                        // passing the actual total ends the loop.
                        double integerDiff = System.Math.Round(diff / betAmount) + 1;
                        newDisplayedCredits = _animStartCredits + integerDiff * betAmount;
                    }
                    else
                    {
                        newDisplayedCredits = _animStartCredits + diff;
                    }

                    if (newDisplayedCredits > _actualCredits)
                    {
                        percent = 1;
                    }
                }
                else
                {
                    newDisplayedCredits = _animStartCredits + creditDiff * percent;
                }
            }
            else
            {
                newDisplayedCredits = _animStartCredits + creditDiff * percent;
            }
           
            // _displayedCredits is what is actually shown in the text box -> update the _pending credit balance
            _pendingCredits = _actualCredits - newDisplayedCredits;

            // if the percent is over, make the balance show the actually credits and the pending balance should be 0
            if (percent >= 1.0f)
            {
                _displayedCredits = _actualCredits;
                _pendingCredits = 0;
            }
            else
            {
                _displayedCredits = newDisplayedCredits;
            }

            UpdateUiText();

            if (_pendingCredits != 0)
            {
                if (GameSettings.instance != null && GameSettings.instance._isClassic && !GameSettings.instance._isLights)
                {
                    // for classic sync the balance up with the spew sound play rate
                    yield return new WaitForSeconds(AudioPlayer.CLASSIC_COIN_SOUND_LENGTH);
                }
                else
                {
                    yield return null;
                }
            }
            else
            {
                break;
            }
        }

        // FixRounding can also move _actualCredits to the saved value, so the final total follows
        // the saved data.
        if (FixRounding())
        {
            UpdateUiText();
        }

        _uiIsUpdating = false;
        _animStartCredits = 0;

        if (spinWhenComplete)
        {
            SlotMachine.instance.TrySpinAgain();
        }

        // Raised only when the count-up finishes normally; stopping the coroutine, as in
        // OnReParent, skips it.
        OnApplyPendingCredits?.Invoke();
    }

    public event System.Action OnApplyPendingCredits;

    private void OnSpinStart()
    {
        _uiUpdateForceStop = false;
    }

    /// <summary>
    /// NaN shows as 0; Last Win and Free Spin hide a zero, and an empty text skips the prefix and
    /// suffix.
    /// </summary>
    private void UpdateUiText()
    {
        string _textToDisplay;
        if (double.IsNaN(_displayedCredits))
        {
            _textToDisplay = "0";
        }
        else if (_useShortenedNumberNotationAlways3)
        {
            _textToDisplay = HelperMethods.ConvertToShortNumberNotationAlways3(_displayedCredits);
        }
        else if (_useShortenedNumberNotation3)
        {
            _textToDisplay = HelperMethods.ConvertToShortNumberNotation3(_displayedCredits, true);
        }
        else if (_useShortenedNumberNotation)
        {
            _textToDisplay = HelperMethods.ConvertToShortNumberNotation(_displayedCredits, false);
        }
        else
        {
            // Truncates instead of rounding, so 99.9 shows as 99 and a count-up never shows more
            // than has been reached.
            _textToDisplay = Math.Truncate(_displayedCredits).ToString("N0");
        }
        
        if (_type == CreditBalanceType.LastWin || _type == CreditBalanceType.FreeSpin)
        {
            if (_textToDisplay == "0")
            {
                _textToDisplay = string.Empty;
            }
        }

        SetText(_textToDisplay == string.Empty ? string.Empty : _preText + _textToDisplay + _postText);
    }

    /// <summary>
    /// Only for the Total Credits instance: within 4 of the saved coin count, display and actual
    /// credits snap to the saved value, rounded to a whole number, and pending is cleared; returns
    /// whether it snapped.
    /// </summary>
    private bool FixRounding()
    {
        if (ReferenceEquals(this, instanceTotalCredits))
        {
            // smooth off any issues during UI updates so that it matches the save data value, because our updates are multiplied by optional animation speed multipliers
            double dif = _displayedCredits - DataPersister.instance._data.numCoins;

            if (dif >= -4 && dif <= 4)
            {
                _displayedCredits = DataPersister.instance._data.numCoins;
                double rounded = Math.Round(_displayedCredits);
                double roundedDiff = rounded - _displayedCredits;
                if (roundedDiff <= 1 && roundedDiff >= -1)
                {
                    _displayedCredits = rounded;
                }

                // reset actual credits which will likely differ due to rounding
                _actualCredits = _displayedCredits;

                // reset this as well
                _pendingCredits = 0;
                return true;
            }
        }

        return false;
    }


}
