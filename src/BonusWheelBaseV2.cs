/*
 * Builds a prize wheel from an array of prizes and spins a 2D rigidbody so that it comes to rest
 * near a chosen slice. SetSlicePrizes must run first because it sets the per-slice angle that the
 * spin uses, and SetTargetSlice stores the index to land on. Spin starts one coroutine at a time.
 * The coroutine speeds up along a curve, keeps full speed until a minimum time, coasts until it is
 * a set number of slices before the target, then slows along the spin-down curve.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusWheelBaseV2 : MonoBehaviour
{

    public BonusWheelSlice _slicePrefab;
    public Color[] _sliceColors;
    public BonusWheelSlice[] _premadeSlices;
    public bool _setPremadeSlicesRotation;

    public Rigidbody2D _spinRoot;
    public List<BonusWheelSlice> _slices;
    public Transform _pegImages;

    [Header("Spin Config")]
    public FloatRange _spinUpTime;
    public float _speed;
    public float _minSpinTime;
    public AnimationCurve _spinUp;
    public AnimationCurve _spinDown;
    public int _spinDownOffset;

    [Header("Sounds")]
    public FCSoundClip _landSound;
    public FCSoundClip _loopSound;

    public float _sliceDistance { get; private set; }

    protected int _targetSliceIndex;

    private Coroutine _spinCor;

    public void SetSlicePrizes(BonusWheelPrize[] prizes, double prizeBase)
    {
        // Each slice covers an equal arc, so 8 prizes give 45 degrees per slice.
        _sliceDistance = 360f / prizes.Length;
        _slices = new List<BonusWheelSlice>();
        for (int i = 0; i < prizes.Length; ++i) {
            BonusWheelSlice slice;
            // Premade slices cover the first indices and extra prizes get instantiated slices, and
            // only the instantiated ones are added to _slices.
            if (_premadeSlices != null && i < _premadeSlices.Length) {
                slice = _premadeSlices[i];
                if (_setPremadeSlicesRotation) {
                    slice._t.localPosition = Vector3.zero;
                    slice._t.localRotation = Quaternion.Euler(0f, 0f, (_sliceDistance * i));
                }
            }
            else {
                slice = Instantiate(_slicePrefab.gameObject).GetComponent<BonusWheelSlice>();
                slice._t.SetParent(_spinRoot.transform, false);
                slice._t.localPosition = Vector3.zero;
                slice._t.localRotation = Quaternion.Euler(0f, 0f, (_sliceDistance * i));
                _slices.Add(slice);
            }
            var color = Color.white;
            // Jackpot slices stay white, and other slices cycle through the colours, so with 3
            // colours slice 4 gets colour 1.
            if (_sliceColors != null && _sliceColors.Length > 0 && prizes[i]._type != BonusWheelPrizeType.Jackpot) {
                color = _sliceColors[i % _sliceColors.Length];
            }
            // CoinValue prizes are scaled through GetCoinTotal with prizeBase, and other types
            // show their raw value.
            double value = prizes[i]._type != BonusWheelPrizeType.CoinValue ? prizes[i]._value : prizes[i].GetCoinTotal(prizeBase);
            slice.SetData(i, color, value, prizes[i]._type, false);
        }
        if (_pegImages != null) {
            // Moves the pegs after the newly parented slices in sibling order.
            _pegImages.SetAsLastSibling();
        }
    }
    public void SetTargetSlice(int targetSliceIndex)
    {
		Debug.Log("BonusWheelBaseV2.SetTargetSlice: " + targetSliceIndex);
        _targetSliceIndex = targetSliceIndex;
    }

    public void Spin()
    {
        // The coroutine handle blocks a second spin until DoSpin clears it at the end.
        if (_spinCor == null) {
            _spinCor = StartCoroutine(DoSpin());
        }
    }

    protected IEnumerator DoSpin()
    {
        float spinTime = 0f;
        float spinUpTime = _spinUpTime.GetRandomValue();
        float distance = _spinRoot.rotation;
        // The wheel turns toward lower angles, so slice 3 at 45 degrees targets -135.
        float targetAngle = (-_targetSliceIndex * _sliceDistance);
        AudioSource spinLoopSource = null;
        
        if (FCSoundClip.IsValid(_loopSound)) {
            // The loop source arrives through the callback and stays null if none is given.
            AudioPlayer.instance.PlaySoundEffect(_loopSound, 0f, 1f, source => spinLoopSource = source);
        }

        while (spinTime < spinUpTime) {
            spinTime += Time.deltaTime;
            float curveProgress = Mathf.Min(1f, spinTime / spinUpTime);
            float speed = _spinUp.Evaluate(curveProgress) * _speed * Time.deltaTime;
            distance -= speed;
            _spinRoot.MoveRotation(distance);
            yield return null;
        }

        // spinTime already includes the spin-up time, so this phase is skipped when spin-up lasts
        // past _minSpinTime.
        while (spinTime < _minSpinTime) {
            spinTime += Time.deltaTime;
            distance -= (Time.deltaTime * _speed);
            _spinRoot.MoveRotation(distance);
            yield return null;
        }

        // The remainder keeps its sign, so the negative angle stays in the range (-360, 0].
        distance %= 360f;
        float landDistance = targetAngle;
        float spinDownDistance = -_spinDownOffset * _sliceDistance;
        // With 45 degrees per slice, an offset of 2, a target of -135 and a current angle of -100,
        // -190 is less than -135, so the land angle drops to -495 and coasting stops at -405.
        while (distance + spinDownDistance < landDistance) {
            landDistance -= 360f;
        }

        while (distance > (landDistance - spinDownDistance)) {
            distance -= (Time.deltaTime * _speed);
            _spinRoot.MoveRotation(distance);
            yield return null;
        }

        spinTime = 0f;
        // The spin-down lasts as long as the curve's last key. The rest angle depends on the curve
        // shape times _speed, and the code does not snap the wheel to targetAngle.
        float spinDownTime = _spinDown.keys[_spinDown.length - 1].time;
        while (spinTime < spinDownTime) {
            spinTime += Time.deltaTime;
            if (spinTime > spinDownTime) {
                spinTime = spinDownTime;
            }
            float speed = _spinDown.Evaluate(spinTime) * _speed * Time.deltaTime;
            distance -= speed;
            _spinRoot.MoveRotation(distance);
            yield return null;
        }

        if (FCSoundClip.IsValid(_landSound)) {
            AudioPlayer.instance.PlaySoundEffect(_landSound);
        }
        if (spinLoopSource != null) {
            AudioPlayer.instance.FadeAudioSource(spinLoopSource, 0.2f, 0f);
        }
        // Clearing the handle lets Spin start again.
        _spinCor = null;
    }

}
