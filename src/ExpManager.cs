/*
 * Drives the experience bar, level text and star effects from an ExpManagerModel, keeping
 * displayed view values that can lag behind the model. Awake creates the model and hands it to
 * Brain. Start registers LoadTuningData, which feeds tuning to the model and only then registers
 * RestoreFromDataPersister, so persisted progress is restored after tuning arrives. ResetBar
 * copies model values into the view, but while _readyForReset is false, such as during a jackpot
 * level-up, it only records _needsReset. IncrementLevel later applies that deferred reset. Star
 * spews run through SpewManager with a shared FlowControl, and text changes are tweened with
 * HOTween.
 */
using System.Collections;
using UnityEngine;

public class ExpManager : MonoBehaviour
{
    public static ExpManager instance;
    /// <summary>
    /// Set true once persisted data has been restored into an enabled model.
    /// </summary>
    static public bool _init = false;

    public ExpManagerModel _model;
    /// <summary>
    /// The displayed level and target. They change only in ResetBar, so they can trail the model.
    /// </summary>
    public int _expLevelView;
    public double _nextExpAmountView;

    public const float BAR_ANIM_TIME = 2f;
    /// <summary>
    /// Used as the delay before the star particles play and as the length of the experience text
    /// tween.
    /// </summary>
    public const float BAR_ANIM_WAIT_TIME = .5f;

    public ProgressBarControlBase _progressBar;
    public Transform _starRootT;
    public Transform _starSpewOrigin;
    public ParticleSystem _starFX;
    public Transform _star;
    public tk2dSprite _starSprite;

    public Transform _starT;
    /// <summary>
    /// Starts false, so the ResetBar call in Start only sets _needsReset until restored data or
    /// IncrementLevel makes a reset allowed.
    /// </summary>
    private bool _readyForReset = false;
    private bool _needsReset = false;
    private bool _levelingUp = false;
    public AnimationCurve _starRotateCurve;
    public AnimationCurve _starScaleCurve;
    
    public TextBoxProxy _levelText;
    public TextBoxProxy _levelStarText;

    public ExpTextMode _expTextMode = ExpTextMode.Points;
    public TextBoxProxy _expText;

    public GameObject _expBar;
    public GameObject _expBarBg;
    protected float _textFitWidth;
    protected Vector3 _textStartSize;

    public enum ExpTextMode
    {
        Points,
        Percent,
        PercentFloat,
    }

    public bool _uploadedLog;

    void Awake()
    {
        instance = this;
        
        _model = new ExpManagerModel(this);
        // Brain reaches the model through this reference.
        Brain.instance._xp = _model;

        _uploadedLog = false;

        if (_expText != null)
        {
            // The text scale is captured only when an experience text is assigned.
            _textStartSize = _expText.transform.localScale;
        }
        if (Brain._widescreen)
        {
            _textFitWidth = 5.74f;
        }
        else
        {
            _textFitWidth = 6.5f;
        }
    }
	
