/*
 * Runs a prize-wheel mini-game. Start loads weighted prizes from a text asset into a shuffle bag,
 * deals one prize with its label and icon to each slice, and scales the screen open. After the
 * spin button and a short delay, a random stopping slice is chosen. FixedUpdate then drives the
 * wheel through START (a curved ramp-up), MIDDLE (a steady spin whose length is solved so the end
 * lands on that slice) and END (a fixed-angle curve). UpdateFlick animates a flipper with clicks
 * at slice boundaries. A highlight then plays before DoneSpinning pays coins, shows the win dialog
 * or ends the game, and calls _spinFinishedCb.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Holoville.HOTween;

public class WheelSpinScreen : MiniGameBase
{
    /// <summary>
    /// This is the share of _minAnglesToSpinMiddle that MIDDLE turns at full input speed before
    /// easing toward the end speed; for example, 720 gives 180 degrees.
    /// </summary>
    private const float        MIDDLE_SECTION_SPIN_PROJECTION  = 0.25f;
    
    public enum                WheelSpinPrizeType
    {
        CANNON_BALLS,
        COINS
    }

    public enum                TextOrientation
    {
        Vertical,
        Horizontal
    }

    public enum                SpinSection
    {
        NOT_SPINNING,
        START,
        MIDDLE,
        END
    }

    /// <summary>
    /// 360 is divided by this in integer arithmetic to get the slice width and flick angles; for
    /// example, 8 slices give 45 degrees.
    /// </summary>
    public int                  _numSlices;
    public TextOrientation      _textOrientation;
    public tk2dTextMesh[]       _sliceTexts;
    public Transform[]          _prizeLocations;
    public WheelSpinPrize[]     _prizes;
    public Transform            _wheel;
    public Transform            _flipper;
    /// <summary>
    /// Start reads one prize per line as amount,weight,type; a type starting with "c" means coins,
    /// and any other type means cannon balls.
    /// </summary>
    public TextAsset            _prizeWeights;

    public tk2dSprite           _cannonBallSprite;
    public tk2dSprite           _coinSprite;

    public bool                 _fullCannonBalls;
    public bool                 _useCustomWinDialog = true;
    /// <summary>
    /// DoneSpinning calls this with the won prize and then clears it.
    /// </summary>
    public Action<WheelSpinPrize> _spinFinishedCb;

    public tk2dButton               _spinButton;
    public tk2dSprite               _spinButtonArt;
    public TextBoxProxy             _spinButtonText;
    public ParticleSystem           _spinButtonFx;
    public Transform                _prizePosition;
    public TextBoxProxy             _winAmountText;
    public Transform                _winDialogRoot;
    public Transform                _winDialog;
    public tk2dSprite               _winDialogFader;
    public tk2dButton               _winDialogCloseButton;

    public AnimationCurve       _spinCurveEnd;
    public AnimationCurve       _accelerationCurve;

    public float                _accelerationTime;

    public float                _angularVelocityInputMiddle;
    /// <summary>
    /// This is the least angle MIDDLE turns; when START ends, up to one more revolution is added so
    /// the END turn finishes on _finishAngle.
    /// </summary>
    public int                  _minAnglesToSpinMiddle;
    public float                _timeToSpinEnd;
    /// <summary>
    /// This is the fixed angle the END curve covers over _timeToSpinEnd seconds.
    /// </summary>
    public float                _anglesToSpinEnd;
    public ParticleSystem       _fxSpin;
   
    public Transform            _sliceT;
    public tk2dSprite           _sliceSprite;
    public ParticleSystem       _sliceExplodeFx;
    public ParticleSystem       _sliceGlowFx;

    public int                  _testSliceToEnd;
    public bool                 _testMode;


    private List<tk2dSprite>    _prizeViews                     = new List<tk2dSprite>();
    private int                 _degreesInSlice;
    private float               _angularVelocityMiddle;
    private float               _elapsedAngle;
    private float               _elapsedTime;
    /// <summary>
    /// This is the target wheel angle, kept in [0,360), that END must finish on.
    /// </summary>
    private float               _finishAngle;
    /// <summary>
    /// This integer jitter, from -6 to 5 degrees, is added to _finishAngle and also rotates the
    /// slice highlight.
    /// </summary>
    private float               _finishAngleVariation;
    private float               _lastAngle;
    private float               _averageDeltaTimeMiddle;
    private float               _deltaTimeCounters;
    private float               _projectedEndSectionVelocity;
    /// <summary>
    /// This is the angle MIDDLE must turn before END begins; it is solved once when START ends.
    /// </summary>
    private float               _middleSectionAngleCount;
    private float               _debugAngleCounter;
    private float               _debugLastAngle;
    private SpinSection         _spinSection;
    private int                 _sliceToStop;
    private URandom.ShuffleBagCollection<WheelSpinPrize> _prizeShuffleBag;
    private bool                _isGameStarted;
    //FLAPPER
    private int[]               _flickAngles;
    /// <summary>
    /// Remembering the last flick angle that clicked lets a peg the wheel lingers near click only
    /// once.
    /// </summary>
    private float               _lastAnglePlayedSound           = 0;
    private float               _lastWheelAngle                 = 0.0f;
    /// <summary>
    /// UpdateFlick sets this flipper rotation, and the next call to UpdateFlick applies it.
    /// </summary>
    private float               _targetFlipperAngle             = 0.0f;
    /// <summary>
    /// For cannon balls, _amount is a count; for coins, it multiplies the last bet, so 5 with a bet
    /// of 200 pays 1,000.
    /// </summary>
    public class WheelSpinPrize
	{
		public WheelSpinPrizeType     _type;
        public double               _amount;
	}

    protected override void Awake()
    {
        // Awake and Start both skip all setup unless the application is playing.
        if (!Application.isPlaying)
            return;

        base.Awake();
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
            return;

        base.Start();
        
        _testMode = false;
        
        if(_testMode)
        {
         _prizeShuffleBag = new URandom.ShuffleBagCollection<WheelSpinPrize>(new NPack.MersenneTwister(UnityEngine.Random.Range(0, 50000)));
        }
        else
        {
         _prizeShuffleBag = new URandom.ShuffleBagCollection<WheelSpinPrize>(Brain.instance._secureRnd._rand);
        }
           

        // Every line, including any after a final newline, must hold three comma-separated fields
        // with an integer amount and weight; otherwise Parse or the indexing throws and setup
        // stops.
        string[] lines = _prizeWeights.text.Split('\n');
        foreach (string line in lines)
        {
            string[] split = line.Split(',');
            int prizeAmount = int.Parse(split[0]);
            int prizeWeight = int.Parse(split[1]);
            WheelSpinPrizeType prizeType = split[2].StartsWith("c") ? WheelSpinPrizeType.COINS : WheelSpinPrizeType.CANNON_BALLS;
            
            if(_fullCannonBalls && prizeType == WheelSpinPrizeType.CANNON_BALLS)
                continue;

            var wheelSpinPrize = new WheelSpinPrize();
            wheelSpinPrize._amount = prizeAmount;
            wheelSpinPrize._type = prizeType;
            
            _prizeShuffleBag.Add(wheelSpinPrize, prizeWeight);
        }

        // Before any slice is dealt, 25 draws are taken from the bag and discarded.
        for (int i = 0; i < 25; ++i)
        {
            _prizeShuffleBag.Next();
        }

        _prizes = new WheelSpinPrize[_numSlices];
        // One prize is dealt per slice text, so _numSlices and _prizeLocations must each be at
        // least _sliceTexts.Length.
        for (int i = 0; i < _sliceTexts.Length; i++)
        {
            WheelSpinPrize wheelSpinPrize = _prizeShuffleBag.Next();
            _prizes[i] = wheelSpinPrize;
            string amount = string.Empty;
            if(wheelSpinPrize._type == WheelSpinPrizeType.COINS)
            {
             // Coin labels show the payout, the last bet times _amount, grouped by N0; for
             // example, 200 × 5 gives "1,000".
             amount = (SlotMachine.instance._model._lastBetAmount * wheelSpinPrize._amount).ToString("N0");
            }
            else
            {
             amount = wheelSpinPrize._amount.ToString();
            }

            
            // Vertical text stacks one character per line with no trailing newline; for example,
            // "1,000" becomes five lines.
            if (_textOrientation == TextOrientation.Vertical)
            {
                string amountTextChars = string.Empty;
                for (int j = 0; j < amount.Length; j++)
                {
                    amountTextChars += amount[j];
                    if (j != amount.Length - 1)
                        amountTextChars += Environment.NewLine;
                }
                _sliceTexts[i].text = amountTextChars;
                _sliceTexts[i].Commit();
            }
            else  // Horizontal
            {
                _sliceTexts[i].text = amount;
                _sliceTexts[i].Commit();
            }
            
            
            tk2dSprite sprite;
            if(wheelSpinPrize._type == WheelSpinPrizeType.CANNON_BALLS)
            {
             sprite = Instantiate(_cannonBallSprite);
            }
            else
            {
             sprite = Instantiate(_coinSprite);    
            }
            sprite.gameObject.SetActive(true);
            // The icon joins the location's parent and takes its position and the slice text's
            // rotation, so it turns with the wheel.
            sprite.transform.parent = _prizeLocations[i].transform.parent;
            sprite.transform.position = _prizeLocations[i].transform.position;
            sprite.transform.rotation = _sliceTexts[i].transform.rotation;
            // Icons are added in slice order, and DoneSpinning relies on _prizeViews[i] belonging
            // to _prizes[i].
            _prizeViews.Add(sprite);
        }

        // Open screen
        transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);
        // The screen opens from zero width to full scale over half a second with an overshooting
        // ease.
        HOTween.To(transform, 0.5f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));

        if (_winDialogRoot != null)
        {
         _winDialogRoot.gameObject.SetActive(false);
        }

        if (_sliceT != null)
        {
         _sliceT.gameObject.SetActive(false);
        }
          

        _isGameStarted = true;
    }

    private IEnumerator DelayedSpinCor()
    {
        yield return new WaitForSeconds(0.2f);
        InitializeSpin();
    }

    private void InitializeSpin()
    {
        // Avoid straight 360 degree spins ending in the top without spinning
        if (_anglesToSpinEnd % 360 == 0)
            ++_anglesToSpinEnd;

        // The integer Range excludes its upper bound, so the stopping slice is between 0 and
        // _numSlices - 1.
        _sliceToStop = UnityEngine.Random.Range(0, _numSlices);
        
        _spinSection = SpinSection.START;
        _debugAngleCounter = 0.0f;
        _elapsedAngle = 0.0f;
        _elapsedTime = 0.0f;
        _angularVelocityMiddle = _angularVelocityInputMiddle;

        _degreesInSlice = 360 / _numSlices;
        // The target is the slice start plus 20 degrees plus the jitter; for example, slice 3 of 8
        // with jitter -2 gives 135 + 20 - 2 = 153.
        _finishAngle = _sliceToStop * _degreesInSlice + 20;
        _finishAngleVariation = UnityEngine.Random.Range(-6, 6);
        _finishAngle += _finishAngleVariation;
        _finishAngle = _finishAngle % 360.0f;
        _flickAngles = new int[_numSlices];

        for (int i = 0; i < _numSlices; i++)
        {
		    // Flick pegs sit at each slice boundary, for example 0, 45, …, 315 for 8 slices.
		    _flickAngles[i] = (i * _degreesInSlice);
        }

        _debugLastAngle = _wheel.transform.localEulerAngles.z;
        _lastAngle = _wheel.transform.localEulerAngles.z;
     }

    public void SpinButtonPressed()
    {
        if (_isGameStarted && !_endingGame)
        {
            // Disabling and greying the button keeps a second press from starting another spin.
            _spinButton.enabled = false;
            _spinButtonFx.Stop();
            _spinButtonArt.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            _spinButtonText.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            _spinButtonText.color2 = new Color(0.5f, 0.5f, 0.5f, 1.0f);

            StartCoroutine(DelayedSpinCor());
        }
    }

    public void CloseButtonPressed()
    {
        if (_isGameStarted && !_endingGame)
        {
            _winDialogCloseButton.enabled = false;
            _winDialogCloseButton.gameObject.SetActive(false);
            StartCoroutine(EndGame(0.5f, true));
        }
    }

    private void FixedUpdate()
    {
        if (_spinSection != SpinSection.NOT_SPINNING)
        {
            // AngleDiff gives the forward movement since the last step; this total spans every
            // section, unlike _elapsedAngle.
            float deltaAngle = AngleDiff(_wheel.transform.localEulerAngles.z, _debugLastAngle);
            _debugAngleCounter += deltaAngle;
            _debugLastAngle = _wheel.transform.localEulerAngles.z;

            _elapsedTime += Time.fixedDeltaTime;

            if (_spinSection == SpinSection.START)
            {
                // This is progress through the ramp; for example, 0.6 s into a 1.5 s ramp gives
                // 0.4, which the curve maps to a share of the middle speed.
                float accelT = _elapsedTime / _accelerationTime;
                Vector3 angularVelocityVec = new Vector3(0, 0, Mathf.Lerp(0.0f, _angularVelocityMiddle, _accelerationCurve.Evaluate(accelT)));
                _wheel.Rotate(angularVelocityVec * Time.fixedDeltaTime);

                if (accelT >= 1.0f)
                {
                    _spinSection = SpinSection.MIDDLE;
                    _elapsedAngle = 0.0f;
                    _lastAngle = _wheel.transform.localEulerAngles.z;
                    _averageDeltaTimeMiddle = Time.fixedDeltaTime;
                    _deltaTimeCounters = 1.0f;
                    // Calculate the angle in which the spin will end
                    float extraAngleToSpin = FowardAngleDiff((_wheel.transform.localEulerAngles.z + _minAnglesToSpinMiddle) % 360.0f, _finishAngle);
                    // If the gap to the target is shorter than the END turn's remainder, a full
                    // turn is added. For example, with pose 10, minimum 720, target 153 and
                    // _anglesToSpinEnd 400, the gap is 143 and not under 40, so the count is 720 +
                    // 143 - 40 = 823. MIDDLE then ends at 113, and END's 400 degrees land on 153.
                    if (extraAngleToSpin < (_anglesToSpinEnd % 360))
                        _middleSectionAngleCount = _minAnglesToSpinMiddle + extraAngleToSpin + 360 - (_anglesToSpinEnd % 360);
                    else
                        _middleSectionAngleCount = _minAnglesToSpinMiddle + extraAngleToSpin - (_anglesToSpinEnd % 360);
                }


                //FLICKER
                UpdateFlick(_wheel.eulerAngles.z, false);
            }
            else if (_spinSection == SpinSection.MIDDLE)
            {
                //FLICKER
                UpdateFlick(_wheel.eulerAngles.z, true);

                _deltaTimeCounters += 1.0f;
                _averageDeltaTimeMiddle = (_averageDeltaTimeMiddle + Time.fixedDeltaTime) / _deltaTimeCounters;
                deltaAngle = AngleDiff(_wheel.transform.localEulerAngles.z, _lastAngle);
                _elapsedAngle += deltaAngle;
                _lastAngle = _wheel.transform.localEulerAngles.z;
                
                // Project the minAngles to continue spinning to be stoped in the actual angle it would end if it stopped in that moment
                float projectedMinAnglesToSpin = _minAnglesToSpinMiddle * MIDDLE_SECTION_SPIN_PROJECTION;

                // The speed only changes between a quarter of the minimum angle and the MIDDLE
                // count, moving linearly with angle from the input speed toward the projected END
                // speed.
                if (_elapsedAngle > projectedMinAnglesToSpin && _elapsedAngle < _middleSectionAngleCount)
                {
                    // The projected speed is the angle the END curve covers in one averaged step,
                    // divided by that step.
                    _projectedEndSectionVelocity = Mathf.Lerp(0.0f, _anglesToSpinEnd, _spinCurveEnd.Evaluate(_averageDeltaTimeMiddle / _timeToSpinEnd)) / _averageDeltaTimeMiddle;
                    _angularVelocityMiddle = Mathf.Lerp(_angularVelocityInputMiddle, _projectedEndSectionVelocity, (_elapsedAngle - projectedMinAnglesToSpin) / (_middleSectionAngleCount - projectedMinAnglesToSpin)); 
                }

                Vector3 angularVelocityVec = new Vector3(0, 0, _angularVelocityMiddle);
                _wheel.Rotate(angularVelocityVec * Time.fixedDeltaTime);

                if (_elapsedAngle >= _middleSectionAngleCount)
                {
                    _spinSection = SpinSection.END;
                    // END's clock starts two fixed steps in rather than at zero.
                    _elapsedTime = Time.fixedDeltaTime * 2.0f;
                    _elapsedAngle = _debugAngleCounter;
                    // NOTE: HACK TO AVOID SKIPPING IN LOW END DEVICES
                    _lastAngle = _finishAngle - _anglesToSpinEnd;
                    // This wraps the angle into [0,360); with target 153 and _anglesToSpinEnd 400,
                    // -247 becomes 113, so the END turn finishes on 153.
                    while (_lastAngle < 0.0f)
                        _lastAngle += 360.0f;
                    // Snapping to the start pose drops whatever error MIDDLE left.
                    _wheel.rotation = Quaternion.Euler(0, 0, _lastAngle);
                    _debugLastAngle = _lastAngle;
                }  
            }

            //FLAPPER
            if(_spinSection == SpinSection.END)
            {
                // END sets an absolute pose, the start plus the curve's share of _anglesToSpinEnd,
                // so per-step errors never build up; if the curve ends at 1, the wheel stops on
                // _finishAngle.
                float endT = _elapsedTime / _timeToSpinEnd;

                float rotatedAngles = Mathf.Lerp(0.0f, _anglesToSpinEnd, _spinCurveEnd.Evaluate(endT));
                _wheel.rotation = Quaternion.Euler(0, 0, _lastAngle + rotatedAngles);
                if (endT >= 1.0f)
                {
                    if (_fxSpin != null)
                    {
                        _fxSpin.Stop();
                    }
                    
                    // From here FixedUpdate leaves the wheel alone, and the highlight coroutine
                    // calls DoneSpinning.
                    _spinSection = SpinSection.NOT_SPINNING;
                    StartCoroutine(DelayedDoneSpinningCor(1.0f));

					_flipper.localRotation = Quaternion.Euler(0,0, Mathf.Lerp(_wheel.eulerAngles.z,0,5));
                }
                else
                {
                    //FLICKER
                    UpdateFlick(_wheel.eulerAngles.z, false);
                    
                }
                
            }
        }
    }
    
    private void DoneSpinning()
    {
        WheelSpinPrize wonPrize = _prizes[_sliceToStop];
        // A coin prize goes into the game's balance, which EndGame pays, whether the win dialog
        // shows it first or the game ends at once.
        if(wonPrize._type == WheelSpinPrizeType.COINS)
        {
         double coins = _testMode ? wonPrize._amount * 1000 : SlotMachine.instance._model._lastBetAmount * wonPrize._amount;
         AddCoins(coins);
        }
        //Custom win dialog
        if (_useCustomWinDialog)
        {
            //Show Dialog
            if (_winDialogRoot != null)
            {
           _winDialogRoot.gameObject.SetActive(true);
            }
            
            // The won icon leaves the wheel for the dialog's layer, drops its slice rotation and
            // scale, and then slides to _prizePosition.
            _prizeViews[_sliceToStop].transform.parent = _prizePosition.parent;
            _prizeViews[_sliceToStop].transform.rotation = Quaternion.Euler(0, 0, 0);
            _prizeViews[_sliceToStop].transform.localScale = Vector3.one;
            if (_winDialogFader != null)
            {
             // HOTween.From runs from the given value back to the current one, so the fader and
             // dialog fade and grow in.
             HOTween.From(_winDialogFader, 0.5f, "color", new Color(0.0f, 0.0f, 0.0f, 0.0f));
            } 
            
            if (_winDialog != null)
            {
             HOTween.From(_winDialog, 0.5f, "localScale", new Vector3(0.0f,1.0f,1.0f));
            }
            
            
            HOTween.To(_prizeViews[_sliceToStop].transform, 1.0f, new TweenParms().Prop("position", _prizePosition.position).Ease(EaseType.EaseOutBack));

            if (_winAmountText != null)
            {
            // Cannon-ball text shows the raw amount, while coin text repeats the payout added
            // above.
            if(wonPrize._type == WheelSpinPrizeType.CANNON_BALLS)
            {
             _winAmountText.text = ((int)wonPrize._amount).ToString("N0");
            } 
            else
            {
            double coins = _testMode ? wonPrize._amount * 1000 : SlotMachine.instance._model._lastBetAmount * wonPrize._amount;
            _winAmountText.text = coins.ToString("N0");
            }
            }
        }
        else
        {
           StartCoroutine(EndGame(0.5f, true));
        }

        // The callback runs on both dialog paths, after any coins have been added.
        if (_spinFinishedCb != null)
        {
            _spinFinishedCb(wonPrize);
            _spinFinishedCb = null;
        }
    }

    private void AddCoins(double coins)
    {
        _totalCoinsCreditBalance.AddCredits(coins, true, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, 0f, false, false);
    }

    private IEnumerator DelayedDoneSpinningCor(float delay)
    {
        _sliceT.gameObject.SetActive(true);
        // The highlight turns by the same jitter that shifted _finishAngle, plus 90 degrees.
        _sliceT.rotation = Quaternion.Euler(0, 0, _finishAngleVariation + 90.0f);
        _sliceGlowFx.Play();
        HOTween.From(_sliceT, 0.2f, "localScale", new Vector3(0.0f, 0.0f, 0.0f));
        Color c = _sliceSprite.color;
        c.a = 0.0f;
        // The alpha fades out and back in four 0.2 s yoyo loops; when they finish, the slice
        // explodes and its glow stops.
        HOTween.To(_sliceSprite, 0.2f, new TweenParms().Prop("color", c).Ease(EaseType.Linear).Loops(4, LoopType.Yoyo).OnComplete(() =>
        {
            _sliceExplodeFx.Play();
            _sliceGlowFx.Stop();
        }));

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._levelUpTrigger, 0.0f, 1.0f, null, null, 0.0f, 1.0f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);

        // DoneSpinning runs two seconds after the highlight starts.
        yield return new WaitForSeconds(2.0f);
        DoneSpinning();
    }

    private float AngleDiff(float angle1, float angle2)  // Only useful for deltas, it might be wrong if called with arbitrary angles because of NON-Reflex angles
    {
        // This is the forward difference wrapped into [0,360); for example, from 355 to 5 gives 5
        // - 355 + 360 = 10.
        float angleDiff = angle1 - angle2;
        if (angleDiff < 0)
            angleDiff += 360;
        if (angleDiff >= 359.999f)  // Avoid weird precission issues when angles are close to 360 degrees
            return 0;
        return angleDiff;
    }

    /// <summary>
    /// This is the forward distance from angle1 to angle2 in [0,360); for example, 300 to 20 gives
    /// 20 + 360 - 300 = 80.
    /// </summary>
    private float FowardAngleDiff(float angle1, float angle2)
    {
        float forwardAngleDiff;
        if (angle1 < angle2)
        {
            forwardAngleDiff = angle2 - angle1;
        }
        else if (angle2 < angle1)
        {
            forwardAngleDiff = angle2 + 360 - angle1;
        }
        else
        {
            forwardAngleDiff = 0;
        }

        return forwardAngleDiff;
    }
    /*FUNCTIONS FOR FLIPPER*/
    void UpdateFlick(float wheelAngle, bool mid)
    {
        //Calculate flipper position

        float startAng = _flipper.localEulerAngles.z;
        // The target chosen on the previous call is applied before a new one is chosen.
        _flipper.localRotation = Quaternion.Euler(0,0, Mathf.Lerp(startAng, _targetFlipperAngle, 5));
        // -- END FLIPPER POSITION

        wheelAngle += 12;

        //Check if the object is null, only works if asigned
        if (_flipper == null) { return; }

        bool _flagAlreadyMove = false;

	    //Main Flick, at first or middle
		foreach (int ang in _flickAngles)
            {
                
		    // In the main flick, a peg between the last flick's angle and the current one has just
		    // been passed, so the flipper kicks to -25 and the method returns.
		    if (_lastWheelAngle < ang && ang <= wheelAngle)
		    {
                _targetFlipperAngle = -25;

                _lastWheelAngle = wheelAngle;
			
                //No sound every frame
                if (ang != _lastAnglePlayedSound)
                {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick, 0.0f, 1.0f, null, null, 0.0f, 1.0f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
                    _lastAnglePlayedSound = ang;
                }
			
                return;
		     }
		}

		//Secondary flick at the end
        foreach (int ang in _flickAngles)
        {
            
            // The secondary flick takes the first peg within 8 degrees. While the wheel is still
            // behind it (negative DeltaAngle), the flipper bends by 25 × delta / 6, so -3 gives
            // -12.5.
            if (Mathf.Abs(Mathf.DeltaAngle(ang, wheelAngle)) < 8)
            {
            if (!_flagAlreadyMove && (Mathf.DeltaAngle(ang, wheelAngle) / 6 < 0))
            {
                _targetFlipperAngle = 25 * (Mathf.DeltaAngle(ang, wheelAngle) / 6);
                _lastWheelAngle = wheelAngle;
                _flagAlreadyMove = true;
                if (_fxSpin != null)
                {
                
                 _fxSpin.Emit(40);
                }
                
            }

            //No sound every frame
            if (ang != _lastAnglePlayedSound)
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._uiButtonClick, 0.0f, 1.0f, null, null, 0.0f, 1.0f, 0.0f, null, AudioPlayer.SoundGroup.Important, 0.0f, false);
                _lastAnglePlayedSound = ang;

            }
            break;
            }
        }

        // Without a secondary bend, the flipper's next target is rest at 0.
        if (!_flagAlreadyMove) { _targetFlipperAngle = 0; }
    }
    //END FUNCTIONS FLIPPER
}
