/*
 * Holds the shared wheel logic: building slices, storing spin targets, and steering a Rigidbody2D
 * so it stops on a chosen slice. Init builds or reuses the slices, colours them, sets their values
 * and picks _stopOffset. SetWinningSlice then supplies one target per spin. DoSpin runs the
 * spin-up curve through Update and a hold phase, then waits until the slice passed is _stopOffset
 * slices before the target. SlowDownCor then decelerates over the remaining distance, reading
 * _lastHit and _lastPass to track position. Subclasses supply the show and hide animations, and a
 * single static instance is kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BonusWheelBase : MonoBehaviour, iWheel
{
    [Header("UI Config")] public BonusWheelSlice _slicePrefab;
    public BonusWheelSlice[] _premadeSlices;
    public Color _goldSliceColor;
    public Color[] _sliceColors;
    public Rigidbody2D _spinRoot;
    public RectTransform _stopButton;
    public int[] _goldSlices;
    public bool _willAnimatePrizeAmounts;
    public bool _useJackpot;

    [Header("Spin Config")] public float _spinSpeed;
    public AnimationCurve _spinUp;
    public AnimationCurve[] _spinDown;
    public int _stopOffsetMin;
    public int _stopOffsetMax;
    public float _spinHoldTime;
    /// <summary>
    /// Number of slices between the slice just passed and the target at the moment slow-down
    /// begins; Init draws it inclusively from _stopOffsetMin to _stopOffsetMax.
    /// </summary>
    protected int _stopOffset;
    private float _spinHoldTimeCurr;

    #region Events

    public event Action<double> OnAllSpinsComplete;
    public event Action<double> OnSingleSpinComplete;
    public event Action OnSpinStart;

    #endregion

    protected List<BonusWheelSlice> _slices;
    protected BonusWheelPrize[] _prizeValues;

    protected int _numSlices;
    /// <summary>
    /// Degrees per slice; for example, 20 prizes give 18 degrees.
    /// </summary>
    protected float _sliceDistance;

    [HideInInspector] public int _lastHit;
    [HideInInspector] public int _lastPass;

    [HideInInspector] public bool _spinning;

    #region Unity Functions

    public static BonusWheelBase instance;
    [HideInInspector] public int[] _targetSlice;
    [HideInInspector] public int _currentSpin;
    [HideInInspector] public int _numSpins;

    protected virtual void Awake()
    {
        // A second wheel is only logged; it still replaces the static instance.
        if (instance != null)
            ZENLANIX.Debug.LogError("Whoops, more than one Bonus Wheel");

        instance = this;

        // Turns physics on because the wheel is spun through Rigidbody2D angular velocity;
        // OnDestroy turns it off again.
        UiManager._needsPhysics = true;
        UiManager.instance.SetPhysicsSettings();
    }

    protected virtual void OnDestroy()
    {
        instance = null;

        UiManager._needsPhysics = false;
        UiManager.instance.SetPhysicsSettings();
    }

    #endregion

    #region Public Functions

    public bool WillAnimatePrizeAmounts()
    {
        return _willAnimatePrizeAmounts;
    }

    public void Init(BonusWheelPrize[] prizes, double prizeBase, bool show = true)
    {
        _numSlices = prizes.Length;
        _prizeValues = prizes;
        _sliceDistance = 360f / _numSlices;
        _slices = new List<BonusWheelSlice>();
        // The integer Random.Range excludes its upper bound, hence the +1.
        _stopOffset = UnityEngine.Random.Range(_stopOffsetMin, _stopOffsetMax + 1);

        int sliceColorsIndex = 0;

        // A jackpot prize is marked as the jackpot slice only when jackpots are enabled and the
        // tournament data allows a progressive win.
        bool willSetNewJackpotSlice = _useJackpot && TournamentDataManager.instance != null &&
                                      TournamentDataManager.instance.CanWinProgressive();

        for (int i = 0; i < _numSlices; i++)
        {
            BonusWheelSlice slice;

            // Premade slices fill the first indices and the rest are instantiated. With 4 premade
            // slices and 12 prizes, slices 4 to 11 are created under the spin root and rotated by
            // i times the slice angle.
            if (_premadeSlices != null && i < _premadeSlices.Length)
            {
                slice = _premadeSlices[i];
            }
            else
            {
                slice = Instantiate(_slicePrefab.gameObject).GetComponent<BonusWheelSlice>();
                slice._t.SetParent(_spinRoot.transform, false);
                slice._t.localPosition = Vector3.zero;
                slice._t.localRotation = Quaternion.Euler(0, 0, _sliceDistance * i);
            }

            Color sliceColor = Color.white;

            // Gold slices take the gold colour. Other slices take the next palette colour, but
            // jackpot prizes do not consume one; the index wraps back to 0 below.
            if (_goldSlices.Contains(i))
                sliceColor = _goldSliceColor;
            else if (_sliceColors != null && sliceColorsIndex < _sliceColors.Length &&
                     prizes[i]._type != BonusWheelPrizeType.Jackpot)
            {
                sliceColor = _sliceColors[sliceColorsIndex++];
            }

            // Raw value when amounts animate or the prize is not coins; otherwise value times
            // prizeBase, for example 5 × 100 = 500.
            var value = _willAnimatePrizeAmounts || prizes[i]._type != BonusWheelPrizeType.CoinValue
                ? prizes[i]._value
                : prizes[i].GetCoinTotal(prizeBase);

            slice.SetData(i, sliceColor, value, prizes[i]._type, _goldSlices.Contains(i));

            if (prizes[i]._type == BonusWheelPrizeType.Jackpot && willSetNewJackpotSlice)
                slice.SetAsJackpotSlice();

            if (sliceColorsIndex >= _sliceColors.Length)
                sliceColorsIndex = 0;

            _slices.Add(slice);
        }

        if (show)
            Show();
    }

    /// <summary>
    /// Takes one target slice index per spin and restarts the count at the first spin.
    /// </summary>
    public void SetWinningSlice(int[] index)
    {
        _targetSlice = index;
        _currentSpin = 0;
        _numSpins = _targetSlice.Length;
    }

    private float _spinUpRotationTime;
    private bool _rotating;
    private float _rotationTime;

    private void Update()
    {
        if (_rotating)
        {
            _rotationTime += Time.deltaTime;

            // Angular velocity follows the spin-up curve, scaled by _spinSpeed; the negative sign
            // turns the body clockwise.
            _spinRoot.angularVelocity = _spinUp.Evaluate(_rotationTime) * -_spinSpeed;

            if (_rotationTime >= _spinUpRotationTime)
                _rotating = false;
        }
    }

    #endregion

    #region State Changes

    protected IEnumerator DoSpin()
    {
        if (OnSpinStart != null)
            OnSpinStart();

        _rotationTime = 0;
        _rotating = true;
        // The curve's length is taken as the time of its last key.
        _spinUpRotationTime = _spinUp.keys[_spinUp.length - 1].time;
        yield return new WaitForSeconds(_spinUpRotationTime);

        // Holds full speed until _spinHoldTime has accumulated or ForceStopOnClick is called.
        while (!_didForceStop && _spinHoldTimeCurr < _spinHoldTime)
        {
            _spinHoldTimeCurr += Time.deltaTime;
            yield return 0;
        }

        //wait until we've passed the slice we want to land on to start slowing down
        while ((_lastPass + _stopOffset) % _numSlices != _targetSlice[_currentSpin])
            yield return 1;

        // Picks any of the slow-down curves, since the integer upper bound is exclusive.
        int randomIndexForSpinDown = UnityEngine.Random.Range(0, _spinDown.Length);

        AnimationCurve randomSpinDown = _spinDown[randomIndexForSpinDown];
        _spinUpRotationTime = randomSpinDown.keys[randomSpinDown.length - 1].time;

        ZENLANIX.Debug.Log("BonusWheel.SpinCor: targetSlice: " + _targetSlice[_currentSpin] + ", randomSpinDown: " +
                  randomIndexForSpinDown + ", stopOffset: " + _stopOffset);

        if (_stopButton != null)
            _stopButton.gameObject.SetActive(false);

        // Decelerates across exactly _stopOffset slices, plus a random part of a slice.
        yield return StartCoroutine(SlowDownCor(_stopOffset, randomSpinDown));

        // Zeroes velocity whether slow-down finished or returned early.
        _spinRoot.angularVelocity = 0;
    }

    private IEnumerator SlowDownCor(int slicesUntilFinal, AnimationCurve slowDownCurve)
    {
        // For example, a stop offset of 3 with 18-degree slices gives 54 degrees.
        float totalDegreesToTravel = (slicesUntilFinal) * _sliceDistance;
        float slowDownStartRotation = _spinRoot.rotation;

        float halfSliceWidth = _sliceDistance / 2;
        // Example with 18-degree slices at rotation -100: sliceSinceStart = (int)(-109/18) = -6,
        // so currentPosOnSlice = 100 - (5×18 + 9) = 1. The extra distance is then drawn from 0 to
        // 16, which keeps the stop at least about 1 degree inside the target slice's edges.
        int sliceSinceStart = (int) ((slowDownStartRotation - halfSliceWidth) / _sliceDistance);
        float currentPosOnSlice = Math.Abs(slowDownStartRotation) - ((Math.Abs(sliceSinceStart) - 1) * _sliceDistance +
                                                                     halfSliceWidth);
        float extraDistance = UnityEngine.Random.Range(-currentPosOnSlice + 1, _sliceDistance - currentPosOnSlice - 1);
        totalDegreesToTravel += extraDistance;

        ZENLANIX.Debug.Log("BonusWheel.SlowDownCor: current rotation: " + slowDownStartRotation +
                  ", totalDegreesToTravel: " + totalDegreesToTravel + " extraDistance: " + extraDistance);

        float percentToStopping = 0;
        do
        {
            // Once past 90% of the distance, if the slice after the target has been hit, the
            // slow-down stops early.
            if (percentToStopping > 0.9f && (_targetSlice[_currentSpin] + 1) % _numSlices == _lastHit)
            {
                ZENLANIX.Debug.Log("BonusWheel: Overshot our target!Position on slow down start slice was: " +
                          currentPosOnSlice + ", extraDistance: " + extraDistance + ", percentToStopping: " +
                          percentToStopping);
                yield break;
            }

            // Abs makes the progress measure independent of the spin direction.
            float degreesTraveled = Math.Abs(_spinRoot.rotation - slowDownStartRotation);
            percentToStopping = degreesTraveled / totalDegreesToTravel;

            // Math.Min keeps at least 0.4 in the clockwise direction, so the wheel keeps moving
            // until it has covered the full distance.
            _spinRoot.angularVelocity = Math.Min(-0.4f, -(slowDownCurve.Evaluate(percentToStopping) * _spinSpeed));
            yield return 1;
        } while (percentToStopping < 1f);
    }

    /// <summary>
    /// Reports the current target's prize times _multiplier; it must run before _currentSpin
    /// advances.
    /// </summary>
    protected void InvokeOnSingleSpinComplete()
    {
        if (OnSingleSpinComplete != null)
            OnSingleSpinComplete(_prizeValues[_targetSlice[_currentSpin]]._value * _multiplier);
    }

    /// <summary>
    /// Raises the last single-spin event and then the total. Both are raised only if something
    /// listens for all-spins-complete.
    /// </summary>
    protected void InvokeOnAllSpinsComplete()
    {
        if (OnAllSpinsComplete != null)
        {
            if (OnSingleSpinComplete != null)
                OnSingleSpinComplete(_prizeValues[_targetSlice[_currentSpin]]._value * _multiplier);

            double sum = 0;
            // The total sums the raw prize values without _multiplier; for example, targets worth
            // 2 and 5 give 7.
            for (int i = 0, max = _targetSlice.Length; i < max; i++)
                sum += _prizeValues[_targetSlice[i]]._value;

            OnAllSpinsComplete(sum);
        }
    }

    public void ForceStopOnClick()
    {
        // Ends only the hold phase of DoSpin; the wheel still waits for its target and slows down
        // normally.
        _didForceStop = true;
    }

    protected double _multiplier = 1;

    private bool _didForceStop;

    #endregion

    public virtual void Show()
    {
        //defined by inheriting class, so you can animate wheel however you like
    }

    public virtual void Hide()
    {
        //defined by inheriting class, so you can animate wheel however you like
    }

    public virtual void ShowSpinButton()
    {
        //defined by inheriting class, so you can animate wheel however you like
    }

    public virtual void HideSpinButton()
    {
        //defined by inheriting class, so you can animate wheel however you like
    }
}