    void Start()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(LoadTuningData);
        SetupBar();
    }

    public void SetupBar()
    {
        ResetBar(true);
    }

    void RestoreFromDataPersister(PersistedData data)
    {
        _model.RestoreFromDataPersister(data);
        if (_model._enabled)
        {
            _readyForReset = true;
            _levelingUp = false;
            _init = true;
            ResetBar(true);
        }
    }

    public double _expAmountView
    {
        set { __expAmountView = value; }
        get { return __expAmountView; }
    }
    private double __expAmountView;

    public double _levelUpPercent
    {
        // Ratio of current to needed experience, for example 250 / 1000 = 0.25. With a zero
        // target, double division gives Infinity or NaN rather than throwing.
        get { return _model._expAmount / _model._nextExpAmount; }
    }

    void LoadTuningData(TuningData tuning)
    {
        _model.LoadTuningData(tuning);
        DataPersister.instance.AddOnDataLoadedCallback(RestoreFromDataPersister);
    }

    /// <summary>
    /// Changes only the view, not the model. The bar animates toward a value that may exceed the
    /// target, and the text clamps it.
    /// </summary>
    public void AddExperienceToView(double toAdd)
    {
        double expStart = _expAmountView;

        _expAmountView += toAdd;

        AnimateExpText(expStart);
        _progressBar.SetValue((float)_expAmountView, false);
    }
    
    FlowControl _starSpewFlowControl = new FlowControl();

    public void AddFakeExperienceWithSpewingStars(double xp,
    	Transform starSpewArea = null, float starAmount = .5f, bool fromBonusXpMessage = true, double xpMod = 1.0d,
		bool noCurve = false, float minUp = 70f, float maxUp = 250f, bool freeSpin = false, float zOffsetStart = 0,
		float zOffsetEnd = 0, System.Action onLastHitCB = null, float speedMod = 1f)
    {
        // UiManager can call StarFlyingAdvance to turn the flow control off; StarsHitDone clears
        // this pending hook.
        UiManager.instance._pendingExpManagerStars = StarFlyingAdvance;
        
        _starSpewFlowControl._enabled = true;
        
        Transform destinationTransform = _starRootT;
        if (starSpewArea == null)
        {
            // Without a spew area, stars start from the configured origin or else the lobby
            // options button, and the bonus-message flag is passed as false.
            Transform spewT = _starSpewOrigin;
            if (spewT == null)
            {
                spewT = LobbyTopBar.instance._optionsButton.transform;
            }

            // Delegate + combines StarsHitDone with the caller's callback; a null onLastHitCB
            // leaves just StarsHitDone.
            SpewManager.instance.SpewFakeStars(starAmount, spewT, destinationTransform, StarsHitStarted, new System.Action(StarsHitDone) + onLastHitCB, _starSpewFlowControl,
                                               false, xp, noCurve, minUp, maxUp, freeSpin, zOffsetStart, zOffsetEnd, speedMod);
        }
        else
        {
            SpewManager.instance.SpewFakeStars(starAmount, starSpewArea, destinationTransform, StarsHitStarted, new System.Action(StarsHitDone) + onLastHitCB, _starSpewFlowControl,
                                               fromBonusXpMessage, xp, noCurve, minUp, maxUp, freeSpin, zOffsetStart, zOffsetEnd, speedMod);
        }

        StartCoroutine(BarAnimTimer());
    }

    public void OnReParent()
    {
        // These particle emitters are serialized, which causes them to lose their simulate particles properly upon serialization if they're in a scene that is unloaded.
        // Easiest and most limited graphical issue fix is to simply restart them in this situation.
        if (_progressBar != null)
        {
            _progressBar.OnReParent();
        }
    }

    IEnumerator BarAnimTimer()
    {
        yield return new WaitForSeconds(BAR_ANIM_WAIT_TIME);

        if (_starFX != null)
        {
            _starFX.Play();
        }
    }

    public bool IsLevelingUp()
    {
        return _levelingUp;
    }

    public bool WillLevelUp()
    {
        // Needs enough experience and another entry in _expLevels past the current index. For
        // example, at level 3 with 5 entries, 5 > 4 is true; at level 4, 5 > 5 is false.
        return (!_levelingUp && _model._expAmount >= _model._nextExpAmount &&
                _model._expLevels.Count > _model._expLevel + 1);
    }

    void StarFlyingAdvance()
    {
        _starSpewFlowControl._enabled = false;
    }

    void StarsHitStarted()
    {
    }

    void StarsHitDone()
    {
        UiManager.instance._pendingExpManagerStars = null;
    }
    
    public void ActivateJackpot()
    {
        // Blocks bar resets until IncrementLevel runs. The model's own IncrementLevel is what
        // SpewManager receives.
        _levelingUp = true;
        _readyForReset = false;
        SpewManager.instance.ActivateJackpotMode(_model.IncrementLevel, JackpotStarted,
            CongratsScreenShown);
    }

    void CongratsScreenShown()
    {
    }

    void JackpotStarted()
    {

    }

    public void ResetBar(bool immediately)
    {
        if (_progressBar == null)
        {
            return;
        }

        // A deferred reset is remembered and replayed by IncrementLevel.
        if (!_readyForReset)
        {
            _needsReset = true;
            return;
        }
        _needsReset = false;
        _levelingUp = false;

        _expLevelView = _model._expLevel;
        if (immediately)
        {
            // A non-immediate reset keeps the current view amount, so the bar animates against the
            // new range.
            _expAmountView = _model._expAmount;
        }
        _nextExpAmountView = _model._nextExpAmount;

        if (_levelText != null)
        {
            _levelText.text = string.Format("Level {0}", _expLevelView);
        }
        if (_levelStarText != null)
        {
            _levelStarText.text = _expLevelView.ToString();
        }
        UpdateExpText();

        // The range is refreshed before the value so the value is placed on the new level's scale.
        _progressBar.SetValueRange(0f, (float)_nextExpAmountView);
        _progressBar.SetValue((float)_expAmountView, immediately);
    }

    public double _animView
    {
        get;
        set;
    }

    void AnimateExpText(double oldValue)
    {
        _animView = oldValue;
        // Finishing the previous "exp" tween makes the new one start cleanly from oldValue.
        Holoville.HOTween.HOTween.Complete("exp");
        Holoville.HOTween.HOTween.To(this, BAR_ANIM_WAIT_TIME, new Holoville.HOTween.TweenParms()
            .Prop("_animView", _expAmountView)
            .OnUpdate(() => 
            {
                UpdateExpText(_animView, _nextExpAmountView);
            })
            .Id("exp"));
    }

    void UpdateExpText()
    {
        double xp = _expAmountView;
        // Clamped so the text never shows more than the target.
        if (xp > _nextExpAmountView)
        {
            xp = _nextExpAmountView;
        }
        UpdateExpText(xp, _nextExpAmountView);
    }

    void UpdateExpText(double currentXp, double nextExpAmountView)
    {
        if (_expText == null)
        {
            return;
        }
        if (currentXp > nextExpAmountView)
        {
            currentXp = nextExpAmountView;
        }
        string progressText = "0%";

		// At max level the label replaces every display mode.
		if (_model.AtMaxLevel(true))
		{
			progressText = "MAX LEVEL";
		}
		else
		{
	        switch (_expTextMode)
	        {
	            case ExpTextMode.Points:
	                // N0 rounds and adds group separators depending on culture, for example 1234.4
	                // and 5000 give "1,234/5,000" in en-US.
	                progressText = string.Format("{0:N0}/{1:N0}", currentXp, nextExpAmountView);
	                break;
	
	            case ExpTextMode.Percent:
	                if (nextExpAmountView != 0d)
	                {
	                    // Floored, so 999 of 1000 shows "99%". A zero target keeps the default
	                    // "0%".
	                    float percent = (float)(currentXp / nextExpAmountView) * 100;
	                    progressText = string.Format("{0:N0}%", Mathf.FloorToInt(percent));
	                    break;
	                }
	                break;

                case ExpTextMode.PercentFloat:
                    // Overrides the "0%" default so a zero target shows two decimals.
                    progressText = "0.00%";
                    if (nextExpAmountView != 0d)
                    {
                        float percent = (float)(currentXp / nextExpAmountView) * 100;
                        progressText = string.Format("{0:0.00}%", percent);
                        break;
                    }
                    break;
	        }
		}

        _expText.text = progressText;
    }
    
    // Changes the levelview to the new level however, still plays fill up anim
    internal void IncrementLevel()
    {
        // Sends a level-up tracking event with the current theme, game state and the model's
        // level.
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play)
        {
            sub2 = TrackingEventSub2.level_up,
            sub3 = UiManager.instance.GetCurrentGameStateTheme(),
            sub5 = UiManager.instance.GetCurrentGameState().ToString(),
            sub6 = _model._expLevel.ToString(),
			cnt = 1
        }, true);

        // Lets a deferred reset run now, animated rather than snapped.
        _readyForReset = true;
        if (_needsReset)
        {
            ResetBar(false);
        }
    }
}
