/*
 * Extends a bonus wheel with a spin button handler, a hide animation, text counters and survivor
 * indicators. Spin disables the button, runs the base DoSpin coroutine, waits one second and then
 * re-enables the button, raising SpinStart before and SpinComplete after. The winnings and bonus
 * setters format with thousands separators, and the survivor setters change each image's colour
 * and arrow sprite together.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SurvivorsBonusWheel : BonusWheelBaseV2
{
    public Animator _animator;

    [SerializeField] private TextBoxProxy _txtWinningsCount;
    [SerializeField] private TextBoxProxy _txtSpinsCount;
    [SerializeField] private TextBoxProxy _txtBonusCount;
    [SerializeField] private Image[] _imgSurvivors;
    [SerializeField] private Image[] _imgArrows;

    [SerializeField] private Color _survivorDisabledColor;
    [SerializeField] private Color _survivorEnabledColor;

    [SerializeField] private Sprite _arrowDisabledSprite;
    [SerializeField] private Sprite _arrowEnabledSprite;

    [SerializeField] private BonusWheelSlice _jackpotSlicePrefab;

    public Action SpinStart;
    public Action SpinComplete;

    public void Spin(UnityEngine.UI.Button button)
    {
        // The button stays disabled for the whole spin, so repeated presses cannot start
        // overlapping coroutines.
        button.interactable = false;
        StartCoroutine(SpinCor(button));
    }

    private IEnumerator SpinCor(Button button)
    {
        SpinStart?.Invoke();
        yield return StartCoroutine(DoSpin());
        // The extra second keeps the button locked after the wheel stops, before SpinComplete
        // fires.
        yield return new WaitForSeconds(1f);
        button.interactable = true;
        SpinComplete?.Invoke();
    }

    public void Hide()
    {
        _animator.SetTrigger("Hide");
    }

    public void DestroyAfterHide()
    {
        Destroy(gameObject);
    }

    public void SetWinningsCount(double winnings)
    {
        _txtWinningsCount.text = winnings.ToString("N0");
    }

    public void SetSpinsCount(int spins)
    {
        _txtSpinsCount.text = spins.ToString();
    }

    public void SetBonusCount(double bonus)
    {
        _txtBonusCount.text = bonus.ToString("N0");
    }

    public void SetSurvivorEnabled(int survivor, bool enable)
    {
        // _imgSurvivors and _imgArrows are indexed in parallel, so both arrays need an entry for
        // every survivor index.
        _imgSurvivors[survivor].color = enable ? _survivorEnabledColor : _survivorDisabledColor;
        _imgArrows[survivor].sprite = enable ? _arrowEnabledSprite : _arrowDisabledSprite;
    }

    public void SetAllSurvivorsEnabled(bool enable)
    {
        // The loop runs over _imgSurvivors, so _imgArrows must be at least as long.
        for (int i = 0; i < _imgSurvivors.Length; i++)
        {
            _imgSurvivors[i].color = enable ? _survivorEnabledColor : _survivorDisabledColor;
            _imgArrows[i].sprite = enable ? _arrowEnabledSprite : _arrowDisabledSprite;
        }
    }

    public void ReplaceTeamupSlices()
    {
        for (int i = 0; i < _premadeSlices.Length; i++)
        {
            // Each teamup slice is replaced by a jackpot slice at the same index with the same
            // sibling order. It is rotated _sliceDistance * i degrees, e.g. slot 3 with 45-degree
            // slices sits at 135.
            if (_premadeSlices[i]._type == BonusWheelPrizeType.Teamup)
            {
                Destroy(_premadeSlices[i].gameObject);

                var slice = Instantiate(_jackpotSlicePrefab);
                slice.SetData(i, Color.white, 0, BonusWheelPrizeType.Jackpot, false);
                slice._t.SetParent(_spinRoot.transform, false);
                slice._t.SetSiblingIndex(i);
                slice._t.localPosition = Vector3.zero;
                slice._t.localRotation = Quaternion.Euler(0, 0, _sliceDistance * i);
            }
        }
    }
}
